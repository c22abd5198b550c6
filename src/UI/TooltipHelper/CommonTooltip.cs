/*
 * Drives one shared command tooltip panel for whichever building or unit is selected. Initialize
 * builds every button once on the anchor and caches the button objects and their scripts in static
 * fields. Each Show overload initializes lazily, binds the anchor to the target object and runs
 * UpdateUnitCommand or UpdateBuildingCommand. Those methods decide, button by button, visibility,
 * enabled state, background, label and tag, and then set the matching UI state. Refresh re-runs
 * Show for the current parent. RefreshText re-localizes the fixed labels, but while the panel is
 * inactive it sets needRefreshText instead, and the next Show applies the pending refresh.
 */
using UnityEngine;
using System;

namespace UI.TooltipHelper {
    /// <summary>
    /// 汎用コマンドツールチップ。
    /// ツールチップパネルのイベント管理、表示内容の設定机能を提供する。
    /// 個々の表示内容のコントロールは各ボタンで行う。
    /// </summary>
    public class CommonTooltip : StaticBase<_tooltip_common_anchor>
    {
        /// <summary>
        /// Each GameObject field holds the root returned by AddButton in Initialize. Unit and
        /// building targets reuse these same objects, so every update path has to set each button's
        /// state again rather than assume it is still hidden.
        /// </summary>
        static GameObject mainButton;
        static _button_common_tooltip mainButtonScript;
        /// <summary>
        /// Created once in Initialize as a child of mainButton, and only if its prefab loads. It
        /// keeps its value across later Initialize calls.
        /// </summary>
        static pvp_defense_mark_panel pvpDefenseMark;
        static GameObject sellButton;
        static _button_common_tooltip sellButtonScript;
        static GameObject moveButton;
        static _button_common_tooltip moveButtonScript;
        static GameObject okButton;
        static GameObject helpButton;
        static GameObject upgradeButton;
        static _button_common_tooltip upgradeButtonScript;
        static GameObject levelupButton;
        static _button_common_tooltip levelupButtonScript;
        static GameObject promoteButton;
        static _button_common_tooltip promoteButtonScript;
        static GameObject rotationButton;
        static GameObject cancelButton;
        static GameObject unitButton;
        static _button_common_tooltip unitButtonScript;
        static GameObject productCancelButton;
        static GameObject constructCancelButton;
        static GameObject upgradeCancelButton;
        static GameObject continueConstructButton;
        static GameObject pvpEditButton;
        static GameObject corpsEditButton;
        static GameObject corpsMineButton;
        static GameObject buildBombItemButton;
        static GameObject infoButton;

