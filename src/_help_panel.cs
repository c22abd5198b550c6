/*
 * Drives a help popup with an NPC adjutant. SetHelp fills the title, description and icon from
 * language-table text in which [txt:...] markers become resource readouts and [btn:...] markers
 * become buttons whose UIButtonMessage calls the matching on_ method. Most handlers open a shop or
 * construction dialog and then close the panel, which runs the optional close handler and destroys
 * it. If SetParam named a blueprint or autoparts item, a start_combat button is added whose static
 * coroutine opens the operation map and combat-start dialogs and selects the combat rewarding that
 * item.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class _help_panel : MonoBehaviour {
	public NPCAdjutant NPC;
	public UILabel Label_Title;
	public UILabel Label_Desc;
	public UISprite Sprite_Icon;
	public UILabel Label_Icon;
	public GameObject[] Buttons;
    public GameObject ChatBoxObject;
    public GameObject stretchPanel;
    public GameObject vipPanel;
    public UILabel vipLabel;

    /// <summary>
    /// Set through SetParam before SetHelp; read as an item id by SetStartCombatButton, handed to
    /// DefenseHelper.StartDefense by on_continue_totalwar and forwarded with the retry-boss
    /// message.
    /// </summary>
    private string param;
	private Vector3 orgIconScale;
	/// <summary>
	/// Guards Init so it runs only once, whether Start or SetHelp calls it first.
	/// </summary>
	private bool mInit = false;
    private scrolling_text_component scrollText;

    private OnCloseHandler onCloseHandler = null;
    public delegate void OnCloseHandler();


    private void Start() {
		this.Init ();
	}

	/// <summary>
	/// SetHelp also calls this, since it may be called before Start has run on a newly created
	/// panel.
	/// </summary>
	private void Init() {
		if(this.mInit) { return; }
		
		this.NPC.Init();

        this.scrollText = this.gameObject.GetComponent<scrolling_text_component>();

        UIHelper.SetActive(this.ChatBoxObject, false);

		// Captured once, before any icon is set, so every resize is relative to the prefab's scale
		// and not to a previously resized icon.
		this.orgIconScale = this.Sprite_Icon.transform.localScale;

		this.HideButtons ();

		this.mInit = true;

        UIHelper.SetActive(this.vipPanel, false);
    }

    private void Update() {
        this.NPC.Update();

        // Keeps the panel's z scale equal to its x scale every frame, writing the transform only
        // when they differ.
        if (this.stretchPanel != null) {
            Vector3 scale = this.stretchPanel.transform.localScale;
            if (scale.z != scale.x) {
                scale.z = scale.x;
                this.stretchPanel.transform.localScale = scale;
            }
        }
    }

    private void HideButtons() {
		for (int i=0; i<this.Buttons.Length; i++) {
            UIHelper.SetActive(this.Buttons[i], false);
        }
	}

	private void UpdateNPCFace(string langTitle) {
		bool isUserDefined = Util.IsUS(langTitle);
		this.NPC.SetFace (Mode.GetNPCType (isUserDefined));
	}

	public void SetParam(string p) {
		this.param = p;
	}

	/// <summary>
	/// Both texts are language-table keys; a null or empty title key gives an empty title. Buttons
	/// are hidden first so a reused panel drops buttons from an earlier call; the start-combat
	/// button is added after the description's buttons and takes the next free slot.
	/// </summary>
	public void SetHelp(string langTitle, string langDesc, UISprite spriteIcon) {
		this.Init ();

		this.UpdateNPCFace (langTitle);

		// Buttons
		this.HideButtons ();

		// Title + Text
		this.SetTitleAndText ( (string.IsNullOrEmpty (langTitle) == false) ? 
                              			LangConf.GetText(langTitle) : string.Empty );
		this.SetDescAndButtons (LangConf.GetText (langDesc));

        SetStartCombatButton();


        // A null icon hides the icon sprite; otherwise it copies the atlas and sprite name and
        // resizes to the original scale.
        if (spriteIcon != null) {
            UIHelper.SetActive(this.Sprite_Icon.gameObject, true);
            
            this.Sprite_Icon.atlas = spriteIcon.atlas;
            this.Sprite_Icon.spriteName = spriteIcon.spriteName;

            Util.ResizeFixedSizeSprite( this.Sprite_Icon, this.orgIconScale );
        } else {
            UIHelper.SetActive(this.Sprite_Icon.gameObject, false);
        }
	}

    public void SetOnCloseHandler(OnCloseHandler onClose) {
        this.onCloseHandler = onClose;
    }
    
	private void SetTitleAndText(string txt) {
        // set icon
        this.Label_Icon.text = string.Empty;
		// Each pass takes the first remaining [txt:...] marker, cuts it out of the text and adds
		// its readout; searching again from the start works because the marker is gone. Example:
		// "Fuel [txt:fuel] low" gives type "fuel" and title "Fuel  low". A marker without a
		// closing bracket ends the loop and stays in the title.
		for (int s=txt.IndexOf("[txt:"); s >= 0; s=txt.IndexOf("[txt:")) {
			int e = txt.IndexOf("]", s);
			if(e > 0) {
				string type = txt.Substring(s+5, e-(s+5));
				txt = txt.Substring(0, s) + txt.Substring(e+1);

                this.AddIconTxt(type);
			} else {
				break;
			}
		}

		this.Label_Title.text = txt;
	}

	private void SetDescAndButtons(string txt) {
		// Same marker removal as SetTitleAndText, applied to [btn:...] markers.
		for (int s=txt.IndexOf("[btn:"); s >= 0; s=txt.IndexOf("[btn:")) {
			int e = txt.IndexOf("]", s);
			if(e > 0) {
				string type = txt.Substring(s+5, e-(s+5));
				txt = txt.Substring(0, s) + txt.Substring(e+1);

                // When isBasecamp and Mode.IsMine() both hold, every button type is added;
                // otherwise only ok and buy_unit are, and the other markers are still removed from
                // the text.
                if ((WarcloudApp.Main.Script.isBasecamp && Mode.IsMine ())
                    || type == "ok" || type == "buy_unit") {
				    this.AddButton (type);
                }
            } else {
                break;
            }
        }

        this.Label_Desc.text = txt;
	}

	/// <summary>
	/// Maps a marker type to a readout of the player's force values; unknown types and empty
	/// results add nothing. Supply, fuel, energy and coin also call ShowVIP.
	/// </summary>
	private void AddIconTxt(string txtType) {
		string txt = string.Empty;
		if( txtType == "supply" ) {
			txt = UI.TooltipUtil.GetMinMaxValueString(Mode.abs_me.force.supply, Mode.abs_me.force.supply_max);
            this.ShowVIP();
        } else if(txtType == "fuel") {
			txt = UI.TooltipUtil.GetMinMaxValueString(Mode.abs_me.force.fuel, Mode.abs_me.force.fuel_max);
            this.ShowVIP();
        } else if(txtType == "energy") {
			txt = UI.TooltipUtil.GetMinMaxValueString(Mode.abs_me.force.energy.current, Mode.abs_me.force.energy.max);
            this.ShowVIP();
        } else if(txtType == "fame") {
			txt = UI.TooltipUtil.GetLevelString ( Mode.abs_me.force.fame_level ) + " "
				+ UI.TooltipUtil.GetMinMaxValueString(Mode.abs_me.force.fame, Mode.abs_me.force.fame_max);
		} else if(txtType == "exp") {
            txt = UI.TooltipUtil.GetLevelString ( Mode.abs_me.force.level ) + " "
                + UI.TooltipUtil.GetMinMaxValueString(Mode.abs_me.force.exp, Mode.abs_me.force.exp_max);
        } else if(txtType == "leadership") {
			txt = UI.TooltipUtil.GetMinMaxValueString(Mode.abs_me.force.leadership, Mode.abs_me.force.leadership_max);
		} else if(txtType == "coin") {
			string num = UI.TooltipUtil.GetMinMaxValueString(Mode.abs_me.force.coin, Util_ServerValue.GetCoinMax());
			
			string next = string.Empty;
			// When Version.isKorean() is false and the coin cap is flexible, a second line names
			// the next level and its cap, but only if GetNextCoinMax_Vietnam reports a level
			// different from the current one.
			if(Util_ServerValue.is_flexible_coin_max && Version.isKorean () == false) {
				int current_force_level = Mode.abs_me.force.level;
				int next_force_level;
				int next_coin_max = Util_ServerValue.GetNextCoinMax_Vietnam(current_force_level, out next_force_level);
				if(current_force_level != next_force_level) {
					next = "\n" + string.Format(LangConf.GetText("NextCoinMaxTitle"), next_force_level, next_coin_max);
				}
			}

            this.ShowVIP();

            txt = num + next;
        } else if(txtType == "cash") {
			txt = Mode.abs_me.force.cash.ToString ();
        } else if(txtType == "landmark") {
            // Left empty away from home, so no landmark readout is added.
            if (Mode.AtHome) {
                int turrets = Util_ServerValue.GetLandmarkCount ();
                float bonus = Util_ServerValue.GetLandmarkCombatBonus ();
                txt = string.Format(LangConf.GetText("landmark_current_bonus"), turrets, bonus);
            }
        } else if(txtType == "ladder_score") {
            if (Mode.abs_me.rating != null 
                && string.IsNullOrEmpty(Mode.abs_me.force.rank) == false) {

                int rating = Mode.abs_me.rating.value;

                JsonRankInfo jri;
                if (Mode.meta.rankInfo.TryGetValue(Mode.abs_me.force.rank, out jri)) {

                    int min = jri.min_rating;
                    int max = jri.max_rating;
                    // Requires positive min, max and current rating; the rating is only checked
                    // and not shown, the text uses the rank name with min and max.
                    if(min > 0 && rating > 0 && max > 0) {
                        txt = string.Format(LangConf.GetText("ladder_score_format"), jri.name,
                            min, max);
                    }
                }
            }
        }
        // Readouts join with a space, so [txt:fuel][txt:exp] shows the fuel readout, a space, then
        // the exp readout.
        if(string.IsNullOrEmpty(txt) == false) {
            this.Label_Icon.text = (string.IsNullOrEmpty(this.Label_Icon.text) == false) ? 
                this.Label_Icon.text + " " + txt : txt;
        }
	}

	/// <summary>
	/// Fills the first slot that is not active in the hierarchy, labels it from "btn_help_" plus
	/// the type and sets the UIButtonMessage function to "on_" plus the type, which names one of
	/// the handlers below.
	/// </summary>
	private void AddButton(string btnType) {
		// Don't make these buttons
		if(btnType == "buy_supply" || btnType == "buy_fuel") {
			return;
		}
		
		GameObject go = null;
		int i;
		for (i=0; i<this.Buttons.Length; i++) {
            // Relies on HideButtons having deactivated the slots at the start of SetHelp; when
            // every slot is active the button is dropped, with a warning only if
            // DebugHelper.enableLog is set.
            if (this.Buttons[i].activeInHierarchy == false) {
                go = this.Buttons[i];
                UIHelper.SetActive(go, true);
                break;
            }
        }
		
		if (go == null) {
            if (DebugHelper.enableLog) {
                Debug.LogWarning("Not Enough Button for " + btnType);
            }
            return;
        }

		// Takes the first label found, inactive ones included.
		UILabel l = go.GetComponentsInChildren<UILabel> (true)[0];
		UIButtonMessage m = go.GetComponent<UIButtonMessage> ();

		l.text = LangConf.GetText ("btn_help_"+btnType);

        // Labels longer than 16 characters get a fixed 17 by 17 scale.
        if (l.text.Length > 16) {
            l.transform.localScale = new Vector3(17, 17, 1);
        }

        m.functionName = "on_" + btnType;
	}

	private void PopupShopDialog() {
        this.PopupShopDialog(0);
	}
    /// <summary>
    /// Category 0 serves the generic buy handlers, 1 units and 2 defcon.
    /// </summary>
    private void PopupShopDialog(int category) {
        Util.CloseAllDialog();
        Util.PopupShopDialog (category);
        this.OnClose();
    }
    /// <summary>
    /// Away from the base camp no shop opens here; the category is stored in
    /// ContentsValue.popupShopDialogCategory and the panel closes.
    /// </summary>
    private void PopupShopDialogAtBasecamp(int category) {
        ContentsValue.popupShopDialogCategory = category;
        this.OnClose();
    }
    
	private void on_buy_cash() {
		this.OnClose ();
        Helper.View.PopupCashDialog();
	}

	private void on_buy_gold() {
        this.PopupShopDialog();
	}

    private void on_open_shop() {
        this.PopupShopDialog();
    }

    private void on_continue_totalwar() {
        this.OnClose();

        if (string.IsNullOrEmpty(this.param) == false) {
            // With an empty param the panel just closes and no defense starts.
            DefenseHelper.StartDefense(this.param, false);
        }
    }
    private void on_cancel_totalwar() {
        this.OnClose();
    }
    
    private void on_buy_energy() {
        this.PopupShopDialog();
    }

    private void on_buy_supply() {
        this.PopupShopDialog();
    }

    private void on_buy_defcon() {
        this.PopupShopDialog(2);
    }

    private void on_build_supply() {
        Util.CloseAllDialog();
        Util.PopupConstructDialog("factory", 0);
        this.OnClose();
    }
    
    private void on_build_generator() {
        Util.CloseAllDialog();
        Util.PopupConstructDialog("generator", 0);
        this.OnClose();
    }

    private void on_build_supply_max() {
        Util.CloseAllDialog();
        Util.PopupConstructDialog("supply", 0);
        this.OnClose();
    }

    private void on_buy_fuel() {
        this.PopupShopDialog();
    }

    private void on_build_fuel() {
        Util.CloseAllDialog();
        Util.PopupConstructDialog("refinery", 0);
        this.OnClose();
    }

    private void on_build_fuel_max() {
        Util.CloseAllDialog();
        Util.PopupConstructDialog("fuel", 0);
        this.OnClose();
    }

    /// <summary>
    /// Inside the base camp the unit shop opens at once; elsewhere the category is stored for
    /// later.
    /// </summary>
    private void on_buy_unit() {
        if (WarcloudApp.Main.Script.isBasecamp) {
            this.PopupShopDialog(1);
        } else {
            this.PopupShopDialogAtBasecamp(1);
        }
    }

	private void on_retry_boss() {
        // dynamic dialog. static can't be accessed yet.
        ObjectTag.SendMessage(ObjectType.Dialog, "operation", "OnAskRetryBoss", this.param);

		this.OnClose ();
	}

	private void on_ok() {
		this.OnClose ();
	}

	/// <summary>
	/// Acts only while active, so a second call after deactivation does nothing; the close handler
	/// runs after deactivation and before Destroy.
	/// </summary>
	private void OnClose() {
		if(this.gameObject.activeInHierarchy) {
            this.gameObject.SetActive(false);

            if (this.onCloseHandler != null) {
                this.onCloseHandler();
            }
            Destroy(this.gameObject);
        }
	}
    
	// only for dynamic
    private void OnScrollingTextFinished() {
        UIHelper.SetActive(this.ChatBoxObject, false);
    }
    private void OnTouchNPC() {
        // Random.Range with ints excludes the upper bound, so one of emotions 0 to 3 is shown for
        // half a second.
        this.NPC.SetEmotion((NPCAdjutant.Emotion)(UnityEngine.Random.Range(0, 4)), 0.5f /* Sec */);
        // A chat line starts only while the box is hidden; OnScrollingTextFinished hides it again
        // so a later touch can show another.
        if (this.scrollText != null && this.ChatBoxObject.activeInHierarchy == false) {
            UIHelper.SetActive(this.ChatBoxObject, true);
            this.scrollText.BeginScroll(LangConf.GetText(TextTable.botherNPCChat.getText()), 
                                        1.0f /* Sec */);
        }
    }
    
    /// <summary>
    /// Shows the panel only when a bonus is available and the player's vip_item is a known item
    /// type; if a bonus is available but the item isn't found, the panel keeps its current state.
    /// </summary>
    private void ShowVIP() {
        if (UIHelper.HasVIPBonusAvailable()) {
            if (Mode.abs_me != null
                && Mode.abs_me.force != null
                && string.IsNullOrEmpty(Mode.abs_me.force.vip_item) == false) {

                JsonGameItemType jgit;
                if (Mode.meta.gameItemTypes.TryGetValue(Mode.abs_me.force.vip_item, out jgit)) {
                    UIHelper.SetActive(this.vipPanel, true);

                    // Integer division floors to whole days: 200000 / 60 / 60 / 24 gives 2.
                    int day = (Mode.abs_me.force.vip_cooltime / 60) / 60 / 24;
                    this.vipLabel.text = string.Format(LangConf.GetText("help_panel_vip_format"), jgit.name, day);
                }
            }
        } else {
            UIHelper.SetActive(this.vipPanel, false);
        }

    }

    /// <summary>
    /// Adds a start_combat button when param names a blueprint or autoparts item that some combat
    /// type rewards, and records that combat in the static fields for on_start_combat.
    /// </summary>
    private void SetStartCombatButton() {
        if (string.IsNullOrEmpty(this.param)) { return; }
        
        //
        // make combat_type list
        //
        if (rewards_of_combat == null) {
            rewards_of_combat = new Dictionary<string, JsonCombatType>();
            foreach (JsonCombatType jct in Mode.meta.combatTypes.Values) {
                
                if (jct.reward == null || jct.reward.items == null) { continue; }
                
                foreach (JsonGenericItem gi in jct.reward.items) {
                    
                    if ("GameItemType" != gi.kind) { continue; }                
                    
                    // A reward id missing from gameItemTypes throws KeyNotFoundException here.
                    JsonGameItemType gt = Mode.meta.gameItemTypes[gi.id];
                    
                    if ("blueprint" != gt.category && "autoparts" != gt.category) { continue; }
                    
                    if (rewards_of_combat.ContainsKey(gi.id) == false) {
                        rewards_of_combat.Add(gi.id, jct);
                    }
                }
            }
        }
        
        //
        // check item is hack target
        //
        {
            bool hackTarget = false;
            string targetReward = string.Empty;
            
            JsonGameItemType gt;
            if (Mode.meta.gameItemTypes.TryGetValue(this.param, out gt)) {
                if ("blueprint" == gt.category
                    || "autoparts" == gt.category) {
                    
                    hackTarget = true;
                    targetReward = gt.id;
                }
            }
            
            if (hackTarget == false) { return; }
            if (string.IsNullOrEmpty(targetReward)) { return; }
            
            
            //
            // find combat_type
            //
            gt = null;
            
            if (Mode.meta.gameItemTypes.TryGetValue(targetReward, out gt)) {
                target_reward = gt.id;
                
                // An item no combat type rewards gets no button and leaves the static targets
                // unchanged.
                if (rewards_of_combat.ContainsKey(target_reward) == false) { return; }

                target_combat = rewards_of_combat[target_reward];
            
            
                //
                // add button
                //
                this.AddButton("start_combat");
            }
        }
    }
    
    /// <summary>
    /// Static, so shared by every instance: target_reward and target_combat hold the choice of the
    /// last panel that added a start_combat button, and the static StartCombat coroutine reads
    /// them.
    /// </summary>
    private static Dictionary<string, JsonCombatType> rewards_of_combat = null;
    private static string target_reward = null;
    private static JsonCombatType target_combat = null;

    /// <summary>
    /// StartCombat is static and reads only static state, so it doesn't depend on this panel, which
    /// OnClose destroys.
    /// </summary>
    private void on_start_combat() {
        Util.CloseAllDialog();
        Util.StartCoroutine(StartCombat());
        this.OnClose();
    }
    
    /// <summary>
    /// Refuses with a confirm when a combat or total war is under way or the combat isn't open.
    /// Otherwise it opens the operation map, selects the combat group's operation, adds the
    /// combat-start dialog in easy mode, selects target_combat through the column under
    /// combatButtons[4] and sends OnSelectHard. Each yield return null gives the newest dialog a
    /// frame before the next step uses it.
    /// </summary>
    private static IEnumerator StartCombat() {
        
        if (_help_panel.CheckInProgressCombat()) {
            Helper.View.Modal.ShowSimpleConfirm("quick_combat_link_not_permit");
            yield break;
        }
        
        if (_help_panel.CheckCombatIsOpen() == false) {
            Helper.View.Modal.ShowSimpleConfirm("stage_not_cleared");
            yield break;
        }
        
        GameObject go = _help_panel.OpenOperationDialog();
        
        yield return null;
        
        _dialog_operation_map_Anchor comp_op = go.GetComponent<_dialog_operation_map_Anchor>();
        
        yield return null;
        
        JsonCombatGroupType jcgt = Mode.meta.combatGroupTypes[target_combat.combat_group_type];
        
        // The map is chosen by the operation_type of the combat group that owns target_combat.
        comp_op.SelectMapById(jcgt.operation_type, true);
        
        yield return null;
        
        GameObject dialog = _help_panel.AddPrefab(WarcloudApp.UICam.mainObject,
                                                  comp_op.combatStartDialogPrefab,
                                                  "modal_combat_start");
        
        _modal_combat_start comp_combat = dialog.GetComponent<_modal_combat_start>();
        
        if (comp_combat != null) {
            comp_combat.combatGroupType = target_combat.combat_group_type;
            comp_combat.isEasy = true;
        }
        
        yield return null;
        
        GameObject button = comp_combat.combatButtons[4];
        _combat_column comp_column = button.GetComponentInChildren<_combat_column>();
        
        yield return null;
        
        comp_combat.SelectCombatType(target_combat.id, comp_column);
        
        yield return null;
        
        comp_combat.SendMessage("OnSelectHard");
    }
        
    /// <summary>
    /// Creates the prefab as a child of the parent through NGUITools.AddChild and gives it the
    /// requested name.
    /// </summary>
    public static GameObject AddPrefab(GameObject _parentobj,
                                              GameObject _prefab, string _name) {
        
        GameObject retvalue = NGUITools.AddChild(_parentobj, _prefab);
        retvalue.name = _name;
        
        return retvalue;
    }

    /// <summary>
    /// Instantiates the main menu's operation prefab under the UI camera object and gives it the
    /// objects to hide: bottom-left, menu, notification and, when the top bar exists, its
    /// HideInOperation list. The dialog is tagged "operation", the tag _OpenOperationDialog checks
    /// before opening another, and the UI state is set to the popup state.
    /// </summary>
    public static GameObject OpenOperationDialog() {
         
         _main_menu_btns_Anchor comp_menu =
         WarcloudApp.BC.UI.Menu.GetComponent<_main_menu_btns_Anchor>();
         
         GameObject dialog =
         AddPrefab(
             WarcloudApp.UICam.mainObject,
             comp_menu.OperationDialog_Prefab,
             "dialog_operation_map_Anchor");
         
         // Forces unit scale on the new dialog.
         dialog.transform.localScale = new Vector3(1, 1, 1);
         
         _dialog_operation_map_Anchor comp_op = dialog.GetComponent<_dialog_operation_map_Anchor>();
         
         // main OnTopDialog parameter 주입
         _main_top_Anchor comp_top = null;

         if (WarcloudApp.BC.UI.Top != null) {comp_top = WarcloudApp.BC.UI.Top.GetComponent<_main_top_Anchor>();}
         
         List<GameObject> GoHides = new List<GameObject>();
         GoHides.Add(WarcloudApp.BC.UI.BottomLeft);
         GoHides.Add(WarcloudApp.BC.UI.Menu);
         GoHides.Add(WarcloudApp.BC.UI.Notification);
         
         if (comp_top != null) {
             for(int i2=0;i2<comp_top.HideInOperation.Length;i2++) {
                 GoHides.Add(comp_top.HideInOperation[i2]);
             }
         }
         
         comp_op.HideTargets = GoHides.ToArray();
         
         // dialog tag
         ObjectTag.Tagging(dialog, ObjectType.Dialog, "operation");
         WarcloudApp.Main.Script.uiState.SetState(UIState.State.Popup_CommonBuildingMenu);
         
         return dialog;
    }
    
    /// <summary>
    /// True for any unfinished combat or any total war in progress.
    /// </summary>
    private static bool CheckInProgressCombat() {
        // Defense권한이 없으니(C/S) 해킹과 DefenseHelper 진행중인것에 대해서만 체크한다
        UT.CombatIssue issue = Util.CheckCombatsUnderway();            
        if (issue != null) {
            return true;
        }
        
        JsonTotalWar total_war = DefenseHelper.getTotalWarInProgress();
        if (total_war != null) {
            return true;
        }
            
        return false;
    }
    
    /// <summary>
    /// Only an existing CombatInfo for target_combat that reports isOpen counts.
    /// </summary>
    private static bool CheckCombatIsOpen() {
        CombatInfo ci = OperationHelper.GetCombatInfo(target_combat.id, false);
        if (ci != null && ci.isOpen) {
            return true;
        }
        return false;
    }
}
