/*
 * Shows the outcome of an incoming PvP invasion and lets the player respond to it. SetInvader
 * stores the invasion, its building object and its tooltip, fills the lost-resource and reward
 * panels, and chooses the title, description, button text and NPC emotion from the invasion
 * status. The main button goes through OnStartDefense, which either starts or continues a defense
 * combat or sends a ClearInvasion request; the give-up button asks for confirmation and then sends
 * the same request. Request_ClearInvasion uses the requested flag to block a second send. On
 * success it updates force and reward, removes the building's invasion marker, offers revenge
 * where allowed and closes the panel. SetInvader has to be called before any button handler,
 * because they all read the stored invasion.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook;
using static Helper.View;

/**
 * 防御用戦闘開始UI **/
public class pvp_defense_panel : UI.ScriptBase 
{
	public NPCAdjutant NPC;
	public UILabel Label_Desc;
	public UILocalize Local_Title;
	public UILocalize Local_Button;
    public UILocalize Local_LostResource;

    public GameObject Button_GiveUp;
    public GameObject Panel_LostResourcePanel;
    public GameObject Button_HelpRequest;
    
	public CommonRewardDialog.RewardPanel[] lostPanels;
	public CommonRewardDialog.RewardPanel[] rewardPanels;
    public UIButtonEx facebookBtn;
    
    /// <summary>
    /// Guards SetContent so it runs once, whether Init is first reached from Start or from
    /// SetInvader.
    /// </summary>
    private bool mInit = false;
	
	/// <summary>
	/// Invasion being shown; while it is null, needDefense and isDefenseProgress are both false.
	/// </summary>
	private JsonInvasion ji_ = null;
    // building object
    private GameObject buildingObj_ = null;
    private tooltip_invade  tooltip_ = null;
    
    /// <summary>
    /// True while a ClearInvasion request is in flight; both the success and the error handler
    /// reset it.
    /// </summary>
    private bool requested = false;
    /// <summary>
    /// Set by RemoveFlag once the invasion is cleared; OnClose then leaves the tooltip's canClick
    /// untouched.
    /// </summary>
    private bool clearFlag = false;
    /// <summary>
    /// Set when a defense combat is started or continued, so later clicks on the main button return
    /// early.
    /// </summary>
    private bool startDefense = false;
    private bool helpRequested = false;
    
    
    void Start()
    {
        facebookBtn.isEnabled =  true;
		Init();
    }
    
    void Init()
	{
		if(!mInit)
		{
			// The flag is set before SetContent runs, so the Init call inside SetContent returns
			// at once instead of recursing.
			mInit = true;
			SetContent();
		}
	}

	void Update()
	{
		NPC.Update();
	}
	
	// setting content.
	void SetContent()
	{
		Init();
		// The NPC face type is chosen from Util.IsUS().
		NPC.SetFace(Mode.GetNPCType(Util.IsUS()));
	}
    
    /// <summary>
    /// True for status "win" or "progress". Any other status is treated as the invader having lost,
    /// which is the happy-NPC branch of SetInvader.
    /// </summary>
    private bool needDefense
    {
        get {
            return ((ji_ != null) && (ji_.status == "win" || ji_.status == "progress"));
        }
    }
    
    private bool isDefenseProgress
    {
        get {
            return ((ji_ != null) && (ji_.status == "progress"));
        }
    }
    