        /// <summary>
        /// Set by RefreshText when the panel is inactive in the hierarchy and cleared when the
        /// labels are actually written. Both Show overloads check it after activating the panel.
        /// </summary>
        static bool needRefreshText = false;
        /// <summary>
        /// ツールチップの各ボタンの初期化。
        /// </summary>
        public static void Initialize()
        {
            // The as-cast yields null if the SH CommonTooltip object has no
            // _tooltip_common_anchor, and every later step dereferences tooltip_.
            tooltip_ = WarcloudApp.BC.SH.CommonTooltip.GetComponent(typeof(_tooltip_common_anchor)) as _tooltip_common_anchor;

            // Asks ObjectTag to remove a Dialog-type object tagged "commonTooltip" before the
            // buttons are added.
            ObjectTag.DestroyObject(ObjectType.Dialog, "commonTooltip");

            // AddButton takes an id, the handler method name, and an optional icon sprite and
            // label text. Ids are not unique: "edit" is used for three buttons. The main, unit and
            // sell buttons get no text here; their label or icon is filled in per target by the
            // update methods.
            mainButton = tooltip_.AddButton("main", "OnTooltipCommand");
            unitButton = tooltip_.AddButton("unit", "OnTooltipUnit");
            helpButton = tooltip_.AddButton("help", "OnTooltipHelp", "img_main_icon_social", LangConf.GetText("text_help"));
            // The flag is read from Mode.nationality only during Initialize and is shared by the
            // PVP-edit and corps-edit buttons. RefreshText does not recompute it.
            string countryFlag = TooltipUtil.GetNationalityIcon(Mode.nationality);
            pvpEditButton = tooltip_.AddButton("edit", "OnTooltipPVPEdit", countryFlag, LangConf.GetText("text_common_tooltip_pvp_edit"));
            corpsMineButton = tooltip_.AddButton("edit", "OnTooltipCorpsMine", "corps_small_mark", LangConf.GetText("text_open_corps_info"));
            corpsEditButton = tooltip_.AddButton("edit", "OnTooltipCorpsEdit", countryFlag, LangConf.GetText("text_common_tooltip_corps_edit"));
            buildBombItemButton = tooltip_.AddButton("bombingitem", "OnTooltipBuildBombingItem", "railwaygun_bullet_C", LangConf.GetText("text_common_tooltip_build_bombing_item"));
            infoButton = tooltip_.AddButton("info", "OnTooltipInfo", "icon_info", LangConf.GetText("text_common_tooltip_info"));
            upgradeButton = tooltip_.AddButton("upgrade", "OnTooltipUpgrade", "icon_upgrade", LangConf.GetText("text_common_tooltip_upgrade"));
            levelupButton = tooltip_.AddButton("levelup", "OnTooltipLevelUp", "icon_upgrade", LangConf.GetText("text_common_tooltip_levelup"));
            promoteButton = tooltip_.AddButton("promote", "OnTooltipPromote", "icon_promote", LangConf.GetText("text_common_tooltip_promote"));
            sellButton = tooltip_.AddButton("sell", "OnTooltipSell");
            cancelButton = tooltip_.AddButton("cancel", "OnTooltipCancel", "icon_red_cancle");
            rotationButton = tooltip_.AddButton("rotation", "OnTooltipRotation", "icon_rotate");
            productCancelButton = tooltip_.AddButton("product_cancel", "OnTooltipProductCancel", "icon_red_cancle", LangConf.GetText("text_common_tooltip_product_cancel"));
            constructCancelButton = tooltip_.AddButton("construct_cancel", "OnTooltipConstructCancel", "icon_red_cancle", LangConf.GetText("text_common_tooltip_construct_cancel"));
            upgradeCancelButton = tooltip_.AddButton("upgrade_cancel", "OnTooltipUpgradeCancel", "icon_red_cancle", LangConf.GetText("text_common_tooltip_upgrade_cancel"));
            moveButton = tooltip_.AddButton("move", "OnTooltipMove", "icon_move", LangConf.GetText("text_common_tooltip_move"));
            okButton = tooltip_.AddButton("ok", "OnTooltipOK", "icon_verify");
            continueConstructButton = tooltip_.AddButton("continue_construct", "OnTooltipContinueConstruct", "img_barrack_make_01", LangConf.GetText("text_common_tooltip_continue_construct"));

            // GetComponentsInChildren with true also searches inactive objects and the root
            // itself. Taking [0] throws if no script is found, and the exception leaves Initialize
            // unfinished.
            mainButtonScript = mainButton.GetComponentsInChildren<_button_common_tooltip>(true)[0];
            unitButtonScript = unitButton.GetComponentsInChildren<_button_common_tooltip>(true)[0];
            upgradeButtonScript = upgradeButton.GetComponentsInChildren<_button_common_tooltip>(true)[0];
            levelupButtonScript = levelupButton.GetComponentsInChildren<_button_common_tooltip>(true)[0];
            promoteButtonScript = promoteButton.GetComponentsInChildren<_button_common_tooltip>(true)[0];
            moveButtonScript = moveButton.GetComponentsInChildren<_button_common_tooltip>(true)[0];
            sellButtonScript = sellButton.GetComponentsInChildren<_button_common_tooltip>(true)[0];
            // The PVP-edit script is kept only locally, because after this setup only its
            // background is ever changed.
            _button_common_tooltip pvpEditButtonScript = pvpEditButton.GetComponentsInChildren<_button_common_tooltip>(true)[0];

            // Unlike the lookups above, GetComponent checks only the root object, not its
            // children.
            _button_common_tooltip corpsEditButtonScript = corpsEditButton.GetComponent<_button_common_tooltip>();
            _button_common_tooltip corpsMineButtonScript = corpsMineButton.GetComponent<_button_common_tooltip>();

            // These four buttons start with the highlighted background. Main is the only one of
            // them whose background is not set again later, apart from this setup.
            mainButtonScript.background.spriteName = BGImageHighlight;
            pvpEditButtonScript.background.spriteName = BGImageHighlight;
            corpsEditButtonScript.background.spriteName = BGImageHighlight;
            corpsMineButtonScript.background.spriteName = BGImageHighlight;

            // The null check stops repeated Initialize calls from stacking extra mark panels under
            // mainButton.
            if (pvpDefenseMark == null)
            {
                // Resources.Load returns null when nothing exists at the path, and the mark is
                // then simply not created.
                GameObject pvpDefenseMarkPrefab = (GameObject)Resources.Load("Prefabs_UI/pvp_defense_mark_panel");
                if (pvpDefenseMarkPrefab != null)
                {
                    GameObject go = NGUITools.AddChild(mainButton, pvpDefenseMarkPrefab);
                    pvpDefenseMark = go.GetComponent<pvp_defense_mark_panel>();
                }
            }

            // The panel starts hidden with no costs shown. Show activates it and chooses the
            // buttons.
            tooltip_.SetActive(false);
            tooltip_.HideAllCost();
        }
        /// <summary>
        /// Re-reads the localized text for buttons whose label key never changes. Labels that
        /// depend on the target (main, unit, sell, ok, rotation, cancel) are written by the update
        /// methods on every Show instead.
        /// </summary>
        public static void RefreshText() {
            // Writing labels is postponed while the panel is inactive. The flag makes the next
            // Show call this again once the panel is active.
            if (!Tooltip.gameObject.activeInHierarchy) {
                needRefreshText = true;
                return;
            }
            needRefreshText = false;

            UpdateButtonLabel(helpButton, "text_help");
            UpdateButtonLabel(pvpEditButton, "text_common_tooltip_pvp_edit");
            UpdateButtonLabel(corpsEditButton, "text_common_tooltip_corps_edit");
            UpdateButtonLabel(corpsMineButton, "text_open_corps_info");
            UpdateButtonLabel(upgradeButton, "text_common_tooltip_upgrade");
            UpdateButtonLabel(levelupButton, "text_common_tooltip_levelup");
            UpdateButtonLabel(promoteButton, "text_common_tooltip_promote");
            UpdateButtonLabel(productCancelButton, "text_common_tooltip_product_cancel");
            UpdateButtonLabel(constructCancelButton, "text_common_tooltip_construct_cancel");
            UpdateButtonLabel(upgradeCancelButton, "text_common_tooltip_upgrade_cancel");
            UpdateButtonLabel(moveButton, "text_common_tooltip_move");
            UpdateButtonLabel(continueConstructButton, "text_common_tooltip_continue_construct");
            UpdateButtonLabel(infoButton, "text_common_tooltip_info");
            UpdateButtonLabel(buildBombItemButton, "text_common_tooltip_build_bombing_item");
        }
        /// <summary>
        /// 各ボタンの表示更新を行う。
        /// </summary>
        public static void Refresh()
        {
            // Refresh rebuilds the buttons for the object currently stored as Parent. The building
            // check runs first, so an object carrying both controls is treated as a building. If
            // it has neither control, nothing changes. Any exception is swallowed and is logged
            // only when DebugHelper.enableLog is set.
            try {
                if (Enabled && tooltip_ != null && tooltip_.Parent != null)
                {
                    BuildingControl bc = Util.GetBuildingControl(tooltip_.Parent);
                    if (bc != null)
                    {
                        Show(bc);
                    }
                    else
                    {
                        UnitControl uc = Util.GetUnitControl(tooltip_.Parent);
                        if (uc != null)
                        {
                            Show(uc);
                        }
                    }
                }
            } catch (Exception e)
            {
                if (DebugHelper.enableLog) {
                    Debug.LogWarning(e);
                }
            }
        }
        /// <summary>
        /// ターゲットとするゲームオブジェクトを変更する。
        /// </summary>
        /// <param name="_owner">Unit control.</param>
        public static void ChangeOwner(UnitControl _owner)
        {
            // Changes only Parent. It does not call SetOwner and does not rebuild the buttons; a
            // later Refresh uses the new parent. A null _owner throws once tooltip_ exists.
            if (tooltip_ != null)
            {
                tooltip_.Parent = _owner.gameObject;
            }
        }
        /// <summary>
        /// ユニットをターゲットに設定し、そのユニットに合わせたボタンを表示する。
        /// </summary>
        /// <param name="_owner">Unit control.</param>
        public static void Show(UnitControl _owner)
        {
            // Lazy setup: the first Show, or any Show while Enabled is false, builds the buttons
            // before they are used.
            if (!Enabled)
                Initialize();

            // Twinkle panels left on the unit or main button by a previous target are removed
            // before the new target's buttons are set.
            ClearTwinklePanels();

            // The panel is activated before the pending text refresh runs, because RefreshText
            // defers again while its panel is inactive in the hierarchy.
            tooltip_.SetActive(true);
            tooltip_.Parent = _owner.gameObject;
            tooltip_.SetOwner(_owner.gameObject);
            tooltip_.HideAllCost();

            if (needRefreshText)
                RefreshText();
            
            // Unit tooltips always set this flag. The building overload sets it only when the
            // building is not being placed.
            tooltip_.popupMainMenuWhenDisable = true;
            UpdateUnitCommand(_owner);
            // The UI state follows the unit's isMoving flag: Unit_Move while it moves, otherwise
            // Unit_Select.
            if (_owner.isMoving)
                WarcloudApp.Main.Script.uiState.SetState(UIState.State.Unit_Move);
            else
                WarcloudApp.Main.Script.uiState.SetState(UIState.State.Unit_Select);
        }

