/*
 * Static UI and flow helpers for the game client. They reload the home base through a server
 * request, throttle cash, sale and event advertisements with real-time cooldowns, and open many
 * prefab dialogs under the UI camera. They also turn server errors into localized dialogs that
 * carry a recovery action. ReloadBasecamp keeps a static busy flag that later calls check while at
 * home, and its failure path leads to Modal.ReloginProcess and then Relogin. Most dialog helpers
 * look for an active object by tag or name before calling AddPrefab, so a second copy is not
 * opened. CommonDialog, SimpleAskDialog and SimpleConfirmDialog take an Argument and build the
 * dialog in a coroutine, so the dialog can appear after the call returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Helper
{
    public static class View
    {
        /// <summary>
        /// Set when a reload starts and cleared by ResetLoadForceFlag on failure. While Mode.AtHome
        /// is true, a set flag makes ReloadBasecamp return at once, so a call made before the
        /// server answers does nothing. The success handler in this file leaves the flag set, so
        /// ResetLoadForceFlag must be called from elsewhere before another reload at home can go
        /// through.
        /// </summary>
        static bool requestReload;
        /// <summary>
        /// Shorthand for a reload that keeps the current base mode and is not marked as a first
        /// load.
        /// </summary>
        public static void ReloadBasecamp()
        {
            ReloadBasecamp(false, false);
        }

        /// <summary>
        /// Lets the next ReloadBasecamp call at home through. It is called from both catch blocks
        /// of ReloadBasecamp and from its RPC failure handler.
        /// </summary>
        public static void ResetLoadForceFlag()
        {
            requestReload = false;
        }

        /// <summary>
        /// Stamps the current real time into ContentsValue.LastLoadForceTime for the fields just
        /// reloaded, so later IsNeedReload checks measure from this moment. A null option stamps
        /// every index from 0 to Field.Count - 1. Otherwise only the listed fields are stamped: an
        /// option holding only field 2 updates LastLoadForceTime[2] and leaves the other entries
        /// unchanged.
        /// </summary>
        public static void RecordLastLoadForceFieldTime(LoadForce.FieldOption fieldOption)
        {
            if(null == fieldOption)
            {
                for(int ii=0; ii < ((int)LoadForce.Field.Count); ii++)
                {
                    // realtimeSinceStartup counts real seconds since the app started and is not
                    // affected by time scale, so the stamps keep running while the game is paused.
                    ContentsValue.LastLoadForceTime[ii] = Time.realtimeSinceStartup;
                }
            }
            else
            {
                foreach (LoadForce.Field field in fieldOption.fields)
                {
                    ContentsValue.LastLoadForceTime[(int)field] = Time.realtimeSinceStartup;
                }
            }

        }

        /// <summary>
        /// Asks the server for fresh base data and rebuilds the home view. The steps run in this
        /// order: duplicate guard, mark busy, optionally switch to the player's own base, reload on
        /// the main script, then send a LoadForce request. With the enable_load_force_by_fields
        /// config on (default true), only fields whose reload interval has passed are requested. If
        /// the config is off, or no field qualifies, a full LoadForce is sent instead. isFirstLoad
        /// is passed through to whichever request is built.
        /// </summary>
        public static void ReloadBasecamp(bool forceToMyBasecamp, bool isFirstLoad = false)
        {
            // 2013-11-21 추가. 응답이 오기 전의 중복 호출을 방지합니다.
            if (Mode.AtHome)
            {
                // 접속 시점, 모드 및 페이즈 변경 시점, 릴로그인(특히 계정 삭제에 의한 리로그인) 시점, 특정 서버 상태 복구 시점을 잘 모니터링해서 다음 플래그(requestReload)를 false로 초기화해줘야 합니다.
                if (requestReload)
                {
                    return;
                }
            }

            // Placed after the guard, so dropped duplicate calls leave no entry in the action
            // history.
            Util.PushActionHistory("Helper.View.ReloadBasecamp");
            // Set before anything that can throw, so the catch blocks and the RPC failure handler
            // below are what clear it again.
            requestReload = true;

            try
            {
                if (forceToMyBasecamp)
                {
                    // Runs before the main script reload so that reload sees the player's own base
                    // as the current mode.
                    Mode.SetMyBasecamp();
                }
                WarcloudApp.Main.Script.ReloadBasecamp();
            }
            catch (Exception ex)
            {
                // A failure while switching mode or reloading the scene clears the busy flag, but
                // the LoadForce request below is still built and sent.
                ResetLoadForceFlag();
                if (DebugHelper.enableLog)
                {
                    Debug.Log(ex);
                }
            }

            try
            {
                LoadForce req = null;
                // Stays null when field loading is disabled. The success handler passes it to
                // RecordLastLoadForceFieldTime, which treats null as every field.
                LoadForce.FieldOption fieldOption = null;

                if (Util_ServerValue.IsEnableConfig("enable_load_force_by_fields", true))
                {
                    // Refreshed before the loop so the GetFieldInfo lookups below read current
                    // field infos.
                    LoadForce.RefreshFieldInfos();
                    fieldOption = new LoadForce.FieldOption();
                    for (int field = 0; field < ((int)LoadForce.Field.Count); ++field)
                    {
                        LoadForce.Field fieldType = (LoadForce.Field) field;
                        LoadForce.FieldInfo fieldInfo = LoadForce.GetFieldInfo(fieldType);
                        // A field is added only when it has an info entry and that entry reports
                        // that a reload is due since its stored time. For example, if only fields
                        // 0 and 3 pass, the option holds just those two.
                        if (fieldInfo != null && fieldInfo.IsNeedReload(ContentsValue.LastLoadForceTime[field]))
                        {
                            fieldOption.Add(fieldType);
                        }
                    }

                    // When is_valid is false, req stays null and the full request below is used
                    // instead of a field-limited one.
                    if (fieldOption.is_valid)
                    {
                        req = new LoadForce(fieldOption.ToArray(), isFirstLoad);
                    }
                }

                if (req == null)
                {
                    // This fallback is used when field loading is disabled or no field needed
                    // reloading.
                    req = new LoadForce(isFirstLoad);
                }

                Util.PushActionHistory("Helper.View.ReloadBasecamp.RPC_Send_LoadForce");

                // On success, load times are stamped and the completion coroutine is started. On
                // failure, the busy flag is cleared, the base view is emptied and the player is
                // sent through ReloginProcess. fieldOption is captured by the success closure, so
                // the stamped fields are the ones computed above, not values from a later call.
                Util.RPC_Send(req, new RPCHandlers(
                delegate(object reqx, RPCClient clientx)
                {
                    // With the field config off, fieldOption is null and every field is stamped.
                    // With it on, only the fields held in fieldOption are stamped, including when
                    // the full fallback request was the one sent.
                    RecordLastLoadForceFieldTime(fieldOption);
                    LoadForceOKHandler(clientx);
                },
                delegate(object reqx, RPCClient clientx)
                {
                    ResetLoadForceFlag();
                    WarcloudApp.Main.Script.ClearBasecamp();
                    View.Modal.ReloginProcess();
                }
                ));

            }
            catch (Exception ex)
            {
                // Reached if building or sending the request throws. The flag is cleared so a
                // later reload is not blocked.
                ResetLoadForceFlag();
                if (DebugHelper.enableLog)
                {
                    Debug.Log(ex);
                }
            }
        }

        /// <summary>
        /// Hands the player data returned by the request to Net.Complete_Me, run as a coroutine.
        /// </summary>
        static void LoadForceOKHandler(RPCClient clientx)
        {
            Util.StartCoroutine(Net.Complete_Me(clientx.me));
        }

        /// <summary>
        /// Resets mode state and empties the base view. Unlike Relogin, it does not show the login
        /// dialog.
        /// </summary>
        public static void StartUpdate()
        {
            Mode.InitState();
            WarcloudApp.Main.Script.ClearBasecamp();
        }
        /// <summary>
        /// Same reset as StartUpdate followed by the login dialog. Modal.ReloginProcess reaches
        /// this after Util.Initialize.
        /// </summary>
        public static void Relogin()
        {
            Mode.InitState();
            WarcloudApp.Main.Script.ClearBasecamp();
            WarcloudApp.Main.Script.ShowLoginDialog(false);
        }

        /// <summary>
        /// Returns false when the player's cash is below the price; for example, 30 cash against a
        /// price of 50 fails. With _autoshow true it also opens the cash purchase flow. Equal
        /// amounts pass, so 50 against 50 returns true.
        /// </summary>
        public static bool CheckEnoughCash(int _cash, bool _autoshow)
        {
            if (Mode.abs_me.force.cash < _cash)
            {
                if (_autoshow == true)
                {
                    View.PopupCashDialog();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Linear scan of the purchased product ids using exact, case-sensitive string equality. A
        /// null list counts as nothing purchased.
        /// </summary>
        public static bool HasPurchased(string productID)
        {
            if (null != Mode.abs_me.force.purchased)
            {
                foreach(var elem in Mode.abs_me.force.purchased)
                {
                    if (elem == productID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tries the advertisements in a fixed order and stops at the first that reports a help
        /// panel: cash bonus, then summer sale, then the Chusok sale. An earlier one can still add
        /// a twinkle effect while returning false.
        /// </summary>
        public static void Advertise()
        {
            bool popup = CashAdvertise();
            if (false == popup)
            {
                popup = SummerSaleAdvertise();
                if (false == popup)
                {
                    ChusokSaleAdvertise();
                }
            }
        }

        /// <summary>
        /// Returns true only when a help panel was added. It does nothing for accounts with
        /// bought10plus10cash set, during the hourly cooldown, at first login, or while the
        /// no_combat tutorial matches. When a bonus cash product is on sale, it shows a help panel
        /// at most once per new day and no sooner than six hours after the last one, and it makes
        /// the cash button twinkle. The hourly cooldown restarts at the end of any pass that got
        /// past the early returns.
        /// </summary>
        public static bool CashAdvertise()
        {
            bool popup = false;
            if (false == AccountConfig.bought10plus10cash)
            {
                // (194456) unity 글로벌, 10+10 캐시충전 툴팁 메시지가 캐릭터 터치 테스트할때마다 반복적으로 일정 시간이 지나지 않아도 계속나옵니다.
                if (Time.realtimeSinceStartup < AccountConfig.cashTwinkleDisableTime)
                {
                    return popup;
                }

                // 최초 로그인 및 신병 튜토리얼 이전에는 출력하지 않습니다. (190716: unity 글로벌, 전투 튜토리얼전 상점 판매 안내사항 미출력)
                if (Mode.IsFirstLogin() || Tutorial.IsMatch("no_combat"))
                {
                    return popup;
                }

                bool existsBonusCash = false;
                // The product list comes from a static on the cash charge dialog anchor, so it is
                // read even when that dialog is not open.
                JsonProductCategory cashProductCategory = _modal_cash_charge_Anchor.cashProductCategory;
                foreach (string productID in cashProductCategory.products)
                {
                    JsonProductType product = Mode.meta.productTypes[productID];
                    // A product counts as bonus cash when its option string contains "bonus"
                    // anywhere and onSaleDate is true. One such product is enough; the loop does
                    // not stop early but only sets the flag.
                    if (product.option.IndexOf("bonus") >= 0 && product.onSaleDate) {
                        existsBonusCash = true;
                    }
                }
                if (existsBonusCash)
                {
                    // The key names a stored date for this advert. IsNewDay compares against it
                    // and Save records the current day, which limits the panel to once per day.
                    var cashBonusCache = new AccountConfig.CacheDate("CASH_BONUS_SALE_DATE");
                    // 충전 이벤트 설명은 하루에 1회씩 출력합니다.
                    if (cashBonusCache.IsNewDay()
                        // 마지막 출력시간 통제는 6시간 정도 해줍니다. 계정이 누적되지 않도록 clear이 매일 발생하고 있으므로 사실상 clear이 없는 유저는 하루에 1회씩 출력됩니다.
                        && Time.realtimeSinceStartup >= AccountConfig.cashGuidePopupDisableTime
                        && cashBonusCache.IsNewDay())
                    {
                        // The panel is anchored on the cash icon. Without the icon, no panel is
                        // shown, popup stays false and the cache is not saved, so the panel is
                        // tried again on a later pass.
                        var owner = ObjectTag.Find(ObjectType.Icon, "cash");
                        if (owner != null)
                        {
                            var shopIcon = owner.gameObject.GetComponent<UISprite>();
                            // The bonus percent comes from the cash_sales_bonus config (default
                            // 0.2) scaled by 100 and truncated to an int: 0.2 gives 20 and 0.155
                            // gives 15.
                            string desc = string.Format(LangConf.GetText("help_cash_sales_desc"), (int)(Util_ServerValue.GetConfigFloat("cash_sales_bonus", 0.2f) * 100));
                            Util.AddHelpPanel("help_cash_sales_title", desc, shopIcon);
                            // 21600 seconds is six hours. For example, a panel shown at t = 100 s
                            // blocks the next one until t >= 21700 s, and a new day is still
                            // required as well.
                            AccountConfig.cashGuidePopupDisableTime = Time.realtimeSinceStartup + 21600.0f;
                            cashBonusCache.Save();
                            popup = true;
                        }
                    }

                    // 지휘관 아이콘/캐시충전 버튼의 광고효과도 충전 보너스 이벤트 할인 기간동안에는 1시간에 1회 수준으로 반복합니다.
                    var btnShop = ObjectTag.Find(ObjectType.Button, "cash");
                    if (btnShop != null)
                    {
                        // The cash button twinkles whether or not the help panel was shown this
                        // pass, as long as a bonus product is on sale.
                        Util.AddTwinklePanel(btnShop.gameObject, false, _twinkle_panel.ArrowDir.Left, false);
                    }
                }

                // 3600 seconds gives the hourly repeat. A pass at t = 500 s keeps the whole method
                // idle until t = 4100 s.
                AccountConfig.cashTwinkleDisableTime = Time.realtimeSinceStartup + 3600.0f;
            }
            return popup;
        }

        /// <summary>
        /// The &amp;&amp; means CommonSaleAdvertise runs only while the server reports the summer
        /// event active. Otherwise the result is false with no side effects.
        /// </summary>
        public static bool SummerSaleAdvertise()
        {
            return Util_ServerValue.IsActiveSummerEvent() && CommonSaleAdvertise("SUMMER_EVENT_SALE_DATE", "summer_event_sales");
        }

        public static bool ChusokSaleAdvertise()
        {
            // Same gate as the summer sale, with its own stored date key and text keys.
            return Util_ServerValue.IsActiveChusokEvent() && CommonSaleAdvertise("CHUSOK_EVENT_SALE_DATE", "chusok_event_sales");
        }

        public static bool ExpGoldEventAdvertise()
        {
            // Gated on the server's exp/gold event flag before the shared event advertisement
            // runs.
            return Util_ServerValue.IsActiveExpGoldEvent() && CommonEventAdvertise("EXP_GOLD_EVENT_DATE", "exp_gold_event");
        }


        /// <summary>
        /// Shows the event help panel, with start and end dates from server config, once the shared
        /// shop guide cooldown has passed and after the first-login and tutorial checks. It does
        /// not move that cooldown forward itself, so it shows again on each call until another
        /// advert sets the cooldown.
        /// </summary>
        public static bool CommonEventAdvertise(string cacheStr, string helpKey)
        {
            bool popup = false;
            // 최초 로그인 및 신병 튜토리얼 이전에는 출력하지 않습니다. (190716: unity 글로벌, 전투 튜토리얼전 상점 판매 안내사항 미출력)
            if (Mode.IsFirstLogin() || Tutorial.IsMatch("no_combat"))
            {
                return popup;
            }

            if (Time.realtimeSinceStartup >= AccountConfig.shopGuidePopupDisableTime)
            {
                string langKey = "help_" + helpKey + "_desc";
                string desc = LangConf.GetText(langKey);
                
                {
                    string langKey2 = "help_exp_gold_event_desc";
                    // The text is formatted with campaign_bonus_start_date and
                    // campaign_bonus_end_date from server config. The built-in fallback strings
                    // are used only when config lacks those keys.
                    string desc2 = string.Format(LangConf.GetText(langKey2),
                        Util_ServerValue.GetConfig("campaign_bonus_start_date", "2015-07-01"),
                        Util_ServerValue.GetConfig("campaign_bonus_end_date", "2015-07-30")); // 이벤트 기간 표시
                    Util.AddHelpPanel("help_exp_gold_event_title", desc2, null);
                }
                popup = true;
            }
            return popup;
        }

        /// <summary>
        /// Sale advertisement shared by the seasonal events. cacheStr names the per-day stored
        /// date, and helpKey builds the text keys: summer_event_sales gives
        /// help_summer_event_sales_title and help_summer_event_sales_desc. It works under the
        /// hourly shop twinkle cooldown, shows the panel at most once per new day and six hours,
        /// and twinkles the shop button. It returns true only if the panel was added.
        /// </summary>
        public static bool CommonSaleAdvertise(string cacheStr, string helpKey)
        {
            bool popup = false;
            // Everything, including the tutorial check, sits behind this cooldown, so within an
            // hour of the last full pass the method returns false without checking anything else.
            if (Time.realtimeSinceStartup >= AccountConfig.shopTwinkleDisableTime)
            {
                // 최초 로그인 및 신병 튜토리얼 이전에는 출력하지 않습니다. (190716: unity 글로벌, 전투 튜토리얼전 상점 판매 안내사항 미출력)
                if (Mode.IsFirstLogin() || Tutorial.IsMatch("no_combat"))
                {
                    return popup;
                }

                var cache = new AccountConfig.CacheDate(cacheStr);

                // 충전 이벤트 설명은 하루에 1회씩 출력합니다.
                if (cache.IsNewDay()
                    // 마지막 출력시간 통제는 6시간 정도 해줍니다. 계정이 누적되지 않도록 clear이 매일 발생하고 있으므로 사실상 clear이 없는 유저는 하루에 1회씩 출력됩니다.
                    && Time.realtimeSinceStartup >= AccountConfig.shopGuidePopupDisableTime
                    && cache.IsNewDay())
                {
                    var owner = ObjectTag.Find(ObjectType.Icon, "cash");
                    // Like the cash advert, a missing cash icon skips the panel and leaves the day
                    // unsaved, so the next pass tries again.
                    if (owner != null)
                    {
                        var shopIcon = owner.gameObject.GetComponent<UISprite>();

                        string desc = LangConf.GetText("help_" + helpKey + "_desc");
                        Util.AddHelpPanel("help_" + helpKey + "_title", desc, shopIcon);
                        // This cooldown is shared with CommonEventAdvertise, so a sale panel also
                        // holds back the event panel for six hours.
                        AccountConfig.shopGuidePopupDisableTime = Time.realtimeSinceStartup + 21600.0f;
                        cache.Save();
                        popup = true;
                    }
                }

                // 상점 버튼의 광고효과는 1시간에 1회 수준으로 반복합니다.
                var btnShop = ObjectTag.Find(ObjectType.Button, "shop");
                if (btnShop != null)
                {
                    Util.AddTwinklePanel(btnShop.gameObject, false, _twinkle_panel.ArrowDir.Left, false);
                }

                // Set only on passes that got past the tutorial check; the early return above
                // leaves the previous cooldown in place.
                AccountConfig.shopTwinkleDisableTime = Time.realtimeSinceStartup + 3600.0f;
            }
            return popup;
        }

        /// <summary>
        /// Posts a notification that cash was spent. The text gets the use name as {0} and the
        /// amount as {1}.
        /// </summary>
        public static void CashUseNotification(string useName, int cash)
        {
            string title = LangConf.GetText("text_notification_cash");
            string desc = string.Format(LangConf.GetText("text_notification_cash_use"), useName, cash);
            Util.AddNotification(title, desc);
        }

        /// <summary>
        /// Opens the rank change dialog when there was no previous rank or the rank order changed;
        /// equal orders show nothing. newRank.order is read only when prevRank is set, so a null
        /// newRank with a null prevRank still opens the dialog.
        /// </summary>
        public static void PopupRankChangeDialog(JsonRankInfo prevRank, JsonRankInfo newRank)
        {
            if (prevRank == null || newRank.order != prevRank.order)
            {
                GameObject newPopup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.RankChangeDialogPrefab, "rank_change_dialog");
                if (newPopup != null)
                {
                    rank_change_dialog rcd = newPopup.GetComponent<rank_change_dialog>();
                    if (rcd != null)
                    {
                        rcd.SetRank(prevRank, newRank);
                    }
                }
            }
        }

        /// <summary>
        /// Only one invasion help dialog at a time: an active tagged one makes this a no-op.
        /// Otherwise a new dialog receives the list of enemy winners.
        /// </summary>
        public static void PopupNPCHelpInvasion(List<JsonInvasion> enemyWinners)
        {
            if (ObjectTag.IsActive(ObjectType.Dialog, "npc_help_invasion"))
            {
                return;
            }
            GameObject newPopup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.NPCHelpInvasionPrefab, "pvp_npc_help");
            if (newPopup != null)
            {
                pvp_npc_help popup = newPopup.GetComponent<pvp_npc_help>();
                if (popup != null)
                {
                    popup.SetEnemies(enemyWinners);
                }
            }
        }

        public static void PopupLadderCombatApplyDialog(string historyID, JsonLadderForce myForce, JsonLadderForce enemy)
        {
            // Prevent to open the dialog twice or more
            if (ObjectTag.IsActive(ObjectType.Dialog, "ladder_combat_apply"))
            {
                return;
            }

            // The dialog gets the history id and both forces after creation. A prefab without the
            // component stays open without that data.
            GameObject newPopup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.LadderCombatApplyDialogPrefab, "ladder_combat_apply_dialog");
            if (newPopup != null)
            {
                ladder_combat_apply_dialog popup = newPopup.GetComponent<ladder_combat_apply_dialog>();
                if (popup != null)
                {
                    popup.SetHistory(historyID, myForce, enemy);
                }
            }
        }

        public static void PopupAttendanceCheckDialog()
        {
            // Util decides whether attendance can still be checked today; when it cannot, nothing
            // is opened.
            if (!Util.CanCheckAttendanceToday())
            {
                return;
            }

            GameObject newPopup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.AttendanceCheckDialogPrefab, "modal_attendance_check_dialog");
        }

        public static void PopupMissionDialog()
        {
            // Defaults to the normal tab.
            PopupMissionDialog(_dialog_order_dialog_Anchor.TabType.Normal);
        }

        /// <summary>
        /// There is no duplicate check here. The start tab is written to a static on the dialog
        /// anchor after AddPrefab returns, so anything run during AddPrefab still sees the previous
        /// value. The new object is kept in BC.UI.Mission.
        /// </summary>
        public static void PopupMissionDialog(_dialog_order_dialog_Anchor.TabType startTab)
        {
            var parent = WarcloudApp.UICam.mainObject;
            var prefab = WarcloudApp.BC.UI.MissionPrefab;
            var go = WarcloudApp.Main.Script.AddPrefab(parent, prefab, "MissionDialog");
            _dialog_order_dialog_Anchor.startTabIndex = startTab;
            WarcloudApp.BC.UI.Mission = go;
        }

        /// <summary>
        /// Entry point for buying cash. Without a logged-in account, it shows a not-permitted
        /// message and stops. A guest whose purchases are disabled gets the convert-account prompt
        /// and stops. A guest whose purchases are allowed gets that prompt as advice, and the flow
        /// continues. A purchase already in progress stops with a message. Finally, either the
        /// custom market purchase is called or the cash dialog is toggled.
        /// </summary>
        public static void PopupCashDialog()
        {
            string user_id;
            if (null != Mode.abs_me &&
                null != Mode.abs_me.account)
            {
                // PMC 구매를 위한 user_id 정규화
                user_id = Mode.abs_me.account.user_id;
                // A leading minus sign is stripped, so -12345 becomes 12345. Only the first
                // character is removed.
                if (user_id.StartsWith("-"))
                {
                    user_id = user_id.Remove(0, 1);
                }
                // 게스트 로그인 막음
                if (Util.isGuestLogin() && !Util_ServerValue.IsEnabledGuestPurchase())
                {
                    // 외부 마켓의 인앱 결제 기능은 게스트 계정으로의 구매를 지원하지 않는다.
                    if (ContentsConfig.use_evvovex_market)
                    {
                        View.Modal.ShowConvertAccount("text_billing_not_permit_convert_account_evvovex");
                    }
                    else
                    {
                        View.Modal.ShowConvertAccount("text_billing_not_permit_convert_account");
                    }
                    return;
                }
                // 게스트 로그인의 경우 구매가 가능(게임 계정 연동을 권장)
                else if (Util.isGuestLogin())
                {
                    // Guests with purchases disabled already returned above, so here guest
                    // purchase is allowed and the prompt is only a recommendation.
                    View.Modal.ShowConvertAccount("guest_billing_not_guarantee");
                }
            }
            else
            {
                // 외부 마켓의 인앱 결제 기능은 미로그인시 구매를 지원하지 않는다.
                if (ContentsConfig.use_evvovex_market)
                {
                    Util.ShowMessageBox(LangConf.GetText("text_billing_not_permit_evvovex"));
                }
                else
                {
                    Util.ShowMessageBox(LangConf.GetText("text_billing_not_permit"));
                }
                return;
            }

            // Blocks a second purchase while the cash dialog's static flag says one is underway.
            if (_modal_cash_charge_Anchor.cashChargeInProgress)
            {
                Util.ShowMessageBox(LangConf.GetText("text_billing_already_in_progress"));
                return;
            }


            // 커스텀 인앱 결제 기능을 사용하는 경우 
            if (ContentsConfig.use_evvovex_market)
            {
                BaseExternalAPICaller.PurchaseProductInCustomMarket(null);
            }
            else
            {
                // Acts as a toggle: calling again while the dialog is showing closes it.
                // SetActive(false) hides it in this frame, because Unity's Destroy takes effect
                // only at the end of the frame.
                var previous = ObjectTag.Find(ObjectType.Dialog, "cash");
                if (null != previous && previous.gameObject.activeInHierarchy)
                {
                    previous.gameObject.SetActive(false);
                    GameObject.Destroy(previous.gameObject);
                }
                else
                {
                    var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CashChargeDialogPrefab, "CashCharge");
                }
            }
        }

        public static void PopupMedalShoppingDialog()
        {
            // Same toggle pattern for the medal shop: close the dialog when it is active, open it
            // otherwise.
            var previous = ObjectTag.Find(ObjectType.Dialog, "MedalShopping");
            if (null != previous && previous.gameObject.activeInHierarchy)
            {
                previous.gameObject.SetActive(false);
                GameObject.Destroy(previous.gameObject);
            }
            else
            {
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.MedalShoppingDialogPrefab, "MedalShopping");
            }
        }

        /// <summary>
        /// Asks for confirmation and then sends a MedalExchange for the item's type. The cost shown
        /// is the number of items in the type's mix cost, scaled by the first unlocked unit's
        /// category: infantry x1, artillery x1.2, armor x1.5, rounded down; other categories are
        /// not scaled. With 5 items this gives 5, 6 and 7.
        /// </summary>
        public static void PopupMedalExchange(JsonGameItem jgi)
        {
            int medalCost = 0;
            try
            {
                JsonGameItemType type = Mode.meta.gameItemTypes[jgi.item_type];
                medalCost = type.mix_cost.items.Length;
                var u = Mode.meta.unitTypes[type.unlocks[0].id];
                if ("infantry" == u.category)
                {
                    medalCost = Mathf.FloorToInt(1.0f*medalCost);
                }
                else if ("artillery" == u.category)
                {
                    medalCost = Mathf.FloorToInt(1.2f*medalCost);
                }
                else if ("armor" == u.category)
                {
                    medalCost = Mathf.FloorToInt(1.5f*medalCost);
                }
            }
            catch (SystemException)
            {
                // SystemException covers the failures these lookups can raise, such as a missing
                // key, an empty unlocks array or a null part. The shown cost then falls back to 1.
                medalCost = 1;
            }
            string question = string.Format(LangConf.GetText("MedalExchangeAlarm"), medalCost);
            // Only the yes path sends the exchange. Both RPC outcomes hide the loading wait, and
            // success also refreshes all dialogs so item counts update.
            View.Modal.ShowSimpleAsk(question, "victory_medal", "victory-medal", delegate()
            {
                Util.ShowLoadingWait(true);
                var exchange = new MedalExchange(jgi.item_type);
                Util.RPC_Send(exchange, new RPCHandlers(
                delegate(object req, RPCClient client)
                {
                    Util.ShowLoadingWait(false);
                    Util.RefreshAllDialogs();
                },
                delegate(object req, RPCClient client)
                {
                    Util.ShowLoadingWait(false);
                }
                ));

            },
                null
                );
        }

        public static GameObject PopupVipInfo()
        {
            // There is no duplicate check. The created object is returned so the caller can
            // configure it.
            return WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.VipInfoDialogPrefab, "VipInfo");
        }

        /// <summary>
        /// Reminds the player about the periodic cash product once the remaining count drops below
        /// 4. A negative count or a region without the product ends it at once. The last count the
        /// player answered is kept in PlayerPrefs. A reminder appears when the current count
        /// differs from it, and either button stores the current count, so each count is asked
        /// once. For example, with remain_day 2 and a stored "3", the repeat text shows 3
        /// (remain_day + 1); a count of 0 uses the end text.
        /// </summary>
        public static void PopupPeriodicCash()
        {
            // 마지막 알림 + 하루에 한번, 이후 계속 미 구매시 같은 날에도 계속 노티
            int remain_day = Util_ServerValue.PeriodicCashRemainCount;
            if (remain_day < 0) return;   // service 받지 못함
            if (!Util_ServerValue.PeriodicCashExist) return;   // 정기결제 없는 국가는 그냥 넘어감
            // 마지막 노티 날짜
            string last_alarm_day = PlayerPrefs.GetString("PERIODIC_LAST_ALARM_COUNT", "EMPTY"); // 첫 설치시 -1
            // On first run, -1 is stored so the comparison below has a value that no count from 0
            // to 3 matches.
            if (last_alarm_day == "EMPTY")
            {
                PlayerPrefs.SetString("PERIODIC_LAST_ALARM_COUNT", "-1");
                last_alarm_day = "-1";
            }
            // 결제 기간 4일 남은 순간부터 결제 요청 메시지 출력하도록 조건 작성
            if (remain_day < 4)
            {
                if (remain_day < 0)
                    remain_day = -1;   // << 결제 기간이 끝났는지 확인하기 위해 -2 -> -1로 수정

                // The comparison is done on strings: remain_day 2 becomes "2".
                if (last_alarm_day != string.Empty + remain_day)
                {
                    JsonProductType product = Mode.meta.productTypes["com.iap.warstory.and.period1"];
                    string msg = string.Empty;
                    if (remain_day == 0)
                    {
                        msg = string.Format(LangConf.GetText("periodic_cash_buy_end"), product.name);
                    }
                    else
                    {
                        msg = string.Format(LangConf.GetText("periodic_cash_buy_repeat"), product.name, remain_day + 1);
                    }
                    View.Modal.ShowSimpleAsk(msg,
                                             product.sprite,
                                             "cash"
                                                     , new SimpleAskDialog.Delegate(
                                                       () =>
                                                       {
                                                           // 결제창으로 이동할 경우
                                                           PlayerPrefs.SetString("PERIODIC_LAST_ALARM_COUNT", string.Empty + remain_day);
                                                           // The stored count is written before opening the
                                                           // cash flow, so the reminder stays quiet for this
                                                           // count even if the player backs out of buying.
                                                           PopupCashDialog();
                                                       }
                            )
                                                     , new SimpleAskDialog.Delegate(
                                                       () =>
                                                       {
                                                           PlayerPrefs.SetString("PERIODIC_LAST_ALARM_COUNT", string.Empty + remain_day);
                                                       }
                            )
                            );
                }
            }
        }

        /// <summary>
        /// Asks the top menu to show its cash event button, using DontRequireReceiver so a menu
        /// without that method raises no error. It then twinkles the button if at least one game
        /// event needs a cash popup; the first match ends the scan. Nothing happens when the top
        /// menu is not found.
        /// </summary>
        public static void RefreshCashEventButton()
        {
            var panel = ObjectTag.Find(ObjectType.Environment, "topmenu");
            if (panel != null)
            {
                panel.gameObject.SendMessage("ShowCashEventButton", true, SendMessageOptions.DontRequireReceiver);
                foreach (var elem in Mode.abs_me.game_events.Values)
                {
                    if (elem.need_cash_popup)
                    {
                        Util.Twinkle(ObjectType.Button, "cash_event");
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the mission dialog on its Event tab when a game event in a category marked for
        /// popups by server config needs a popup. The first match ends the scan.
        /// </summary>
        public static void NotifyGameEvent()
        {
            bool popup = false;
            foreach (var elem in Mode.abs_me.game_events.Values)
            {
                if (Util_ServerValue.IsPopupGameEventCategory(elem.category))
                {
                    if (elem.need_popup)
                    {
                        popup = true;
                        break;
                    }
                }
                if (popup) break;
            }
            if (popup)
            {
                View.PopupMissionDialog(_dialog_order_dialog_Anchor.TabType.Event);
            }
        }

        /// <summary>
        /// Uses the same account checks as PopupCashDialog, with two differences: a guest with
        /// purchases disabled gets a plain message instead of the convert prompt, and there is no
        /// in-progress check. It then toggles the cash event dialog the same way.
        /// </summary>
        public static void PopupCashEventDialog()
        {
            string user_id;
            if (null != Mode.abs_me &&
                null != Mode.abs_me.account)
            {
                // PMC 구매를 위한 user_id 정규화
                user_id = Mode.abs_me.account.user_id;
                if (user_id.StartsWith("-"))
                {
                    user_id = user_id.Remove(0, 1);
                }
                // 게스트 로그인 막음
                if (Util.isGuestLogin() && !Util_ServerValue.IsEnabledGuestPurchase())
                {
                    if (ContentsConfig.use_evvovex_market)
                    {
                        Util.ShowMessageBox(LangConf.GetText("text_billing_not_permit_evvovex"));
                    }
                    else
                    {
                        Util.ShowMessageBox(LangConf.GetText("text_billing_not_permit"));
                    }
                    return;
                }
            }
            else
            {
                if (ContentsConfig.use_evvovex_market)
                {
                    Util.ShowMessageBox(LangConf.GetText("text_billing_not_permit_evvovex"));
                }
                else
                {
                    Util.ShowMessageBox(LangConf.GetText("text_billing_not_permit"));
                }
                return;
            }
            var cashCharge = ObjectTag.Find(ObjectType.Dialog, "cash_event");
            if (null != cashCharge && cashCharge.gameObject.activeInHierarchy)
            {
                cashCharge.gameObject.SetActive(false);
                GameObject.Destroy(cashCharge.gameObject);
            }
            else
            {
                var popup = WarcloudApp.Main.Script.AddPrefab(
                WarcloudApp.UICam.mainObject,
                WarcloudApp.BC.UI.CashEventDialogPrefab,
                "CashEvent");
            }
        }

        public static void PopupRenameForceDialog()
        {
            // 초기에 계정 생성시 유저 Force 이름 지정하는 화면을 출력합니다.
            if (ObjectTag.IsActive(ObjectType.Dialog, "force_rename"))
            {
                return;
            }
            // The prefab is loaded from Resources on each call. A missing prefab means nothing is
            // shown.
            var prefab = (GameObject)Resources.Load("Prefabs_UI/force_rename_panel");
            if (null != prefab)
            {
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, prefab, "force_rename_panel");
            }
        }

        public static void PopupCouponInputDialog()
        {
            // Same pattern for coupon input: skip when one is active, otherwise load and open it.
            if (ObjectTag.IsActive(ObjectType.Dialog, "input_coupon"))
            {
                return;
            }
            var prefab = (GameObject)Resources.Load("Prefabs_UI/coupon_input_dialog");
            if (null != prefab)
            {
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, prefab, "coupon_input_dialog");
            }
        }


        /// <summary>
        /// Plays the credit roll as a fade panel with the credit text: no delay before the text, 28
        /// seconds of text time, on a black background. CreditFadeOutCallback runs when the fade
        /// ends.
        /// </summary>
        public static void PopupCreditPageDialog()
        {
            // 최초 로그인시 인트로 시스템 텍스트가 모두 올라간 다음, 크레딧 화면을 출력합니다.
            fade_title_panel fade = Util.AddFadeCreditPanel(LangConf.GetText("text_credit_list"), CreditFadeOutCallback);
            fade_credit_panel comp = fade.gameObject.GetComponent<fade_credit_panel>();
            comp.showTime = 0.0f;
            comp.textShowTime = 28.0f;

            fade.ShowBlackBG(true);
            SFXTable.SetMute(false, "FirstLogin");
            SFXTable.SetMute(true, "FirstLogin");
            fade.StartShow();
        }

        /// <summary>
        /// Shows the credit dialog once the fade is over. It points the dialog's anchor at the UI
        /// camera, makes the dialog visible by layer, unmutes the fade-out sound group and plays a
        /// notification sound.
        /// </summary>
        static void CreditFadeOutCallback()
        {
            var dlgCredit = ObjectTag.Find(ObjectType.Dialog, "credit");
            if (dlgCredit != null)
            {
                var anchor = dlgCredit.gameObject.GetComponent<UIAnchor>();
                if (anchor != null)
                {
                    anchor.uiCamera = WarcloudApp.UICam.uiCamera.camera;
                }
                UIHelper.ShowByLayer(dlgCredit.gameObject, true);
            }
            SFXTable.SetMute(false, "FirstLoginFadeOut");
            SFXTable.Play(SFX.NOTIFICATION);
        }

        public static void PopupRenameCorpsDialog()
        {
            // Same guard-then-load pattern as the force rename dialog.
            if (ObjectTag.IsActive(ObjectType.Dialog, "corps_rename"))
            {
                return;
            }
            var prefab = (GameObject)Resources.Load("Prefabs_UI/corps_rename_panel");
            if (null != prefab)
            {
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, prefab, "corps_rename_panel");
            }
        }

        public static void PopupCreateCorpsDialog()
        {            
            // The create dialog is guarded by the corps_info tag, the same tag
            // PopupInfoCorpsDialog checks. An open corps info dialog therefore blocks this one
            // too.
            if (ObjectTag.IsActive(ObjectType.Dialog, "corps_info"))
            {
                return;
            }
            WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsCreateUIPrefab, "create_corps_dialog");
        }

        /// <summary>
        /// Opens a double-check dialog and fills its title, description, inputstr and OK listener.
        /// An active one makes this a no-op, and the new listener is not applied.
        /// </summary>
        public static void AskInputCheckDialog(string title, string desc, string inputstr, modal_double_check_ask.OKListener listener)
        {
            if (ObjectTag.IsActive(ObjectType.Dialog, "double_check_ask"))
            {
                return;
            }
            var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.DoubleCheckAskUIPrefab, "double_check_ask");
            if (null != popup)
            {
                var ask = popup.GetComponent<modal_double_check_ask>();
                ask.title.text = title;
                ask.desc.text = desc;
                ask.inputstr = inputstr;
                ask.listener = listener;
            }
        }

        /// <summary>
        /// Opens corps info for the given id. go and its component are used without null checks, so
        /// the prefab must carry modal_corps_info.
        /// </summary>
        public static void PopupInfoCorpsDialog(string corpsid)
        {
            if(ObjectTag.IsActive(ObjectType.Dialog, "corps_info"))
            {
                return;
            }
            GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsInfoUIPrefab, "modal_corps_info");
            modal_corps_info info = go.GetComponent<modal_corps_info>();
            info.SetCorpsID(corpsid);
        }

        /// <summary>
        /// Replaces the corps screens with the defense order editor. The three corps dialogs,
        /// including any earlier editor, are destroyed first, so only one editor remains. The new
        /// editor gets UIStretchEx and ScaleZSynchronizerWithX added and is switched into defense
        /// list editing for the given corps.
        /// </summary>
        public static void PopupMyCorpsDefenseListSetting(JsonCorps currentCorps, JsonCorpsForce corps)
        {
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_order_editing");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_main");
            ObjectTag.DestroyGameObject(ObjectType.Dialog, "corps_info");
            GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsCombatOrderDialogPrefab, "corps_order_editing");
            UIStretchEx uiStretch = go.AddComponent<UIStretchEx>();
            ScaleZSynchronizerWithX scaleZ = go.AddComponent<ScaleZSynchronizerWithX>();
            
            dialog_corps_main_prepare_combat prepareCompo = go.GetComponent<dialog_corps_main_prepare_combat>();
            prepareCompo.SetDefenseListEditingMode(currentCorps, corps);
        }

        /// <summary>
        /// Opens the mystery box dialog only for an item the player holds with a count other than
        /// 0. multiSelect picks the multi-box prefab. The dialog is given the item id and the
        /// repeat mode, which defaults to None.
        /// </summary>
        public static void PopupMysteryBoxDialog(string itemID, bool multiSelect, MysteryBoxDialog.RepeatMode mode = MysteryBoxDialog.RepeatMode.None)
        {
            if (ObjectTag.IsActive(ObjectType.Dialog, "mystery_box"))
            {
                return;
            }
            JsonGameItem jgi;
            if (Mode.abs_me.items.TryGetValue(itemID, out jgi))
            {
                if (jgi.count == 0)
                {
                    return;
                }
            }
            else
            {
                return;
            }
            GameObject mysteryBoxPrefab = null;

            if (multiSelect)
            {
                mysteryBoxPrefab = (GameObject)Resources.Load("Prefabs_UI/MysteryBoxMultiDialog");
            }
            else
            {
                mysteryBoxPrefab = (GameObject)Resources.Load("Prefabs_UI/MysteryBoxDialog");
            }
            
            if (mysteryBoxPrefab != null)
            {
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, mysteryBoxPrefab, "mystery_box_dialog");
                MysteryBoxDialog msd = popup.GetComponent<MysteryBoxDialog>();
                if (msd != null)
                {
                    msd.SetBoxItemID(itemID);
                    msd.SetMode(mode);
                }
            }
        }

        /// <summary>
        /// Opens the NPC manage dialog and hands it the aide type info when the component is
        /// present.
        /// </summary>
        public static void PopupNPCManageDialog(JsonAideType npcInfo)
        {
            if (WarcloudApp.BC != null && WarcloudApp.BC.UI != null && WarcloudApp.BC.UI.RevengePrefab != null)
            {
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.NPCManageDialogPrefab, "npc_manage_dialog");
                if (popup != null)
                {
                    npc_manage_dialog dlg = popup.GetComponent<npc_manage_dialog>();
                    if (dlg != null)
                    {
                        dlg.SetNPCInfo(npcInfo);
                    }
                }
            }
        }

        public static void PopupRevengeDialog()
        {
            if (WarcloudApp.BC != null && WarcloudApp.BC.UI != null && WarcloudApp.BC.UI.RevengePrefab != null)
            {
                WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.RevengePrefab, "revenge_dialog");
            }
        }
        
        public static void PopupFriendDialog()
        {
            // Opening friends is delegated to the bottom-left anchor's OpenFriendsDialog. Nothing
            // happens when the anchor or its component is missing.
            if (WarcloudApp.BC != null && WarcloudApp.BC.UI != null && WarcloudApp.BC.UI.BottomLeft != null)
            {
                var bl = WarcloudApp.BC.UI.BottomLeft.GetComponent<_bottom_left_Anchor>();
                if (bl != null)
                {
                    bl.OpenFriendsDialog();
                }
            }
        }

        public static void PopupRetryBossAskDialog(string bossCombatID)
        {
            // Loads the retry prompt from Resources and gives it the boss combat id. There is no
            // duplicate check.
            var prefab = (GameObject)Resources.Load("Prefabs_UI/retry_boss_ask_dialog");
            if (null != prefab)
            {
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, prefab, "retry_boss_ask_dialog");
                var dlg = popup.GetComponent<retry_boss_ask_dialog>();
                if (null != dlg)
                {
                    dlg.SetCombatID(bossCombatID);
                }
            }
        }

        /// <summary>
        /// Sets the layer by name on the object and then, depth first, on all its descendants; the
        /// name is resolved again at each level. A null object does nothing.
        /// </summary>
        public static void ResetLayer(GameObject _go, string _layer)
        {
            if (null != _go)
            {
                _go.layer = LayerMask.NameToLayer(_layer);
                for (int ii = 0; ii < _go.transform.childCount; ++ii)
                {
                    Transform child = _go.transform.GetChild(ii);
                    ResetLayer(child.gameObject, _layer);
                }
            }
        }

        /// <summary>
        /// Same walk using a layer number, which skips the name lookup on every level.
        /// </summary>
        public static void ResetLayer(GameObject _go, int _layer)
        {
            if (null != _go)
            {
                _go.layer = _layer;
                for (int ii = 0; ii < _go.transform.childCount; ++ii)
                {
                    Transform child = _go.transform.GetChild(ii);
                    ResetLayer(child.gameObject, _layer);
                }
            }
        }

        /// <summary>
        /// Battle-screen helpers that read BF.UI objects. Most return early when the needed battle
        /// UI pieces are null.
        /// </summary>
        public static class Combat
        {
            /// <summary>
            /// Set by ShowUnitInfo when the panel is opened and cleared by HideUnitInfo.
            /// </summary>
            public static bool LookingUnitInfo = false;
            public static void ForceReleaseDeployDragUnit()
            {
                // If the camera group lacks the drag component, GetOrCreate adds a fresh one
                // before its drag state is read.
                UnitDragScene dse = GetOrCreate<UnitDragScene>(WarcloudApp.Cam.groupObject);
                if (null != dse && dse.isDragUnit)
                {
                    dse.ForceReleaseUnit();
                }
            }

            /// <summary>
            /// Flips the unit list: a list that is slid away is shown, and a visible list is
            /// hidden.
            /// </summary>
            public static void ToggleBattleUnitList()
            {
                if (null == WarcloudApp.BF.UI.BattleUnits || null == WarcloudApp.BF.UI.MenuNew)
                    return;
                var bu = WarcloudApp.BF.UI.BattleUnits.GetComponent<UI.BattleUnitHandler>();
                bool state = bu.Owner.IsDialogSlideHide();
                ActivateBattleUnitList(state);
            }


            public static void ActivateBattleUnitList(bool _state)
            {
                // Shows or hides without forcing a product refresh of the current category.
                ActivateBattleUnitList(_state, false);
            }

            /// <summary>
            /// Shows (_state true) or hides the deploy list. The deploy count text is visible only
            /// while the list is hidden and neither map editor is on. Showing releases any dragged
            /// unit, slides the list up, rebuilds products, updates or hides the deploy hint, and
            /// turns off mine detection and dynamite modes when they are on. Hiding only slides the
            /// list down.
            /// </summary>
            public static void ActivateBattleUnitList(bool _state, bool forceUpdateProduct)
            {
                if (null == WarcloudApp.BF.UI.BattleUnits || null == WarcloudApp.BF.UI.MenuNew)
                    return;
                var menu = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
                if (null != menu.DeployDesc)
                {
                    bool visible = !_state && !ContentsConfig.pvpMapEditor && !ContentsConfig.corpsMapEditor;
                    UIHelper.SetActive(menu.DeployDesc, visible); // 전투에 나선 unit의 수
                }
                if (_state)
                {
                    // Read before ShowByLayer changes the layer. True means the list was already
                    // on the Default layer, that is, already shown; false means it is being shown
                    // now.
                    var state = (WarcloudApp.BF.UI.BattleUnits.layer == LayerMask.NameToLayer("Default"));
                    UIHelper.ShowByLayer(WarcloudApp.BF.UI.BattleUnits, true);
                    var bu = WarcloudApp.BF.UI.BattleUnits.GetComponent<UI.BattleUnitHandler>();
                    // 리스트 표시시에는 항상 dse를 해제합니다. (on->off 경우 제외)
                    ForceReleaseDeployDragUnit();
                    bu.Owner.SlideUp();
                    // 새로 전투진입시에만 맨 앞줄부터 갱신합니다.
                    if (!state || bu.curCategory < 0)
                    {
                        // A fresh show, or a list with no chosen category (curCategory below 0),
                        // rebuilds from category 0. An already shown list keeps its category and
                        // rebuilds it only when forceUpdateProduct is set.
                        Util.StartCoroutine(bu.UpdateProducts(0));
                    }
                    else if(forceUpdateProduct == true)
                    {
                        Util.StartCoroutine(bu.UpdateProducts(bu.curCategory));
                    }
                    if (DebugConfig.isBattleEditor)
                    {
                        UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Hide();
                    }
                    else
                    {
                        menu.UpdateDeployComment();
                    }
                    menu.HideDeployComment(); 
                    
                    WarcloudBattlefield warBattle = WarcloudApp.BF.CoreScript;
                    if (warBattle.isMineDetectMode)
                    {
                        warBattle.SetMineDetectMode(false);
                    }
                    if (warBattle.isDynamiteMode)
                    {
                        warBattle.SetDynamiteMode(false);
                    }
                }
                else
                {
                    var bu = WarcloudApp.BF.UI.BattleUnits.GetComponent<UI.BattleUnitHandler>();
                    bu.Owner.SlideDown();
                }
            }

            /// <summary>
            /// Enables the PVP edit complete button and refreshes the cost for the active editor:
            /// defense cost in the PVP map editor, ladder cost in ladder mode. If both flags are
            /// set, pvpMapEditor wins.
            /// </summary>
            public static void EnablePVPEditCompleteButton()
            {
                if (WarcloudApp.BF != null && WarcloudApp.BF.UI != null && null != WarcloudApp.BF.UI.MenuNew)
                {
                    var menu = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
                    if (menu != null)
                    {
                        menu.EnablePVPEditCompleteButton();
                        if (ContentsConfig.pvpMapEditor)
                        {
                            menu.UpdateDefenseCost();
                        }
                        else if (ContentsConfig.ladderCombatMode)
                        {
                            menu.UpdateLadderCost();
                        }
                    }
                }
            }

            /// <summary>
            /// Swaps the deploy hint for the mine-detect hint. With show false, it restores the
            /// normal hint by updating and then hiding the deploy hint.
            /// </summary>
            public static void ShowDetectMineComment(bool show)
            {
                if (null == WarcloudApp.BF.UI.BattleUnits || null == WarcloudApp.BF.UI.MenuNew)
                    return;
                var menu = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
                if (null != menu && null != menu.DeployDesc)
                {
                    if (show)
                    {
                        menu.ShowDetectMineComment();
                    }
                    else
                    {
                        menu.UpdateDeployComment();
                        menu.HideDeployComment();
                    }
                }
            }

            /// <summary>
            /// Same swap as ShowDetectMineComment, but with the dynamite hint.
            /// </summary>
            public static void ShowDynamiteComment(bool show)
            {
                if (null == WarcloudApp.BF.UI.BattleUnits || null == WarcloudApp.BF.UI.MenuNew)
                    return;
                var menu = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
                if (null != menu && null != menu.DeployDesc)
                {
                    if (show)
                    {
                        menu.ShowDynamiteComment();
                    }
                    else
                    {
                        menu.UpdateDeployComment();
                        menu.HideDeployComment();
                    }
                }
            }

            /// <summary>
            /// Opens the unit info panel for a field unit that has combat values. The panel is
            /// activated, sent Show, refreshed with the unit's values, and LookingUnitInfo is set.
            /// A missing panel or missing unit data leaves everything unchanged.
            /// </summary>
            public static void ShowUnitInfo(FieldUnit fu)
            {
                if (WarcloudApp.BF != null && WarcloudApp.BF.UI != null && null != WarcloudApp.BF.UI.CombatUnitInfo)
                {
                    if (fu != null && fu.bunit != null && fu.bunit.jcvalue_ != null)
                    {
                        UIHelper.SetActive(WarcloudApp.BF.UI.CombatUnitInfo, true);
                        WarcloudApp.BF.UI.CombatUnitInfo.SendMessage("Show");
                        var info = WarcloudApp.BF.UI.CombatUnitInfo.GetComponent<combat_unit_info_panel>();
                        if (info != null)
                        {
                            info.Refresh(fu.bunit.jcvalue_);
                        }

                        LookingUnitInfo = true;
                    }
                }
            }

            /// <summary>
            /// Clears LookingUnitInfo first, then acts only if the panel is active. immHide
            /// deactivates the panel at once. Otherwise the panel is sent Hide and left active for
            /// its own components to handle, and the deploy hint is hidden.
            /// </summary>
            public static void HideUnitInfo(bool immHide)
            {
                if (LookingUnitInfo)
                {
                    LookingUnitInfo = false;
                }

                if (WarcloudApp.BF != null && WarcloudApp.BF.UI != null && null != WarcloudApp.BF.UI.CombatUnitInfo && WarcloudApp.BF.UI.CombatUnitInfo.activeInHierarchy)
                {
                    if (immHide)
                    {
                        UIHelper.SetActive(WarcloudApp.BF.UI.CombatUnitInfo, false);
                    }
                    else
                    {
                        WarcloudApp.BF.UI.CombatUnitInfo.SendMessage("Hide");
                        if (WarcloudApp.BF.UI.MenuNew != null)
                        {
                            var menu = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
                            if (menu != null && null != menu.DeployDesc)
                            {
                                menu.HideDeployComment();
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the existing component of type T on the object, or adds one. _go must not be
            /// null.
            /// </summary>
            public static T GetOrCreate<T>(GameObject _go) where T : UnityEngine.Component
            {
                T result = _go.GetComponent<T>();
                if (null == result)
                {
                    result = _go.AddComponent<T>();
                }
                return result;
            }
        }

        /// <summary>
        /// Modal dialogs and the button handlers used with CommonDialog. Each handler receives the
        /// dialog's anchor, and all but ReloadBasecamp destroy it.
        /// </summary>
        public static class Modal
        {
            /// <summary>
            /// OK handler that removes the loading screens and then the dialog.
            /// </summary>
            public static CommonDialog.Delegate CloseDialog = delegate(_modal_common_Anchor _comp)
            {
                CloseLoadingDialogs();
                NGUITools.Destroy(_comp.gameObject);
            };

            /// <summary>
            /// Destroys the dialog, opens the store through the external API, then quits the app.
            /// </summary>
            public static CommonDialog.Delegate GoToMarket = delegate(_modal_common_Anchor _comp)
            {
                NGUITools.Destroy(_comp.gameObject);
                BaseExternalAPICaller.CallGotoMarket();
                Play.Quit();
            };

            public static CommonDialog.Delegate Relogin = delegate(_modal_common_Anchor _comp)
            {
                NGUITools.Destroy(_comp.gameObject);
                ReloginProcess();
            };

            /// <summary>
            /// Clears local content values, stores "NO" under the agreement key, logs out of the
            /// external account and closes the dialog. It does not start a relogin.
            /// </summary>
            public static CommonDialog.Delegate Logout = delegate(_modal_common_Anchor _comp)
            {
                Debug.LogError("Logout");
                ContentsValue.ClearLocal();
                PlayerPrefs.SetString("WARSTORY-EULA-AGREE", "NO");
                BaseExternalAPICaller.CallLogout();
                NGUITools.Destroy(_comp.gameObject);
            };
            /// <summary>
            /// Logs out, then runs the full relogin flow. It is used for error codes 401 and -13
            /// and for unregistered accounts.
            /// </summary>
            public static CommonDialog.Delegate LogoutAndRelogin = delegate(_modal_common_Anchor _comp)
            {
                Debug.LogError("LogoutAndRelogin");
                BaseExternalAPICaller.CallLogout();
                NGUITools.Destroy(_comp.gameObject);
                ReloginProcess();
            };

            /// <summary>
            /// Closes the loading screens and reloads with the player's own base forced. The dialog
            /// is not destroyed here.
            /// </summary>
            public static CommonDialog.Delegate ReloadBasecamp = delegate(_modal_common_Anchor _comp)
            {
                CloseLoadingDialogs();
                View.ReloadBasecamp(true, false);
            };
            public static void ShowUnitLevelUp(FieldUnit _fu, JsonCombatUnit _jcu, JsonEventUnitLevelUp _LvUP)
            {
                // GameObject.Find sees only active objects, so an inactive level-up dialog does
                // not block a new one.
                if (null != GameObject.Find("UnitLevelUpDialog"))
                {
                    return;
                }

                // The new dialog gets the field unit, its combat unit and the level-up event as
                // fields.
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BF.UI.UnitLevelUpDialogPrefab, "UnitLevelUpDialog");
                _modal_unit_levelup_Anchor anchor = popup.GetComponent<_modal_unit_levelup_Anchor>();
                anchor.mFieldUnit = _fu;
                anchor.mJsonCombatUnit = _jcu;
                anchor.mJsonEventUnitLevelUp = _LvUP;
            }

            public static _modal_user_levelup_Anchor ShowUserLevelUp(JsonEventLevelUp _jlu)
            {
                // Returns null when the dialog already exists. Otherwise the new anchor is
                // returned after being given Net.LevelUpQueue_.
                if (null != GameObject.Find("UserLevelUpDialog"))
                {
                    return null;
                }

                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.UserLevelUpDialogPrefab, "UserLevelUpDialog");
                _modal_user_levelup_Anchor anchor = popup.GetComponent<_modal_user_levelup_Anchor>();
                anchor.LevelUpQueue_ = Net.LevelUpQueue_;

                return anchor;
            }

            public static void ShowRankInfoDialog()
            {
                // Opens the rank info help once; an active one by that name blocks a second.
                if (null != GameObject.Find("RankInfoDialog"))
                {
                    return;
                }

                WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.ModalRankInfoHelp, "RankInfoDialog");
            }

            public static void ShowRecoverAllUnits()
            {
                // Same name-based guard for the recover-all-units dialog.
                if (null != GameObject.Find("RecoverAllUnitsDialog"))
                {
                    return;
                }

                WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.RecoverAllUnitDialogPrefab, "RecoverAllUnitsDialog");
            }

            public static void ShowScoutBasecamp(string nickname, string id)
            {
                if (null != GameObject.Find("ScoutBasecampDialog"))
                {
                    return;
                }
                // The scout dialog gets the target user's id and nickname and then refreshes its
                // name label.
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.ScoutBasecampPrefab, "ScoutBasecampDialog");
                var ask = popup.GetComponent<_modal_ask_scout_basecamp_Anchor>();
                if (null != ask)
                {
                    ask.userid = id;
                    ask.usernickname = nickname;
                    ask.RefreshName();
                }
            }

            public static void ShowWatchCorpsReplay(string corpsid, string historyid)
            {
                if (null != GameObject.Find("corps_replay_cost"))
                {
                    return;
                }
                // The replay dialog is given the corps id and history id to act on.
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsWatchReplayWithCost, "corps_replay_cost");
                var ask = popup.GetComponent<modal_ask_watch_corps_replay_with_cost>();
                if (null != ask)
                {
                    ask.corpsid = corpsid;
                    ask.historyid = historyid;
                }
            }

            public static void ShowCorpsGreetingsEdit(JsonCorps corps)
            {
                if (null != GameObject.Find("corps_greetings_edit"))
                {
                    return;
                }
                // The greetings editor receives the corps it edits.
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsGreetingsEdit, "corps_greetings_edit");
                var comp = popup.GetComponent<modal_corps_greetings_edit>();
                if (null != comp)
                {
                    comp.corps = corps;
                }
            }

            public static void ShowCorpsChat()
            {
                // Guarded by tag rather than by name, unlike most dialogs in this class.
                if (ObjectTag.IsActive(ObjectType.Dialog, "corps_chat"))
                {
                    return;
                }
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsChatPrefab, "modal_corps_chat");
            }

            public static void ShowCorpsMemberContextMenu(JsonCorps corps, string userid)
            {
                if (null != GameObject.Find("corps_member_context"))
                {
                    return;
                }
                // The context menu receives the corps and the selected member's user id.
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsMemberContextMenuUIPrefab, "corps_member_context");
                var dlg = popup.GetComponent<modal_corps_member_context_menu>();
                if (null != dlg)
                {
                    dlg.corps = corps;
                    dlg.userid = userid;
                }
            }

            public static void ShowCorpsChargeBomb(JsonCorps corps)
            {
                if (null != GameObject.Find("corps_charge_bomb"))
                {
                    return;
                }
                // The dialog is created without any setup; the component lookup result is not
                // used.
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsChargeBombUIPrefab, "corps_charge_bomb");
                var dlg = popup.GetComponent<modal_corps_charge_bomb>();
            }

            public static void ShowCorpsChangeBomb(modal_corps_change_bomb.ClickListener _listener, bool attackmode, string[] enemies, int default_order)
            {
                if (null != GameObject.Find("corps_change_bomb"))
                {
                    return;
                }
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CorpsChangeBombUIPrefab, "corps_change_bomb");

                // dlg is used without a null check, so the prefab must carry
                // modal_corps_change_bomb. The mode and listener are set before UpdateEnemies
                // receives the enemies and default_order.
                var dlg = popup.GetComponent<modal_corps_change_bomb>();
                dlg.isAttackMode = attackmode;
                dlg.OnClickListener = _listener;
                dlg.UpdateEnemies(enemies, default_order);
            }

            /// <summary>
            /// 보상 받기
            /// </summary>
            public static CommonRewardDialog ShowCommonRewardDialog(string rewardTitle, string rewardDesc, JsonRewardType _jrt, bool alreadyAddDropped, CommonRewardDialog.OKDelegate okDelegate)
            {
                // Reuses a dialog already tagged commonReward, so a second reward replaces the
                // content of the first instead of stacking. A newly created dialog has its
                // ObjectTag initialized so ObjectTag.Find can locate it next time.
                // alreadyAddDropped is set after ShowReward.
                GameObject commonReward = null;
                var tag = ObjectTag.Find(ObjectType.Dialog, "commonReward");
                if (null != tag)
                {
                    commonReward = tag.gameObject;
                }
                else
                {
                    commonReward = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CommonRewardDialogPrefab, "CommonRewardDialog");
                    tag = commonReward.GetComponent<ObjectTag>();
                    if (null != tag)
                    {
                        tag.Init();
                    }
                }

                var compo = commonReward.GetComponent<CommonRewardDialog>();
                compo.ShowReward(rewardTitle, rewardDesc, _jrt, okDelegate);
                compo.alreadyAddDropped = alreadyAddDropped;

                return compo;
            }

            public static CommonRewardDialog ShowCommonItemRewardDialog(string rewardTitle, string rewardDesc, JsonRewardType _jrt, CommonRewardDialog.OKDelegate okDelegate = null)
            {
                // Same reuse pattern under its own commonItemReward tag. alreadyAddDropped is not
                // set here.
                GameObject commonReward = null;
                var tag = ObjectTag.Find(ObjectType.Dialog, "commonItemReward");
                if (null != tag)
                {
                    commonReward = tag.gameObject;
                }
                else
                {
                    commonReward = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CommonItemRewardDialogPrefab, "CommonItemRewardDialog");
                    tag = commonReward.GetComponent<ObjectTag>();
                    if (null != tag)
                    {
                        tag.Init();
                    }
                }

                var compo = commonReward.GetComponent<CommonRewardDialog>();
                compo.ShowReward(rewardTitle, rewardDesc, _jrt, okDelegate);

                return compo;
            }

            public static CommonRewardDialog ShowCommonRewardMiniDialog(string rewardTitle, string rewardDesc, JsonRewardType _jrt, bool alreadyAddDropped = false, CommonRewardDialog.OKDelegate okDelegate = null)
            {
                // Shares the commonReward tag with ShowCommonRewardDialog. If the full reward
                // dialog is open, it is reused instead of creating the mini one, and the reverse
                // also holds.
                GameObject commonReward = null;
                var tag = ObjectTag.Find(ObjectType.Dialog, "commonReward");
                if (null != tag)
                {
                    commonReward = tag.gameObject;
                }
                else
                {
                    commonReward = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CommonRewardMiniDialogPrefab, "CommonRewardMiniDialog");
                    tag = commonReward.GetComponent<ObjectTag>();
                    if (null != tag)
                    {
                        tag.Init();
                    }
                }

                var compo = commonReward.GetComponent<CommonRewardDialog>();
                compo.ShowReward(rewardTitle, rewardDesc, _jrt, okDelegate);
                compo.alreadyAddDropped = alreadyAddDropped;
                return compo;
            }

            public static modal_visit_friend_ask ShowVisitFriendAsk(string neighborID, modal_visit_friend_ask.ActionHandler visitHandler, modal_visit_friend_ask.ActionHandler actionHandler)
            {
                // Created without a duplicate check. The component is returned, or null if the
                // prefab lacks it.
                var go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.VisitFriendAskPrefab, "modal_visit_friend_ask");
                var compo = go.GetComponent<modal_visit_friend_ask>();
                if (null != compo)
                {
                    compo.SetContent(neighborID, visitHandler, actionHandler);
                }
                return compo;
            }

            public static modal_bulk_collect_resource ShowBulkCollectResource(List<BuildingControl.BulkGatherInfo> infos, modal_bulk_collect_resource.ActionHandler oneHandler, modal_bulk_collect_resource.ActionHandler allHandler)
            {
                // Same as ShowVisitFriendAsk: no duplicate check, and the content handlers are set
                // when the component exists.
                var go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.BulkCollectResourcePrefab, "modal_bulk_collect_resource");
                var compo = go.GetComponent<modal_bulk_collect_resource>();
                if (null != compo)
                {
                    compo.SetContent(infos, oneHandler, allHandler);
                }
                return compo;
            }

            public static _modal_common_Anchor ShowCommonDialog(string _dlgname)
            {
                // Returns null without creating anything while the user level-up dialog is open.
                // Otherwise it returns the new dialog named _dlgname for the caller to fill.
                if (null != GameObject.Find("UserLevelUpDialog"))
                {
                    return null;
                }

                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CommonDialogPrefab, _dlgname);
                _modal_common_Anchor anchor = popup.GetComponent<_modal_common_Anchor>();

                return anchor;
            }

            public static training_part_mix_dialog ShowTrainingItemMixDialog(JsonGameItem gi)
            {
                // Opens the training part mix dialog for the item with no duplicate check.
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.TrainingItemMixDialogPrefab, "TrainingItemMixDialog");
                var dlg = popup.GetComponent<training_part_mix_dialog>();
                if (null != dlg)
                {
                    dlg.SetItem(gi);
                }
                return dlg;
            }

            /// <summary>
            /// Picks the prefab by the item this one mixes into. If gi.id's type names a mix target
            /// whose mix cost lists more than 2 items (for example 3), the array mix dialog is
            /// used. With 2 or fewer, or when any lookup fails, the default mix dialog is used.
            /// </summary>
            public static item_mix_dialog ShowItemMixDialog(JsonGameItem gi)
            {
                var prefab = WarcloudApp.BC.UI.ItemMixDialogPrefab; // default : MixDialog
                
                JsonGameItemType type;
                if (Mode.meta.gameItemTypes.TryGetValue(gi.id, out type))
                {
                    string mixTargetItemID = type.mix_target;
                    if (!string.IsNullOrEmpty(mixTargetItemID))
                    {
                        JsonGameItemType mixTarget;
                        if (Mode.meta.gameItemTypes.TryGetValue(mixTargetItemID, out mixTarget))
                        {
                            if(mixTarget.mix_cost.items.Length > 2)
                            {
                                prefab = WarcloudApp.BC.UI.ItemArrayMixDialogPrefab;
                            }
                        }
                    }
                }
                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, prefab, "ItemMixDialog");
                var dialog = popup.GetComponent<item_mix_dialog>();
                if (null != dialog)
                {
                    dialog.SetItem(gi);
                }
                return dialog;
            }

            public static void ShowMyInfoDialog()
            {
                // Opens my info unless a tagged one is already active.
                if (ObjectTag.IsActive(ObjectType.Dialog, "myinfo"))
                {
                    return;
                }

                var popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.MyInfoDialogPrefab, "my_info_dialog");
            }

            /// <summary>
            /// Reuses the tagged shutdown panel if present, otherwise creates one. It then makes
            /// the panel visible by layer and fills it from j.
            /// </summary>
            public static void ShowShutdownPanel(JsonShutdown j)
            {
                GameObject popup = null;
                var tag = ObjectTag.Find(ObjectType.Dialog, "shutdown");
                if (null != tag)
                {
                    popup = tag.gameObject;
                }
                else
                {
                    popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.Common.ShutdownPanelPrefab, "shutdown_dialog");
                }
                UIHelper.ShowByLayer(popup, true);
                var comp = popup.GetComponent<shutdown_panel>();
                comp.SetInfo(j);
            }

            public static void ShowErrorDialog(JsonError e)
            {
                // Not suppressed, so the chosen recovery handler stays in place.
                ShowErrorDialog(e, false);
            }

            /// <summary>
            /// Turns a server error into a dialog and a recovery action. Some types are handled and
            /// return early: VersionError, MaintenanceError, ServerChangeError, and GameError
            /// outside battle. The rest pick a handler, swap known message fragments for localized
            /// text, and show the error dialog. Codes 401 and -13 also get a logout button.
            /// </summary>
            public static void ShowErrorDialog(JsonError e, bool suppress)
            {
                // 2013-07-16 추가. 에러에 따른 대체문구를 표시합니다.
                string title = Localization.instance.Get(e.type);
                string comment = !string.IsNullOrEmpty(e.message) ? e.message : string.Empty;

                // 2013-09-24 서버측 오류로 전투 결과 전송이 불가능할 수 있습니다. 로그인 창으로 강제로 이동 처리합니다.
                bool param_logout = false;
                // Known GameError messages get their own localized dialog with a close button. In
                // battle, the flow goes on to the generic handling with logout requested, except
                // for "not corps member". Outside battle it ends here, so an unknown GameError
                // shows nothing.
                if (e.type == "GameError")
                {
                    bool enable = true;
                    // 잘못된 페이스북 정보
                    if (comment.Contains("facebook id not found"))
                    {
                        comment = Localization.instance.Get("err_facebook_id_not_found");
                    }
                    // 로그인 시도 중 모종의 이유로 네트워크 도중 오류 발생한 경우, 중복 신규 계정이 만들어지려 할 때 이를 마지막으로 출력
                    else if (comment.Contains("no more neighbor") && !comment.Contains("inviter no more neighbor"))
                    {
                        comment = Localization.instance.Get("text_error_no_more_neighbor");
                    }
                    // 초대 도중 새로 생성된 중복 계정 정리
                    else if (comment.Contains("inviter no more neighbor"))
                    {
                        comment = Localization.instance.Get("text_error_inviter_no_more_neighbor");
                    }
                    // 갓 가입한 계정의 매핑 정보를 찾지 못하는 오류 발생
                    else if (comment.Contains("account not found"))
                    {
                        comment = Localization.instance.Get("KAKAO_NOT_FOUND");
                    }
                    // 계정은 등록되었으나 사령관 정보를 찾지 못하는 오류 발생 - 2013-09-25
                    else if (comment.Contains("force not found"))
                    {
                        comment = Localization.instance.Get("KAKAO_NOT_FOUND");
                    }
                    else
                    {
                        enable = false;
                    }

                    if (enable)
                    {
                        ShowErrorDialog(title, comment, string.Empty, CloseDialog);
                    }

                    if (WarcloudApp.Main.Script.isBattle)
                    {
                        // 2013-09-28 연합전장에서의 강제 종료는 스킵(강제 로그아웃하지 않음)
                        if (e.message != "not corps member")
                        {
                            param_logout = true;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else if (e.type == "VersionError")
                {
                    // 버전 업데이트를 기다리는 시도(fb/kakao)가 아니라면 기존 리다이렉트 주소 w/o sso.zone
                    BaseExternalAPICaller.ForcedRedirectMarketAddress = null;
                    // The redirect is used only when it is longer than 5 characters. Otherwise the
                    // forced address stays cleared from the line above.
                    if (!string.IsNullOrEmpty(e.redirect) && e.redirect.Length > 5)
                    {
                        BaseExternalAPICaller.ForcedRedirectMarketAddress = e.redirect;
                    }

                    ShowErrorDialog("text_version_error_title",
                                    "text_version_different_go_to_market", e.message, GoToMarket);
                    // 대기중인 통신 제거
                    Util.ClearRPCRequests(true);
                    return;
                }
                else if (e.type == "MaintenanceError")
                {
                    // Maintenance becomes a close-category shutdown panel, with e.code passed as
                    // its time. Pending requests are then cleared.
                    var j = new JsonShutdown();
                    j.desc = e.message;
                    j.category = "close";
                    j.time = e.code;
                    ShowShutdownPanel(j);

                    // 대기중인 통신 제거
                    Util.ClearRPCRequests(true);
                    return;
                }
                else if (e.type == "ServerChangeError")
                {
                    // Switches the RPC host for later requests and shows nothing to the player.
                    Util.RPC.temp_host = e.message;
                    return;
                }

                bool relogin = false;
                string log_string = string.Empty;

                // Network-type failures, and GameErrors in battle, ask for a base reload only
                // while the main phase is InGame. In other phases the Relogin handler below is
                // kept.
                if (param_logout || e.type == "ServerError" || e.type == "TimeoutError" || e.type == "HttpError" || e.type == "ExceptionError")
                {
                    if (WarcloudApp.Main.Script.phase == _Main.Phase.InGame)
                    {
                        relogin = true;
                    }
                }

                // 오류 발생시 수행할 재로그인(or reload basecamp) 코드
                View.CommonDialog.Delegate actionDelegate = Relogin;
                // Handler choice: suppress only closes the dialog and leaves the request queue
                // untouched. A reload calls ClearRPCRequests without the true argument. Any other
                // case calls ClearRPCRequests(true) and keeps Relogin.
                if (suppress)
                {
                    actionDelegate = CloseDialog;
                }
                else if (relogin)
                {
                    Util.ClearRPCRequests();
                    actionDelegate = ReloadBasecamp;
                }
                else
                {
                    Util.ClearRPCRequests(true);
                }

                // 에러 메세지 언어팩을 2.0부터 부분 사용합니다.
                if (Localization.instance.Has(comment))
                {
                    // A message that is itself a localization key is used as is. Otherwise the
                    // tests are tried in order and the first match wins, so "Connection was reset"
                    // gets its own text before the broader "Connection" test. For example, a
                    // TimeoutError saying "Request timed out" becomes TimeoutErrorText, and a
                    // ServerError containing "internal" becomes InternalServerError.
                    comment = Localization.instance.Get(comment);
                }
                else if (e.type == "TimeoutError")
                {
                    comment = Localization.instance.Get("TimeoutErrorText");
                }
                else if (comment.IndexOf("not resolve host") >= 0 || comment.IndexOf("Unable to resolve host") >= 0)
                {
                    comment = Localization.instance.Get("CouldNotResolveHost");
                }
                else if (comment.IndexOf("Connection was reset") >= 0)
                {
                    comment = Localization.instance.Get("ConnectionWarReset");
                }
                else if (comment.IndexOf("session is expired") >= 0)
                {
                    comment = Localization.instance.Get("SessionIsExpired");
                }
                else if (comment.IndexOf("Internal Server") >= 0
                         || (e.type == "ServerError" && comment.IndexOf("internal") >= 0))
                {
                    comment = Localization.instance.Get("InternalServerError");
                }
                else if (comment.IndexOf("Network is unreachable") >= 0 || comment.IndexOf("connect failed") >= 0 || comment.IndexOf("Connection") >= 0)
                {
                    comment = Localization.instance.Get("NetworkIsUnreachable");
                }
                else if (comment.IndexOf("unregisterd") >= 0)
                {
                    // 카카오에서 mapper의 키가 변경되었다고 간주합니다.
                    actionDelegate = Modal.LogoutAndRelogin;
                    // This match also replaces the handler with LogoutAndRelogin.
                    comment = LangConf.GetText("text_kakaotalk_unregister3");
                }
                else if (comment.IndexOf("FileNotFound") >= 0)
                {
                    comment = Localization.instance.Get("InternalServerError");
                }
                else if (comment.IndexOf("query has expired") >= 0)
                {
                    comment = Localization.instance.Get("QueryExpiredError");
                }
                else if (comment.IndexOf("EOFException") >= 0)
                {
                    comment = Localization.instance.Get("EOFExceptionError");
                }
                else if (comment.IndexOf("buy only once") >= 0)
                {
                    comment = Localization.instance.Get("CanBuyOnlyOnce");
                }
                else if (comment.Contains("migration in progress"))
                {
                    comment = Localization.instance.Get("ERR_MIGRATION_IN_PROGRESS");
                }
                else if (comment.Contains("ETIMEDOUT"))
                {
                    comment = Localization.instance.Get("ERR_ETIMEDOUT");
                }
                else if (comment.Contains("duplicated id"))
                {
                    comment = Localization.instance.Get("text_error_duplicated_id");
                }

                if (string.IsNullOrEmpty(comment))
                {
                    // Reached when the server sent no message and no branch filled one.
                    comment = "Unknown Error!";
                }

                if (DebugHelper.enableLog)
                {
                    Debug.LogWarning("type " + title);
                }
                // The two secretweapon messages are mapped only in the else branch of this log
                // check, so with logging on they keep their raw text.
                if (DebugHelper.enableLog)
                {
                    Debug.LogWarning("msg " + comment);
                }
                else
                {
                    // 팔란티어 전투장 지도 공개 에러
                    if (comment.Contains("secretweapon unavailable"))
                    {
                        comment = Localization.instance.Get("SECRETWEAPON_UNAVAILABLE");
                    }
                    // 전투장 지도 공개 에러
                    else if (comment.Contains("secretweapon already destroyed"))
                    {
                        comment = Localization.instance.Get("SECRETWEAPON_ALREADY_DESTROYED");
                    }
                }
                // "just_unregistered" overrides any earlier handler choice with Logout.
                if (e.message == "just_unregistered")
                {
                    actionDelegate = Logout;
                }

                // Codes 401 and -13 add a logout button wired to LogoutAndRelogin next to the
                // chosen OK handler. log_string is still empty here, so the notice text comes from
                // an empty key.
                if (e.code == 401 || e.code == -13)
                {
                    ShowErrorDialog_Logout(title, comment, log_string, actionDelegate, LogoutAndRelogin);
                }
                else
                {
                    ShowErrorDialog(title, comment, log_string, actionDelegate);
                }
            }

            public static void CloseLoadingDialogs()
            {
                // Removes the base and tutorial loading screens if they exist.
                ObjectTag.DestroyGameObject(ObjectType.Environment, "loading_basecamp");
                ObjectTag.DestroyGameObject(ObjectType.Environment, "loading_tutorial");
            }

            /// <summary>
            /// Full return to the login screen. It closes the loading screens, drops cached
            /// metadata unless reset_meta is false, reinitializes Util, and shows the login dialog
            /// through View.Relogin.
            /// </summary>
            public static void ReloginProcess(bool reset_meta = true)
            {
                CloseLoadingDialogs();
                if (reset_meta)
                {
                    Util.RPC.metadata = null;
                    Util.RPC.metadata_loaded = false;
                }
                Util.Initialize();
                View.Relogin();
            }

            public static void ShowErrorDialog(string title, string comment, string notice)
            {
                // Uses Relogin as the OK action.
                ShowErrorDialog(title, comment, notice, Relogin);
            }

            /// <summary>
            /// title, comment and notice are keys passed through LangConf.GetText. Callers that
            /// already localized text, such as the error path above, pass it through a second time.
            /// The loading wait is hidden first so it does not cover the dialog.
            /// </summary>
            public static void ShowErrorDialog(string title, string comment, string notice, CommonDialog.Delegate onOK)
            {
                var arg = new CommonDialog.Argument();
                arg.mObjectName = "ErrorDialog";
                arg.mShowYesNo = false;
                arg.mOkHandler = onOK;
                arg.mTitle = LangConf.GetText(title);
                arg.mComment = LangConf.GetText(comment);
                arg.mNotice = LangConf.GetText(notice);
                Util.ShowLoadingWait(false);
                CommonDialog.Show(arg);
            }

            public static void ShowErrorDialog_Logout(string title, string comment, string notice, CommonDialog.Delegate onOK, CommonDialog.Delegate onLogout)
            {
                var arg = new CommonDialog.Argument();
                arg.mObjectName = "ErrorDialog";
                arg.mShowYesNo = false;
                arg.mOkHandler = onOK;
                arg.mLogoutHandler = onLogout;
                arg.mTitle = LangConf.GetText(title);
                arg.mComment = LangConf.GetText(comment);
                arg.mNotice = LangConf.GetText(notice);
                Util.ShowLoadingWait(false);
                CommonDialog.Show(arg);
            }

            public static void ShowSelectNationalityConfirm(string nation,
                                                        nationality_confirm_dialog.YesDelegate yesDelegate,
                                                        nationality_confirm_dialog.NoDelegate noDelegate)
            {
                // Any nation other than "us" is shown with the German label and id, while the flag
                // icon still comes from the nation code itself.
                bool isUnitedStates = nation == "us";

                GameObject prefab = (GameObject)Resources.Load("Prefabs_UI/nationality_confirm_dialog");
                // The prefab is loaded without a null check, and its own name is used as the
                // object name.
                GameObject popup = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, prefab, prefab.name);
                var dialog = popup.GetComponent<nationality_confirm_dialog>();

                string icon = Util.GetFlagIcon(nation);

                string countryLower = isUnitedStates ? "us" : "ger";
                string labelCountry = isUnitedStates ? "text_OI_US" : "text_OI_Ger";

                string countryLocalized = LangConf.GetText(labelCountry);

                string text = LangConf.GetText("text_select_nationalty_confirm");

                dialog.YesHandler = yesDelegate;
                dialog.NoHandler = noDelegate;
                dialog.SetIcon(icon, countryLower);
                dialog.labelComments.text = string.Format(text, countryLocalized);
            }

            public static void ShowCompleteCombatErrorDialog(bool completeError, CommonDialog.Delegate onRemove, CommonDialog.Delegate onSkip, string tag)
            {
                // A plain error dialog is removed so the combat error takes its place. An already
                // open combat error dialog makes this a no-op.
                ObjectTag errTag = ObjectTag.Find(ObjectType.Dialog, "ErrorDialog");
                if (null != errTag)
                {
                    UnityEngine.Object.Destroy(errTag.gameObject);
                }

                ObjectTag combatErrTag = ObjectTag.Find(ObjectType.Dialog, "CombatCompleteErrorDialog");
                if (null != combatErrTag)
                {
                    return;
                }
                var arg = new CommonDialog.Argument();
                arg.mObjectName = "CombatCompleteErrorDialog";
                arg.mShowYesNo = true;
                // The title key depends on completeError, followed by the tag in brackets. Yes
                // runs onRemove, No runs onSkip, and OK just closes.
                arg.mTitle = LangConf.GetText(completeError ? "text_battle_complete_error_title" : "text_battle_play_error_title") + "[" + tag + "]";
                arg.mComment = LangConf.GetText("text_battle_complete_error_comment");
                arg.mNotice = LangConf.GetText("text_battle_complete_error_notice");
                arg.mYesText = LangConf.GetText("text_battle_complete_error_yes");
                arg.mNoText = LangConf.GetText("text_battle_complete_error_no");
                arg.mYesHandler = onRemove;
                arg.mNoHandler = onSkip;
                arg.mOkHandler = delegate(_modal_common_Anchor _comp)
                {
                    NGUITools.Destroy(_comp.gameObject);
                };
                CommonDialog.Show(arg);
            }

            /// <summary>
            /// Shows an ask confirmation message before purchase item
            /// 아이템 구매전 재확인 메세지를 표시합니다.
            /// </summary>
            public static void ShowProductBuyAsk(ProductType _productType, SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate)
            {
                // Shows a cash or coin confirmation for a known product. In the map editor, a
                // non-null yes delegate runs directly with no dialog. Packages with more than one
                // item append their item names to the product name. Cash wins when both prices are
                // set, showing saleCash. With no positive price, or an unknown product id, nothing
                // is shown and neither delegate runs.
                JsonProductType type;
                if (Mode.meta.productTypes.TryGetValue(_productType.id_, out type))
                {
                    if (DebugConfig.isMapEditor && yesDelegate != null) {
                        yesDelegate();
                    } else {
                        string productName = UI.ProductList.GetBonusProductName(type);
                        if (_productType.jvalue_.items.Length > 1)
                        {
                            string packageNames = _productType.jvalue_.GetPackageItemNames();
                            if (!string.IsNullOrEmpty(packageNames))
                            {
                                productName = string.Format(LangConf.GetText("PackageItemNameFormat"), productName, packageNames);
                            }
                        }

                        if (type.cash != null && type.cash > 0)
                        {
                            ShowCashBuyAsk(productName, type.saleCash, yesDelegate, noDelegate);
                        }
                        else if (type.coin != null && type.coin > 0)
                        {
                            ShowCoinBuyAsk(productName, (int)type.coin, yesDelegate, noDelegate);
                        }
                    }
                }
            }

            /// <summary>
            /// Shows the ask confirmation message before use cash.
            /// 캐시 차감 전 재확인 메세지를 표시합니다.
            /// </summary>
            /// <param name="productName"></param>
            /// <param name="cash"></param>
            /// <param name="yesDelegate"></param>
            /// <param name="noDelegate"></param>
            public static void ShowCashBuyAsk(string productName, int cash, SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate)
            {
                // Uses the standard cash confirmation text keys.
                ShowCashBuyAsk(productName, cash, "text_cash_buy_ask_comment", "text_cash_buy_ask_yes", yesDelegate, noDelegate);
            }

            public static void ShowCashBuyAsk(string productName, int cash, string buyTextKey, string buyOKKey, SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate)
            {
                var arg = new SimpleAskDialog.Argument();
                arg.mObjectName = "SimpleAskDialog";
                arg.mYesHandler = yesDelegate;
                arg.mNoHandler = noDelegate;
                arg.mIconName = "img_icon_money_small";
                arg.mIconLangHelpPrefix = "cash";
                // buyTextKey gets the product name as {0} and the amount as {1}.
                arg.mComment = string.Format(LangConf.GetText(buyTextKey), productName, cash);
                arg.mYes = LangConf.GetText(buyOKKey);
                SimpleAskDialog.Show(arg);
            }

            /// <summary>
            /// Shows the ask confirmation message before use coin.
            /// 코인 차감 전 재확인 메세지를 표시합니다.
            /// </summary>
            /// <param name="productName"></param>
            /// <param name="coin"></param>
            /// <param name="yesDelegate"></param>
            /// <param name="noDelegate"></param>
            public static void ShowCoinBuyAsk(string productName, int coin, SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate)
            {
                // Uses the standard coin confirmation text keys.
                ShowCoinBuyAsk(productName, coin, "text_coin_buy_ask_comment", "text_coin_buy_ask_yes", yesDelegate, noDelegate);
            }

            public static void ShowCoinBuyAsk(string productName, int coin, string buyTextKey, string buyOKKey, SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate)
            {
                var arg = new SimpleAskDialog.Argument();
                arg.mObjectName = "SimpleAskDialog";
                arg.mYesHandler = yesDelegate;
                arg.mNoHandler = noDelegate;
                arg.mIconName = "img_icon_gold";
                arg.mIconLangHelpPrefix = "gold";
                arg.mComment = string.Format(LangConf.GetText(buyTextKey), productName, coin);
                arg.mYes = LangConf.GetText(buyOKKey);
                SimpleAskDialog.Show(arg);
            }

            /// <summary>
            /// Shows the ask confirmation message about supply_low.
            /// 보급 부족에 대한 재확인 메세지를 표시합니다.
            /// </summary>
            /// <param name="yesDelegate"></param>
            /// <param name="noDelegate"></param>
            public static void ShowSupplyLowAsk(SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate)
            {
                // Fixed text and supply icon. The default object name means a second copy is
                // refused while one is open.
                var arg = new SimpleAskDialog.Argument();
                arg.mObjectName = "SimpleAskDialog";
                arg.mYesHandler = yesDelegate;
                arg.mNoHandler = noDelegate;
                arg.mIconName = "img_icon_supply";
                arg.mIconLangHelpPrefix = "supply";
                arg.mComment = LangConf.GetText("text_supply_low_ask_comment");
                arg.mYes = LangConf.GetText("text_supply_low_ask_yes");
                SimpleAskDialog.Show(arg);
            }

            public static void ShowPVPDefenseGiveUpAsk(SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate)
            {
                // No icon, and only the give-up text and yes label are set.
                var arg = new SimpleAskDialog.Argument();
                arg.mObjectName = "SimpleAskDialog";
                arg.mYesHandler = yesDelegate;
                arg.mNoHandler = noDelegate;
                arg.mIconName = string.Empty;
                arg.mIconLangHelpPrefix = string.Empty;
                arg.mComment = LangConf.GetText("text_pvp_defense_giveup_ask");
                arg.mYes = LangConf.GetText("text_pvp_defense_giveup_yes");
                SimpleAskDialog.Show(arg);
            }

            public static void ShowPVPDefenseStartAsk(SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate)
            {
                var arg = new SimpleAskDialog.Argument();
                arg.mObjectName = "SimpleAskDialog";
                arg.mYesHandler = yesDelegate;
                arg.mNoHandler = noDelegate;
                arg.mIconName = string.Empty;
                arg.mIconLangHelpPrefix = string.Empty;
                arg.mComment = LangConf.GetText("text_pvp_defense_start_ask");
                arg.mYes = LangConf.GetText("text_pvp_defense_start_yes");
                SimpleAskDialog.Show(arg);
            }

            public static void ShowLadderCombatStartAsk(SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate)
            {
                // Uses the ladder icon and texts, under the shared SimpleAskDialog object name.
                SimpleAskDialog.Argument arg = new SimpleAskDialog.Argument();
                arg.mObjectName = "SimpleAskDialog";
                arg.mYesHandler = yesDelegate;
                arg.mNoHandler = noDelegate;
                arg.mIconName = "icon_ladder";
                arg.mIconLangHelpPrefix = "ladder";
                arg.mComment = LangConf.GetText("text_ladder_combat_start_ask");
                arg.mYes = LangConf.GetText("text_ladder_combat_start_yes");
                SimpleAskDialog.Show(arg);
            }

            public static void ShowSimpleAsk(string system_text_key, string icon_name = "", string icon_prefix = "",
                                             SimpleAskDialog.Delegate yesCB = null, SimpleAskDialog.Delegate noCB = null)
            {
                // Convenience form with the common yes label and no second button, so the
                // one-button prefab is used.
                ShowSimpleAsk(system_text_key, icon_name, icon_prefix, yesCB, noCB, "text_common_yes", string.Empty, false);
            }

            public static void ShowSimpleAsk(string system_text_key, string icon_name, string icon_prefix,
                                             SimpleAskDialog.Delegate yesDelegate, SimpleAskDialog.Delegate noDelegate,
											 string yesText, string noText, bool bCloseable = false)
            {
                var arg = new SimpleAskDialog.Argument();
                arg.mObjectName = "SimpleAskDialog";
                arg.mYesHandler = yesDelegate;
                arg.mNoHandler = noDelegate;
                arg.mIconName = icon_name;
                arg.mIconLangHelpPrefix = icon_prefix;
                arg.mCloseable = bCloseable;
                arg.mComment = LangConf.GetText(system_text_key);
                arg.mYes = LangConf.GetText(yesText);
                if (!string.IsNullOrEmpty(noText))
                {
                    arg.mNo = LangConf.GetText(noText);
                }
                // mDuplicate is true here, so several ask dialogs can stack. A non-empty noText
                // switches to the two-button prefab.
                arg.mDuplicate = true;
                SimpleAskDialog.Show(arg);
            }

            public static void ShowSimpleConfirm(string system_text_key, SimpleConfirmDialog.Delegate yesDelegate = null)
            {
                // Black background on and no block time.
                ShowSimpleConfirm(system_text_key, yesDelegate, 0.0f);
            }

            public static void ShowSimpleConfirm(string system_text_key, bool showBlackBG, SimpleConfirmDialog.Delegate yesDelegate)
            {
                // No block time, with the background choice left to the caller.
                ShowSimpleConfirm(system_text_key, showBlackBG, yesDelegate, 0.0f);
            }

            /// <summary>
            /// 확인 UI (blockTime seconds 이후에 동작하며, Background 터치로도 종료됩니다.)
            /// </summary>
            /// <param name="system_text_key"></param>
            /// <param name="blockTime"></param> 지정한 시간(seconds) 이후에 동작
            public static void ShowSimpleConfirm(string system_text_key, SimpleConfirmDialog.Delegate yesDelegate, float blockTime)
            {
                // Background shown, with the block time passed through.
                ShowSimpleConfirm(system_text_key, true, yesDelegate, blockTime);
            }

            public static void ShowSimpleConfirm(string system_text_key, bool showBlackBG, SimpleConfirmDialog.Delegate yesDelegate, float blockTime)
            {
                var arg = new SimpleConfirmDialog.Argument();
                arg.mObjectName = "SimpleConfirmDialog";
                arg.mYesHandler = yesDelegate;
                arg.mShowBackground = showBlackBG;
                arg.mBlockTime = blockTime;
                arg.mComment = LangConf.GetText(system_text_key);
                SimpleConfirmDialog.Show(arg);
            }

            /// <summary>
            /// Same confirm, but background touches cannot close it because mBackgroundClose is
            /// false.
            /// </summary>
            public static void ShowSimpleConfirmEx(string system_text_key, SimpleConfirmDialog.Delegate yesDelegate)
            {
                var arg = new SimpleConfirmDialog.Argument();
                arg.mObjectName = "SimpleConfirmDialog";
                arg.mYesHandler = yesDelegate;
                arg.mComment = LangConf.GetText(system_text_key);
                arg.mBackgroundClose = false;
                SimpleConfirmDialog.Show(arg);
            }

            public static void ShowExitDialog()
            {
                // An active exit dialog makes this a no-op. Yes quits and No closes.
                if (null != GameObject.Find("WarstoryExitDialog"))
                {
                    return;
                }
                var arg = new CommonDialog.Argument();
                arg.mObjectName = "WarstoryExitDialog";
                arg.mShowYesNo = true;
                arg.mYesHandler = delegate(_modal_common_Anchor _comp)
                {
                    NGUITools.Destroy(_comp.gameObject);
                    Play.Quit();
                };
                arg.mNoHandler = delegate(_modal_common_Anchor _comp)
                {
                    NGUITools.Destroy(_comp.gameObject);
                };
                arg.mTitle = LangConf.GetText("text_exit_title");
                arg.mComment = LangConf.GetText("text_exit_comment1");
                arg.mNotice = LangConf.GetText("text_exit_comment2");
                // CommonDialog applies only negative offsets, so -6 replaces the prefab's depth
                // offset.
                arg.mDepthOffset = -6.0f;
                Util.ShowLoadingWait(false);
                // Any tagged exit dialog is removed before showing, so it does not sit alongside
                // the new one.
                ObjectTag.DestroyObject(ObjectType.Dialog, "WarstoryExitDialog");
                CommonDialog.Show(arg);
            }

            public static void ShowConvertAccount(string textkey)
            {
                // The text key is passed to Util's guest-limit prompt.
                Util.PopupReachLevelLimitAsGuest(textkey);
            }

            /// <summary>
            /// Coroutine that links a guest to an external account. It clears the cached external
            /// user so an old one is not taken as the result, starts the login, and polls each
            /// frame for up to 15 seconds of frame time for a user id. Without an id it shows a
            /// failure message. With one it sends ConvertGuest: success clears the stored guest id,
            /// saves and reloads the player's own base, and failure logs out of FB if logged in and
            /// shows the failure message.
            /// </summary>
            public static IEnumerator CO_ConvertAccount()
            {
                ExternalAPIModule.mExtUser = null;
                BaseExternalAPICaller.CallLogin();
                Util.ShowLoadingWait(true, LangConf.GetText("GuestAccountBindingInProgress"));

                // 외부 계정 로그인 결과를 최대 15초 동안 기다립니다.
                float timeout = 15.0f;
                bool bRegistered = false;
                while (timeout > 0.0f)
                {
                    // deltaTime is subtracted once per frame. At 30 frames per second, about 450
                    // frames pass before it gives up.
                    timeout -= Time.deltaTime;
                    if (ExternalAPIModule.mExtUser != null && !string.IsNullOrEmpty(ExternalAPIModule.mExtUser.user_id))
                    {
                        bRegistered = true;
                        break;
                    }
                    yield return null;
                }
                Util.ShowLoadingWait(false);

                if (!bRegistered)
                {
                    Util.ShowMessageBox(LangConf.GetText("FailedToConvertGuestAccount"));
                }
                else
                {
                    string myid = ExternalAPIModule.mExtUser.user_id;
                    if (string.IsNullOrEmpty(myid))
                    {
                        Util.ShowMessageBox(LangConf.GetText("FailedToConvertGuestAccount"));
                        yield break;
                    }

                    var convertReq = new ConvertGuest(myid, ExternalAPIModule.AccToken);
                    Util.RPC_Send(convertReq, new RPCHandlers(
                    delegate(object reqx, RPCClient clientx)
                    {
                        PConf.Ins.Value.guestid = string.Empty;
                        PConf.Ins.SaveAll();
                        View.ReloadBasecamp(true, false);
                    },
                    delegate(object reqx, RPCClient clientx)
                    {
                        if (FB.IsLoggedIn)
                        {
                            FB.Logout();
                        }
                        Util.ShowMessageBox(LangConf.GetText("FailedToConvertGuestAccount"));
                    }
                    ));
                }
            }

            /// <summary>
            /// Billing result dialog. On success, the OK label becomes a close label. Yes builds an
            /// inquiry text with OS version, rooting flag, device, app version, user id and cash,
            /// then mails it to server-configured addresses (with built-in fallbacks) on one-world
            /// builds, or opens a help page otherwise. No just closes. On failure, only the OK
            /// handler is wired.
            /// </summary>
            public static void ShowBillingNoticeDialog(bool success, string title, string comment, string notice)
            {
                var arg = new CommonDialog.Argument();
                arg.mObjectName = "BillingNoticeDialog";
                arg.mShowYesNo = false;
                arg.mOkHandler = delegate(_modal_common_Anchor _comp)
                {
                    NGUITools.Destroy(_comp.gameObject);
                };
                arg.mTitle = LangConf.GetText(title);
                arg.mComment = LangConf.GetText(comment);
                arg.mNotice = LangConf.GetText(notice);
                Util.ShowLoadingWait(false);
                if (success)
                {
                    arg.mOkText = LangConf.GetText("text_dialog_close");
                    // 결제 문의: 기기 정보를 담아 고객센터로 문의합니다.
                    arg.mYesHandler = delegate(_modal_common_Anchor _comp)
                    {
                        string os = "Android ";
                        string userID = ExternalAPIModule.mExtUser == null ? string.Empty : ExternalAPIModule.mExtUser.user_id;
                        // Missing player data reports 0 cash instead of failing.
                        int cash = (Mode.abs_me == null || Mode.abs_me.force == null) ? 0 : Mode.abs_me.force.cash;
                        string rooting = BaseExternalAPICaller.CallIsRooting() ? "Y" : "N";
                        string body = "OS / APP info. : " + os + ExternalAPIModule.ANDROID_VERSION + " " + rooting + "\n";
                        body = body + "Device : " + ExternalAPIModule.DEVICE_NAME + "\n";
                        body = body + "ver : " + Version.version + "\n";
                        body = body + "UID : " + userID + "\n";
                        body = body + "Cash info. : " + cash + "\n";
                        if (Version.isOneWorld())
                        {
                            body += LangConf.GetText("CSInquiryWithDeviceInfo");
                            if (ContentsConfig.use_evvovex_market)
                            {
                                BaseExternalAPICaller.CallSendEmail(Util_ServerValue.GetConfig("cs_email_to_evvovex", "gm02+warstory@market.example"), Util_ServerValue.GetConfig("cs_email_cc", "cs@support.example"), Util_ServerValue.GetConfig("cs_email_subject", "CS Inquiry [tw]"), body);
                            }
                            else
                            {
                                BaseExternalAPICaller.CallSendEmail(Util_ServerValue.GetConfig("cs_email_to", "mobile.ws@service.example"), Util_ServerValue.GetConfig("cs_email_cc", "cs@support.example"), Util_ServerValue.GetConfig("cs_email_subject", "CS Inquiry [tw]"), body);
                            }
                        }
                        else
                        {
                            Application.OpenURL("http://files.example/banner/sdk/paymentError.html");
                        }
                        NGUITools.Destroy(_comp.gameObject);
                    };
                    arg.mNoHandler = delegate(_modal_common_Anchor _comp)
                    {
                        NGUITools.Destroy(_comp.gameObject);
                    };
                }
                CommonDialog.Show(arg);
            }
        }

        /// <summary>
        /// Generic dialog built from an Argument. Show starts CO_Show, which fills the dialog over
        /// two frames, so callers cannot get the component back from Show.
        /// </summary>
        public static class CommonDialog
        {
            public delegate void Delegate(_modal_common_Anchor _comp);

            /// <summary>
            /// With mDuplicate false, a second active object named mObjectName is refused. mInput
            /// picks the input prefab. A null mLogoutHandler hides the logout button. mDepthOffset
            /// is applied only when negative.
            /// </summary>
            public class Argument
            {
                public bool mDuplicate = false;
                public string mObjectName;
                public bool mShowYesNo;
                public Delegate mOkHandler;
                public Delegate mYesHandler;
                public Delegate mNoHandler;
                public Delegate mLogoutHandler;
                public string mTitle;
                public string mComment;
                public string mNotice;
                public string mOkText;
                public string mYesText;
                public string mNoText;
                public float mDepthOffset;
                public bool mInput;
            }

            public static void Show(Argument _arg)
            {
                Util.StartCoroutine(CO_Show(_arg));
            }

            /// <summary>
            /// Checks for a duplicate by name and creates the dialog. It then destroys any object
            /// already tagged with this name and tags the new one, so ObjectTag lookups find the
            /// newest. Buttons and handlers are set at once. Labels wait one frame, after the new
            /// object's Start has run.
            /// </summary>
            static IEnumerator CO_Show(Argument _arg)
            {
                if (_arg.mDuplicate == false && null != GameObject.Find(_arg.mObjectName))
                {
                    yield break;
                }

                GameObject go;
                if (_arg.mInput)
                {
                    go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CommonInputDialogPrefab, _arg.mObjectName);
                }
                else
                {
                    go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CommonDialogPrefab, _arg.mObjectName);
                }

                ObjectTag.DestroyObject(ObjectType.Dialog, _arg.mObjectName);
                ObjectTag.Tagging(go, ObjectType.Dialog, _arg.mObjectName);

                UIAnchor anchor = go.GetComponent<UIAnchor>();
                if (null != anchor)
                {
                    // Zero and positive values are ignored, leaving the prefab's own depth offset.
                    if (_arg.mDepthOffset < 0.0f)
                    {
                        anchor.depthOffset = _arg.mDepthOffset;
                    }
                }
                _modal_common_Anchor comp = go.GetComponent<_modal_common_Anchor>();
                if (null != comp)
                {
                    if (_arg.mShowYesNo)
                    {
                        NGUITools.SetActive(comp.ButtonGroup1, false);
                        NGUITools.SetActive(comp.ButtonGroup2, true);
                    }
                    else
                    {
                        NGUITools.SetActive(comp.ButtonGroup1, true);
                        NGUITools.SetActive(comp.ButtonGroup2, false);
                    }

                    if (null != _arg.mLogoutHandler)
                    {
                        NGUITools.SetActive(comp.mButtonLogout, true);
                    }
                    else
                    {
                        NGUITools.SetActive(comp.mButtonLogout, false);
                    }

                    comp.OkHandler = _arg.mOkHandler;
                    comp.YesHandler = _arg.mYesHandler;
                    comp.NoHandler = _arg.mNoHandler;
                    comp.LogoutHandler = _arg.mLogoutHandler;
                }
                yield return null;
                if (null != comp)
                {
                    // Empty or null texts become empty labels. Empty button texts keep the
                    // prefab's labels.
                    comp.mTitle.label_.text = !string.IsNullOrEmpty(_arg.mTitle) ? _arg.mTitle : string.Empty;
                    comp.mNotice.label_.text = !string.IsNullOrEmpty(_arg.mNotice) ? _arg.mNotice : string.Empty;
                    comp.mComment.label_.text = !string.IsNullOrEmpty(_arg.mComment) ? _arg.mComment : string.Empty;
                    if (!string.IsNullOrEmpty(_arg.mOkText))
                    {
                        comp.mButtonOK.Label.label_.text = _arg.mOkText;
                    }
                    if (!string.IsNullOrEmpty(_arg.mYesText))
                    {
                        comp.mButtonYes.Label.label_.text = _arg.mYesText;
                    }
                    if (!string.IsNullOrEmpty(_arg.mNoText))
                    {
                        comp.mButtonNo.Label.label_.text = _arg.mNoText;
                    }
                }
            }
        }

        /// <summary>
        /// Ask dialog with a yes button and an optional no button. Unlike CommonDialog, labels are
        /// set in the same frame and no ObjectTag is assigned.
        /// </summary>
        public static class SimpleAskDialog
        {
            public delegate void Delegate();

            public class Argument
            {
                public bool mDuplicate = false;
                public string mObjectName;
                public Delegate mYesHandler;
                public Delegate mNoHandler;
                public string mComment;
                public string mIconName;
                public string mIconLangHelpPrefix;
                public string mYes;
                public string mNo;
                public bool mCloseable;
            }

            public static void Show(Argument _arg)
            {
                Util.StartCoroutine(CO_Show(_arg));
            }

            static IEnumerator CO_Show(Argument _arg)
            {
                if (_arg.mDuplicate == false && null != GameObject.Find(_arg.mObjectName))
                {
                    yield break;
                }

                // A non-empty mNo picks the two-button prefab; otherwise the single-button prefab
                // is used.
                GameObject prefab = !string.IsNullOrEmpty(_arg.mNo) ? WarcloudApp.Common.SimpleAskTwoButtonDialogPrefab : WarcloudApp.Common.SimpleAskDialogPrefab;
                GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, prefab, _arg.mObjectName);
                _modal_common_simple_ask comp = go.GetComponent<_modal_common_simple_ask>();
                comp.YesHandler = _arg.mYesHandler;
                comp.NoHandler = _arg.mNoHandler;
                // The icon name and help prefix are passed together, including empty strings from
                // dialogs without an icon.
                comp.SetIcon(_arg.mIconName, _arg.mIconLangHelpPrefix);
                comp.SetCloseable(_arg.mCloseable);

                if (!string.IsNullOrEmpty(_arg.mComment))
                {
                    comp.labelComments.text = _arg.mComment;
                }
                if (!string.IsNullOrEmpty(_arg.mYes))
                {
                    comp.labelOK.text = _arg.mYes;
                }
                if (!string.IsNullOrEmpty(_arg.mNo) && comp.labelCancel != null)
                {
                    comp.labelCancel.text = _arg.mNo;
                }
            }
        }

        /// <summary>
        /// Confirmation dialog with one button, an optional block time and optional box scaling.
        /// </summary>
        public static class SimpleConfirmDialog
        {
            public delegate void Delegate();

            public class Argument
            {
                public bool mDuplicate = false;
                public string mObjectName;
                public Delegate mYesHandler;
                public string mComment;
                public string mYes;
                public float mBlockTime;
                public bool mBackgroundClose = true;
                public bool mShowBackground = true;

				/// <summary>
				/// Stays false until boxScale is assigned, so ApplyScale leaves the prefab
				/// untouched unless a scale was set. Setting 1.0 marks it scaled but changes
				/// nothing.
				/// </summary>
				private bool mScaled = false;
				private float mBoxScale = 1.0f;

				public bool isScaled 
				{
					get 
					{
						return mScaled;
					}
				}

				public float boxScale 
				{
					get 
					{
						return mBoxScale;
					}
	                set 
	                {
	                    mScaled = true;
	                    mBoxScale = value;
	                }
				}

            }

            public static void Show(Argument _arg)
            {
                Util.StartCoroutine(CO_Show(_arg));
            }

            public static void Show(Argument _arg, float _time)
            {
                Util.StartCoroutine(CO_Show(_arg, _time));
            }

            // 2018-02-20 scale 설정
            private static void ApplyScale(GameObject go, Argument _arg)
            {
                // Widens the background's x scale and the comment label's line width by boxScale.
                // With 1.5, a line width of 300 becomes 450, truncated to an int. Missing children
                // are skipped.
                if (_arg != null && go != null && _arg.isScaled) 
                {
                    Transform bgTrans = go.transform.Find("01_panel/00_bg");
                    if (bgTrans != null)
                    {
                        Vector3 scale = bgTrans.localScale;
                        scale.x = scale.x * _arg.boxScale;
                        bgTrans.transform.localScale = scale;
                    }

                    Transform transLabel2 = go.transform.Find("01_panel/02_Label_comments");
                    if (transLabel2 != null && transLabel2.gameObject != null)
                    {

                        GameObject objLabel2 = transLabel2.gameObject;
                        UILabel lableBack2 = objLabel2.GetComponent<UILabel>();

                        if (lableBack2 != null)
                        {                            
                            int lineWidth = (int) (lableBack2.lineWidth * _arg.boxScale);
                            lableBack2.lineWidth = lineWidth;
                        }
                    }
                }
            }


            /// <summary>
            /// Untimed confirm, tagged so ObjectTag lookups find it. mBackgroundClose false
            /// destroys every UIButtonClose on the dialog and its children, including inactive
            /// ones. mShowBackground false hides the black background.
            /// </summary>
            static IEnumerator CO_Show(Argument _arg)
            {
                if (_arg.mDuplicate == false && null != GameObject.Find(_arg.mObjectName))
                {
                    yield break;
                }

                GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.Common.SimpleConfirmDialogPrefab, _arg.mObjectName);
                ObjectTag.Tagging(go, ObjectType.Dialog, _arg.mObjectName);
				ApplyScale(go, _arg);

                _modal_common_simple_confirm comp = go.GetComponent<_modal_common_simple_confirm>();
                {
                    comp.YesHandler = _arg.mYesHandler;
                    comp.blockTime = _arg.mBlockTime;
                    if (!string.IsNullOrEmpty(_arg.mComment))
                    {
                        comp.labelComments.text = _arg.mComment;
                    }
                    if (!string.IsNullOrEmpty(_arg.mYes))
                    {
                        comp.labelOK.text = _arg.mYes;
                    }
                    if (_arg.mBackgroundClose == false)
                    {
                        UIButtonClose[] comp_close = go.GetComponentsInChildren<UIButtonClose>(true);
                        foreach (UIButtonClose _comp in comp_close)
                        {
                            NGUITools.Destroy(_comp);
                        }
                    }
                    if (!_arg.mShowBackground) {
                        comp.HideBlackBG();
                    }
                }
            }

            /// <summary>
            /// Timed notice: hides the OK button and destroys the dialog after _time seconds of
            /// scaled time, since WaitForSeconds follows Time.timeScale. It applies
            /// mBackgroundClose but not mShowBackground, and it assigns no tag.
            /// </summary>
            static IEnumerator CO_Show(Argument _arg, float _time)
            {
                if (_arg.mDuplicate == false && null != GameObject.Find(_arg.mObjectName))
                {
                    yield break;
                }

                GameObject go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.Common.SimpleConfirmDialogPrefab, _arg.mObjectName);
                ApplyScale(go, _arg);
                
                _modal_common_simple_confirm comp = go.GetComponent<_modal_common_simple_confirm>();
                {
                    comp.YesHandler = _arg.mYesHandler;
                    comp.blockTime = _arg.mBlockTime;
                    if (!string.IsNullOrEmpty(_arg.mComment))
                    {
                        comp.labelComments.text = _arg.mComment;
                    }
                    if (!string.IsNullOrEmpty(_arg.mYes))
                    {
                        comp.labelOK.text = _arg.mYes;
                    }
                    NGUITools.SetActive(comp.okButton, false);
                    if (_arg.mBackgroundClose == false)
                    {
                        UIButtonClose[] comp_close = go.GetComponentsInChildren<UIButtonClose>(true);
                        foreach (UIButtonClose _comp in comp_close)
                        {
                            NGUITools.Destroy(_comp);
                        }
                    }
                }
                yield return new WaitForSeconds(_time);
                NGUITools.Destroy(go);
            }
        }

        public static class ListView
        {
            public static void ArrangeTop(GameObject gameObject, float origOffset)
            {
                // Returns at once; the scrolling happens over the following frames.
                Util.StartCoroutine(CO_ArrangeTop(gameObject, origOffset));
            }

            /// <summary>
            /// Waits a frame, then for each draggable panel adds a SpringPanel pulling toward (0,
            /// 50, -1) with strength 100. It waits 5 frames, presses and releases the panel, and
            /// waits 10 more. After each panel it restores the anchor depth offset to origOffset.
            /// An object without a UIAnchor throws inside the try, and the exception is only
            /// logged.
            /// </summary>
            static IEnumerator CO_ArrangeTop(GameObject gameObject, float origOffset)
            {
                yield return null;

                UIDraggablePanel[] comps = gameObject.GetComponentsInChildren<UIDraggablePanel>(true);
                foreach (var comp in comps)
                {
                    if (null != comp)
                    {
                        SpringPanel spr = comp.gameObject.AddComponent<SpringPanel>();
                        if (null != spr)
                        {
                            spr.strength = 100.0f;
                            spr.target = new Vector3(0, 50.0f, -1.0f);
                            spr.enabled = true;
                        }
                        for (int i = 0; i < 5; ++i)
                        {
                            yield return null;
                        }
                        comp.Press(true);
                        comp.Press(false);
                        for (int i = 0; i < 10; ++i)
                        {
                            yield return null;
                        }
                    }
                    try
                    {
                        var anchor = gameObject.GetComponent<UIAnchor>();
                        anchor.depthOffset = origOffset;
                    }
                    catch (Exception e)
                    {
                        if (DebugHelper.enableLog)
                        {
                            Debug.Log(e);
                        }
                    }
                }
            }
        }
    }
}
