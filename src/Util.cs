/*
 * Holds shared static state and helpers for the client: palette colors, inventory and requirement
 * checks, building depth sorting, dialog refreshes, queued notices and startup. Initialize is the
 * entry point. It fixes the frame rate, fetches the RPC client, makes sure a helper object named
 * "Empty" exists and starts coroutines. AfterInit then waits out the splash, loads metadata and
 * JSON once, switches scene and only then sets InitCompleted. Most checks look up item types in
 * Mode.meta.gameItemTypes and ownership in Mode.Player, Mode.abs_me or RPC.me, so they depend on
 * the data AfterInit loads. Notices that cannot be shown yet wait in pending lists, and a
 * coroutine drains them once per second.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Hashtable = System.Collections.Hashtable;
using Helper;
using static Helper.View;
using UT;

public partial class Util
{
    public static Color Red = new Color(1, 0, 0, 1);   // #FF0000
    public static Color Yellow = new Color(0.8431373f, 0.8f, 0.1372549f, 1); // #D7CC23
    public static Color Green = new Color(64f / 255f, 1, 64f / 255f, 1);   // #40FF40
	public static Color Blue = new Color(0, 0, 1);  // #0000FF

    public static Color Black = Color.black;
    public static Color White = Color.white;
    public static Color Gray = Color.gray;
	public static Color Orange = new Color(1, .5f, 0, 1); // #FF80/FF8000

	/// <summary>
	/// These three are white with only alpha differing, so multiplying a tint by one of them
	/// changes opacity without shifting hue.
	/// </summary>
	public static Color Transparent = new Color(1, 1, 1, 0); // #00/FFFFFF00
	public static Color Translucent = new Color(1, 1, 1, .5f); // #7F/FFFFFF7F
	public static Color Opaque= new Color(1, 1, 1, 1);  // #FF/FFFFFFFF

    public static Color ColorNormal = new Color(1, 1, 1, 1); // #FF/FFFFFFFF
    public static Color ColorDrag = new Color(1, 1, 1, .8f); // #CC/FFFFFFCC
    public static Color ColorUnable = new Color(1, .27f, .27f, .8f); // #CC/FF4545CC
    public static Color ColorDisable = new Color(0.5f, 0.5f, 0.5f, 1.0f); // #7F/7F7F7FFF
    public static Color ColorDisableRed = new Color(1, .4f, .4f); // #FF6666
	public static Color ColorMapExpand = new Color(1, .78431374f, 0, .5f); // #FFC800/7F
    public static Color ColorEmphasize = new Color(0.2f, 1, 0.2f, 0.8f); // #33FF33CC
    public static Color ColorLabelGreen = new Color(95f / 255f, 99f / 255f, 72f / 255f); // #5F6348#FF
    public static Color ColorLabelRed = new Color(1, 0.1f, 0.1f);

    public static Color ColorGameYellow = new Color(255f / 255f, 209f / 255f, 17f / 255f);// #FFD111#FF
    public static Color ColorGameOrange = new Color(255f / 255f, 128f / 255f, 17f / 255f);// #FF8011#FF
    public static Color ColorGameUnique = new Color(255f / 255f, 161f / 255f, 81f / 255f);// #FFA151#FF
    public static Color ColorUniqueUnit = new Color(255f / 255f, 225f / 255f, 225f / 255f); // #FFE1E1#FF
    public static Color ColorUniqueUnitDrag = new Color(255f / 255f, 225f / 255f, 225f / 255f, .8f); // #FFE1E1#CC
    public static Color ColorUS = new Color(169f / 255f, 173f / 255f, 124f / 255f); // #A9AD7C#FF
    public static Color ColorGER = new Color(124f / 255f, 140f / 255f, 173f / 255f); //#7C8CAD#FF

    /// <summary>
    /// Six-digit RGB hex strings with no leading '#' and no alpha part, unlike the Color fields
    /// above.
    /// </summary>
    public static string ColorGameYellowStr = "FFD111"; 
    public static string ColorGameOrangeStr = "FF8411"; 
    public static string ColorGameGreenStr = "5F6348"; 
    public static string ColorGameUniqueStr = "FFA151"; 

    public static Dictionary<string, Texture> Textures;

    private static Empty empty_;

    public static WarcloudBasecamp wcbc_ = null;
    public static WarcloudBattlefield wcbf_ = null;
    public static DragCamera dragcambc_ = null; 
    public static DragCamera dragcambf_ = null; 

    public static Texture2D texMap_;
    public static Texture2D texBlack_;
    public static Texture2D texTransparent_;

    /// <summary>
    /// Initialize sets this to false, and only the end of AfterInit sets it to true, after
    /// metadata, JSON and language text are loaded.
    /// </summary>
    public static bool InitCompleted { get; set; }

    public static ProductType expandProduct_;

    public static List<GameObject> mapCovers_;

    private static GameObject zeroGround_;

    public static GameObject FloorLight;

    public static GameObject FloorTile;

    public static GameObject SelectTile;

    private static RPCClient rpc_;

    #region Notification and Scroll Notice waiting and checker

    /// <summary>
    /// Both lists are filled while a notice cannot be shown yet and are drained by
    /// CO_CheckPendingWorks.
    /// </summary>
    private static List<PendingNotification> pendingNotifications = new List<PendingNotification>();
    private static List<string> pendingScrollNotice = new List<string>();

    /// <summary>
    /// 유틸 클래스의 알람창등의 체크
    /// </summary>
    private static IEnumerator CO_CheckPendingWorks()
    {
        // This loop never ends, so the coroutine runs for as long as its host object does.
        while (true)
        {
            if (pendingNotifications.Count > 0 && CanShowNotification() == true)
            {
                // The list is copied and cleared before replaying. A notice that AddNotification
                // queues again during the loop therefore stays for the next pass instead of being
                // lost or re-read in this one.
                PendingNotification[] notis = new PendingNotification[pendingNotifications.Count];
                pendingNotifications.CopyTo(notis);
                pendingNotifications.Clear();

                for (int i = 0; i < notis.Length; ++i)
                {
                    AddNotification(notis[i].title, notis[i].desc, notis[i].needConfirm);
                }
            }

            // Scroll notices use the same snapshot-then-clear pattern, gated by their own
            // CanShowScrollNotice check.
            if (pendingScrollNotice.Count > 0 && CanShowScrollNotice() == true)
            {
                string[] notis = new string[pendingScrollNotice.Count];
                pendingScrollNotice.CopyTo(notis);
                pendingScrollNotice.Clear();

                for (int i = 0; i < notis.Length; ++i)
                {
                    AddScrollNotice(notis[i]);
                }
            }

            // With a one-second wait, a queued notice appears at most about a second after showing
            // becomes possible.
            yield return new WaitForSeconds(1.0f);
        }
    }

    #endregion

    #region Cached Result

    /// <summary>
    /// "vip" is in both category lists, so an item of that category counts as a resource item and
    /// as a usable inventory item.
    /// </summary>
    private static List<string> categoryResourceList = new List<string>() 
    {
        "coin", "cash", "supply", "energy", "fuel", "shield", "vip"
    };

    private static List<string> categoryUsableItemList = new List<string>() 
    {
        "mystery-box", "vip", "unit-coupon"
    };

    /// <summary>
    /// The item's id is used as the type key. An id missing from metadata gives false rather than
    /// an exception.
    /// </summary>
    public static bool IsUsableResourceItem(JsonGameItem jitem)
    {
        JsonGameItemType itemtype;
        if (Mode.meta.gameItemTypes.TryGetValue(jitem.id, out itemtype) == true)
        {
            if (categoryResourceList.Contains(itemtype.category) == true)
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsUsableResourceItem(JsonGameItemType itemType)
    {
        if (categoryResourceList.Contains(itemType.category) == true)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only when the item's type is known and its category is in categoryUsableItemList.
    /// </summary>
    public static bool IsUsableInventoryItem(JsonGameItem jitem)
    {
        JsonGameItemType itemtype;
        if (Mode.meta.gameItemTypes.TryGetValue(jitem.id, out itemtype) == true)
        {
            if (categoryUsableItemList.Contains(itemtype.category) == true)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Obstacles and all other categories are enabled by separate ContentsConfig switches. Either
    /// way, the type must also name a mix_target, so an empty target means the item cannot be
    /// mixed.
    /// </summary>
    public static bool IsMixableInventoryItem(JsonGameItem jitem)
    {
        JsonGameItemType itemtype;
        if (Mode.meta.gameItemTypes.TryGetValue(jitem.id, out itemtype) == true)
            if ((itemtype.category == "obstacle" && ContentsConfig.enable_obstacle_mix) || (itemtype.category != "obstacle" && ContentsConfig.enable_item_mix) == true)
                if (string.IsNullOrEmpty(itemtype.mix_target) == false)
                    return true;

        return false;
    }

    /// <summary>
    /// True only for a known type whose category is exactly "blueprint". Unknown ids give false.
    /// </summary>
    public static bool IsBlueprint(string item_id)
    {
        JsonGameItemType itemtype;
        if (Mode.meta.gameItemTypes.TryGetValue(item_id, out itemtype) == true)
        {
            if (itemtype.category == "blueprint")
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsUsableInventoryItem(JsonGameItemType itemType)
    {
        if (categoryUsableItemList.Contains(itemType.category) == true)
        { 
            return true;
        }

        return false;
    }

    #endregion

    #region Util Function

    /// <summary>
    /// Delegates to NGUITools.SetActive, so the active state is applied through NGUI.
    /// </summary>
    public static void SetActiveRecursively(GameObject go, bool v)
    {
        NGUITools.SetActive(go, v);
    }

    /// <summary>
    /// Only the Windows and macOS editors count. Every other platform, player builds included,
    /// returns false.
    /// </summary>
    public static bool IsEditor()
    {
        return (Application.platform == RuntimePlatform.WindowsEditor
            || Application.platform == RuntimePlatform.OSXEditor);
    }

    /// <summary>
    /// Only entries of kind "GameItem" are looked at, each resolved through its item_type. The scan
    /// returns at the first match.
    /// </summary>
    public static bool HasItemInInventory(string game_item_type_id)
    {
        foreach (JsonGameItem jgitem in Mode.Player.inventoryItems.Values)
        {
            if ("GameItem" == jgitem.kind)
            {
                JsonGameItemType jgit;

                if (Mode.meta.gameItemTypes.TryGetValue(jgitem.item_type, out jgit))
                {
                    if (jgit.id == game_item_type_id)
                    { 
                        return true; 
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the count of the first matching inventory entry only. Counts are not summed across
    /// entries, and no match gives 0.
    /// </summary>
    public static int GetItemCountInInventory(string game_item_type_id)
    {
        foreach (JsonGameItem jgitem in Mode.Player.inventoryItems.Values)
        {
            if ("GameItem" == jgitem.kind)
            {
                JsonGameItemType jgit;

                if (Mode.meta.gameItemTypes.TryGetValue(jgitem.item_type, out jgit))
                {
                    if (jgit.id == game_item_type_id)
                    {
                        return jgitem.count;
                    }
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Offers the tutorial reward for the fourth combat. The mission and combat keys differ by
    /// nationality: "us" uses the plain keys, and any other nationality uses the "ger" keys.
    /// </summary>
    public static void CheckFirstForthBattle()
    {
        JsonAchievement achievement;
        string mRewardMission = "confirm-1004";
        if (Mode.abs_me.force.nationality != "us")
            mRewardMission = "confirm-ger-1004";
        // A missing mission and an already completed mission both end here without a dialog.
        if (Mode.abs_me.missions.TryGetValue(mRewardMission, out achievement))
        {
            if (achievement.is_completed == true)
            {
                return;
            }
        }
        else
        {
            return;
        }

        string missionCombatType = "4";
        if (Mode.abs_me.force.nationality != "us")
            missionCombatType = "ger-4";

        if (!Mode.abs_me.combats.ContainsKey(missionCombatType))
        {
            return;
        }

        // The combat entry can exist but be null, so both the key and the value are checked.
        JsonCombat combat = Mode.abs_me.combats[missionCombatType];
        if (combat == null)
        {
            return;
        }

        // 전투 완료해서 튜토리얼 보상 받을 수 있을 떼
        if (combat.win_count > 0)
        {
            // The confirm handler captures the achievement found above and sends CheckAchievement
            // for its id. Both RPC callbacks are empty, so nothing is done locally with the reply.
            Helper.View.SimpleAskDialog.Delegate seleteHandler = (() =>
            {
                CheckAchievement request = new CheckAchievement(achievement.id);
                RPC_Send(request, new RPCHandlers(
                    (req, client) => 
                    {
                    },
                    (req, client) =>
                    {

                    }));
            });

            Helper.View.SimpleAskDialog.Delegate exitHandler = (() =>
            {
            });

            // The exit handler is empty, so declining only closes the dialog and the offer comes
            // back on the next call.
            Modal.ShowSimpleAsk("win_first_forth_battle", string.Empty, string.Empty, seleteHandler, exitHandler);
        }
    }

    /// <summary>
    /// For each reward item of kind "GameItemType" in category "autoparts", checks whether every
    /// part of its mix target is now owned. If so, it shows a dialog with the target's name and
    /// sprite. Each qualifying reward item can show its own dialog.
    /// </summary>
    public static void CheckRewardCanMix(JsonRewardType reward)
    {
        try
        {
            foreach (JsonGenericItem gi in reward.items)
            {
                JsonGameItemType itemtype = null;

                if ("GameItemType" == gi.kind)
                {
                    if (Mode.meta.gameItemTypes.TryGetValue(gi.id, out itemtype))
                    {
                        if ("autoparts" == itemtype.category)
                        {
                            if (HasAllMixItemInInventory(itemtype.mix_target))
                            {
                                // itemtype is reused here and now holds the mix target type, not
                                // the reward item's type.
                                if (Mode.meta.gameItemTypes.TryGetValue(itemtype.mix_target, out itemtype))
                                {
                                    string msg = string.Format(LangConf.GetText("text_all_mix_item_gather_alert"), itemtype.name);

                                    Helper.View.SimpleAskDialog.Delegate exitHandler = (() =>
                                    {
                                    });

                                    Modal.ShowSimpleAsk(msg, itemtype.sprite, "blueprint", exitHandler, null);
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception ends the whole scan. It is only logged when DebugHelper.enableLog is
            // set.
            if (DebugHelper.enableLog == true) Debug.LogWarning(ex);
        }
    }
    
    /// <summary>
    /// Each id in the blueprint's mix_cost must appear in the inventory at least once. The tally
    /// counts matching inventory entries, not their count values.
    /// </summary>
    public static bool HasAllMixItemInInventory(string blueprint_id)
    {
        JsonGameItemType bgit = null;
        JsonGameItemType git = null;
        Mode.meta.gameItemTypes.TryGetValue(blueprint_id, out bgit);
        if (bgit == null)
        {
            return false;
        }

        Dictionary<string, int> itemList = new Dictionary<string,int>();
        // Dictionary.Add throws on a repeated key, so a mix_cost listing the same id twice raises
        // an exception here.
        foreach (JsonGenericItem ji in bgit.mix_cost.items)
        {
            itemList.Add(ji.id, 0);
        }
        // A blueprint with no mix cost items gives false, never true.
        if (itemList.Count <= 0)
        {
            return false;
        }

        foreach (JsonGameItem jgitem in Mode.Player.inventoryItems.Values)
        {
            if ("GameItem" != jgitem.kind)
            {
                continue;
            }

            Mode.meta.gameItemTypes.TryGetValue(jgitem.id, out git);
            if (git == null)
            {
                continue;
            }

            if (itemList.ContainsKey(jgitem.id))
            {
                itemList[jgitem.id]++;
            }
        }

        // Example: parts A and B tallied as {A: 2, B: 0} give false. {A: 1, B: 1} gives true.
        foreach (int cnt in itemList.Values)
        {
            if (cnt == 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A null array leaves everything unchanged, while an empty array clears both item stores.
    /// </summary>
    public static void ApplyItemsToPlayer(JsonGameItem[] items, RPCClient client)
    {
        if (items == null)
        {
            return;
        }

        // The client's item set is replaced entirely before the inventory view is rebuilt from it.
        // That order lets items missing from the new array drop out of both stores.
        client.me.items.Clear();
        foreach (JsonGameItem jgitem in items)
        {
            client.me.items.update(jgitem.id, jgitem);
        }

        Mode.Player.inventoryItems.Clear();
        foreach (JsonGameItem jgitem in client.me.items.Values)
        {
            Helper.Net.update_inventory_item(jgitem);
        }
    }
    
    /// <summary>
    /// A building counts as under construction whenever construct_remain_time is non-null, whatever
    /// its value.
    /// </summary>
    public static int GetConstructingBuildingCount()
    {
        int cnt = 0;
        foreach (JsonBuilding jb in Mode.abs_me.buildings.Values)
        {
            if (jb.construct_remain_time != null)
            {
                cnt++;
            }
        }
        return cnt;
    }
    /// <summary>
    /// The flag is sent as the strings "True" or "False". Both response handlers are empty, so the
    /// local state is not updated from the reply.
    /// </summary>
    public static void SendAllowPushOption(bool allow)
    {
        SetOption setopt = new SetOption("allow_push", (allow ? "True" : "False"));
        RPC_Send(setopt, new RPCHandlers(
            (req, client) =>
            {
            },
            (req, client) =>
            {
            }));
    }

    /// <summary>
    /// Always sends "True". Nothing in this method ever sends "False" for this option.
    /// </summary>
    public static void SendAllowFlurry()
    {
        SetOption setopt = new SetOption("allow_flurry", "True");
        RPC_Send(setopt, new RPCHandlers(
            (req, client) =>
            {
            },
            (req, client) =>
            {
            }));
    }

    #endregion

    #region Depth Function

    /// <summary>
    /// Works out the depth from the object's name, size and y position, then writes it as z.
    /// </summary>
    public static void ApplyBuildingDepth(GameObject go)
    {
        ApplyBuildingDepth(go, GetBuildingDepth(go));
    }

    /// <summary>
    /// Depth is stored as negative z. A depth of 116 gives z = -116, and x and y are kept. A null
    /// object is ignored.
    /// </summary>
    public static void ApplyBuildingDepth(GameObject go, float depth)
    {  
        if(go != null)
        {  
            Vector3 v = go.transform.position;
            go.transform.position = new Vector3(v.x, v.y, -depth);
        }
    }

    /// <summary>
    /// Same sign rule as ApplyBuildingDepth, but on localPosition, and go must not be null.
    /// </summary>
    public static void ApplyBuildingLocalDepth(GameObject go, float depth)
    {
        Vector3 v = go.transform.localPosition;
        go.transform.localPosition = new Vector3(v.x, v.y, -depth);
    }

    /// <summary>
    /// Flat ground pieces (names containing "training-ground" or "cemetery", or starting with
    /// "land" or "road") get fixed depth bands, but only without an active construct state and with
    /// a tk2dSprite. Every other case uses the size-aware common depth.
    /// </summary>
    public static float GetBuildingDepth(GameObject _go)
    { 
        bool bTrainingGround = _go.name.IndexOf("training-ground") >= 0;
        bool bCemetery = _go.name.IndexOf("cemetery") >= 0;

        if (bTrainingGround || bCemetery || _go.name.StartsWith("land") || _go.name.StartsWith("road"))
        {
            BuildingControl bc = Util.GetBuildingControl(_go);
            if (bc == null || bc.constructStat == null)
            {
                tk2dSprite ts = _go.GetComponent<tk2dSprite>();
                if (ts != null)
                {
                    if (bTrainingGround || bCemetery)
                    {
                        // Example: a training ground at y = -256 gets 1 + 256 / 128 = 3.
                        return 1 + (-_go.transform.position.y / 128f);
                    }
                    else if (bc != null && Util.IsRoad(bc.building_.jvalue_))
                    {
						// Example: a road at y = -256 gets -190 + 2 = -188. Roads thus sit far
						// below every other band. Note that IsRoad is only checked when a
						// BuildingControl exists.
						return -190 + (-_go.transform.position.y / 128f);
                    }
                    else
                    {
                        // Example: land at y = -256 gets 200 + 2 = 202, above the common building
                        // band that starts near 100.
                        return 200 + (-_go.transform.position.y / 128f);
                    }
                }
            }
        }

        return GetCommonBuildingDepth(_go);
    }

    public static int GetCommonBuildingDepth(GameObject _go)
    {
        float fFixY = 0f;
        int size = Util.GetBuildingSize(_go);
        fFixY = size * WarcloudApp.TileHeightHalf;
        // Worked example: a building at y = -320 with size 2 and TileHeightHalf 32 gets fFixY =
        // 64, so the depth is (int)(100 + (320 - 64) / 16) = 116. The int cast drops fractions, so
        // buildings within 16 units of adjusted y share a depth.
        return (int)(100 + (-_go.transform.position.y - fFixY) / 16);
    }

    public static float GetCommonBuildingDepthZ(Vector3 pos)
    {
        float fFixY = 0f;
        int size = 1;
        fFixY = size * WarcloudApp.TileHeightHalf;
        // This is the same formula as GetCommonBuildingDepth, with the size fixed at 1 and the
        // sign already flipped into a z value. Worked example: pos.y = -320 with TileHeightHalf 32
        // gives -(int)(100 + 288 / 16) = -118.
        return -(int)(100 + (-pos.y - fFixY) / 16);
    }

    #endregion

    #region Refresh Dialog On The Words

    /// <summary>
    /// Sends "RefreshAll" to dialogs with six tags in turn. Because they share one try block, an
    /// exception in one broadcast skips the ones after it.
    /// </summary>
    public static void RefreshAllDialogs()
    {
        try
        {
            ObjectTag.BroadcastMessage(ObjectType.Dialog, "headquarter", "RefreshAll");
            ObjectTag.BroadcastMessage(ObjectType.Dialog, "barrack", "RefreshAll");
            ObjectTag.BroadcastMessage(ObjectType.Dialog, "ammo", "RefreshAll");
            ObjectTag.BroadcastMessage(ObjectType.Dialog, "construct", "RefreshAll");
            ObjectTag.BroadcastMessage(ObjectType.Dialog, "research", "RefreshAll");
            ObjectTag.BroadcastMessage(ObjectType.Dialog, "inventory", "RefreshAll");
        }
        catch (Exception ex)
        {
            if (DebugHelper.enableLog == true) Debug.LogWarning(ex);
        }
    }

    /// <summary>
    /// Does nothing when no building is currently the construct building.
    /// </summary>
    public static void RefreshConstructBuilding()
    {
        if (BuildingControl.sConstructBuilding != null)
        {
            BuildingControl.sConstructBuilding.Refresh();
        }
    }
    #endregion

    // nullable extenstion
    public static int NInt(int? _v)
    {
        // A null value maps to 0, or to false in NBool, so a missing field reads the same as a
        // zero one.
        return (_v != null) ? _v.Value : 0;
    }

    public static float NFloat(float? _v)
    {
        return (_v != null) ? _v.Value : 0;
    }

    public static bool NBool(bool? _v)
    {
        return (_v != null) ? _v.Value : false;
    }

    // multiply transform position
    public static void EachMultiflyTransform(ref Vector3 _v3, float _x, float _y, float _z)
    {
        // Scales each axis separately. For example, (2, 3, 4) with factors (1, 0.5, 2) becomes (2,
        // 1.5, 8).
        _v3 = new Vector3(_v3.x * _x, _v3.y * _y, _v3.z * _z);
    }

    /// <summary>
    /// whether has enough item for game item or ammo
    /// </summary>
    public static bool HasEnoughItem(JsonGenericItem item)
    {
        // A null requirement counts as met. A non-null item of a kind other than "GameItemType" or
        // "AmmoType" counts as not met.
        if (item != null)
        {
            if (item.kind == "GameItemType")
            {
                JsonGameItemType jgiType;
                JsonGameItem jgi;

                // The type must exist in metadata, and the player's own stack with the same id
                // must hold at least the required count. For example, owning 3 against a need of 5
                // gives false.
                if (Mode.meta.gameItemTypes.TryGetValue(item.id, out jgiType) == true
                    && Mode.me.items.TryGetValue(item.id, out jgi) == true)
                {
                    if (jgi.count >= item.count) return true;
                }
            }
            else if (item.kind == "AmmoType")
            {
                // Ammo counts as available only while some building has finished producing that
                // ammo type.
                string issueId;
                issueId = Util.GetBuildingFinishedBuildItem(item.kind, item.id);

                if (string.IsNullOrEmpty(issueId) == false)
                {
                    return true;
                }
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    public static bool HasEnoughItem(JsonGenericItem[] items)
    {
        // A null or empty list means no requirement and gives true. Otherwise the check stops at
        // the first unmet item.
        if (items != null && items.Length > 0)
        {
            foreach (JsonGenericItem jif in items)
            {
                if (!HasEnoughItem(jif))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the id of the first building whose current build item matches both kind and id and
    /// whose completion time has passed on the realtimeSinceStartup clock. Otherwise it returns an
    /// empty string.
    /// </summary>
    public static string GetBuildingFinishedBuildItem(string kind, string id)
    {
        foreach (JsonBuilding jb in Mode.abs_me.buildings.Values)
        {
            if (jb.current_item == null) continue;
            if (jb.current_item.kind != kind) continue;
            if (jb.current_item.id != id) continue;

            if (Time.realtimeSinceStartup >= jb.BuildItemCompleteTime.Value)
            {
                return jb.id.ToString();
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// current base commander 설비공장 전술 리스트
    /// </summary>
    public static List<string> GetAvailableBombingTactic()
    {
        List<string> list = new List<string>();

        // The result keeps the dictionary's enumeration order. It holds only "bombing-item"
        // tactics whose full cost, items included, CheckReq accepts.
        foreach (JsonTacticType jtt in Mode.meta.tacticTypes.Values)
        {
            if (jtt.category == "bombing-item")
            {
                if (CheckReq(jtt.required_cost) == true)
                {
                    list.Add(jtt.id);
                }
            }
        }

        return list;
    }   

    /// <summary>
    /// Check BuildCost required
    /// </summary>
    /// <returns>null mean, enough</returns>
    public static ReqStruct CheckReqStr(JsonBuildCost _reqs)
    {
        // Checks run in a fixed order (level, fame, items, coin, fuel, supply, cash), and the
        // first unmet one is returned. So a player short on both level and coin is told about
        // level.
        JsonForce mforce = Util.RPC.me.force;
        if (mforce.level < _reqs.level)
            return new ReqStruct("level", string.Empty, _reqs.level);

        if (mforce.fame_level < _reqs.fame_level)
            return new ReqStruct("fame", string.Empty, _reqs.fame_level);

        // Reports the first listed item whose type is known in metadata, with its required count.
        // If no listed type is known, the name is empty and the amount is 0.
        if (HasEnoughItem(_reqs.items) == false)
        {
            foreach (JsonGenericItem ji in _reqs.items)
            {
                JsonGameItemType jgit;

                if (Mode.meta.gameItemTypes.TryGetValue(ji.id, out jgit))
                {
                    return new ReqStruct("item", jgit.name, ji.count);
                }
            }

            return new ReqStruct("item", string.Empty, 0);
        }

        if (mforce.coin < _reqs.coin)
            return new ReqStruct("coin", "Require : Coin ", _reqs.coin);
        if (mforce.fuel < _reqs.fuel)
            return new ReqStruct("fuel", "Require : Fuel ", _reqs.fuel);
        if (mforce.supply < _reqs.supply)
            return new ReqStruct("supply", "Require : Supply ", _reqs.supply);
        if (mforce.cash < _reqs.cash)
            return new ReqStruct("cash", "Require : Cash ", _reqs.cash);
        return null;
    }

    /// <summary>
    /// Check BuildCost required
    /// </summary>
    /// <returns>null mean, enough</returns>
    public static ReqStruct CheckReqStr(BuildType _bt, JsonBuilding _jb, JsonBuildCost _reqs)
    {
        // A building flagged isUpBuilding skips the level check and goes straight to the cost
        // checks.
        if (_bt.req_building_level_ > _jb.level && _jb.isUpBuilding == false)
        {
            return new ReqStruct("building_level", string.Empty, _bt.req_building_level_);
        }

        return CheckReqStr(_reqs);
    }

    /// <summary>
    /// Check BuildCost required
    /// </summary>
    /// <returns>null mean, enough</returns>
    public static ReqStruct CheckBuildReqStr(JsonBuildingType _jbt, JsonBuilding _jb, JsonBuildCost _reqs)
    {
        // The level needed is taken from the first build_costs entry, so that array must have at
        // least one element.
        if (_jbt.build_costs[0].level > _jb.level && _jb.isUpBuilding == false)
        {
            return new ReqStruct("hq_level", string.Empty, _jbt.build_costs[0].level);
        }

        return CheckReqStr(_reqs);
    }

    /// <summary>
    /// Check BuildCost required
    /// </summary>
    /// <returns>false mean, not enough</returns>
    public static bool CheckReq(JsonBuildCost _reqs)
    {
        // Same tests as CheckReqStr, but items are checked last and only a yes or no comes back.
        JsonForce mforce = Util.RPC.me.force;
        if (mforce.level < _reqs.level)
            return false;
        if (mforce.fame_level < _reqs.fame_level)
            return false;
        if (mforce.coin < _reqs.coin)
            return false;
        if (mforce.fuel < _reqs.fuel)
            return false;
        if (mforce.supply < _reqs.supply)
            return false;
        if (mforce.cash < _reqs.cash)
            return false;
        if (HasEnoughItem(_reqs.items) == false)
            return false;
        return true;
    }

    /// <summary>
    /// A null argument means that requirement is not checked. All three null gives true.
    /// </summary>
    public static bool CheckReq(int? _cash, int? _coin, int? _level)
    {
        JsonForce mforce = Util.RPC.me.force;
        if (_level != null && mforce.level < _level.Value)
            return false;
        if (_coin != null && mforce.coin < _coin.Value)
            return false;
        if (_cash != null && mforce.cash < _cash.Value)
            return false;
        return true;
    }

    /// <summary>
    /// Compares the cost against storage caps, not against current stock. It returns "supply" or
    /// "fuel" for the first cap exceeded, and otherwise the string "true", which callers must
    /// compare as text.
    /// </summary>
    public static string CheckResMaxExceed(JsonBuildCost _reqs)
    {
        JsonForce mforce = Util.RPC.me.force;
        if (mforce.supply_max < _reqs.supply)
            return "supply";
        if (mforce.fuel_max < _reqs.fuel)
            return "fuel";
        return "true";
    }

    /// <summary>
    /// Maps each requirement kind to its localized text. "level" goes to the int overload. Kinds
    /// such as "coin" or "cash" fall through to the literal "unknown".
    /// </summary>
    public static void SetReqLevelText(UILabel label, Util.ReqStruct req)
    {
        if ("level" == req.reqname_)
        {
            SetReqLevelText(label, req.reqamount_);
        }
        else if ("fame" == req.reqname_)
        {
            label.text = string.Format(LangConf.GetText("text_fame_levelup_title"), req.reqamount_);
        }
        else if ("building_level" == req.reqname_)
        {
            label.text = string.Format(LangConf.GetText("text_item_require_building_level"), req.reqamount_);
        }
        else if ("hq_level" == req.reqname_)
        {
            label.text = string.Format(LangConf.GetText("text_item_require_hq_level"), req.reqamount_);
        }
        else if ("item" == req.reqname_)
        {
            label.text = LangConf.GetText("text_category_blueprint") + " " + LangConf.GetText("any_not_enough");
        }
        else
        {
            label.text = "unknown";
        }
    }

    /// <summary>
    /// A player that picks among four typing sound effects.
    /// </summary>
    public static SoundPlayRandom TypingSound = new SoundPlayRandom(new SFX[] {
            SFX.TYPING1
            , SFX.TYPING2
            , SFX.TYPING3
            , SFX.TYPING4 
        }
    );

    #region Util fields

    private static int attackSignID = 0;

    #endregion
    
    #region FloorTile And DragCamera

    /// <summary>
    /// Fixed at nine slots. Nothing here resizes the array.
    /// </summary>
    public static GameObject[] FloorTiles = new GameObject[9];
    private static GameObject prevTwinkledObject = null;

    #endregion
  
    #region Initialize

    /// <summary>
    /// Calling this again resets InitCompleted and starts AfterInit and CO_CheckPendingWorks again.
    /// UpdateRPCRequests starts only when the helper object has to be created.
    /// </summary>
    public static void Initialize()
    {
        // The designer asked us to make it run-over 30FPS
        Application.targetFrameRate = 30;

        UT.JSON.Tools.CodeGenerate();
        Util_Profiler.Init();
        InitCompleted = false;
        // The RPC client is fetched before any coroutine starts, so AfterInit can rely on it.
        rpc_ = WarcloudApp.Main.Script.RPCClientOwner.GetComponent<RPCClient>();

        const string empty = "Empty";
        GameObject emptyGo = GameObject.Find(empty);
        // An existing "Empty" object is reused as is. empty_ is assigned only when the object is
        // created here from the prefab.
        if (null == emptyGo)
        {
            GameObject prefab = (GameObject)Resources.Load("Prefabs/" + empty);
            emptyGo = (GameObject)GameObject.Instantiate(prefab);
            emptyGo.name = empty;
            empty_ = emptyGo.AddComponent<Empty>();
            StartCoroutine(UpdateRPCRequests());
        }

        StartCoroutine(AfterInit());
        StartCoroutine(CO_CheckPendingWorks());
    }

    private static IEnumerator AfterInit()
    {
        // Waits while the splash shows, three frames per iteration for at most 50 iterations. That
        // is at most 150 frames, after which startup continues even if the splash is still up.
        for (int seconds = 0; seconds < 50; ++seconds)
        {
            if (IsShowSplash())
            {
                for (int i = 0; i < 3; ++i)
                {
                    yield return null;
                }
            }
            else
            {
                break;
            }
        }

        PrintTime("AfterInit() Start");

        yield return null;

        // The event handler is set only when none exists, so a handler set earlier is kept.
        if (RPC.onEvent == null) RPC.onEvent = new RPCClient.EventHandler(Helper.Net.event_handler);

        // Metadata, the content config and all JSON load only when no metadata exists yet. A later
        // call skips this block.
        if (RPC.metadata == null)
        {
            yield return StartCoroutine(RPC.LoadMetadata());
            PrintTime("LoadMetadata");

            // The content config is reset right after new metadata arrives and before the JSON
            // load.
            ContentsConfig.Reset();

            WJson.LoadAllJson();
            PrintTime("LoadAllJson");
        }

        
        // Without a player or force, no scene change starts. With one, both branches switch to
        // "Basecamp" after 0.1.
        if (RPC.me == null || RPC.me.force == null)
        {
        } 
        else if (Warcloud.Instance.Friend != null)
        {
            WDirection.SceneChange_Start(0.1f, "Basecamp");
        }
        else // go basecamp
        {
            WDirection.SceneChange_Start(0.1f, "Basecamp");
        }

        // Data loading, language text and InitCompleted all run whether or not a scene change was
        // started.
        WDirection.LoadData();

        UIHelper.UpdateLanguageText();
        InitCompleted = true;

        DebugHelper.Init();
      
        PrintTime("AfterInit()");
    }

    #endregion

    #region Direction, event, tutorial

    /// <summary>
    /// Four neighbour offsets, each paired with a flag. The first two step by -1 with the flag
    /// true, and the last two step by +1 with it false.
    /// </summary>
    public static TileCheckInfo[] tileCheckInfo = new Util.TileCheckInfo[]
    {
        new Util.TileCheckInfo(0, -1, true),
        new Util.TileCheckInfo(-1, 0, true),
        new Util.TileCheckInfo(0, 1, false),
        new Util.TileCheckInfo(1, 0, false)
    };

    #endregion
    
    #region PrintTimeCounter

    private static float elapsed_time = 100f;

    #endregion  
  
    #region Mesh and Texture

    #region Const

    private static Dictionary<string, Mesh> sharedIsometricTileMeshes = new Dictionary<string, Mesh>();
    private static int validTexture = -1;
    private static int invalidTexture = -1;
    public static float BaseCameraOrthographicSize = 283f;
    /// <summary>
    /// Rect takes x, y, width and height. This one spans x from -500 to 700 and y from -1300 to
    /// -600, and the next spans x from -168 to 232 with zero height at y = -2650.
    /// </summary>
    public static Rect DefaultBattleBoundary = new Rect(-500, -1300, 1200, 700);
    public static Rect DefaultBattleBoundary_iPad = new Rect(-168, -2650, 400, 0);

    #endregion
    #endregion

    #region Requests and Actions

    private static List<RPCRequestItem> RPCRequestItems = new List<RPCRequestItem>();
    private static Queue<string> ActionHistory = new Queue<string>();

    #endregion

    /// <summary>
    /// Four unit steps written as { row, col }, one along each axis in each direction.
    /// </summary>
    private static int[,] checkStep = new int[,] 
    {
		{ 0, 1 } // { row, col }
		, { 1, 0 } // { row, col }
        , { 0, -1 } // { row, col }
        , { -1, 0 } // { row, col }
	};

    /// <summary>
    /// Localization keys ordered day, hour, minute, second, so index 0 is the largest unit.
    /// DetailTimeKeyword uses the same order.
    /// </summary>
    private static string[] ProgressTimeKeyword = new string[4] { "text_progress_day", "text_progress_hour", "text_progress_min", "text_progress_sec" };

    private static string[] DetailTimeKeyword = new string[4] { "text_time_day", "text_time_hour", "text_time_min", "text_time_sec" };

    #region Focus
    private static Rect FocusRect = new Rect(0.1f, 0.1f, 0.75f, 0.5f);
    private static Rect EnemyCommandFocusRect = new Rect(0.55f, 0.1f, 0.35f, 0.45f);
    private static Rect MyCommandFocusRect = new Rect(0.05f, 0.1f, 0.4f, 0.45f);
    #endregion

    public static bool isBeforeSplash = true;
}