        /// <summary>
        /// tooltipのcommand(unit)ボタンの表示更新
        /// </summary>
        /// <param name="uc">Unit control</param>
        /// <param name="ju">Ju unit</param>
        public static void UpdateUnitButton(UnitControl uc, JsonUnit ju) {
            // For units that are not the player's own, only the unit button is hidden before
            // returning. Sell, level-up and promote keep the state UpdateUnitCommand gave them.
            bool mine = Mode.IsMine();

            if (!mine) {
                UIHelper.SetActive(unitButton, false);
                return;
            }

            bool showUnitButton = false;
            bool highlight = false;
            // A non-empty combat value marks a combat unit. Its unit button always appears but is
            // enabled only when uc.needRescue is true. Level-up and promote are disabled only if
            // UpdateUnitCommand already made them visible, so that method must set their
            // visibility before calling this one.
            if (!string.IsNullOrEmpty(ju.combat)) {
                // 戦闘ユニット

                UpdateButtonLabel(unitButton, "text_common_tooltip_combat_unit_infantry");

                showUnitButton = true;
                // 救護していない場合はボタン使用不可
                UIHelper.EnableButton(unitButton, uc.needRescue);

                // 戦闘ユニットは売却できない
                UIHelper.SetActive(sellButton, false);

                // 戦闘ユニットカラーレベルアップできない
                if (levelupButton.activeInHierarchy)
                    UIHelper.EnableButton(levelupButton, false);

                // 戦闘ユニットは兵種転換できない
                if (promoteButton.activeInHierarchy)
                    UIHelper.EnableButton(promoteButton, false);
            }
            else {
                // 非戦闘ユニット

                UIHelper.EnableButton(unitButton, true);

                // レベルアップ可能
                if (levelupButton.activeInHierarchy)
                    UIHelper.EnableButton(levelupButton, true);

                // 兵種転換可能
                if (promoteButton.activeInHierarchy)
                    UIHelper.EnableButton(promoteButton, true);

                // Health picks the non-combat case. For example, hp 0 gives the highlighted revive
                // label; hp 40 of hp_max 100 gives a heal label on the normal background; hp 100
                // of 100 leaves showUnitButton false and hides the button.
                if (ju.hp == 0) {
                    // 死亡したユニットは「救護」状態を表示する
                    UpdateButtonLabel(unitButton, "text_common_tooltip_revive_unit_infantry");
                    highlight = true;
                    showUnitButton = true;
                }
                else if (ju.hp < ju.hp_max)
                {
                    // The heal text differs only between the "infantry" category and all other
                    // categories, which get the mechanic label.
                    JsonUnitType type = Mode.meta.unitTypes[ju.unit_type];
                    if (type.category == "infantry")
                        UpdateButtonLabel(unitButton, "text_common_tooltip_heal_unit_infantry");
                    else
                        UpdateButtonLabel(unitButton, "text_common_tooltip_heal_unit_mechanic");

                    showUnitButton = true;
                }
            }

            // The button is activated before its icon is set, because the string overload of
            // UpdateUnitButton does nothing while the button is inactive in the hierarchy.
            UIHelper.SetActive(unitButton, showUnitButton);

            if (showUnitButton) {
                bool expanding = true;
                // The icon name comes from UnitControl.GetUnitIcon with the expanding flag set to
                // true.
                UpdateUnitButton(UnitControl.GetUnitIcon(ju, expanding));
                UpdateButtonBG(unitButtonScript, highlight);
            }
        }