    /// <summary>
    /// Calls Init first so the NPC face is set even when this runs before Start. Both reward panels
    /// are filled before the status branches: lost resources come from the taken amounts, rewards
    /// from DefenseReward. The Localize calls at the end apply whichever title and button keys the
    /// branch chose.
    /// </summary>
    public void SetInvader( JsonInvasion ji, GameObject buildingObj, tooltip_invade _tooltip)
	{
		Init();
		
        ji_ = ji;
        buildingObj_ = buildingObj;
        tooltip_ = _tooltip;
        
        {
            JsonRewardType loss = new JsonRewardType();
            loss.coin = ji.coin_taken;
            loss.supply = ji.supply_taken;
            loss.fuel = ji.fuel_taken;
            CommonRewardDialog.ShowRewardPanel( lostPanels, loss );
        }
        
        CommonRewardDialog.ShowRewardPanel( rewardPanels, ji.DefenseReward );
        SFXTable.Play(SFX.EXPLOSION1);
		if(needDefense)
		{
			// In one-world builds the button reads as revenge against non-neighbors and as OK for
			// neighbors. The description depends on whether anything was taken, and give-up is
			// always hidden.
			if(Version.isOneWorld())
			{
				NPC.SetEmotion(NPCAdjutant.Emotion.Confusion, NPCAdjutant.InfinityEmotionTime);
				Local_Title.key = "TitleStartPVP";
                if(!UIHelper.IsNeighbor(ji_.enemy_user_id))
                    Local_Button.key = "text_revenge_yes";
                else
                    Local_Button.key = "ButtonOK";
                
                Local_LostResource.key = "PVPLostResource";
                Local_LostResource.Localize();
                
                string langKeyString = ji.isTakenAnything ? "text_pvp_defense_lose_desc" : "text_pvp_defense_lose_nothing_taken_desc";
				Label_Desc.text = string.Format(LangConf.GetText(langKeyString), ji.local_nickname);

			    	// 防御ボタンを表示しない.
				UIHelper.SetActive(Button_GiveUp, false);
            }
            else
                {
                    NPC.SetEmotion(NPCAdjutant.Emotion.Confusion, NPCAdjutant.InfinityEmotionTime);
                    // Status "progress" shows continue text and hides give-up; status "win" shows
                    // the defend button and the give-up button.
                    if(isDefenseProgress)
                    {
                        Label_Desc.text = string.Format(LangConf.GetText("text_pvp_defense_progress_desc"), ji.local_nickname);
                        UIHelper.SetActive(Button_GiveUp, false);
                        Local_Button.key = "ButtonDefenseContinuePVP";
                    }
                    else
                    {
                        Label_Desc.text = string.Format(LangConf.GetText("text_pvp_defense_win_desc"), ji.local_nickname);
                    UIHelper.SetActive(Button_GiveUp, true);
                    Local_Button.key = "ButtonDefensePVP";
                    }
                    Local_Title.key = "TitleInvaderWinPVP";
                }
        }
        else
        {
            // The invader lost, so the lost-resource header is relabeled as recovered, and that
            // panel is hidden entirely when nothing was taken.
            NPC.SetEmotion(NPCAdjutant.Emotion.Happy, NPCAdjutant.InfinityEmotionTime);
            string langKeyString = ji.isTakenAnything ? "text_pvp_defense_attacker_lose_name" : "text_pvp_defense_attacker_lose_name_no_resource";
            Local_LostResource.key = "PVPRecoverResource";
            Local_LostResource.Localize();
            if (!ji.isTakenAnything)
            {
                UIHelper.SetActive(Panel_LostResourcePanel, false);
            }

            Label_Desc.text = string.Format(LangConf.GetText(langKeyString), ji.local_nickname);
            Local_Button.key = "ButtonWinPVP";
            Local_Title.key = "TitleInvaderLosePVP";
            UIHelper.SetActive(Button_GiveUp, false);
        }
        
		Local_Button.Localize();
        Local_Title.Localize();
        
        // FB
        bool showFB = (ji_.status == "win");
        // The help-request button depends only on status being exactly "win", independent of the
        // branches above.
        UIHelper.SetActive(Button_HelpRequest, showFB);
	}
	
    private void OnEnable()
    {
        Util.DeselectAll(gameObject);
    }
    
    private void CloseDialog()
	{
        OnClose();
	}
    
    /// <summary>
    /// Acts only while the panel is active. Unless the invasion was cleared, it re-enables clicks
    /// on the tooltip, then deactivates and destroys the panel.
    /// </summary>
    private void OnClose()
    {
        if (gameObject.active == true)
        {
            if (!clearFlag)
            {
                tooltip_.canClick = true;
            }
            gameObject.active = false;
            Object.Destroy(gameObject);
        }
    }
    
    
    /// <summary>
    /// Ignored when PvP is disabled or a defense has already started. If defense is needed,
    /// one-world builds clear the invasion directly. Other builds refuse during a total war,
    /// continue an underway combat only if it is this invasion, report any other underway combat,
    /// and otherwise ask through CheckGoOperation before calling StartDefense. If no defense is
    /// needed, the invasion is cleared with a congratulation sound.
    /// </summary>
    private void OnStartDefense()
    {
        if (!ContentsConfig.enablePVP)
        {
            return;
        }
        
        if (startDefense)
        {
            return;
        }
        
        if (DebugHelper.enableLog)
        {
            Debug.Log("click PVP defense");
        }
        
        
        if (needDefense)
        {
            if (Version.isOneWorld())
            {
                Request_ClearInvasion();
            }
            else 
            {
            if (DefenseHelper.getTotalWarInProgress() != null){
                Modal.ShowSimpleConfirm("CannotStartCombatDueToTotalWarInProgress", null);
            }
            else{
                //防御中の戦闘があるのなら、そちらが優先される
                UT.CombatIssue combatIssueResult = Util.CheckCombatsUnderway();
                if (combatIssueResult != null)
                {
                    // For example, an underway combat whose invasion id equals ji_.id is
                    // continued; a combat for another id, or one with no invasion, only shows the
                    // underway message.
                    if ((combatIssueResult.JInvasion != null) && (combatIssueResult.JInvasion.id == ji_.id)) {
                        startDefense = true;
                        PVPHelper.ContinueDefense(combatIssueResult);
                    } else {
                        Modal.ShowSimpleConfirm("text_already_combat_underway", null);
                    }
                } else {
                        //演習注意メッセージ
                        UT.CombatViewHelper.CheckGoOperation(new Helper.View.SimpleAskDialog.Delegate(this.StartDefense));
                    }
                
            }
        }
        }
        else
        {
            SFXTable.Play(SFX.CONGRATULATION_1);
            Request_ClearInvasion();
		}
	}

