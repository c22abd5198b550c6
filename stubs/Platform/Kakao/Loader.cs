// Stands in for Kakao's SDK: reads its friend and user records from a decoded JSON table.
using System.Collections;

namespace Kakao.JSON
{
	// A null table gives a null record; a missing key gives null, false or an empty field.
	public class Loader
	{
		public static void Parse(Hashtable _h, out JsonFriends obj)
		{
			if (_h == null)
			{
				obj = null;
				return;
			}

			obj = new JsonFriends();
			obj.app_friends_info = ParseFriends(_h["app_friends_info"]);
			obj.friends_info = ParseFriends(_h["friends_info"]);
		}

		public static void Parse(Hashtable _h, out JsonFriend obj)
		{
			if (_h == null)
			{
				obj = null;
				return;
			}

			obj = new JsonFriend();
			obj.facebook_id = _h["facebook_id"] != null ? (string)_h["facebook_id"] : null;
			obj.nickname = _h["nickname"] != null ? (string)_h["nickname"] : null;
			obj.friend_nickname = _h["friend_nickname"] != null ? (string)_h["friend_nickname"] : null;
			obj.profile_image_url = _h["profile_image_url"] != null ? (string)_h["profile_image_url"] : null;
			obj.message_blocked = _h["message_blocked"] != null ? bool.Parse(_h["message_blocked"].ToString()) : false;
			obj.app_installed = _h["app_installed"] != null ? bool.Parse(_h["app_installed"].ToString()) : false;
		}

		public static void Parse(Hashtable _h, out JsonLocalUser obj)
		{
			if (_h == null)
			{
				obj = null;
				return;
			}

			obj = new JsonLocalUser();
			// Kakao sends the id as a number.
			obj.user_id = _h["user_id"] != null ? _h["user_id"].ToString() : null;
			obj.nickname = _h["nickname"] != null ? (string)_h["nickname"] : null;
			obj.profile_image_url = _h["profile_image_url"] != null ? (string)_h["profile_image_url"] : null;
			obj.facebookid = _h["facebookid"] != null ? (string)_h["facebookid"] : null;
		}

		// Arrays come decoded as object[], one table for each friend.
		static JsonFriend[] ParseFriends(object value)
		{
			if (value == null)
				return null;

			object[] wrapper = (object[])value;
			JsonFriend[] friends = new JsonFriend[wrapper.Length];
			for (int wi = 0; wi < wrapper.Length; wi++)
				Parse((Hashtable)wrapper[wi], out friends[wi]);
			return friends;
		}
	}
}
