/*
 * Turns server responses and pushed events into client state and UI for basecamps, battles,
 * inventory, rewards and social messages. The loaders FirstLoginProcess, Complete_Me and
 * LoadBasecamp each take a new value of the shared counter sBasecampIndex. After every yield they
 * stop if another load has raised that counter, so a stale load stops building over a newer one.
 * event_handler dispatches pushed events by type string, and level-ups and completed missions go
 * into static queues that EventDisplayer drains through dialogs, one run at a time under
 * EventDisplayerEnabled. The Fix helpers mirror battle columns across the split at column 5, and
 * the image helpers cache downloaded textures by URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Delegate;
using Facebook;

namespace Helper
{
    public static class Net
    {
        /// <summary>
        /// PlayerPrefs key holding the day string on which the VIP notice was last shown;
        /// isHideVIPNotification compares it with today and UpdateVIPNotification writes it.
        /// </summary>
        private const string PREFS_KEY_HIDE_VIP_NOTIFICATION = "VIP_NOTIFICATION_HIDE_DATE";
        #region Enums
        /// <summary>
        /// Callback shape for ImageProcess: it receives the finished request and the caller's
        /// object and returns a coroutine, which ImageProcess starts; Complete_Image is the one
        /// passed here.
        /// </summary>
        private delegate IEnumerator OnNetComplete(WWW www, object o);
        
        /// <summary>
        /// Says how a displayed reward is applied; update_reward passes the value on to
        /// Util.DisplayReward for each positive field.
        /// </summary>
        public enum RewardApply
        {
            None, //HUD 갱신안함
            Normal, //HUD 갱신한다
            AlreadyAddDropped, //Drop.AddDroped(reward) 호출했음
            /// <summary>
            /// The lowercase members are aliases with the same underlying values as Normal and
            /// AlreadyAddDropped, so parsing either spelling gives an equal value.
            /// </summary>
            normal = Normal,
            extra_collect = AlreadyAddDropped,
        }
        #endregion

        #region Queues
        /// <summary>
        /// Missions waiting for the mission dialog. UpdateAchievementQueue creates the list on
        /// first use and adds each id only once. AchievementDisplayer hands the list to the dialog
        /// component by reference.
        /// </summary>
        static List<JsonAchievement> AchievementQueue_;
        /// <summary>
        /// Pending player level-ups, one per level. UpdateLevelUpQueue creates the list on first
        /// use, and it is shared by reference with the level-up dialog, whose loop in
        /// LevelUpDisplayer runs until the list is empty.
        /// </summary>
        public static List<JsonEventLevelUp> LevelUpQueue_;
        #endregion

        /// <summary>
        /// Load generation counter. Each basecamp load pre-increments it and keeps its own copy,
        /// and IsSameBasecamp turns false once a later load has incremented it again. Example: load
        /// A takes 3 and load B takes 4, so A's next check compares 3 with 4 and exits.
        /// </summary>
        static int sBasecampIndex;
        /// <summary>
        /// True while an EventDisplayer run is active. A second call returns at once, and the
        /// waiting loops in the displayers break out when the flag is set back to false.
        /// </summary>
        static bool EventDisplayerEnabled;
        public delegate void SimpleHandler();

        /// <summary>
        /// Downloaded textures keyed by URL. CheckPreviousLoad creates the dictionary, and
        /// ImageProcess always runs it before any download, so Complete_Image can add to it.
        /// </summary>
        static Dictionary<string, Texture2D> LoadedImages_;

        /// <summary>
        /// Builds the decoration buildings that the loaders skip in their first pass: plain
        /// decorations other than roads and cemeteries, the exact complement of that pass's filter.
        /// It reads Mode.me.buildings and yields a frame after every 50 entries; for 120 entries it
        /// pauses after 50 and 100. After each pause it exits if a newer basecamp load has started.
        /// </summary>
        static IEnumerator init_decoration_buildings(int basecampIndex)
        {
            int count = 0;
            foreach (var _bo in Mode.me.buildings.Values)
            {
                if ("Building" == _bo.kind)
                {
                    if (_bo.category == "decoration"
                        && !_bo.building_type.StartsWith("road")
                        && _bo.building_type.IndexOf("cemetery") < 0)
                        init_building(_bo);
                }

                // The counter advances for every entry, not only decorations, so each frame
                // examines at most 50 entries whatever the mix.
                if (++count >= 50)
                {
                    count = 0;
                    yield return null;

                    if (!IsSameBasecamp(basecampIndex))
                        yield break;
                }
            }
        }

        /// <summary>
        /// Runs the very first session: it waits for metadata, sets the tutorial flags, loads the
        /// tutorial battlefield and starts the title fade. Basecamp entry is started and completed
        /// at once under a fresh load index, because the tutorial battle is what gets shown.
        /// </summary>
        public static IEnumerator FirstLoginProcess(Me me)
        {
            if (DebugHelper.enableLog) Debug.Log("--> FirstLoginProcess()");

            StatisticsHelper.FireEvent_Tutorial_Begin("begin");//first flurry

            // Polls each frame until metadata has loaded, because the combat type lookup below
            // reads Mode.meta.
            while (true)
            {
                if (Util.RPC.metadata_loaded) break;
                yield return null;
            }

            int basecampIndex = ++sBasecampIndex;

            ContentsConfig.firstTutorialBattle = true;
            ContentsConfig.basicTutorial = true;
            ContentsConfig.standardTutorial = false;
            ContentsConfig.battleTutorial = true;

            update_force(me.force);

            WarcloudApp.Main.Script.EnterBasecampStart();
            WarcloudApp.Main.Script.EnterBasecampComplete(basecampIndex);

            UT.CombatIssue combatIssue = new UT.CombatIssue();
            // The tutorial combat id depends on the player's side: us-tutorial when Util.IsUS() is
            // true, otherwise ger-tutorial. The id has to be a key of Mode.meta.combatTypes.
            string combatID = (!Util.IsUS()) ? "ger-tutorial" : "us-tutorial";
            JsonCombatType jct = Mode.meta.combatTypes[combatID];
            // A minimal combat record marked as in progress is enough to seed the combat issue
            // that the battlefield loader receives.
            JsonCombat jc = new JsonCombat();
            jc.id = jct.id;
            jc.status = "progress";
            combatIssue.Reset(jc);

            // The fade panel calls FirstLoginFadeOutCallback when it fades out. Its typing
            // component shows for 10 seconds with text for 8, over a black background, but the
            // show only starts after the battlefield has loaded.
            fade_title_panel fadePanel = Util.AddFadeTitlePanel(
                LangConf.GetText("fade_title_first_tutorial_combat"),
                FirstLoginFadeOutCallback);
            typing_title_panel typingPanel = fadePanel.GetComponent<typing_title_panel>();
            typingPanel.showTime = 10f;
            typingPanel.textShowTime = 8f;
            fadePanel.ShowBlackBG(true);

            yield return Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(combatIssue));

            // The explosion plays with mute lifted, and mute is then switched on whatever it was
            // before. Sound stays quiet until FirstLoginFadeOutCallback unmutes it.
            SFXTable.SetMute(false, "FirstLogin");
            SFXTable.Play(SFX.EXPLOSION2);
            SFXTable.SetMute(true, "FirstLogin");

            fadePanel.StartShow();

            // Zeroes energy on the client-side force before the tutorial helper is initialised.
            Mode.me.force.energy.current = 0;

            TutorialHelper.instance.Init();
            
            yield return new WaitForSeconds(0.5f);

            // The second explosion respects the current mute state: the mute is lifted around the
            // sound and put back only if it was on.
            bool isMute = SFXTable.isMute;
            if (isMute) SFXTable.SetMute(false, "FirstLogin2");
            SFXTable.Play(SFX.EXPLOSION1);
            if (isMute) SFXTable.SetMute(true, "FirstLogin2");
        }

        /// <summary>
        /// Runs when the first-login fade panel finishes. If the guide dialog exists, it is
        /// anchored to the UI camera and shown; then sound is unmuted and an explosion plays.
        /// </summary>
        static void FirstLoginFadeOutCallback()
        {
            ObjectTag guideTag = ObjectTag.Find(ObjectType.Dialog, "guide");
            if (guideTag != null)
            {
                UIAnchor ua = guideTag.gameObject.GetComponent<UIAnchor>();
                if (ua != null) ua.uiCamera = WarcloudApp.UICam.uiCamera.camera;
                
                UIHelper.ShowByLayer(guideTag.gameObject, true);
            }

            SFXTable.SetMute(false, "FirstLoginFadeOut");
            SFXTable.Play(SFX.EXPLOSION2);
        }

        /// <summary>
        /// True while no load newer than the one holding basecampIndex has started. The rank
        /// displayers skip this call when they receive -1.
        /// </summary>
        public static bool IsSameBasecamp(int basecampIndex)
        {
            return sBasecampIndex == basecampIndex;
        }

        /// <summary>
        /// Builds the player's own basecamp from the Me response. The order matters: metadata must
        /// be loaded, and static control state and cached JSON are reset before any object is
        /// created. Buildings come before units, and decorations come last. After each yield the
        /// coroutine stops if a newer load began, so the popups and follow-ups below run only for
        /// the current basecamp.
        /// </summary>
        public static IEnumerator Complete_Me(Me me)
        {
            while (true)
            {
                if (Util.RPC.metadata_loaded) break;
                yield return null;
            }

            ExternalAPIModule.PreBillingProcess();

            int basecampIndex = ++sBasecampIndex;

            // Clears static building and unit control state and all cached WJson data before
            // rebuilding, so nothing from the previous basecamp carries over.
            BuildingControl.ResetStatic();
            UnitControl.ResetStatic();
            WJson.ResetAll();

            WarcloudApp.Main.Script.EnterBasecampStart();

            ContentsConfig.firstTutorialBattle = false;

            // Computes both tutorial flags here; the branch below lets the basic tutorial win when
            // both are set.
            ContentsConfig.basicTutorial = Tutorial.IsMatch("no_combat");
            ContentsConfig.standardTutorial = BasecampStandardTutorial.NeedTutorial();

            ContentsConfig.ResetOnBasecamp();

            // Marks any tutorial object from an earlier load and destroys it before a new one may
            // be added, so a new tutorial does not sit beside an old one.
            ObjectTag tutorialTag = ObjectTag.Find(ObjectType.Environment, "tutorial");
            if (tutorialTag != null)
            {
                tutorialTag.SetDestroy();
                UnityEngine.Object.Destroy(tutorialTag.gameObject);
            }

            if (ContentsConfig.basicTutorial)
            {
                GameObject tutorialPrefab = (GameObject)Resources.Load("Prefabs_UI/Tutorial");

                GameObject tutorial = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.Main.Script.gameObject, tutorialPrefab, "Tutorial");
                tutorial.AddComponent<BasecampTutorial>();
            }
            else if (ContentsConfig.standardTutorial)
            {
                GameObject tutorialPrefab = (GameObject)Resources.Load("Prefabs_UI/Tutorial");

                GameObject tutorial = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.Main.Script.gameObject, tutorialPrefab, "TutorialStandard");
                tutorial.AddComponent<BasecampStandardTutorial>();
            }

            // Fills the map and creates the covers, then opens a cover for each expansion the
            // force owns.
            Warcloud.Instance.FillMap(1);
            Util.CreateMapCovers();
            foreach (int expansion in me.force.expansions)
            {
                Util.OpenMapCover(expansion, false);
            }

            WarcloudApp.Main.Script.LoadBuildingAtlas();
            Util.ShowBasecampStyle();

            // HQLevel and BombBuildingLevel stay at 1 when no headquarter or bomb building is
            // found; the loop overwrites them from building levels.
            GameObject hq=null;
            GameObject ladderBuilding = null;

            Mode.Player.HQLevel = 1;
            Mode.Player.BombBuildingLevel = 1;

            foreach (JsonBuilding _bo in me.buildings.Values)
            {
                if ("Building" == _bo.kind)
                {
                    // The first pass keeps every non-decoration building plus roads and
                    // cemeteries; everything else is left for init_decoration_buildings.
                    if (_bo.category != "decoration"
                        || _bo.building_type.StartsWith("road")
                        || _bo.building_type.IndexOf("cemetery") >= 0)
                    {
                        GameObject bo = init_building(_bo);
                        if (bo != null)
                        {
                            BuildingControl bc = bo.GetComponent<BuildingControl>();
                            if (bc != null)
                            {
                                bc.Init();
                            }

                            // Category is matched by substring, so any category containing
                            // headquarter counts. If several match, the last one seen sets HQLevel
                            // and the focus target.
                            if (_bo.category.IndexOf("headquarter") >= 0)
                            {
                                hq = bo;
                                Mode.Player.HQLevel = _bo.level;
                            }

                            if (_bo.category.IndexOf("ladder") >= 0)
                            {
                                ladderBuilding = bo;
                            }
                        }
                    }
                }

                // The bomb level is read for every entry, of any kind, whose category is us-bomb
                // or ger-bomb.
                if (_bo.category == "us-bomb" || _bo.category == "ger-bomb")
                {
                    Mode.Player.BombBuildingLevel = _bo.level;
                }
            }

            // When the config asks for the ladder replay popup and a ladder building exists, the
            // camera focuses it and opens its tooltip; otherwise it focuses the headquarter if one
            // was built.
            if (ContentsConfig.popupLadderReplayUI && ladderBuilding != null)
            {
                Util.FocusBasecampObject(ladderBuilding, true);
                ladderBuilding.SendMessage("OnTooltipCommand", SendMessageOptions.DontRequireReceiver);
            }
            else if (hq != null)
            {
                Util.FocusBasecampObject(hq, true);
            }

            Util.RefreshAllTiles();

            yield return null;
            if (!IsSameBasecamp(basecampIndex))
                yield break;

            // The notice panel appears only outside both tutorials and when notice_panel asks for
            // it. The extra yield lets the dialog become active before the loop waits for it to
            // close.
            if (!ContentsConfig.basicTutorial && !ContentsConfig.standardTutorial && notice_panel.IsNeedPopup())
            {
                Util.AddNoticePanel();

                //띄어진후 닫혀지기를 기다린다
                yield return null;
                while (ObjectTag.IsActive(ObjectType.Dialog, "notice"))
                    yield return null;
            }
            
            if (!IsSameBasecamp(basecampIndex))
                yield break;
            
            // The loading panel fades only after the notice has closed or was skipped.
            WarcloudApp.Main.Script.FadeOutLoadingPanel();

            // Rebuilds the inventory from scratch: it is cleared, then each item goes through
            // update_inventory_item.
            Mode.Player.inventoryItems.Clear();
            foreach (JsonGameItem _gi in me.items.Values)
            {
                update_inventory_item(_gi);
            }

            update_force(me.force);

            yield return null;
            if (!IsSameBasecamp(basecampIndex))
                yield break;

            // A pending shop category, where -1 means none, is read, reset to -1 and then opened,
            // so it opens only once.
            if (ContentsValue.popupShopDialogCategory >= 0)
            {
                int category = ContentsValue.popupShopDialogCategory;
                ContentsValue.popupShopDialogCategory = -1;//INIT

                Util.PopupShopDialog(category);
            }

            // Refreshes each unit into the player's unit list before placement; PlaceUnitToCamp
            // then sends it to the inventory or the camp.
            foreach (JsonUnit _ju in me.units.Values)
            {
                Mode.Player.Units.Refresh(_ju);
                PlaceUnitToCamp(_ju, false);
            }
            View.ResetLoadForceFlag();

            UpdateBuildingTooltip();

            yield return null;
            if (!IsSameBasecamp(basecampIndex))
                yield break;

            // Queues completed but unrewarded missions; nothing is shown until an EventDisplayer
            // run drains the queue.
            foreach (JsonAchievement _ja in me.missions.Values)
            {
                if (_ja.is_completed && _ja.is_rewarded == false)
                {
                    UpdateAchievementQueue(_ja);
                }
            }

            // Only the first free-gift or vip-gift request is examined for the mystery box guide.
            // The flag clears on that request whether or not it came from an NPC.
            bool checkPopupMysteryBoxBonus = true;
            foreach (JsonAppRequest _rq in Mode.abs_me.apprequests.Values)
            {
                switch (_rq.category)
                {
                    case "add-neighbor": break;

                    case "free-gift":
                    case "vip-gift":
                        SFXTable.Play(SFX.NOTIFICATION);
                        
                        if (checkPopupMysteryBoxBonus)
                        {
                            checkPopupMysteryBoxBonus = false;
                            if (UIHelper.isNPC(_rq.user_id))
                            {
                                // 미스테리박스 보너스에 선물이 온경우 가이드로 알린다
                                if (_rq.data == "mystery-box" || _rq.data == "gift-box" || _rq.data == "red-box")
                                {
                                    string npc = NPCConfig.Instance.GetNPCName(_rq.user_id);
                                    string message = string.Format(LangConf.GetText("text_guide_daily_bonus_mystery_box"), npc);
                                    Util.AddGuidePanel(message, null);
                                }
                            }
                        }
                        break;

                    case "send-back-gift":
                        SFXTable.Play(SFX.NOTIFICATION);
                        break;

                    case "request-item": break;
                    case "help-combat": break;
                }
            }
            Support.AddSupports();

            View.PopupAttendanceCheckDialog();

            // Decorations are built after the popups above have been queued. Tiles are refreshed
            // and culling set up only once every building exists.
            yield return Util.StartCoroutine(init_decoration_buildings(basecampIndex));
            if (!IsSameBasecamp(basecampIndex)) yield break;

            Util.RefreshAllTiles();
            Util.InitTileCulling();

            // Completes basecamp entry with this load's index; the support display runs as its own
            // coroutine tied to the same index.
            WarcloudApp.Main.Script.EnterBasecampComplete(basecampIndex);
            Util.StartCoroutine(Support.CO_DisplaySupport(basecampIndex));

            // Rank events that event_handler stored while outside the basecamp are shown now; each
            // displayer clears its stored value itself.
            if (ContentsValue.rankChanged != null)
            {
                Util.StartCoroutine(RankChangedDisplayer(basecampIndex));
            }

            if (ContentsValue.rankChanging != null)
            {
                Util.StartCoroutine(RankChangingDisplayer(basecampIndex));
            }

            // A pending revenge target is offered only when it is not a neighbor. It is cleared
            // either way, so it is asked at most once.
            if (string.IsNullOrEmpty(ContentsValue.revengeEnemyID) == false)
            {
                if (UIHelper.IsNeighbor(ContentsValue.revengeEnemyID) == false)
                {
                    PVPHelper.AskRevenge(ContentsValue.revengeEnemyID, ContentsValue.revengeEnemyNickname);
                }

                ContentsValue.revengeEnemyID = string.Empty;
                ContentsValue.revengeEnemyNickname = string.Empty;
            }

            CheckAchievement();

            View.Advertise();

            #region ExpGoldEvent Advertise
            // IsLogin limits the exp/gold event advert to the first completed basecamp load while
            // the flag stays true.
            if(!ContentsConfig.IsLogin)
            {
                View.ExpGoldEventAdvertise();
                ContentsConfig.IsLogin = true;
            }
            #endregion
            
            if (DebugHelper.IsSendDump())
                DebugHelper.SendDump();

            if (Util.isShowGuestLevelLimitDialog())
            {
                Util.PopupReachLevelLimitAsGuest();
            }

            if (Util.isGuestLogin())
            {
                UIHelper.ShowConvertAccountDialog();
            }

            View.PopupPeriodicCash();

            EnmasseModule.CheckLoginAfter7Days();

            StatisticsHelper.FireEvent_DailyReward_Collect(me.account);

            AdvertiseHandler.CheckForcedViewCount();

            Combatmode.CheckMissGuide();
            
            // Starts the friend list request last and does not wait for it.
            Util.StartCoroutine(ExternalAPIModule.RequestFacebookFriends(false));
        }

        /// <summary>
        /// Returns false while any payload is in generated or confirmed status, otherwise true,
        /// including when there are no payloads at all.
        /// </summary>
        public static bool GooglePayloadChecked()
        {
            Me me = Mode.abs_me;
            List<JsonGooglePayload> loads = new List<JsonGooglePayload>();
            foreach (JsonGooglePayload load in me.google_payloads.Values)
            {
                if ("generated" == load.status)
                {
                    return false;
                }

                #region 잘 받은 보상 값이지만 잠시 뒤 "complete"가 와야한다!
                if ("confirmed" == load.status)
                {
                    return false;
                }
                #endregion
            }
            return true;
        }
        
        /// <summary>
        /// Loads a neighbor's basecamp through LoadBasecamp. update_neighbor runs from the
        /// callback, after buildings and units are in place and before decorations.
        /// </summary>
        public static IEnumerator Complete_Neighbor(GetNeighbor rcv)
        {
            yield return Util.StartCoroutine(LoadBasecamp(rcv.response.force, rcv.response.buildings, rcv.response.units, delegate()
            {
                update_neighbor(rcv.response.my_neighbor);
            }));
        }

        /// <summary>
        /// Loads an enemy basecamp for an invasion. The callback opens the invasion panel and, only
        /// when visitReason is invasion, shows one of five NPC lines.
        /// </summary>
        public static IEnumerator Complete_Invasion(LoadEnemy rcv, string visitReason)
        {
            yield return Util.StartCoroutine(LoadBasecamp(rcv.response.force, rcv.response.buildings, rcv.response.units, delegate()
            {
                update_pvp_invasion(rcv.response.force);
                if (visitReason == "invasion")
                {
                    int numbersOfSay = 5;
                    // Unity's integer Random.Range excludes the upper bound, so this gives 1 to 5;
                    // for example, 3 selects pvp_invasion_npc_say_3.
                    int randomRange = UnityEngine.Random.Range(1, numbersOfSay + 1);

                    string text_id = string.Format("pvp_invasion_npc_say_{0}", randomRange);

                    Util.AddGuideSayPanel(null, text_id, 3f);
                }
            }));
        }

        public delegate void LoadBasecampOnBasicComplete();

        /// <summary>
        /// Shared loader for basecamps other than the own one. It resets cached JSON, turns both
        /// tutorials off, refreshes positioned units and builds the first-pass buildings from the
        /// given arrays. It then invokes onBasicComplete and finishes with decorations. Every step
        /// after a yield is skipped if a newer load has started, and a null callback or null arrays
        /// are tolerated.
        /// </summary>
        public static IEnumerator LoadBasecamp(JsonForce _force, JsonBuilding[] _buildings, JsonUnit[] _units, LoadBasecampOnBasicComplete onBasicComplete)
        {
            int basecampIndex = ++sBasecampIndex;

            WJson.ResetAll();

            WarcloudApp.Main.Script.EnterBasecampStart();

            ContentsConfig.basicTutorial = false;
            ContentsConfig.standardTutorial = false;

            ContentsConfig.ResetOnBasecamp();

            yield return null;
            if (!IsSameBasecamp(basecampIndex))
                yield break;

            if (_units != null)
            {
                // Units with either coordinate unset are skipped, so only units that have a
                // position are refreshed here.
                foreach (JsonUnit _ju in _units)
                    if (_ju.x != null && _ju.y != null)
                        Mode.Player.Units.Refresh(_ju);
            }

            WarcloudApp.Main.Script.LoadBuildingAtlas();
            Util.ShowBasecampStyle();

            GameObject hq=null;
            Mode.Player.HQLevel = 1;
            Mode.Player.BombBuildingLevel = 1;

            if (_buildings != null)
            {
                foreach (JsonBuilding _bo in _buildings)
                {
                    if ("Building" == _bo.kind)
                    {
                        if (_bo.category != "decoration"
                            || _bo.building_type.StartsWith("road")
                            || _bo.building_type.IndexOf("cemetery") >= 0)
                        {
                            GameObject bo = init_building(_bo);
                            if (bo != null)
                            {
                                BuildingControl bc = bo.GetComponent<BuildingControl>();
                                if (bc != null)
                                {
                                    bc.Init();
                                }

                                if (_bo.category.IndexOf("headquarter") >= 0)
                                {
                                    Mode.Player.HQLevel = _bo.level;
                                    hq = bo;
                                }
                            }

                            if (_bo.category == "us-bomb" || _bo.category == "ger-bomb")
                            {
                                Mode.Player.BombBuildingLevel = _bo.level;
                            }
                        }
                    }
                }
            }

            // The camera focuses on the last headquarter built, if there is one.
            if (hq != null)
            {
                Util.FocusBasecampObject(hq, true);
            }

            Util.RefreshAllTiles();

            yield return null;
            if (!IsSameBasecamp(basecampIndex))
                yield break;
            WarcloudApp.Main.Script.FadeOutLoadingPanel();

            // Map covers follow Mode.me.force.expansions, as in Complete_Me.
            Warcloud.Instance.FillMap(1);
            Util.CreateMapCovers();
            foreach (int expansion in Mode.me.force.expansions)
            {
                Util.OpenMapCover(expansion, false);
            }

            // Through update_force, the passed force's unlocks are applied only when Mode.AtHome
            // holds (see update_unlocks); the dialogs are refreshed either way.
            update_force(_force);

            foreach (JsonUnit _ju in Mode.me.units.Values)
            {
                Mode.Player.Units.Refresh(_ju);
                PlaceUnitToCamp(_ju, false);
            }

            yield return null;
            if (!IsSameBasecamp(basecampIndex))
                yield break;

            // Callers hook their per-visit UI here. It runs after the first building pass and unit
            // placement and before decorations.
            if (onBasicComplete != null)
                onBasicComplete();

            yield return Util.StartCoroutine(init_decoration_buildings(basecampIndex));
            if (!IsSameBasecamp(basecampIndex))
                yield break;

            Util.RefreshAllTiles();
            Util.InitTileCulling();

            WarcloudApp.Main.Script.EnterBasecampComplete(basecampIndex);
        }

        /// <summary>
        /// Creates or recreates one building object from its JSON; kinds other than Building return
        /// null. An entry with the same id is removed first and its object destroyed, with failures
        /// only logged, so a reload replaces the building rather than duplicating it. If
        /// Util.CreateBuilding gives no object, the result is null; otherwise the new Building is
        /// registered, updated and positioned.
        /// </summary>
        public static GameObject init_building(JsonBuilding bo)
        {
            if ("Building" != bo.kind)
                return null;
            
            Building b = Mode.Player.Buildings.LDict.Get(bo.id);
            if (b != null)
            {
                if (DebugHelper.enableLog) Debug.LogWarning("Already exist building:" + bo.id);
                try
                {
                    Mode.Player.Buildings.LDict.Remove(bo.id);
                    if (b.gameObject != null) UnityEngine.Object.Destroy(b.gameObject);
                }
                catch (Exception e)
                {
                    if (DebugHelper.enableLog) Debug.LogWarning(e);
                }
            }

            BuildingType bt = BuildingTypes.Instance.LDict.Get(bo.building_type);
            Vector2 pos = Util.GetBuildingPos(bo);

            GameObject go = Util.CreateBuilding(bt, pos);

            if (null == go)
            {
                return null;
            }
            
            Building b2 = Mode.Player.Buildings.Add(bo, bt, go);
            
            b2.Update(bo);
            // A non-null construct_remain_time marks the building as still under construction. The
            // position update receives the opposite flag, and the extra building component is
            // added only once construction is done.
            bool building = null != bo.construct_remain_time;
            Util.UpdateBuildingPosStatus(b2, new Vector3(pos.x, pos.y, 0), bo.id, !building);

            if (false == building)
            {
                Util.AddBuildingComponent(go, bo);
            }

            return go;
        }

        public static void init_unit(JsonUnit _ju)
        {
            Mode.Player.Units.Refresh(_ju);
        }

        /// <summary>
        /// Applies the force's unlocks when both the force and its unlocks array exist, then
        /// refreshes all dialogs and the construct building. Any exception is swallowed and logged
        /// only when logging is on.
        /// </summary>
        public static void update_force(JsonForce _force)
        {
            try
            {
                if (_force != null && _force.unlocks != null)
                {
                    update_unlocks(_force.unlocks);
                }

                Util.RefreshAllDialogs();
                Util.RefreshConstructBuilding();
                
            }
            catch (Exception e)
            {
                if (DebugHelper.enableLog)
                    Debug.LogWarning(e);
            }
        }

        public static void update_force(JsonForce curForce, JsonForce newForce)
        {
        }

        /// <summary>
        /// The remaining shield time is cast to int. A positive value schedules a delayed
        /// notification with the formatted time, exactly zero raises the shield-off flag, and a
        /// negative value does nothing.
        /// </summary>
        public static void update_shield(JsonShield shield)
        {
            int remainTime = (int)shield.shield_remain_time;
            if (remainTime > 0)
            {
                string remainTimeText = Util.GetTimeString(remainTime);
                string notiTitle = LangConf.GetText("text_notification_pvp");
                string notiMsg = string.Format(LangConf.GetText("text_notification_pvp_shield_time"), remainTimeText);
                Util.StartCoroutine(CO_DelayNotification(notiTitle, notiMsg));
            }
            else if (remainTime == 0)
            {
                ContentsConfig.showPVPShieldOff = true;
            }

        }

        /// <summary>
        /// Waits one frame, then until the main app exists and is in the InGame phase, then until
        /// event popups are allowed. The notification is added only after all three hold.
        /// </summary>
        static IEnumerator CO_DelayNotification(string title, string desc)
        {
            yield return null;
            while (WarcloudApp.Main == null || WarcloudApp.Main.Script.phase != _Main.Phase.InGame)
                yield return null;
            while (!Util.IsEnableEventPopup())
                yield return null;

            Util.AddNotification(title, desc);
        }

        /// <summary>
        /// Marks unit and tactic types as unlocked, only while at home, so visiting another
        /// basecamp leaves local unlock state alone. GameItemType entries are skipped, and tactic
        /// types not found in TacticTypes are ignored.
        /// </summary>
        private static void update_unlocks(JsonGenericType[] _unlocks)
        {
            if (Mode.AtHome)
            {
                foreach (JsonGenericType _gt in _unlocks)
                {
                    if ("GameItemType" == _gt.kind)
                    {
                        continue;
                    }

                    if ("UnitType" == _gt.kind)
                    {
                        UnitType unitType = UnitTypes.Instance.LDict.Get(_gt.id);//json이 먼저 등록되어 있고, 로컬 메타를 찾아서 등록한다. init_unlocks() 참조
                        unitType.unlocked = true;
                    }
                    else if ("TacticType" == _gt.kind)
                    {
                        TacticType typeTactic = TacticTypes.Instance.GetById(_gt.id);
                        if (typeTactic != null)
                        {
                            typeTactic.unlocked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a unit update to the current player's unit; if the id is missing, an error is
        /// logged and nothing else happens.
        /// </summary>
        public static void update_unit(JsonUnit ju)
        {
            Unit unit = Mode.Player.Units.GetByID(ju.id);
            if (unit == null)
            {
                if (DebugHelper.enableLog) Debug.LogError("unit not found:" + ju.id);
                return;
            }
            
            unit.Update(ju);
        }

        /// <summary>
        /// Updates a unit of the own basecamp even while another is being viewed. Mode is switched
        /// to the own basecamp for the lookup and restored to the saved state on every path, before
        /// the update or the return. An empty unit list drops the update with a warning.
        /// </summary>
        public static void update_my_unit(JsonUnit ju)
        {
            Mode.STATE temp_state = Mode.State;
            Mode.SetMyBasecamp();

            if (Mode.Player.Units.Count == 0)
            {
                if (DebugHelper.enableLog) Debug.LogWarning("update Unit not found: maybe reload basecamp?");
                Mode.State = temp_state;
                
            }
            else
            {
                Unit unit = Mode.Player.Units.GetByID(ju.id);
                Mode.State = temp_state;

                if (unit == null)
                {
                    if (DebugHelper.enableLog) Debug.LogError("unit not found:" + ju.id);
                    return;
                }

                unit.Update(ju);
            }
        }

        /// <summary>
        /// Refreshes a building from JSON and syncs its construction timer: a remaining time resets
        /// the countdown, and none marks it complete. The id has to be registered in
        /// Mode.Player.Buildings.
        /// </summary>
        public static void update_building(JsonBuilding _jb)
        {
            Building building = Mode.Player.Buildings.LDict.Get(_jb.id);
            building.Update(_jb);
            BuildingControl bc = Util.GetBuildingControl(building.gameObject);
            if (null != bc && null != bc.constructStat)
            {
                if (null != _jb.construct_remain_time)
                    bc.constructStat.SetRemainTime((int)_jb.construct_remain_time);
                else
                    bc.constructStat.SetCompleteFlag();
            }
        }

        /// <summary>
        /// Passes a production state change to the building's control: instant finish, cancel,
        /// start with the JSON's current item, or finish. Any other state only updates the building
        /// data.
        /// </summary>
        public static void update_builditem(JsonBuilding _jb, Building.STATE _s)
        {
            Building building = Mode.Player.Buildings.LDict.Get(_jb.id);
            building.Update(_jb);
            BuildingControl bc = Util.GetBuildingControl(building.gameObject);

            if (_s == Building.STATE.INSTANT_FINISH)
                bc.InstantProduction();
            else if (_s == Building.STATE.BUILD_CANCEL)
                bc.CancelProduction();
            else if (_s == Building.STATE.BUILD_START)
                bc.StartProduction(_jb.current_item);
            else if (_s == Building.STATE.BUILD_FINISH)
                bc.EndProduction();
        }

        /// <summary>
        /// Keeps the inventory dictionary in step with one item. An existing GameItem entry takes
        /// the new count and is removed when the count is zero or below; for example, going from 3
        /// to 0 removes it. An id not yet present is added as a new GameItem with the count as
        /// received.
        /// </summary>
        public static void update_inventory_item(JsonGameItem _ji)
        {
            if (_ji == null)
                return;

            JsonGameItem gi;
            if (Mode.Player.inventoryItems.TryGetValue(_ji.id, out gi))
            {
                if ("GameItem" == gi.kind && gi.id == _ji.id)
                {
                    if (DebugHelper.enableLog)
                        Debug.Log("-- update --");

                    gi.count = _ji.count;
                    if (gi.count <= 0)
                        Mode.Player.inventoryItems.Remove(_ji.id);
                }
            }
            else
            {
                gi = new JsonGameItem();
                gi.id = _ji.id;
                gi.kind = "GameItem";
                gi.count = _ji.count;
                Mode.Player.inventoryItems.Add(gi.id, gi);
            }
        }

        /// <summary>
        /// Records a unit as an inventory entry keyed UNIT- plus its id, so unit 42 becomes
        /// UNIT-42, with count 1. An existing key changes nothing. A new entry makes the inventory
        /// button twinkle unless the mystery_box dialog is open.
        /// </summary>
        public static void update_inventory_unit(JsonUnit _ju, Unit _u)
        {
            if (DebugHelper.enableLog)
                Debug.Log(_ju);

            JsonGameItem gi;
            if (Mode.Player.inventoryItems.TryGetValue("UNIT-" + _ju.id, out gi))
            {
            }
            else
            {
                gi = new JsonGameItem();
                gi.id = "UNIT-" + _ju.id;
                gi.kind = "Unit";
                gi.count = 1;
                Mode.Player.inventoryItems.Add(gi.id, gi);

                if (!ObjectTag.IsActive(ObjectType.Dialog, "mystery_box"))
                {
                    Util.Twinkle(ObjectType.Button, "inventory");
                }
            }
        }

        /// <summary>
        /// Turns each combat history entry into a FightInfo and hands them to the battlefield in
        /// order. The sides are decided per entry, from the defenders when there is no attacker and
        /// from the attacker's battle unit otherwise. Fighters whose field unit cannot be resolved
        /// are left out with a warning.
        /// </summary>
        public static void update_battle_history(JsonCombatStatus _c, JsonCombatHistory[] _h)
        {
            WarcloudBattlefield script = WarcloudApp.BF.CoreScript;
            int index = 0;
            foreach (JsonCombatHistory frontHistory in _h)
            {
                FightInfo fi = new FightInfo();
                fi.combat_ = _c;

                // With no attacker, myTurn becomes true if any resolved defender is not an enemy
                // unit; the attacking side is then the other one.
                if (frontHistory.attacker == null)
                {
                    bool myTurn = false;
                    if (frontHistory.defenders != null && 0 < frontHistory.defenders.Length)
                    {
                        foreach (JsonCombatUnit ju in frontHistory.defenders)
                        {
                            Fighter f = new Fighter(ju);
                            if (f.FUnit != null)
                            {
                                fi.mDefenders.mFighters.Add(f);
                                if (ju.IsEnemyUnit == false)
                                    myTurn = true;
                            }
                            else
                            {
                                if (DebugHelper.enableLog) Debug.LogWarning("Fighter Unit FieldUnit NULL: key=" + ju.key);
                            }
                        }
                    }

                    if (frontHistory.obstacles != null && 0 < frontHistory.obstacles.Length)
                    {
                        foreach (JsonCombatObstacle ju in frontHistory.obstacles)
                        {
                            Fighter f = new Fighter(ju);
                            if (f.FUnit != null)
                            {
                                fi.mDefenders.mFighters.Add(f);
                            }
                            else
                            {
                                if (DebugHelper.enableLog) Debug.LogWarning("Fighter Obstacle FieldUnit NULL: key=" + ju.key);
                            }
                        }
                    }

                    // When one of my units defends, my side goes second and the defenders are
                    // marked as mine.
                    fi.MyUnitFirst_ = !myTurn;
                    fi.mAttackers.mIsMine = !myTurn;
                    fi.mDefenders.mIsMine = myTurn;
                }
                else
                {
                    // Player and NPC attackers count as my side; any other attacker is attacking
                    // my side.
                    BattleUnit bu = Mode.CurrentCombat.GetBattleUnit(frontHistory.attacker.key);
                    if (bu.jcvalue_.IsPlayerUnit || bu.jcvalue_.IsNpcUnit)
                    {
                        //ATK
                        fi.MyUnitFirst_ = true;
                        fi.mAttackers.mIsMine = true;
                        fi.mDefenders.mIsMine = false;

                        Fighter f = new Fighter(frontHistory.attacker);
                        if (f.FUnit != null)
                        {
                            fi.mAttackers.mFighters.Add(f);
                        }
                        else
                        {
                            if (DebugHelper.enableLog) Debug.LogWarning("Fighter Attacker FieldUnit NULL: key=" + frontHistory.attacker.key);
                        }

                        //DEF
                        if (frontHistory.defenders != null && 0 < frontHistory.defenders.Length)
                        {
                            foreach (JsonCombatUnit defUnit in frontHistory.defenders)
                            {
                                f = new Fighter(defUnit);
                                if (f.FUnit != null)
                                {
                                    fi.mDefenders.mFighters.Add(f);
                                }
                                else
                                {
                                    if (DebugHelper.enableLog) Debug.LogWarning("Fighter Defender NULL: key=" + defUnit.key);
                                }
                            }
                        }

                        if (frontHistory.obstacles != null && 0 < frontHistory.obstacles.Length)
                        {
                            foreach (JsonCombatObstacle ju in frontHistory.obstacles)
                            {
                                f = new Fighter(ju);
                                if (f.FUnit != null)
                                {
                                    fi.mDefenders.mFighters.Add(f);
                                }
                                else
                                {
                                    if (DebugHelper.enableLog) Debug.LogWarning("Fighter Obst FieldUnit NULL: key=" + ju.key);
                                }
                            }
                        }
                    }
                    else
                    {
                        //DEF
                        fi.MyUnitFirst_ = false;
                        fi.mAttackers.mIsMine = false;
                        fi.mDefenders.mIsMine = true;

                        Fighter f = new Fighter(frontHistory.attacker);
                        if (f.FUnit != null)
                        {
                            fi.mAttackers.mFighters.Add(f);
                        }
                        else
                        {
                            if (DebugHelper.enableLog) Debug.LogWarning("Fighter ATK NULL: key=" + frontHistory.attacker.key);
                        }

                        if (frontHistory.defenders != null && 0 < frontHistory.defenders.Length)
                        {
                            foreach (JsonCombatUnit defUnit in frontHistory.defenders)
                            {
                                f = new Fighter(defUnit);
                                if (f.FUnit != null)
                                {
                                    fi.mDefenders.mFighters.Add(f);
                                }
                                else
                                {
                                    if (DebugHelper.enableLog) Debug.LogWarning("Fighter DEF NULL: key=" + defUnit.key);
                                }
                            }
                        }

                        if (frontHistory.obstacles != null && 0 < frontHistory.obstacles.Length)
                        {
                            foreach (JsonCombatObstacle ju in frontHistory.obstacles)
                            {
                                f = new Fighter(ju);
                                if (f.FUnit != null)
                                {
                                    fi.mDefenders.mFighters.Add(f);
                                }
                                else
                                {
                                    if (DebugHelper.enableLog) Debug.LogWarning("Fighter OBS NULL: key=" + ju.key);
                                }
                            }
                        }
                    }
                }

                fi.border_ = frontHistory.battle_order;
                fi.history_ = frontHistory;
                fi.mForces = _c.forces;
                update_battle_events(fi);

                // Only the last entry ends the batch; with three entries, index reaches 3 on the
                // third.
                if ((++index) == _h.Length)
                    fi.EndOfMultiHistory_ = true;

                script.AddFightInfo(fi);
            }
        }

        /// <summary>
        /// Opens the invasion panel for the enemy force only during an invasion or a basecamp
        /// visit, and only when no social_attack dialog is open.
        /// </summary>
        public static void update_pvp_invasion(JsonForce enemy)
        {
            if (Mode.AtInvasion || Mode.IsVisitingBasecamp())
            {
                ObjectTag tobj = ObjectTag.Find(ObjectType.Dialog, "social_attack");
                if (tobj == null)
                {
                    GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.PVPInvasionPrefab, "pvp_invasion_panel");
                    pvp_invasion_panel pic = go.GetComponent<pvp_invasion_panel>();
                    pic.SetEnemyInfo(enemy);
                }
            }
        }

        public static void update_neighbor(JsonNeighbor jn)
        {
            update_neighbor(jn, false);
        }

        /// <summary>
        /// Stores the neighbor JSON and then, unless quickHelp is set, shows or updates the attack
        /// or help panel with the neighbor's energy as the count. An existing panel only gets its
        /// count changed, while a new one also receives the neighbor info. At the own basecamp no
        /// panel is shown.
        /// </summary>
        public static void update_neighbor(JsonNeighbor jn, bool quickHelp)
        {
            Mode.UpdateJsonNeighbor(jn);

            if (!quickHelp)
            {
                int attackCount = jn.energy;

                if (Mode.IsEnemyNeighbor())
                {
                    ObjectTag obj = ObjectTag.Find(ObjectType.Dialog, "social_attack");
                    if (obj != null)
                    {
                        GameObject go = obj.gameObject;
                        social_attack_panel sap = go.GetComponent<social_attack_panel>();
                        sap.ChangeAttackCount(attackCount);
                    }
                    else
                    {
                        GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.SocialAttackPrefab, "social_attack_panel");
                        social_attack_panel sap = go.GetComponent<social_attack_panel>();
                        sap.SetFriendInfo(jn);
                        sap.SetAttackCount(attackCount);
                    }
                }
                else if (!Mode.IsMine())
                {
                    ObjectTag obj = ObjectTag.Find(ObjectType.Dialog, "social_help");
                    if (obj != null)
                    {
                        GameObject go = obj.gameObject;
                        social_help_panel shp = go.GetComponent<social_help_panel>();
                        shp.ChangeHelpCount(attackCount);
                    }
                    else
                    {
                        GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.SocialHelpPrefab, "social_help_panel");
                        social_help_panel shp = go.GetComponent<social_help_panel>();
                        shp.SetFriendInfo(jn);
                        shp.SetHelpCount(attackCount);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts a history entry's events into the FightInfo lists by type string, casting the data
        /// to the matching event class. update-buff and remove-buff also use JsonEventApplyBuff,
        /// and unknown types are ignored.
        /// </summary>
        static void update_battle_events(FightInfo _info)
        {
            foreach (JsonEvent je in _info.history_.events)
            {
                if (je.type == "unit-levelup")
                {
                    _info.events_.unitlevelup_events_.Add((JsonEventUnitLevelUp)je.data);
                }
                else if (je.type == "apply-buff")
                {
                    _info.events_.applybuff_events_.Add((JsonEventApplyBuff)je.data);
                }
                else if (je.type == "update-buff")
                {
                    _info.events_.updatebuff_events_.Add((JsonEventApplyBuff)je.data);
                }
                else if (je.type == "remove-buff")
                {
                    _info.events_.removebuff_events_.Add((JsonEventApplyBuff)je.data);
                }
                else if (je.type == "kill-reward")
                {
                    _info.events_.killreward_events_.Add((JsonEventKillReward)je.data);
                }
            }
        }

        /// <summary>
        /// Adds each reward field into the locally held force as it is, so a zero field leaves that
        /// value unchanged.
        /// </summary>
        public static void update_reward_fake_to_force(JsonRewardType r)
        {
            JsonForce f = Mode.abs_me.force;
            f.exp = f.exp + r.exp;
            f.fame = f.fame + r.fame;
            f.coin = f.coin + r.coin;
            f.cash = f.cash + r.cash;
            f.energy.current = f.energy.current + r.energy;
            f.supply = f.supply + r.supply;
            f.fuel = f.fuel + r.fuel;
        }

        public static void update_reward(JsonRewardType d, GameObject go = null)
        {
            update_reward(d, go, RewardApply.Normal);
        }

        /// <summary>
        /// Shows each reward resource whose amount is positive and passes the apply mode along.
        /// Zero, negative or null rewards show nothing; for example, exp 10 with coin 0 shows only
        /// exp.
        /// </summary>
        public static void update_reward(JsonRewardType d, GameObject go, RewardApply applyToHUD)
        {
            if (d == null)
                return;

            if (0 < d.exp)
                Util.DisplayReward("exp", go, d.exp, applyToHUD);
            if (0 < d.energy)
                Util.DisplayReward("energy", go, d.energy, applyToHUD);
            if (0 < d.cash)
                Util.DisplayReward("cash", go, d.cash, applyToHUD);
            if (0 < d.supply)
                Util.DisplayReward("supply", go, d.supply, applyToHUD);
            if (0 < d.fuel)
                Util.DisplayReward("fuel", go, d.fuel, applyToHUD);
            if (0 < d.coin)
                Util.DisplayReward("coin", go, d.coin, applyToHUD);
            if (0 < d.fame)
                Util.DisplayReward("fame", go, d.fame, applyToHUD);

        }

        /// <summary>
        /// Handles one pushed event after waiting a frame, choosing a branch by type string. remove
        /// and update change local data, while levelup and mission-completed feed the event queues.
        /// Reward events start CommonRewardDisplayer, rank events are stored for later display, and
        /// notices and charges show messages. Unknown types do nothing.
        /// </summary>
        public static IEnumerator event_handler(string _type, object _obj)
        {
            yield return null;

            #region remove

            if ("remove" == _type)
            {
                if (_obj is JsonInvasion)
                {
                }
                else if (_obj is JsonGameItem)
                {
                    JsonGameItem gi = (JsonGameItem)_obj;
                    if (Mode.Player.inventoryItems.ContainsKey(gi.id))
                        Mode.Player.inventoryItems.Remove(gi.id);
                }
                else if (_obj is JsonBuilding)
                {
                    JsonBuilding jb = (JsonBuilding)_obj;

                    // A removed building is located from its JSON and torn down through
                    // DestroyByMix; a missing object or control means nothing happens.
                    GameObject go = TagUtil.FindBuilding(jb);
                    if (go != null)
                    {
                        BuildingControl bc = Util.GetBuildingControl(go);
                        if (bc != null)
                        {
                            bc.DestroyByMix();
                        }
                    }
                }
            }

            #endregion

            #region update

            else if ("update" == _type)
            {
                // The update branches compare exact runtime types, so a subclass of these JSON
                // types would match none of them.
                if (_obj.GetType() == typeof(JsonUnit))
                {
                    JsonUnit ev = (JsonUnit)_obj;

                    Unit existUnit = Mode.Player.Units.GetByID(ev.id);
                    // The hp is read before Refresh overwrites the unit, so a unit that was at 0
                    // hp and comes back can be detected as revived.
                    bool wasDead = existUnit != null && existUnit.jvalue_.hp == 0;
                    bool alreadyExists = (existUnit != null);

                    Mode.Player.Units.Refresh(ev);

                    if (alreadyExists == false || Util.IsInventoryUnit(ev))
                    {
                        // 유닛이 새로 생겼거나 인벤토리최대 이하의 보유중 유닛인 경우 유닛을 기지에 배치함
                        PlaceUnitToCamp(ev, true);
                    }
                    else
                    {
                        // A known unit that is not an inventory unit stays where it is; only a
                        // revive triggers OnReviveUnit on its control.
                        if (wasDead)
                        {
                            //부활한 상황
                            GameObject unitObj = TagUtil.FindUnit(ev.id);
                            UnitControl uc = Util.GetUnitControl(unitObj);
                            if (uc != null)
                            {
                                uc.OnReviveUnit();
                            }
                        }
                    }
                }
                else if (_obj.GetType() == typeof(JsonGameItem))
                {
                    JsonGameItem ev = (JsonGameItem)_obj;
                    update_inventory_item(ev);
                }
                else if (_obj.GetType() == typeof(JsonBuilding))
                {
                }
                else if (_obj.GetType() == typeof(JsonAchievement))
                {
                }
                else if (_obj.GetType() == typeof(JsonShield))
                {
                    JsonShield ev = (JsonShield)_obj;
                    update_shield(ev);
                }
            }

            #endregion

            #region unit-levelup

            else if ("unit-levelup" == _type)
            {
                yield break;
            }

            #endregion

            #region force-levelup

            else if ("levelup" == _type)
            {
                // Queues the level-up by level, then requests a display run. If a run is already
                // active the request returns at once, and the entry stays queued.
                UpdateLevelUpQueue((JsonEventLevelUp)_obj);
                Util.StartCoroutine(EventDisplayer());
            }

            #endregion

            #region fame-levelup

            else if ("fame-levelup" == _type)
            {
                JsonEventFameLevelUp ev = (JsonEventFameLevelUp)_obj;
                string title = string.Format(LangConf.GetText("text_fame_levelup_title"), ev.level);
                string desc = LangConf.GetText("text_fame_levelup_desc");
                // 전술 보상
                ev.reward = Net.AddFameLevelUpUnlocks(ev.level, ev.reward);

                // The reward dialog waits until the player is in the basecamp and a popup slot is
                // free; the tactic unlocks for this fame level were appended first, so they appear
                // in the dialog.
                Util.StartCoroutine(CommonRewardDisplayer(title, desc, ev.reward, null));
            }

            #endregion

            #region neighbor-first-visit-reward

            else if ("neighbor-first-visit-reward" == _type)
            {
                JsonEventNeighborFirstVisitReward ev = (JsonEventNeighborFirstVisitReward)_obj;
                string title = LangConf.GetText("text_neighbor_first_visit_reward");
                string desc = LangConf.GetText("text_neighbor_first_visit_reward_desc");

                Util.StartCoroutine(CommonRewardDisplayer(title, desc, ev.reward, null));
            }

            #endregion

            #region neighbor-support-reward

            else if ("neighbor-support-reward" == _type)
            {
                JsonEventNeighborSupportReward ev = (JsonEventNeighborSupportReward)_obj;
                // The title reads as support when Mode.nationality equals
                // Mode.me.force.nationality, and as attack otherwise. The OK callback may offer to
                // send a support message.
                bool isAlly = (Mode.nationality == Mode.me.force.nationality);
                string title = LangConf.GetText(isAlly ? "text_neighbor_support_reward" : "text_neighbor_attack_reward");
                string desc = LangConf.GetText("text_neighbor_support_reward_desc");

                Util.StartCoroutine(CommonRewardDisplayer(title, desc, ev.reward, CheckAndSendSupportedMessage));
            }

            #endregion

            #region mission-completed

            else if ("mission-completed" == _type)
            {
                JsonEventMissionCompleted ev = (JsonEventMissionCompleted)_obj;
                JsonAchievement ja;
                // An id missing from Mode.me.missions is ignored. A found mission is marked
                // completed, queued and its arrow hidden, and it is displayed only when the
                // battlefield core script exists.
                if (Mode.me.missions.TryGetValue(ev.id, out ja))
                {
                    ja.is_completed = true;
                    UpdateAchievementQueue(ja);
                    Util.HideMissionArrow(ja);
                    if (null != WarcloudApp.BC.CoreScript)
                    {
                        Util.StartCoroutine(EventDisplayer());
                    }
                }
            }

            #endregion

            #region drop-weapon

            else if ("drop-weapon" == _type)
            {
                JsonEventDropWeapon ev = (JsonEventDropWeapon)_obj;
                // Shows the dropped weapon as a reward with amount 0 and no anchor object.
                Util.DisplayReward(ev.weapon, null, 0);
            }

            #endregion

            #region apply-buff

            else if ("apply-buff" == _type)
            {
                yield break;
            }

            #endregion

            #region rank-changed

            else if ("rank-changed" == _type)
            {
                // Stores the event so Complete_Me can show it later. It is shown now only at the
                // basecamp in game, with -1 to skip the stale-load check.
                JsonEventRankChanged ev = (JsonEventRankChanged)_obj;
                ContentsValue.rankChanged = ev;
                if (WarcloudApp.Main != null)
                {
                    if (WarcloudApp.Main.Script.isBasecamp && WarcloudApp.Main.Script.phase == _Main.Phase.InGame)
                    {
                        Util.StartCoroutine(RankChangedDisplayer(-1));
                    }
                }
            }

            #endregion

            #region rank-changing

            else if ("rank-changing" == _type)
            {
                JsonEventRankChanging ev = (JsonEventRankChanging)_obj;
                ContentsValue.rankChanging = ev;
                if (WarcloudApp.Main != null)
                {
                    if (WarcloudApp.Main.Script.isBasecamp && WarcloudApp.Main.Script.phase == _Main.Phase.InGame)
                    {
                        Util.StartCoroutine(RankChangingDisplayer(-1));
                    }
                }
            }

            #endregion
            
            #region ingame-notice

            else if ("in-game-notice" == _type)
            {
                // Notice ids already in receivedNotifications are dropped; when that collection is
                // null, every notice is shown.
                JsonEventInGameNotice notice = _obj as JsonEventInGameNotice;
                if (ContentsValue.receivedNotifications != null)
                {
                    if (ContentsValue.receivedNotifications.Contains(notice.id))
                    {
                        // 이미 처리한 이벤트
                        yield break;
                    }
                    ContentsValue.receivedNotifications.Add(notice.id);
                }

                Util.AddScrollNotice(notice.notice);
            }

            #endregion

            #region Play168Charge

            else if ("Play168Charge" == _type)
            {
                // Sums the amounts as integers, logging and skipping any that fail to parse, so
                // 100, x and 50 give 150. The message box appears only for a positive total.
                JsonPlay168Charge ev = _obj as JsonPlay168Charge;

                int cash = 0;

                if (ev.amounts != null && ev.amounts.Length > 0)
                {
                    for (int i = 0; i < ev.amounts.Length; i++)
                    {
                        try
                        {
                            cash += int.Parse(ev.amounts[i]);
                        }
                        catch (Exception ex)
                        {
                            Debug.LogError(ex.ToString());
                        }
                    }
                }

                if (cash > 0)
                {
                    Util.StartCoroutine(_modal_cash_charge_Anchor.ShowWebBillingMessageBox(cash));
                }
            }

            #endregion
        }

        /// <summary>
        /// A neighbor can receive a message only if it is not an NPC, has friend info, has not
        /// blocked messages, and the account's msg_limit is above zero. Any failed check returns
        /// false.
        /// </summary>
        public static bool CheckNeighborCanReceiveKakaoMessage(JsonNeighbor jn)
        {
            if (jn == null || jn.is_npc == true)
                return false;
            
            ExternalFriendInfo friend = ExternalAPIModule.GetFriendInfo(jn.id);

            if (friend == null)
                return false;

            if (friend.mJsonFriend != null &&
                friend.mJsonFriend.message_blocked)
                return false;

            if (Mode.abs_me.account.kakao.msg_limit <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Offers to message the current neighbor after support, only when it can receive one and
        /// has the viewer's nationality; for any other nationality the ids stay empty and no dialog
        /// opens. Accepting sends the external nickname, or the force nickname when there is no
        /// external user, followed by the localized text.
        /// </summary>
        public static void CheckAndSendSupportedMessage()
        {
            bool bCanSend = CheckNeighborCanReceiveKakaoMessage(Mode.JNeighbor);
            
            if (bCanSend == false)
            {
                return;
            }

            string myName;
            if (ExternalAPIModule.mExtUser != null)
            {
                myName = ExternalAPIModule.mExtUser.nickname;
            }
            else
            {
                myName = Mode.me.force.nickname;
            }


            string awareMsgID = string.Empty;
            string sendMsgID = string.Empty;
            if (Mode.JNeighbor.nationality.CompareTo(Mode.nationality) == 0)
            {
                awareMsgID = "text_facebook_support_aware_message";
                sendMsgID = "text_kakaotalk_friend_support_message";
            }

            if (string.IsNullOrEmpty(awareMsgID) == false)
            {

                View.Modal.ShowSimpleAsk(awareMsgID, "img_main_icon_social", "kakaotalk"
                    , () =>
                    {
                        SendKakaoMessageAndCounting(Mode.JNeighbor.id, myName + " " + LangConf.GetText(sendMsgID), "sendhelprequest");
                    }
                    , delegate ()
                    {

                        return;
                    }
                    );

            }
        }

        /// <summary>
        /// Sends the message through FBHelper to a registered friend that has a Facebook id, then
        /// reports it with a msg request whose success handler only logs the updated limits.
        /// Without such a friend, a confirm dialog explains the problem and no request is made.
        /// </summary>
        public static void SendKakaoMessageAndCounting(string NeighborID, string Message, string share_key)
        {
            ExternalFriendInfo friend = ExternalAPIModule.GetRegisteredFriend(NeighborID);
            if (friend == null || friend.mJsonFriend == null || string.IsNullOrEmpty(friend.mJsonFriend.facebook_id))
            {
                View.Modal.ShowSimpleConfirm("text_cannot_send_help_request_to_not_fb_user",null);
                return;
            }

            Dictionary<string, string>options = new Dictionary<string, string>();
            options.Add("message", Message);
            options.Add("fbid", friend.mJsonFriend.facebook_id);
            options.Add("target", friend.nickname);

            FBHelper.SendFacebookMessageToFriend(share_key, options);

            SendKakaoMsg m1 = new SendKakaoMsg("msg");

            Util.RPC_Send(m1, new RPCHandlers((req, client) =>
            {
                SendKakaoMsg reqUnit = (SendKakaoMsg)req;

                Debug.Log("=== account.kakao_msg_limit : " + Mode.abs_me.account.kakao.msg_limit);
                Debug.Log("=== msg : " + reqUnit.response.account.kakao.msg_limit + " , story : " + reqUnit.response.account.kakao.story_limit);
            },
                (req, client) =>
                {
                }
            ));
        }

        /// <summary>
        /// Reports a story post to the server; the response is only logged.
        /// </summary>
        public static void SendKakaoStoryCounting()
        {
            SendKakaoMsg m2 = new SendKakaoMsg("story");
            Util.RPC_Send(m2, new RPCHandlers((req, client) =>
            {
                
                SendKakaoMsg reqUnit = (SendKakaoMsg)req;

                Debug.Log("=== msg : " + reqUnit.response.account.kakao.msg_limit + " , story : " + reqUnit.response.account.kakao.story_limit);
            },
                (req, client) =>
                {
                }
            ));
        }

        /// <summary>
        /// Reports a share with type share; both handlers are empty.
        /// </summary>
        public static void SendFBShare()
        {
            SendKakaoMsg m1 = new SendKakaoMsg("share");
            Util.RPC_Send(m1, new RPCHandlers((req, client) =>
            {
            },
                (req, client) =>
                {
                }
            ));
        }

        /// <summary>
        /// Copies any existing items, appends one energy-100% GameItemType item, and returns the
        /// same reward object changed in place.
        /// </summary>
        public static JsonRewardType AddFameLevelUpItems(int fameLevel, JsonRewardType reward)
        {
            List<JsonGenericItem> addedItems = reward.items != null ? new List<JsonGenericItem>(reward.items) : new List<JsonGenericItem>();
            //타입 에너지 아이템. 개수 100
            JsonGenericItem item = new JsonGenericItem();
            item.id = "energy-100%";
            item.kind = "GameItemType";
            item.count = 1;

            addedItems.Add(item);

            reward.items = addedItems.ToArray();

            return reward;
        }

        /// <summary>
        /// 레벨업으로 획득한 나뭇잎(TacticType) 추가하기
        /// </summary>
        public static JsonRewardType AddFameLevelUpUnlocks(int fameLevel, JsonRewardType reward)
        {
            // Copies the existing unlocks, then appends every tactic type whose unlock fame level
            // equals fameLevel as a TacticType entry; level 5 adds all tactics unlocked at fame
            // level 5. The reward is changed in place and returned.
            List<JsonGenericType> addedUnlocks = reward.unlocks != null ? new List<JsonGenericType>(reward.unlocks) : new List<JsonGenericType>();

            foreach (JsonTacticType ttc in Mode.meta.tacticTypes.Values)
            {
                if (ttc.unlock_cost != null && fameLevel == ttc.unlock_cost.fame_level)
                {
                    JsonGenericType gt = new JsonGenericType();
                    gt.id = ttc.id;
                    gt.kind = "TacticType";
                    addedUnlocks.Add(gt);
                }
            }
            reward.unlocks = addedUnlocks.ToArray();
            return reward;
        }

        #region 시작
        
        /// <summary>
        /// Clears the running flag on scene change, so the displayer loops break at their next
        /// check and a new EventDisplayer can start.
        /// </summary>
        public static void InitializeEventDisplayFlagForSceneChange()
        {
            EventDisplayerEnabled = false;
        }

        /// <summary>
        /// Shows queued events in a fixed order, achievements first and then level-ups, each
        /// waiting for its dialogs to close. The flag allows one run at a time: calls made during a
        /// run return immediately.
        /// </summary>
        public static IEnumerator EventDisplayer()
        {
            if (EventDisplayerEnabled)
                yield break;

            EventDisplayerEnabled = true;

            if (DebugHelper.enableLog) Debug.Log("======================== Event Displayer Start ======================");

            yield return null;

            yield return Util.StartCoroutine(AchievementDisplayer());

            yield return null;

            yield return Util.StartCoroutine(LevelUpDisplayer());

            yield return null;

            EventDisplayerEnabled = false;
            if (DebugHelper.enableLog) Debug.Log("======================== Event Displayer Finish ======================");
        }

        /// <summary>
        /// Empties both queues in place; the lists stay allocated, and dialogs that hold references
        /// to them see them empty.
        /// </summary>
        public static void ClearStaticQueue()
        {
            if (AchievementQueue_ != null)
                AchievementQueue_.Clear();

            if (LevelUpQueue_ != null)
                LevelUpQueue_.Clear();
        }
        #endregion

        #region 업적 완료
        /// <summary>
        /// Adds a mission to the queue once per id. A mission whose type has any condition with arg
        /// hidden is never queued, while a type missing from metadata does not block queueing.
        /// </summary>
        public static void UpdateAchievementQueue(JsonAchievement _ja)
        {
            if (AchievementQueue_ == null)
            {
                AchievementQueue_ = new List<JsonAchievement>();
            }

            foreach (JsonAchievement _ja2 in AchievementQueue_)
            {
                if (_ja2.id == _ja.id)
                    return;
            }

            JsonAchievementType jatc;
            if (Mode.meta.achievementTypes.TryGetValue(_ja.achievement_type, out jatc))
            {
                foreach (JsonAchievementConditionType jc in jatc.conditions)
                {
                    if("hidden" == jc.arg)
                        return;
                }
            }
            AchievementQueue_.Add(_ja);
        }

        /// <summary>
        /// Opens the mission dialog once missions are queued, popups are allowed and the basecamp
        /// controller exists. It then polls every 0.3 seconds, asking the inactive dialog to show
        /// the next entry and waiting while it is active. The loop ends when the shared queue is
        /// empty or the displayer flag clears, and the dialog object is destroyed either way.
        /// </summary>
        private static IEnumerator AchievementDisplayer()
        {
            if (DebugHelper.enableLog) Debug.Log("======================== 1 ======================");

            yield return null;

            if (AchievementQueue_ == null)
                yield break;

            if (AchievementQueue_.Count <= 0)
                yield break;

            while (!Util.IsEnableEventPopup())
                yield return null;

            if (WarcloudApp.BC == null)
                yield break;

            #region modal new way
            GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.MissionCompleteDialogPrefab, "MissionCompleteDialog");
            _modal_order_complete_Anchor comp_complete = go.GetComponent<_modal_order_complete_Anchor>();
            comp_complete.Ref_AchievementQueue = AchievementQueue_;

            while (0 < AchievementQueue_.Count)
            {
                yield return new WaitForSeconds(0.3f);

                try
                {
                    if (!comp_complete.gameObject.activeInHierarchy)
                    {
                        comp_complete.RefreshAchievement();
                    }
                }
                catch (Exception e)
                {
                    if (DebugHelper.enableLog) Debug.LogWarning(e);
                }

                // An exception while reading the dialog state ends the wait instead of escaping
                // the coroutine.
                bool waiting = true;
                while (waiting)
                {
                    try
                    {
                        waiting = comp_complete.gameObject.activeInHierarchy;
                    }
                    catch (Exception e)
                    {
                        if (DebugHelper.enableLog) Debug.LogWarning(e);
                        waiting = false;
                    }
                    yield return new WaitForSeconds(0.3f);
                    if (!EventDisplayerEnabled)
                    {
                        break;
                    }
                }
                if (!EventDisplayerEnabled)
                {
                    break;
                }
            }

            try
            {
                UnityEngine.Object.Destroy(go);
            }
            catch (Exception e)
            {
                if (DebugHelper.enableLog) Debug.LogWarning(e);
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// For the mission whose id matches flurry_mission, opens the agreement popup with a chance
        /// of ratio_popup_flurry_event_dialog percent. Random.Range(0, 100) gives 0 to 99, so a
        /// ratio of 30 succeeds for 30 of the 100 values.
        /// </summary>
        public static void CheckAchievement()
        {
            foreach (JsonAchievement jc in Mode.abs_me.missions.Values)
            {
                if (jc.id == _dialog_order_dialog_Anchor.flurry_mission
                    && UnityEngine.Random.Range(0, 100) < ContentsConfig.ratio_popup_flurry_event_dialog)
                {
                    Util.PopupFlurryAgrement(true);
                    break;
                }
            }
        }


        #region User Level UP

        /// <summary>
        /// Queues a level-up once per level; a second event for the same level is dropped.
        /// </summary>
        private static void UpdateLevelUpQueue(JsonEventLevelUp _jlu)
        {
            if (LevelUpQueue_ == null)
            {
                LevelUpQueue_ = new List<JsonEventLevelUp>();
            }

            foreach (JsonEventLevelUp _ja2 in LevelUpQueue_)
            {
                if (_ja2.level == _jlu.level)
                    return;
            }

            LevelUpQueue_.Add(_jlu);
        }


        /// <summary>
        /// Shows level-ups with the same polling scheme as AchievementDisplayer, opening the first
        /// entry through View.Modal and sharing the queue with the dialog. After each dialog
        /// closes, the level it showed goes to Combatmode.ModeOpenDisplayer, which is awaited
        /// before the next round. When the loop ends, the guest level limit dialog is offered if it
        /// applies.
        /// </summary>
        private static IEnumerator LevelUpDisplayer()
        {
            if (DebugHelper.enableLog) Debug.Log("======================== 2 ======================");

            yield return null;

            if (LevelUpQueue_ == null)
                yield break;

            if (LevelUpQueue_.Count <= 0)
                yield break;

            while (!Util.IsEnableEventPopup())
                yield return null;

            // Checks the queue again after waiting for popups, since it may have been cleared in
            // the meantime.
            if (LevelUpQueue_.Count == 0)
                yield break;

            JsonEventLevelUp jlu_first = LevelUpQueue_[0];
            _modal_user_levelup_Anchor comp_levelup = View.Modal.ShowUserLevelUp(jlu_first);
            if (comp_levelup == null)
                yield break;

            comp_levelup.LevelUpQueue_ = LevelUpQueue_;

            while (0 < LevelUpQueue_.Count)
            {
                yield return new WaitForSeconds(0.3f);

                try
                {
                    if (!comp_levelup.gameObject.activeInHierarchy)
                    {
                        if (LevelUpQueue_.Count > 0)
                        {
                            comp_levelup.RefreshUserLevelUP();
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    if (DebugHelper.enableLog) Debug.LogWarning(e);
                }

                // Reads the level before waiting, so the value refers to the dialog being shown.
                int disp_level = comp_levelup.LevelUpQueue_[0].level;

                bool waiting = true;
                while (waiting)
                {
                    try
                    {
                        waiting = comp_levelup.gameObject.activeInHierarchy;
                    }
                    catch (Exception e)
                    {
                        if (DebugHelper.enableLog) Debug.LogWarning(e);
                        waiting = false;
                    }
                    yield return new WaitForSeconds(0.3f);
                    if (!EventDisplayerEnabled)
                    {
                        break;
                    }
                }

                if (!EventDisplayerEnabled)
                {
                    break;
                }

                yield return Util.StartCoroutine(Combatmode.ModeOpenDisplayer(disp_level));
            }

            if (Util.isShowGuestLevelLimitDialog())
            {
                Util.PopupReachLevelLimitAsGuest();
            }
        }

        #endregion

        /// <summary>
        /// After one frame, queues start-of-session notifications for the own basecamp. They cover
        /// an ongoing combat or total war, a ladder rating change, the first-purchase double cash
        /// offer, and the current VIP status at most once per day.
        /// </summary>
        public static IEnumerator NotificationDisplayer()
        {
            yield return null;
            if (Mode.IsMine())
            {
                UT.CombatIssue combatIssue = Util.CheckCombatsUnderway();
                if (combatIssue != null)
                {
                    JsonCombatType jct = OperationHelper.GetCombatType(combatIssue.JCombatType.id);
                    if (jct != null)
                    {
                        string title = LangConf.GetText("text_combat_underway_title");
                        string combatName = jct.name;

                        if (jct.isTotalWar)
                        {
                            combatName = LangConf.GetText("ButtonDefenseMode");
                        }
                        else if (jct.isSecretWeapon)
                        {
                            combatName = LangConf.GetText("operation_map_btn_boss");
                        }

                        // Names of 28 characters or more keep their first 25 plus three dots, 28
                        // in all; a 27-character name stays whole.
                        string cutName = combatName.Length >= 28 ? combatName.Substring(0, 25) + "..." : combatName;
                        string desc = string.Format(LangConf.GetText("text_combat_underway_desc"), cutName);
                        Util.AddNotification(title, desc);
                    }
                }
                else
                {
                    JsonTotalWar jtw = DefenseHelper.getTotalWarInProgress();
                    if (jtw != null)
                    {
                        string title = LangConf.GetText("text_combat_underway_title");
                        string combatName = LangConf.GetText("ButtonDefenseMode");
                        string cutName = combatName.Length >= 28 ? combatName.Substring(0, 25) + "..." : combatName;
                        string desc = string.Format(LangConf.GetText("text_combat_underway_desc"), cutName);
                        Util.AddNotification(title, desc);
                    }
                }

                if (Mode.abs_me.rating != null)
                {
                    if (Mode.abs_me.rating.isChanging)
                    {
                        string title = LangConf.GetText("text_ladder");
                        string desc = LangConf.GetText("text_ladder_rating_changing_" + Mode.abs_me.rating.status);

                        Util.AddNotification(title, desc);
                    }
                }

                if (Mode.abs_me.force != null)
                {
                    // The first-charge notice needs no purchase so far, the first_charge_double
                    // server config on (default off), and neither market flag set.
                    if (Util.IsFirstCharged() == false && Util_ServerValue.IsEnableConfig("first_charge_double", false))
                    {
                        if (!ContentsConfig.use_app01_market && !ContentsConfig.use_pubgame_market)
                        {
                            string title = LangConf.GetText("text_notification");
                            string desc = LangConf.GetText("text_notify_first_purchase_double_cash");
                            Util.AddNotification(title, desc);
                        }
                    }
                }

                JsonGameItemType jgit;
                if (UIHelper.HasVIPBonusAvailable() &&
                    Mode.abs_me != null && Mode.abs_me.force != null &&
                    string.IsNullOrEmpty(Mode.abs_me.force.vip_item) == false &&
                    Mode.meta.gameItemTypes.TryGetValue(Mode.abs_me.force.vip_item, out jgit) && 
                    !isHideVIPNotification())//현재 VIP
                {
                    // Integer division turns the cooltime seconds into whole days: 200000 seconds
                    // gives 2.
                    int cooltime_day = Mode.abs_me.force.vip_cooltime / (60 * 60 * 24);          
                    string title = LangConf.GetText("text_category_vip");
                    string desc = string.Format(LangConf.GetText("text_vip_status_format"), jgit.name, cooltime_day);
                    Util.AddNotification(title, desc);
                    UpdateVIPNotification();
                }

            }
        }
        
        /// <summary>
        /// Both methods use the same local date format, so the notice is hidden only for the rest
        /// of the day on which UpdateVIPNotification last ran.
        /// </summary>
        public static bool isHideVIPNotification()
        {
            string today = System.DateTime.Now.ToString("yyyy-MM-dd");
            string hideday = PlayerPrefs.GetString(PREFS_KEY_HIDE_VIP_NOTIFICATION, "2000-01-01");

            if (today == hideday)
            {
                return true;
            }
            return false;
        }

        public static void UpdateVIPNotification()
        {
            string today = System.DateTime.Now.ToString("yyyy-MM-dd");
            PlayerPrefs.SetString(PREFS_KEY_HIDE_VIP_NOTIFICATION, today);
        }

        /// <summary>
        /// Columns below 5 belong to the viewer's nationality. An own-nationality unit at column 5
        /// or more, or one flagged as an enemy, is invalid, and so is a foreign unit below 5 or one
        /// flagged as player or NPC. Units whose type is missing from metadata are not checked.
        /// </summary>
        public static bool HasInvalidUnit(JsonCombatStatus combat_status)
        {
            foreach (JsonCombatForce jcf in combat_status.forces)
            {
                foreach (JsonCombatUnit jcu in jcf.units)
                {
                    JsonUnitType jut;
                    if (Mode.meta.unitTypes.TryGetValue(jcu.unit_type, out jut))
                    {
                        if (jut.nationality == Mode.nationality)
                        {
                            // my
                            if (5 <= jcu.x) { return true; }
                            if (jcu.IsEnemyUnit) return true;
                        }
                        else
                        {
                            // enemy
                            if (jcu.x < 5) { return true; }
                            if (jcu.IsNpcUnit || jcu.IsPlayerUnit) return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors the units of forces[1] that have a known type; units of other forces are left as
        /// they are.
        /// </summary>
        public static void FixEnemyUnits(JsonCombatStatus combat_status)
        {
            foreach (JsonCombatUnit jcu in combat_status.forces[1].units)
            {
                JsonUnitType jut;
                if (Mode.meta.unitTypes.TryGetValue(jcu.unit_type, out jut))
                {
                    FixEnemyUnit(jcu);
                }
            }
        }

        public static void FixEnemyObstacles(JsonCombatObstacleInstance obsInst)
        {
            // Only obstacles on the player's half are mirrored, as in FixEnemyUnit: x=3 becomes 6.
            if (obsInst.x < 5)
                obsInst.x = 9 - obsInst.x;
        }

        /// <summary>
        /// Counterpart of FixEnemyObstacles for the other half, treating obstacles as one column
        /// wide: x=7 becomes 2.
        /// </summary>
        public static void FixMyObstacles(JsonCombatObstacleInstance obsInst)
        {
            if (5 <= obsInst.x)
                obsInst.x = 9 - obsInst.x;
        }

        /// <summary>
        /// Moves an enemy unit from the left half to the right by mirroring its columns and
        /// shifting by its width. A unit at x=2 with width 2 covers 2 and 3 and becomes 9-2-1=6,
        /// covering 6 and 7. A key starting with p has every p replaced by e.
        /// </summary>
        public static void FixEnemyUnit(JsonCombatUnit unit)
        {
            if (unit.x < 5)
            {
                JsonUnitType jut = Mode.meta.unitTypes[unit.unit_type];
                JsonPosition size = SimTarget.GetSize(jut.size);
                unit.x = 9 - unit.x - (size.x - 1);
            }

            if (unit.key.StartsWith("p"))
            {
                unit.key = unit.key.Replace('p', 'e');
            }
        }

        /// <summary>
        /// The same mirroring for a unit type entry, with no key change.
        /// </summary>
        public static void FixEnemyUnit(JsonCombatUnitType unit)
        {
            if (unit.x < 5)
            {
                JsonUnitType jut = Mode.meta.unitTypes[unit.unit_type];
                JsonPosition size = SimTarget.GetSize(jut.size);
                unit.x = 9 - unit.x - (size.x - 1);
            }
        }

        /// <summary>
        /// Reverse of FixEnemyUnit: a unit at column 5 or more moves to the left half, so x=6 with
        /// width 2 becomes 2. A key starting with e has every e replaced by p, so e12 becomes p12.
        /// </summary>
        public static void FixMyUnit(JsonCombatUnit unit)
        {
            if (5 <= unit.x)
            {
                JsonUnitType jut = Mode.meta.unitTypes[unit.unit_type];
                JsonPosition size = SimTarget.GetSize(jut.size);
                unit.x = 9 - unit.x - (size.x - 1);
            }

            if (unit.key.StartsWith("e"))
            {
                unit.key = unit.key.Replace('e', 'p');
            }
        }

        /// <summary>
        /// The same move to the left half for a unit type entry, with no key change.
        /// </summary>
        public static void FixMyUnit(JsonCombatUnitType unit)
        {
            if (5 <= unit.x)
            {
                JsonUnitType jut = Mode.meta.unitTypes[unit.unit_type];
                JsonPosition size = SimTarget.GetSize(jut.size);
                unit.x = 9 - unit.x - (size.x - 1);
            }
        }

        /// <summary>
        /// Moves enemy units to the right half. For defense invasions the enemy obstacles move too,
        /// mirrored as one column wide, so x=1 becomes 8.
        /// </summary>
        public static void FixInvasionDeployPosition(JsonInvasion ji)
        {
            // JsonInvasion.enemy_units
            if (ji.enemy_units != null)
            {
                foreach (JsonCombatUnit combatUnit in ji.enemy_units)
                {
                    FixEnemyUnit(combatUnit);
                }
            }

            // JsonInvasion.enemy_obstacles
            if (ji.isDefense == true)
            {
                if (ji.enemy_obstacles != null)
                {
                    foreach (JsonCombatObstacle jco in ji.enemy_obstacles)
                    {
                        if (jco.x < 5)
                        {
                            jco.x = 9 - jco.x;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a combat unit with its metadata type so units can be sorted by leadership.
        /// </summary>
        public class LadderCombatUnit
        {
            public JsonCombatUnit jcu;
            public JsonUnitType jut;

            public LadderCombatUnit(JsonCombatUnit _jcu, JsonUnitType _jut)
            {
                jcu = _jcu;
                jut = _jut;
            }
        }

        /// <summary>
        /// Removes the cheapest enemy units until the ladder team fits its allowance, which is the
        /// rank's leadership plus the aide bonus. Example: an allowance of 10 with units costing 4,
        /// 3 and 5 sums to 12, a surplus of 2; removing the 3 covers it and leaves 9. Units of
        /// unknown type are neither counted nor removed.
        /// </summary>
        public static void FixLadderEnemyDeploy(JsonLadderForce enemy)
        {
            if (enemy != null && enemy.units != null && enemy.units.Length > 0)
            {
                int allowed = Util_ServerValue.Ladder.GetLeadership(enemy.rank) + Util_ServerValue.Combat.GetExtraCombatLeadership(enemy.aides);
                int sum = 0;
                List<LadderCombatUnit> temp = new List<LadderCombatUnit>();
                foreach (JsonCombatUnit cu in enemy.units)
                {
                    JsonUnitType jut;
                    if (Mode.meta.unitTypes.TryGetValue(cu.unit_type, out jut))
                    {
                        sum += jut.leadership;
                        temp.Add(new LadderCombatUnit(cu, jut));
                    }
                }

                // A team within the allowance, including one exactly at it, is left unchanged.
                if (sum <= allowed) return;

                int delta = sum - allowed;
                temp.Sort((LadderCombatUnit a, LadderCombatUnit b) =>
                {
                    return a.jut.leadership.CompareTo(b.jut.leadership);
                });

                int deltaSum = 0;
                List<JsonCombatUnit> remaining = new List<JsonCombatUnit>(enemy.units);
                foreach (var item in temp)
                {
                    remaining.Remove(item.jcu);
                    deltaSum += item.jut.leadership;
                    if (deltaSum >= delta) break;
                }
                enemy.units = remaining.ToArray();
            }
        }

        /// <summary>
        /// An invasion counts as cleared when any of the player's supports is a help-invasion aimed
        /// at its id.
        /// </summary>
        public static bool IsClearedInvasion(JsonInvasion ji)
        {
            foreach (JsonNeighborSupport support in Mode.me.supports.Values)
            {
                if (support.category == "help-invasion" && ji.id == support.target)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Places flags for defense invasions and raises notices. On a visit, invasions already
        /// cleared by help are skipped. Invasions that already have a PVP object are skipped too,
        /// so reruns add no duplicate flags. Wins and losses are counted only for newly placed
        /// flags.
        /// </summary>
        public static IEnumerator InvasionDisplayer(int basecampIndex)
        {
            yield return null;
            if (!IsSameBasecamp(basecampIndex))
                yield break;

            bool hasInvasion = false;
            int enemyWinCount = 0;

            List<JsonInvasion> losers = new List<JsonInvasion>();
            List<JsonInvasion> enemywinners = new List<JsonInvasion>();

            foreach (JsonInvasion ji in Mode.me.invasions.Values)
            {
                if (ji.category == "defense")
                {
                    if (!Mode.IsMine() && IsClearedInvasion(ji) == true)
                        continue;
                    bool isUS = (ji.nationality == "us");
                    FixInvasionDeployPosition(ji);

                    GameObject go = TagUtil.FindPVPObject(ji.id);
                    if (go != null)
                    {
                        continue;
                    }

                    Util.CreateFlag(isUS, ji);
                    hasInvasion = true;

                    if (ji.status == "win")
                    {
                        enemyWinCount++;
                        enemywinners.Add(ji);
                    }
                    else if (ji.status == "lose")
                    { 
                        losers.Add(ji);
                    }
                }
                else if (ji.category == "invasion")
                {
                    if (Mode.IsMine())
                    {
                        string title = LangConf.GetText("text_notification_pvp");
                        string desc = string.Format(LangConf.GetText("text_notification_pvp_my_invasion"), ji.local_nickname);
                        Util.AddNotification(title, desc);
                    }
                }
            }

            if (Mode.IsMine())
            {
                if (hasInvasion)
                {
                    // Loser ids are sorted and joined into one key, so b and a give ab in either
                    // order. The notice shows when the enemy won at least once or this key differs
                    // from the stored one, and the key is then stored.
                    losers.Sort((JsonInvasion a, JsonInvasion b) => { return a.id.CompareTo(b.id); });
                    string allLoser = string.Empty;
                    foreach (JsonInvasion ji in losers)
                    {
                        allLoser += ji.id;
                    }

                    string prevAllLoser = PlayerPrefs.GetString("InvasionLosers", string.Empty);
                    if (enemyWinCount > 0 || prevAllLoser != allLoser)
                    {
                        string title = LangConf.GetText("text_notification_pvp");
                        string desc = LangConf.GetText("text_notification_pvp_invasion");
                        Util.AddNotification(title, desc);

                        PlayerPrefs.SetString("InvasionLosers", allLoser);
                    }
                }
            }

            if (Mode.IsMine())
            {
                // Three or more enemy wins show the warning guide at most once per new day, as
                // tracked by the cache date.
                int warningInvasionCount = 3;
                if (warningInvasionCount <= enemyWinCount)
                {
                    AccountConfig.CacheDate date = new AccountConfig.CacheDate("TOO_MANY_INVASION_WARNING_DATE");
                    if (date.IsNewDay())
                    {
                        Util.AddGuidePanel("text_guide_too_many_invasion_warning", null);
                        date.Save();
                    }
                }

                // The NPC help popup needs the server flag pvp_npc_help_enabled (default off) and
                // at least pvp_npc_help_number_from enemy wins, default 16.
                if (Util_ServerValue.IsEnableConfig("pvp_npc_help_enabled", false) == true
                    && enemywinners.Count > 0
                    && Util_ServerValue.GetConfigInt("pvp_npc_help_number_from", 16) <= enemyWinCount)
                {
                    View.PopupNPCHelpInvasion(enemywinners);
                }
            }
            else
            {
                // On a same-nationality neighbor's basecamp with at least one enemy win and
                // neighbor energy of 5 or more, a guide suggests helping.
                if (Mode.AtNeighbor)
                {
                    if (Mode.JNeighbor != null)
                    {
                        if (Mode.JNeighbor.nationality == Mode.nationality)
                        {
                            if (0 < enemyWinCount)
                            {
                                if (5 <= Mode.JNeighbor.energy)
                                {
                                    string text = "text_guide_friend_invasion_help";
                                    Util.AddGuidePanel(text, null);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a stored rank change once: the stored event is cleared first, so a second call
        /// does nothing, and the first move from no rank to the default rank is not shown. A
        /// basecampIndex of -1 skips the stale-load check. It waits for any open rank_change dialog
        /// and shows nothing if the new rank is not in metadata.
        /// </summary>
        public static IEnumerator RankChangedDisplayer(int basecampIndex)
        {
            JsonEventRankChanged ev = ContentsValue.rankChanged;
            if (ev == null) yield break;

            ContentsValue.rankChanged = null;
            if (string.IsNullOrEmpty(ev.prev) && ev.next == Util_ServerValue.Ladder.DefaultRank) yield break;

            yield return null;
            if (0 <= basecampIndex && !IsSameBasecamp(basecampIndex)) yield break;
            while (ObjectTag.IsActive(ObjectType.Dialog, "rank_change")) yield return null;

            JsonRankInfo prevRank = null;
            if (!string.IsNullOrEmpty(ev.prev))
                Mode.meta.rankInfo.TryGetValue(ev.prev, out prevRank);

            JsonRankInfo newRank;
            Mode.meta.rankInfo.TryGetValue(ev.next, out newRank);


            if (newRank != null)
            {
                View.PopupRankChangeDialog(prevRank, newRank);
            }
        }

        /// <summary>
        /// Shows a stored rank-changing notice once, with the text key RankChanging_ plus the event
        /// category, after waiting for any open SimpleAskDialog.
        /// </summary>
        public static IEnumerator RankChangingDisplayer(int basecampIndex)
        {
            JsonEventRankChanging ev = ContentsValue.rankChanging;
            if (ev == null) yield break;

            ContentsValue.rankChanging = null;

            yield return null;
            if (0 <= basecampIndex && !IsSameBasecamp(basecampIndex)) yield break;
            while (ObjectTag.IsActive(ObjectType.Dialog, "SimpleAskDialog")) yield return null;

            string textKey = "RankChanging_" + ev.category;

            View.Modal.ShowSimpleAsk(textKey, "icon_ladder", "ladder_rank_changing"
                , () =>
                {
                    return;
                }
                , null
            );
        }

        /// <summary>
        /// Waits until the player is in the basecamp, adds the drops right away, then waits for a
        /// free popup slot before showing the dialog. It passes true because AddDropReward has
        /// already run.
        /// </summary>
        public static IEnumerator CommonRewardDisplayer(string title, string desc, JsonRewardType jrt, CommonRewardDialog.OKDelegate okDelegate)
        {
            while (!Util.IsStayInBasecamp())
                yield return null;

            bool alreadyAddDropped = true;
            Util.AddDropReward(jrt);
            yield return null;

            // 다른 팝업이 또 있다면 생성하지 않고 기다린다
            while (false == Util.IsEnableEventPopup())
                yield return null;

            View.Modal.ShowCommonRewardDialog(title, desc, jrt, alreadyAddDropped, okDelegate);
        }

        public static void StartImageLoadByNID(string _neighbor_id, object _o)
        {
            JsonNeighbor jn;
            if (Mode.me.neighbors.TryGetValue(_neighbor_id, out jn))
            {
            }
        }

        /// <summary>
        /// Starts a texture download for _o; Complete_Image applies the result only when _o is a
        /// GameObject.
        /// </summary>
        public static void StartImageLoad(string _image_url, object _o)
        {
            Util.StartCoroutine(ImageProcess(_image_url, Complete_Image, _o));
        }

        /// <summary>
        /// A cached texture is served without downloading. Otherwise the URL is downloaded: a
        /// failure is logged and ends the coroutine, and a success starts the callback.
        /// </summary>
        private static IEnumerator ImageProcess(string url, OnNetComplete callback, object o)
        {
            if (CheckPreviousLoad(url, o))
            {
                yield break;
            }

            WWW www = new WWW(url);
            yield return www;

            if (!String.IsNullOrEmpty(www.error))
            {
                if (DebugHelper.enableLog) Debug.Log("ImageProcess : WWW Error : " + www.error + "\n");
            }
            else
            {
                if (DebugHelper.enableLog)
                    Debug.Log("ImageProcess : WWW Success : " + url + " : " + www.text.Length + " bytes recv\n");

                if (callback != null)
                {
                    Util.StartCoroutine(callback(www, o));
                }
            }
        }

        /// <summary>
        /// Applies the texture, then caches it under the request URL unless an entry already
        /// exists.
        /// </summary>
        private static IEnumerator Complete_Image(WWW www, object o)
        {
            yield return null;
            Complete_Image(www.texture, o);

            Texture2D tex;
            if (!LoadedImages_.TryGetValue(www.url, out tex))
            {
                LoadedImages_.Add(www.url, www.texture);
            }
        }

        /// <summary>
        /// Only an object whose exact type is GameObject receives the texture on its renderer's
        /// material; other objects are ignored.
        /// </summary>
        private static void Complete_Image(Texture2D tex, object o)
        {
            if (typeof(GameObject) == o.GetType())
            {
                GameObject go = (GameObject)o;
                go.renderer.material.mainTexture = tex;
            }
        }

        /// <summary>
        /// Creates the cache on first use. On a hit, it applies the cached texture at once and
        /// returns true.
        /// </summary>
        private static bool CheckPreviousLoad(string _image_url, object o)
        {
            if (LoadedImages_ == null)
            {
                LoadedImages_ = new Dictionary<string, Texture2D>();
            }

            Texture2D tex;
            if (LoadedImages_.TryGetValue(_image_url, out tex))
            {
                Complete_Image(tex, o);
                return true;
            }

            return false;
        }


        

        /// <summary>
        /// Sends a retry request for the combat behind a loading overlay. The overlay is hidden on
        /// success, on failure and if sending throws, and the matching handler runs after it is
        /// hidden.
        /// </summary>
        public static void RequestRetryCombat(string combatID, SimpleHandler okHandler, SimpleHandler cancelHandler)
        {
            Util.ShowLoadingWait(true);

            try
            {
                RetryCombat rc = new RetryCombat(combatID);
                Util.RPC_Send(rc, new RPCHandlers((req, client) =>
                {
                    Util.ShowLoadingWait(false);

                    if (okHandler != null)
                        okHandler();
                },
                    (req, client) =>
                    {
                        Util.ShowLoadingWait(false);

                        if (cancelHandler != null)
                            cancelHandler();
                    }
                ));
            }
            catch (Exception e)
            {
                if (DebugHelper.enableLog) Debug.LogError(e);
                Util.ShowLoadingWait(false);
            }
        }
        
        /// <summary>
        /// Inventory units go to the inventory; all others are created in the camp, with newlyPlace
        /// passed on.
        /// </summary>
        public static void PlaceUnitToCamp(JsonUnit ju, bool newlyPlace)
        {
            if (Util.IsInventoryUnit(ju))
            {
                Util.AddUnitToInventory(ju);
            }
            else
            {
                Util.CreateBasecampUnit(ju, newlyPlace);
            }
        }

        public static void UpdateBuildingTooltip()
        {
        }
    }
}