    /// <summary>
    /// The flag is set before handing off to PVPHelper, so any repeated click returns at the
    /// startDefense check.
    /// </summary>
    private void StartDefense()
    {
		startDefense = true;
        PVPHelper.StartDefense(ji_);
    }
    
    /// <summary>
    /// Give-up only applies while a defense is needed. The actual clear happens in GiveUpConfirm,
    /// which checks needDefense again when the confirmation arrives.
    /// </summary>
    private void OnGiveupDefense()
    {
        if (!needDefense || !ContentsConfig.enablePVP)
        {
            return;
        }
      
        if (DebugHelper.enableLog)
        {
            Debug.Log("click PVP giveup");
        }
        
        SFXTable.Play(SFX.TOO_BAD_2);
        Modal.ShowPVPDefenseGiveUpAsk(new Helper.View.SimpleAskDialog.Delegate(this.GiveUpConfirm),null);
    }
    
    private void GiveUpConfirm()
    {
        if (!needDefense)
        {
            return;
        }
        
        if (DebugHelper.enableLog)
        {
            Debug.Log("giveup confirm");
        }

        SFXTable.Play(SFX.TOO_BAD_1);
        Request_ClearInvasion();
    }

    /// <summary>
    /// Returns at once while a request is pending. Before sending, it shows the loading wait and
    /// attaches a fire effect to the invaded building if it has a BuildingControl.
    /// </summary>
    private void Request_ClearInvasion()
    {
        if (requested)
        {
            return;
        }
        
        Util.ShowLoadingWait(true);

        if (buildingObj_ != null)
        {
            BuildingControl bc = Util.GetBuildingControl(buildingObj_);
            if (bc != null)
            {
                // A time value of 5 is passed to AttachFireFX.
                float time = 5;
                bc.AttachFireFX(time);
            }
        }
        
       // Set before sending; without it, a second click during the round trip would send another
       // ClearInvasion.
       requested = true;
       ClearInvasion former = new ClearInvasion( ji_.id );
		Util.RPC_Send( former,
			   new RPCHandlers(new Delegate.MyOKHandler(
	        delegate(object req, RPCClient client) {
                // Order on success: apply force and reward, clear the pending flag and the loading
                // wait, remove the building marker, decide about revenge, then close and refresh
                // the invasions.
                ClearInvasion response = (ClearInvasion)req;
                Helper.Net.update_force( response.response.force );
                Helper.Net.update_reward( response.response.reward, buildingObj_ );
                requested = false;
                Util.ShowLoadingWait(false);
                // RemoveFlag sets clearFlag, so the CloseDialog below does not re-enable the
                // tooltip.
                RemoveFlag();
                // 今後は、相手が隣人or自分の負け夜結果に再度攻撃しかけてきた場合、返信できない。
                if (ji_.canRevenge && !UIHelper.IsNeighbor(ji_.enemy_user_id))
                {
                        // Revenge is offered only when the invasion allows it and the enemy is not
                        // a neighbor. If server config "defcon_apply_to_pvp_revenge" is on
                        // (default false) and the response carries a shield with remaining time
                        // above 0, the total-war message is shown instead.
                        if (Util_ServerValue.IsEnableConfig("defcon_apply_to_pvp_revenge", false) &&
                            response.response.shield != null &&
                            response.response.shield.shield_remain_time > 0)
                        {
                            Modal.ShowSimpleConfirm("CannotStartCombatDueToTotalWarInProgress", null);
                        }
                        else
                        {
                            PVPHelper.AskRevenge(ji_.enemy_user_id, ji_.nickname);
                        }                 
                }
                else
                {
                    // Reached when revenge is not allowed or the enemy is a neighbor.
                    Modal.ShowSimpleConfirm("text_cannot_revenge_on_npc_or_neighbor", null);
                }
                
                CloseDialog();
				// DontRequireReceiver keeps SendMessage from raising an error if no object handles
				// DO_UpdateInvasions; 0.3f is passed as its argument.
				WarcloudApp.Cam.groupObject.SendMessage("DO_UpdateInvasions", 0.3f, SendMessageOptions.DontRequireReceiver);
			}),
	        new Delegate.MyErrorHandler(
	        delegate(object req, RPCClient client) {
                // On failure the marker is not removed and clearFlag stays false, so closing
                // re-enables the tooltip.
                requested = false;
                Util.ShowLoadingWait(false);
                CloseDialog();
			})
        ));
    }
    
