using Kakao;

/// <summary>
/// One friend in ExternalAPIModule's lists: keyed by neighbor id when registered in the game,
/// by facebook_id when only known from the social network.
/// </summary>
public class ExternalFriendInfo {
    public string key;
    public bool appfriend;
    public JsonFriend mJsonFriend;

    // The game's neighbor data, once the player's neighbor list holds this key.
    public JsonNeighbor mJsonNeighbor {
        get {
            JsonNeighbor jn = null;
            if (Mode.abs_me != null && Mode.abs_me.neighbors != null && !string.IsNullOrEmpty(key)) {
                Mode.abs_me.neighbors.TryGetValue(key, out jn);
            }
            return jn;
        }
    }

    public string nickname {
        get {
            if (mJsonFriend == null) {
                return string.Empty;
            }
            if (!string.IsNullOrEmpty(mJsonFriend.friend_nickname)) {
                return mJsonFriend.friend_nickname;
            }
            return mJsonFriend.nickname ?? string.Empty;
        }
    }

    public string facebook_id {
        get {
            if (mJsonFriend != null && !string.IsNullOrEmpty(mJsonFriend.facebook_id)) {
                return mJsonFriend.facebook_id;
            }
            JsonNeighbor jn = mJsonNeighbor;
            return jn != null ? jn.facebook_id : null;
        }
    }
}