        /// <summary>
        /// The highlight sprite marks buttons that should stand out; the normal sprite is the plain
        /// background that UpdateButtonBG falls back to.
        /// </summary>
        private static string BGImageHighlight = "btn_barrackinfo_social_Normal";
        private static string BGImageNormal = "btn_sub_Normal";

        /// <summary>
        /// A highlight of false selects BGImageNormal and true selects BGImageHighlight. Only the
        /// background sprite changes, never the icon or the label.
        /// </summary>
        private static void UpdateButtonBG(_button_common_tooltip btn, bool highlight) {
            btn.background.spriteName = (highlight == false) ? BGImageNormal : BGImageHighlight;
        }

        /// <summary>
        /// ユニット用ツールチップの表示更新
        /// </summary>
        /// <param name="uc">Unit control</param>
        public static void UpdateUnitCommand(UnitControl uc)
        {
            // Every shared button is first put into its unit state, because a building may have
            // used the same objects last. For example, help shows only for another player's unit
            // that CanHelp, and sell and move show only for the player's own units.
            try {
                bool mine = Mode.IsMine();

                UIHelper.SetActive(mainButton, true);

                bool isDeployPVPDefense = uc.unit.ju_.isDeployPVPDefense;
                // The PVP defense mark is shown or hidden from the unit's isDeployPVPDefense flag.
                // The building path always hides it, apart from placement.
                UIHelper.SetActive(pvpDefenseMark.gameObject, isDeployPVPDefense);
                UIHelper.SetActive(helpButton, !mine && uc.CanHelp);
                UIHelper.SetActive(upgradeButton, false);
                UIHelper.SetActive(sellButton, mine);
                UIHelper.SetActive(okButton, true);
                UIHelper.SetActive(moveButton, mine);
                UIHelper.SetActive(rotationButton, false);
                UIHelper.SetActive(cancelButton, false);
                UIHelper.SetActive(productCancelButton, false);
                UIHelper.SetActive(constructCancelButton, false);
                UIHelper.SetActive(upgradeCancelButton, false);
                UIHelper.SetActive(continueConstructButton, false);
                UIHelper.SetActive(infoButton, false);
                UIHelper.SetActive(pvpEditButton, false);
                UIHelper.SetActive(corpsEditButton, false);
                UIHelper.SetActive(corpsMineButton, false);
                UIHelper.SetActive(buildBombItemButton, false);

                // 売却/却下
                UpdateButtonLabel(sellButton, "text_common_tooltip_sell_unit");
                UpdateButtonLabel(okButton, "text_common_tooltip_ok");
                UpdateButtonLabel(rotationButton, "text_common_tooltip_rotate");
                UpdateButtonLabel(cancelButton, "text_common_tooltip_cancel");

                // The sell icon is reset to icon_sell because the building path may have switched
                // it to icon_remove for an obstacle.
                if (sellButton.activeInHierarchy) {
                    sellButtonScript.icon.spriteName = "icon_sell";
                }

                // In map-editor mode, upgrade and rotation are shown for units, and the rotation
                // button is relabeled with the random-hp text.
                if (DebugConfig.isMapEditor) {
                    UIHelper.SetActive(upgradeButton, true);
                    UIHelper.SetActive(rotationButton, true);
                    UpdateButtonLabel(rotationButton, "text_common_tooltip_random_hp");
                }

                // Moveに移動中である旨のハイライトをかけるかどうか
                UpdateButtonBG(moveButtonScript, uc.isMoving);

                // Levelup/Promote
                JsonUnit unit = uc.unit.ju_;
                // Level-up needs all three conditions: the unit is the player's own, needMedal is
                // true and hp is above 0. For example, the player's unit with needMedal set but hp
                // 0 hides it.
                bool showLevelup = true;


                if (!mine || !unit.needMedal )
                    showLevelup = false;

                if (unit.hp <= 0)
                    showLevelup = false;

                UIHelper.SetActive(levelupButton, showLevelup);
                // The background is highlighted exactly when the button ended up visible in the
                // hierarchy, so a shown level-up button is always highlighted.
                UpdateButtonBG(levelupButtonScript, levelupButton.activeInHierarchy);

                // Promote follows the same rule as level-up, using canPromote in place of
                // needMedal.
                bool showPromote = true;
                if (!mine || !unit.canPromote)
                    showPromote = false;

                if (unit.hp <= 0)
                    showPromote = false;

                UIHelper.SetActive(promoteButton, showPromote);
                UpdateButtonBG(promoteButtonScript, promoteButton.activeInHierarchy);

                // This runs after the level-up and promote visibility is settled, because
                // UpdateUnitButton enables or disables those buttons only when they are active.
                UpdateUnitButton(uc, unit);

                JsonUnitType type;
                // If the unit type is unknown, the name, main button and tags are left as they
                // were, but the panel is still repositioned.
                if (Mode.meta.unitTypes.TryGetValue(unit.unit_type, out type)) {
                    // メインボタン
                    //==========================
                    string category = type.category;
                    // The title is the unit's color prefix and localized nickname, followed by a
                    // space and the text_level_parenthesis format filled with unit.level.
                    string line = unit.nameColorStr + UIHelper.LocalizeUnitNickname(unit, type);
                    string levelStr = line + " " + string.Format(LangConf.GetText("text_level_parenthesis"), unit.level);
                    SetTargetName(levelStr);
                    string mark = Util.GetUnitCategoryMark(category);
                    string label = LangConf.GetText("text_common_tooltip_main_unit");
                    UpdateMainButton(mark, label);

                    string unitTypeName = unit.unit_type;
                    // Tags are keyed by unit type, so a unit_type of "tank" produces
                    // "tooltipMain#tank", "tooltipUnit#tank" and so on.
                    Tagging(mainButton, "tooltipMain#" + unitTypeName);
                    Tagging(unitButton, "tooltipUnit#" + unitTypeName);
                    Tagging(sellButton, "tooltipSell#" + unitTypeName);
                    Tagging(okButton, "tooltipOK#" + unitTypeName);
                    Tagging(cancelButton, "tooltipCancel#" + unitTypeName);
                    Tagging(rotationButton, "tooltipRotation#" + unitTypeName);
                }

                // Repositioning comes after every visibility change so the layout uses the final
                // set of visible buttons.
                tooltip_.Reposition();
            } catch (Exception e)
            {
                if (DebugHelper.enableLog) {
                    Debug.LogWarning(e);
                }
            }
        }
        /// <summary>
        /// ボタンにタグ名を設定する。
        /// </summary>
        /// <param name="button">Button.</param>
        /// <param name="tagName">Tag name.</param>
        private static void Tagging(GameObject button, string tagName)
        {
            // Keeps each tag name on exactly one button. If the tag already sits on this button,
            // nothing is done; otherwise whatever object holds the name is removed through
            // ObjectTag and the tag is put on this button.
            ObjectTag tag = ObjectTag.Find(ObjectType.Button, tagName);
            if (tag != null)
            {
                if (tag.gameObject == button)
                    return;
            }
            ObjectTag.DestroyObject(ObjectType.Button, tagName);
            ObjectTag.Tagging(button, ObjectType.Button, tagName);
        }
        /// <summary>
        /// 建物をターゲットに設定し、その建物に合わせたボタンを表示する。
        /// </summary>
        /// <param name="_owner">Building control.</param>
        public static void Show(BuildingControl _owner )
        {
            // Unlike the unit overload, this does not clear the cost display here, because
            // UpdateBuildingCommand either shows the building's reward amounts or hides them.
            if (!Enabled)
                Initialize();

            ClearTwinklePanels();

            tooltip_.SetActive(true);
            tooltip_.Parent = _owner.gameObject;
            tooltip_.SetOwner(_owner.gameObject);

            if (needRefreshText)
                RefreshText();

            // The buttons are updated before the popup flag and the UI state are set. The popup
            // flag is cleared for a building that is still being placed.
            UpdateBuildingCommand(_owner);
            tooltip_.popupMainMenuWhenDisable = !_owner.isConstruct;

            // The UI state is chosen in priority order: ground-remove mode first, then placement
            // (isConstruct), then moving, otherwise plain selection.
            if (ContentsConfig.groundRemoveMode)
                WarcloudApp.Main.Script.uiState.SetState(UIState.State.Ground_Remove);
            else if (_owner.isConstruct)
                WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Construct);
            else if (_owner.isMoving)
                WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Move);
            else
                WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Select);
        }

        public static void SlideDownBy(GameObject go) {
            // Unity's bool conversion of tooltip_ is also false for a destroyed anchor, so sliding
            // happens only for a live, active and enabled panel.
            if (tooltip_ && tooltip_.gameObject.activeInHierarchy && tooltip_.enabled) {
                tooltip_.SlideDownBy(go);
            }
        }

        /// <summary>
        /// Only the unit and main buttons can carry twinkle panels from a previous target, so only
        /// those two are cleared.
        /// </summary>
        private static void ClearTwinklePanels() {
            Util.RemoveTwinklePanel(unitButton);
            Util.RemoveTwinklePanel(mainButton);
        }

        /// <summary>
        /// 建物用ツールチップの表示更新
        /// </summary>
        /// <param name="bc">Building control</param>
        public static void UpdateBuildingCommand(BuildingControl bc)
        {
            // Unlike UpdateUnitCommand, this method has no try/catch, so exceptions reach the
            // caller. Refresh catches them; a direct Show does not.
            bool mine = Mode.IsMine();

            UIHelper.SetActive(okButton, true);
            UIHelper.SetActive(helpButton, !mine && bc.CanHelp);
            UIHelper.SetActive(upgradeButton, mine && bc.isUpgradable);
            UIHelper.SetActive(levelupButton, false);
            UIHelper.SetActive(promoteButton, false);
            UIHelper.SetActive(unitButton, false);
            UIHelper.SetActive(productCancelButton, false);
            // Move appears only for the player's own building when it is neither under
            // construction nor upgrading and Util.IsEnableMove allows it. Its background is
            // highlighted while the building moves.
            UIHelper.SetActive(moveButton, mine && !bc.isConstructProgress && Util.IsEnableMove(bc.building_) && !bc.isUpgradeProgress);
            UpdateButtonBG(moveButtonScript, bc.isMoving);
            UpdateButtonLabel(rotationButton, "text_common_tooltip_rotate");

            Building building = bc.building_;
            // SetTargetName hides the title object when this name is empty.
            string key = Util.GetBuildingName(building);
            SetTargetName(key);

            if (Mode.IsMine()) {
                SetBuildingReward(building);
            }
            else {
                tooltip_.HideAllCost();
            }

            // isConstruct means the building is being placed. Only ok (relabeled as the
            // construct-ok text), cancel, rotation and continue-construct can appear, and the main
            // and sell buttons are hidden.
            if (bc.isConstruct) {   // 建設中建物選択
                UIHelper.SetActive(rotationButton, mine && bc.IsEnableRotation());
                UIHelper.SetActive(mainButton, false);
                UIHelper.SetActive(sellButton, false);
                UIHelper.SetActive(cancelButton, true);
                UIHelper.SetActive(constructCancelButton, false);
                UIHelper.SetActive(upgradeCancelButton, false);
                UIHelper.SetActive(productCancelButton, false);
                bool showContinueConstruct = bc.isEnableContinueConstruct;
                UIHelper.SetActive(continueConstructButton, showContinueConstruct);

                UIHelper.SetActive(infoButton, false);
                UIHelper.SetActive(pvpEditButton, false);
                UIHelper.SetActive(corpsEditButton, false);
                UIHelper.SetActive(corpsMineButton, false);
                UIHelper.SetActive(buildBombItemButton, false);

                // 建設中の戦場の建造物に対して不許可/却下をツールチップとして設定している
                UpdateButtonLabel(cancelButton, "text_common_tooltip_cancel");
                UpdateButtonLabel(okButton, "text_common_tooltip_construct_ok");
            }
            else {
                // Construction and upgrade progress both read constructStat, and each counts only
                // while that stat is not Completed(). For example, an upgrade whose stat has
                // completed no longer shows its cancel button.
                bool _constructProgress = (bc.isConstructProgress && !bc.constructStat.Completed());
                bool upgradeProgress = (bc.isUpgradeProgress && !bc.constructStat.Completed());
                bool productProgress = (bc.buildStat.inProgress_ && !bc.buildStat.Completed());
                bool constructing = Mode.AtNeighbor && Util.IsPVPObject(bc.building_);
                // For bombing-item buildings, production counts as in progress whenever
                // inProgress_ is set, even if buildStat reports Completed().
                if (bc.isBombingItem)
                    productProgress = bc.buildStat.inProgress_;

                // The main button hides during construction (the raw isConstructProgress flag) or
                // an incomplete upgrade. It also hides for a PVP object while Mode.AtNeighbor is
                // true.
                UIHelper.SetActive(mainButton, mine && !bc.isConstructProgress && !upgradeProgress && !constructing);
                UIHelper.SetActive(pvpDefenseMark.gameObject, false);
                UIHelper.SetActive(rotationButton, mine && bc.IsEnableRotation());
                // Each cancel button needs the player's own building, the matching progress flag
                // and its own permission. Construction cancel also excludes refineries, and
                // product cancel excludes resource generators.
                UIHelper.SetActive(constructCancelButton, mine && _constructProgress && !bc.isRefinery && bc.isEnableCancelConstruct);
                UIHelper.SetActive(upgradeCancelButton, mine && upgradeProgress && bc.isEnableCancelUpgrade);
                UIHelper.SetActive(productCancelButton, mine && productProgress && !bc.isResourceGenerator);
                UIHelper.SetActive(continueConstructButton, false);

                UIHelper.SetActive(infoButton, bc.isLandmark);

                // PVPマップ編集ボタン
                bool canShowPVPBuildingMenu = mine && !_constructProgress
                    && ContentsConfig.enablePVPMapEditor
                    && bc.isDefense
                    && Mode.IsEnablePVPEdit();
                UIHelper.SetActive(pvpEditButton, canShowPVPBuildingMenu);

                // Corps buildings always show the edit and info buttons together.
                bool canShowCorpsBuildingMenu = mine && !_constructProgress && bc.isCorps;
                UIHelper.SetActive(corpsEditButton, canShowCorpsBuildingMenu);
                UIHelper.SetActive(corpsMineButton, canShowCorpsBuildingMenu);

                // Building a bombing item is offered only while no item production or upgrade is
                // in progress.
                bool canShowBuildBombItemButton = mine && !_constructProgress && bc.isBombingItem && !productProgress && !upgradeProgress;
                UIHelper.SetActive(buildBombItemButton, canShowBuildBombItemButton);

                UpdateButtonLabel(okButton, "text_common_tooltip_ok");

                // The product-cancel label switches to the research-cancel text for research
                // buildings.
                if (productCancelButton.activeInHierarchy) {
                    if (bc.isResearch) {
                        UpdateButtonLabel(productCancelButton, "text_common_tooltip_research_cancel");
                    }
                    else {
                        UpdateButtonLabel(productCancelButton, "text_common_tooltip_product_cancel");
                    }
                }

                // The upgrade background is highlighted when the required level is at most the
                // player's force level. For example, a cost level of 5 against force level 4 gets
                // the normal background, and against level 5 gets the highlight.
                if (upgradeButton.activeInHierarchy && bc.upgradeCost != null) {
                    bool enable = bc.upgradeCost.level <= Mode.abs_me.force.level;
                    UpdateButtonBG(upgradeButtonScript, enable);
                }

                // The sell icon and label are set even when the sell button is hidden. Obstacles
                // get the remove icon and the obstacle text; everything else gets icon_sell.
                bool canShowSell = mine && !_constructProgress && bc.IsEnableSell();
                UIHelper.SetActive(sellButton, canShowSell);
                if (building.Type.category_ == "obstacle") {
                    sellButtonScript.icon.spriteName = "icon_remove";
                    UpdateButtonLabel(sellButton, "text_common_tooltip_sell_obstacle");
                }
                else {
                    sellButtonScript.icon.spriteName = "icon_sell";
                    UpdateButtonLabel(sellButton, "text_common_tooltip_sell");
                }

                UIHelper.SetActive(cancelButton, false);

                // メインボタン
                //==========================
                string mark = Util.GetBuildingMarkImage(building);
                // UpdateMainButton enables the main button, so the checks below can only turn it
                // off afterwards.
                string label = GetBuildingMainLabel(building);
                UpdateMainButton(mark, label);

                // The tile position is truncated to int. A tile for which Util.IsOpenMapPos is
                // false disables the main button. Otherwise, a resource generator stays enabled
                // only while CanGatherResource() is true.
                Vector2 out_pos = Util.GetBuildingBaseTilePos(building);
                if (!Util.IsOpenMapPos((int)out_pos.x, (int)out_pos.y)) {
                    UIHelper.EnableButton(mainButton, false);
                }
                else if (bc.isResourceGenerator) {
                    bool gatherable = bc.CanGatherResource();
                    UIHelper.EnableButton(mainButton, gatherable);
                }
            }

            // Tags use the building category. The unit button's tag is removed because that button
            // is hidden for buildings. Hidden buttons such as cancel still receive their tags.
            string buildingCategory = building.Type.category_;
            ObjectTag.RemoveTag(unitButton);
            Tagging(mainButton, "tooltipMain#" + buildingCategory);
            Tagging(sellButton, "tooltipSell#" + buildingCategory);
            Tagging(okButton, "tooltipOK#" + buildingCategory);
            Tagging(cancelButton, "tooltipCancel#" + buildingCategory);
            Tagging(rotationButton, "tooltipRotation#" + buildingCategory);

            tooltip_.Reposition();
        }
        /// <summary>
        /// ターゲット建物の種類を表示する。
        /// </summary>
        /// <param name="_targetName">Target name.</param>
        private static void SetTargetName(string _targetName)
        {
            // An empty or null name hides the title object instead of writing text into it.
            if (!string.IsNullOrEmpty(_targetName))
            {
                tooltip_.targetName.text = _targetName;
            }
            else {
                UIHelper.SetActive(tooltip_.targetName.gameObject, false);
            }
        }
        /// <summary>
        /// The cost display gets the max supply, fuel and energy from the building's level reward,
        /// or 0 when there is no reward, and leadership from the construct reward for
        /// jbuilding.Level. ShowCost takes them in the order supply, fuel, leadership, energy. On
        /// an exception the display is left untouched, and the error is logged only when
        /// DebugHelper.enableLog is set.
        /// </summary>
        private static void SetBuildingReward(Building b) {
            try {
                JsonBuilding jbuilding = b.jvalue_;
                JsonBuildingType jbuildingType = b.Type.jvalue_;
                JsonRewardType reward = Util.GetBuildingReward(jbuildingType, jbuilding.level);
                int supplyAmount = reward != null ? reward.supply_max : 0;
                int fuelAmount = reward != null ? reward.fuel_max : 0;
                int energyAmount = reward != null ? reward.energy_max : 0;
                int leadershipAmount = 0;
                JsonRewardType constructReward = jbuildingType.get_construct_reward(jbuilding.Level);
                if (constructReward != null) {
                    leadershipAmount = constructReward.leadership_max;
                }
                tooltip_.ShowCost(supplyAmount, fuelAmount, leadershipAmount, energyAmount);
            }
            catch (Exception e) {
                if (DebugHelper.enableLog) {
                    Debug.LogWarning(e);
                }
            }
        }
        
        /// <summary>
        /// メインボタンの表示を更新する。
        /// </summary>
        /// <param name="mark">Mark.</param>
        /// <param name="label">Label.</param>
        static void UpdateMainButton(string mark, string label)
        {
            // A hidden main button is left completely untouched, not even enabled.
            if (!mainButton.activeInHierarchy) {
                return;
            }

            UIHelper.EnableButton( mainButton, true );
            UISprite icon = mainButtonScript.icon;
            UILabel mainLabel = mainButtonScript.label;

            // An empty mark hides the main button. Its icon is still resized at the end.
            if (string.Empty != mark)
            {
                // "corps" is used as the sprite name directly, and every other mark gets an
                // "icon_" prefix, so "factory" becomes "icon_factory". "aidehouse" becomes
                // "us-aide" for a "us" force and "ger-aide" for any other nationality.
                string imageName = mark == "corps" ? mark : ("icon_" + mark);
                if (mark == "aidehouse") {
                    imageName = Mode.me.force.nationality == "us" ? "us-aide" : "ger-aide";
                }

                icon.spriteName = imageName;
                mainLabel.text = label;
            }
            else
            {
                UIHelper.SetActive(mainButton, false);
            }

            mainButtonScript.ResizeIcon();
        }
        /// <summary>
        /// Unit用のボタン表示を更新する。
        /// </summary>
        /// <param name="iconName">Icon name.</param>
        static void UpdateUnitButton( string iconName )
        {
            // This overload only swaps the icon, and only on a button that is already active. The
            // callers activate the button first.
            if ( !unitButton.activeInHierarchy ) {
                return;
            }

            unitButtonScript.SetIcon( iconName );
        }
        /// <summary>
        /// ボタンの説明ラベルを更新する。
        /// </summary>
        /// <param name="button">Button.</param>
        /// <param name="label">Label.</param>
        static void UpdateButtonLabel(GameObject button, string label)
        {
            // Every UILabel under the button, including inactive ones, receives the same localized
            // text for the key.
            UILabel[] labels = button.GetComponentsInChildren<UILabel>( true );
            foreach ( UILabel l in labels )
            {
                if ( l != null ) {
                    string labelText = LangConf.GetText(label);
                    if (DebugHelper.enableLog) {
                        Debug.Log("label: " + label + " => " + labelText);
                    }
                    l.text = labelText;
                }
            }
        }

        /// <summary>
        /// Builds a localization key from the building's category and returns its text. A
        /// headquarter gives "text_common_tooltip_main_building_headquarter". A barrack whose first
        /// BuildType makes infantry gives the "_barrack_infantry" key, and any other barrack keeps
        /// the base key. A listed category such as factory gives "_factory", and a PVP object
        /// outside the list gives "_flag".
        /// </summary>
        public static string GetBuildingMainLabel(Building b) {
            BuildingType bt = b.Type;
            string category = b.Type.category_;

            string label = "text_common_tooltip_main_building";
            if ("headquarter" == b.Type.category_) {
                label += "_headquarter";
            }
            else if ("barrack" == bt.category_) {
                // Only the first BuildType is examined, and it must exist, or indexing throws.
                BuildType bt2 = bt.BuildTypes[0];
                string category2 = bt2.UnitType.category_;
                if (category2 == "infantry") {
                    label += "_barrack";
                    label += "_" + "infantry";
                }
            }
            else if ("research" == category || "oil" == category || "refinery" == category || "factory" == category || "hospital" == category || "repair" == category || "tower" == category || "goldmine" == category || "aidehouse" == category || "ladder" == category || "corps" == category ) {
                label = label + "_" + category;
            }
            else if ( Util.IsPVPObject(b) ) {
                label += "_flag";
            }

            return LangConf.GetText(label);
        }
    }
}