    /// <summary>
    /// Marks the invasion as cleared, then lets the building's BuildingControl remove it through
    /// DestroyByPVP.
    /// </summary>
    private void RemoveFlag()
    {
        clearFlag = true;
        if (buildingObj_ != null)
        {
            BuildingControl bc = Util.GetBuildingControl(buildingObj_);
            if (bc != null)
            {
                bc.DestroyByPVP(ji_);
            }
        }
    }
    
    /// <summary>
    /// Acts only while helpRequested is false and status is "win". A logged-out player is sent to
    /// the Facebook login first, and FBCallback posts only when the login returns no error.
    /// </summary>
    private void OnHelpRequestDefense()
    {
        if (DebugHelper.enableLog) {
            Debug.Log("OnHelpRequestDefense");
        }
        
        if (!helpRequested && ji_.status == "win") {
            if (!FB.IsLoggedIn) {
                ExternalAPIModule.FacebookLogin(new FacebookDelegate(FBCallback));    
            } else {
                PostOnFacebookForRequest();
            }
        }
    }
    
    private void FBCallback(FBResult result) {
        if (!string.IsNullOrEmpty(result.Error)) {
        } else {
            PostOnFacebookForRequest();
        }    
    }
    
    /// <summary>
    /// Asks for confirmation first. On yes it disables the Facebook button and starts the wall post
    /// "sendhelprequest" with the player's nickname as "name"; on no nothing happens.
    /// </summary>
    private void PostOnFacebookForRequest() {
        Modal.ShowSimpleAsk("text_post_request_on_fb", "fb_icon", "facebook",
            delegate() {
                facebookBtn.isEnabled = false;
                Dictionary<string, string> mapping = new Dictionary<string, string>();
                mapping.Add("name", Mode.abs_me.force.nickname);
                StartCoroutine(FBHelper.CO_PostOnMyWall("sendhelprequest", mapping));
            },
            delegate() {
            });
    }
    
    /// <summary>
    /// Creates a FriendsDialog from the common build dialog prefab under the UI camera's main
    /// object and hides the bottom-left and menu groups. It attaches a FriendHandler in Help state
    /// with the given opponent id and nationality, and switches the UI state. It then closes this
    /// panel and returns the new dialog.
    /// </summary>
    public GameObject OpenFriendsHelpDialog(string oppId, string oppNationality)
    {
       GameObject gameObject = AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.CommonBuildDialog_Prefab, "FriendsDialog");  
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        var bc = gameObject.GetComponent<_dialog_build_dialog_Anchor>();
        bc.HideTargets = new GameObject[] { WarcloudApp.BC.UI.BottomLeft, WarcloudApp.BC.UI.Menu };
        var commonDialog = gameObject.AddComponent<UI.FriendHandler>();
        commonDialog.Owner = bc;
        
        // The id argument is stored in the field named mOpponentNick.
        commonDialog.mOpponentNick = oppId;
        commonDialog.mOpponentNationality = oppNationality;
        
        commonDialog.SetState(UI.FriendHandler.State.Help);
        bc.SetDialogName(LangConf.GetText("text_friend_list"));
        
        ObjectTag.Tagging( gameObject, ObjectType.Dialog, "friends");
        bc.ShowHelpIcon("friends");
        
        // base.gameObject is needed because the local variable named gameObject shadows this
        // component's own property.
        Util.DeselectAll(base.gameObject);
        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Popup_CommonBuildingMenu);
        
        //自分を非表示
        CloseDialog();
        
        return gameObject;
    }
    
}
