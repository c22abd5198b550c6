/*
 * Drives the attack panel shown while visiting a neighbor, where the player flicks item icons onto
 * the neighbor's map to send support. mAvailable tracks which slots still hold an item, and
 * SetAttackCount, ChangeAttackCount and UseHelp keep it in step with the icons. A throw starts
 * with PrepareThrow, which attaches a ThrowItem component. Throw or ThrowProc then turns the drag
 * into a world target and launches it. The landing callback sends a support RPC and refreshes the
 * panel. requestCount counts RPCs in flight, and any pending request blocks new actions. The big
 * icon fires every slot at once and sends one bulk request after the last item lands.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class social_attack_panel : UI.ScriptBase
{
    /// <summary>
    /// Sentinel passed to PrepareThrow(int) for the big icon; it is tested before mAvailable[index]
    /// is read, so it never indexes the slot array.
    /// </summary>
    private const int BigItemIndex = 99;

    public WWWTexture FaceTexture;
    public UILabel Label_Name;
    public UILabel Label_Level;
    public UILabel Label_FameLevel;
    public UILabel Label_ActionButton;
    public GameObject Button_Action;
    public UISprite Sprite_ProfileBG;
    /// <summary>
    /// Initialised once in Init, refreshed in OnEnable, ticked every frame from Update, and filled
    /// from the neighbor record in SetFriendInfo.
    /// </summary>
    public NPCAdjutant NPC;

    public GameObject Panel_Button;

    public GameObject Panel_Energy;
    public GameObject Button_Charge;

    public UISprite PlaneShadow;
    /// <summary>
    /// Arrow hint created in Start only when support is enabled; the first OnSocialAction destroys
    /// it.
    /// </summary>
    private GameObject Twinkle_Action;

    public GameObject[] Item_Icons;
    /// <summary>
    /// Parallel to Item_Icons, where true means the slot still holds an unused item; allocated in
    /// Init, so every public entry calls Init before touching it.
    /// </summary>
    [HideInInspector]
    private bool[] mAvailable;

    public GameObject Panel_BigIcon;
    public GameObject Item_BigIcon;
    public UILabel Label_BigIconCount;

    public GameObject Button_Facebook;
    public GameObject Button_PVP;
    public UILabel Label_RemainPVPCount;

    public UIButton facebookBtn;

    bool mInit = false;
    /// <summary>
    /// Set by SetAttackMode and cleared by StopAttackMode; OnEnable resets the panel only when this
    /// is false.
    /// </summary>
    bool mAttackMode = false;
    /// <summary>
    /// Copied from the neighbor in SetFriendInfo; OnEnable uses it to hide the face texture for NPC
    /// neighbors.
    /// </summary>
    bool is_npc = false;

    /// <summary>
    /// Non-null only between PrepareThrow and a throw or cancel; ThrowProc clears it once the
    /// ThrowItem takes over the flight, and the landing callback arrives later.
    /// </summary>
    private ThrowItem mThrowItem;
    /// <summary>
    /// Incremented just before each support RPC and decremented in both its success and failure
    /// handlers; while above zero, actions, prepares, throws, cancels and charges are ignored.
    /// </summary>
    private int requestCount;

    public float ThrowAdjustPower = 0.7f; /**< 던지는 힘 */

    public static float BombingHeight = 200f; /**< 폭격 높이(지도를 밀때의 차감) */

    /// <summary>
    /// Holds parallel category and target lists built up across the landings of one big throw;
    /// cleared in PrepareThrow each time a big throw starts.
    /// </summary>
    private social_help_panel.BulkSupportInfo mBigSupportInfo = new social_help_panel.BulkSupportInfo(); /**< 풀 지원 정보 */

    private bool mIsBigBomb; /**< 모든 슬롯 발사 */
    /// <summary>
    /// Set to the slot count when a big throw is prepared and decremented once per landing;
    /// reaching zero triggers the bulk send.
    /// </summary>
    private int mBigThrowRemainCount; /**< 풀 발사할 재고 */

    private void Start()
    {
        UIHelper.HideFromStart(this.gameObject);
        Init();
        // Restores widget alpha and colliders before the panel is deactivated, so the next
        // activation shows it fully visible and clickable.
        this.FakeHideEnergyPanel(false);
        UIHelper.SetActive(Panel_Energy, false);
        UIHelper.SetActive(Button_Charge, false);

        if (Mode.IsEnableSupport())
        {
            Twinkle_Action = Util.AddTwinklePanel(Button_Action, true, _twinkle_panel.ArrowDir.Left, false);
        }

        Init();
        // The Facebook button's enabled state is read only here, at startup.
        facebookBtn.isEnabled = FB.IsLoggedIn;
    }

    /// <summary>
    /// One-time lazy setup, guarded by mInit, so public methods called before Start can run it
    /// themselves.
    /// </summary>
    void Init()
    {
        if ( mInit == false )
        {
            mInit = true;
            this.NPC.Init();

            // Every slot starts unavailable and hidden until SetAttackCount supplies a count.
            mAvailable = new bool[Item_Icons.Length];
            for ( int i = 0; i < Item_Icons.Length; i++ )
            {
                mAvailable[ i ] = false;
                UIHelper.SetActive(Item_Icons[i].gameObject, false);

                social_attack_button attack_button = Item_Icons[ i ].GetComponent< social_attack_button >();
                attack_button.SetIcon("explosive");
            }

            UIHelper.SetActive( Button_PVP, false );

            if (ContentsConfig.enableBigAttackSupport == true)
            {
                social_attack_button attack_bigbutton = Item_BigIcon.GetComponent<social_attack_button>();
                attack_bigbutton.SetIcon("explosive");
            }
            // Runs after every slot was cleared, so availableCount is 0 and the big icon starts
            // hidden.
            RefreshBigIconButton();

            if (!ContentsConfig.enable_facebook)
            {
                Destroy(Button_Facebook);
            }
        }
    }

    /// <summary>
    /// Fires on every re-enable after the first Init; outside attack mode it puts the energy panel,
    /// button label and NPC back into their idle state.
    /// </summary>
    void OnEnable()
    {
        if ( mInit == true && mAttackMode == false )
        {
            FakeHideEnergyPanel(false);
            UIHelper.SetActive(Panel_Energy, false);
            
            SetActionButtonText( true );
            this.NPC.Refresh();

            if ( is_npc )
            {
                UIHelper.SetActive(FaceTexture.wwwTexture.gameObject, false);
            }
        }
    }

    void OnDisable()
    {
        // Stops the battle music and hides the help tooltip so neither outlives the panel.
        if ( mAttackBGM != null )
        {
            mAttackBGM.Stop();
            mAttackBGM = null;
        }

        UI.TooltipHelper.BCCenterHelp.Hide();
    }

    void Update()
    {
        this.NPC.Update();
    }

    void HideDialog()
    {
        UIHelper.ShowByLayer( this.gameObject, false );
    }

    void ShowDialog()
    {
        UIHelper.ShowByLayer( this.gameObject, true );
    }

    /// <summary>
    /// Fills the profile header from a neighbor record: name, level, fame level, face, nationality
    /// colour and NPC adjutant.
    /// </summary>
    public void SetFriendInfo( JsonNeighbor jn )
    {
        Label_Name.text = UIHelper.GetNeighborName(jn.id);
        Label_Level.text = jn.level.ToString();
        Label_FameLevel.text = jn.fame_level.ToString();

        UIHelper.SetFace(jn, FaceTexture);

        is_npc = jn.is_npc;

        Sprite_ProfileBG.color = Util.GetNationalityColor( jn.nationality );

        UIHelper.SetNeighborNPC(NPC, jn);
    }

    /**
     * @brief 대량지원 버튼 표시 갱신
     */
    void RefreshBigIconButton()
    {
        // The big icon needs three config switches plus at least five available slots; with four
        // available it stays hidden, with five it shows when the switches allow.
        bool isDisplay = (ContentsConfig.enableBigHelpSupport == true) && (Util_ServerValue.is_enable_bulk_support_level == true) && (Util_ServerValue.IsEnableConfig("enable_bulk_neighbor_help", true) == true) && ((this.availableCount >= 5) == true);

        UIHelper.SetActive(Panel_BigIcon, isDisplay);
    }

    /// <summary>
    /// Marks the first count slots available and hides the rest; with 5 icons and count 3, slots
    /// 0–2 turn on and 3–4 off, and a count above the icon total enables them all.
    /// </summary>
    public void SetAttackCount( int count )
    {
        Init();

        for ( int i = 0; i < Item_Icons.Length; i++ )
        {
            bool enabled = i < count;

            mAvailable[ i ] = enabled;

            UIHelper.SetActive( Item_Icons[i].gameObject, enabled );

            if ( enabled )
            {
                // CO_UseVisual leaves the sprite moved up and faded with its tweens attached;
                // removing them and resetting colour and position makes a reused slot look fresh.
                UISprite item_spr = Item_Icons [i].GetComponentInChildren<UISprite>();
                Destroy ( item_spr.GetComponent<TweenPosition>() );
                Destroy ( item_spr.GetComponent<TweenAlpha>() );
                item_spr.color = Util.White;
                item_spr.transform.localPosition = Vector3.zero;
            
                // At fame level 2 or below, a hint is added to the first slot; PrepareThrow
                // removes it again.
                if (Mode.abs_me.force.fame_level <= 2)
                {
                    if (i == 0)
                    {
                        Util.AddTwinklePanel (Item_Icons [i]);
                    }
                }
            }
        }

        if (count > 0)
        {
            UI.TooltipHelper.BCCenterHelp.Hide();
            FakeHideEnergyPanel(false);
        }

        // The charge button appears only when no items remain and refill is enabled; it can be
        // hidden at any time but is shown only while this object is active in the hierarchy.
        bool charge = count == 0 && ContentsConfig.social_help_refill;
        if (charge == false || (charge == true && this.gameObject.activeInHierarchy == true))
        {
            UIHelper.SetActive(Button_Charge, charge);
        }
    }

    /// <summary>
    /// Counts the true flags in mAvailable by a full scan on each read.
    /// </summary>
    public int availableCount
    {
        get
        {
            int count = 0;

            for ( int i = 0; i < mAvailable.Length; i++ )
            {
                if ( mAvailable[ i ] ) count++;
            }

            return count;
        }
    }

    /// <summary>
    /// Moves the slot count toward a target; with 3 available and count 5, subcount is -2 and
    /// SetAttackCount(5) runs, while count 1 gives subcount 2 and two animated UseHelp calls, and
    /// an equal count changes nothing.
    /// </summary>
    public void ChangeAttackCount(int count)
    {
        Init();

        int subcount = availableCount - count;
        if (subcount < 0)
        {
            SetAttackCount(count);   
        }
        else
        {
            for (int j = 0; j < subcount; j++)
            {
                UseHelp();
            }
        }
    }

    /// <summary>
    /// Consumes the highest-index available slot whose icon is active in the hierarchy and animates
    /// it away; if no such slot exists, nothing changes.
    /// </summary>
    public void UseHelp()
    {
        Init();

        for ( int i = Item_Icons.Length - 1; i >= 0; i-- )
        {
            if ( mAvailable[ i ] )
            {
                GameObject iicon = Item_Icons[ i ];

                if ( iicon.activeInHierarchy )
                {
                    mAvailable[ i ] = false;
                    
                    StartCoroutine( CO_UseVisual( iicon ) );
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Plays a sound, raises the sprite 100 units over 0.7 s and fades it out during the second
    /// 0.35 s, then deactivates the slot; the tweens stay on the sprite until SetAttackCount
    /// removes them.
    /// </summary>
    IEnumerator CO_UseVisual( GameObject item )
    {
        SFXTable.Play(SFX.REWARD_POPUP);

        UISprite spr = item.GetComponentInChildren<UISprite>();
        Vector3 upPos = spr.transform.localPosition;
        upPos.y += 100f;

        TweenPosition tp = TweenPosition.Begin (spr.gameObject, 0.7f, upPos);
        tp.method = UITweener.Method.EaseInOut;

        TweenAlpha ta = TweenAlpha.Begin (spr.gameObject, 0.35f, 0f);
        ta.delay = 0.35f;
        ta.method = UITweener.Method.EaseInOut;

        yield return new WaitForSeconds(0.7f);
        
        UIHelper.SetActive(item, false);
    }

    void SetActionButtonText( bool normalMode )
    {        
        UILocalize localize = Label_ActionButton.GetComponent<UILocalize>();
        localize.key = normalMode ? "SocialThrowButtonAttack" : "SocialThrowButtonStop";

        localize.Localize();
    }

    /// <summary>
    /// Toggles attack mode by whether the energy panel is active, and is ignored while a support
    /// request is pending.
    /// </summary>
    void OnSocialAction()
    {
        if ( requestCount > 0 )
            return;

        if ( Twinkle_Action != null )
        {
            Destroy ( Twinkle_Action );
            Twinkle_Action = null;
        }

        if ( Panel_Energy.activeInHierarchy == false )
        {
            SetAttackMode();
        }
        else
        {
            StopAttackMode();
        }
    }

    /// <summary>
    /// Battle music created on the first SetAttackMode and afterwards only muted or unmuted;
    /// OnDisable stops it and drops the reference.
    /// </summary>
    AudioSource mAttackBGM;

    /// <summary>
    /// Enters attack mode: shows the energy panel and available slots, switches the UI state, hides
    /// the bottomLeft and main_menu dialogs, shows a hint and swaps the main music for battle
    /// music.
    /// </summary>
    void SetAttackMode()
    {
        UIHelper.SetActive(Panel_Energy, true);

        bool charge = (this.availableCount == 0 && ContentsConfig.social_help_refill);
        if (charge == false || (charge == true && this.gameObject.activeInHierarchy == true))
        {
            UIHelper.SetActive(Button_Charge, charge);
        }

        for (int i = 0; i < Item_Icons.Length; i++)
        {
            UIHelper.SetActive(Item_Icons[i], mAvailable[i]);
        }

        Util.DeselectAll(gameObject);

        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Popup_SocialAttack);

        ObjectTag.SetActive(ObjectType.Dialog, "bottomLeft", false);
        ObjectTag.SetActive(ObjectType.Dialog, "main_menu", false);

        SetActionButtonText( false );

        if ( this.availableCount == 0 )
        {
            UI.TooltipHelper.BCCenterHelp.Show("SocialThrowNoItem");
        }
        else
        {
            UI.TooltipHelper.BCCenterHelp.Show("SocialThrowStartHelp");
        }
        
        AudioSource mainBGM = WarcloudApp.Main.Script.mainBGM;
        
        if ( mainBGM != null )
        {
            mainBGM.mute = true;
        }

        if ( mAttackBGM == null )
        {
            mAttackBGM = SFXTable.Play( SFX.BGM_BATTLE );
        }
        else
        {
            // An existing battle track is unmuted only when the music setting is on.
            if ( PConf.Ins.Value.music )
            {
                mAttackBGM.mute = false;
            }
        }

        RefreshButtonPVP();
        RefreshBigIconButton();

        mAttackMode = true;
    }

    /// <summary>
    /// Reverses SetAttackMode; the main music is unmuted only when the music setting is on, and the
    /// battle track is muted rather than stopped.
    /// </summary>
    private void StopAttackMode()
    {
        UIHelper.SetActive(Panel_Energy, false);
        UIHelper.SetActive( Button_PVP, false );

        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);        

        ObjectTag.SetActive(ObjectType.Dialog, "bottomLeft", true);
        ObjectTag.SetActive(ObjectType.Dialog, "main_menu", true);

        SetActionButtonText( true );

        UI.TooltipHelper.BCCenterHelp.Hide();

        AudioSource mainBGM = WarcloudApp.Main.Script.mainBGM;
        
        if ( mainBGM != null )
        {
            if ( PConf.Ins.Value.music )
            {
                mainBGM.mute = false;
            }
        }

        if ( mAttackBGM != null )
        {
            mAttackBGM.mute = true;
        }

        mAttackMode = false;
    }

    /// <summary>
    /// The PVP button shows only for a non-NPC neighbor with at least 5 energy when both force
    /// levels reach the PVP level; it stays clickable only while remaining attempts are above zero.
    /// </summary>
    void RefreshButtonPVP()
    {
        bool enable = 
            ( Mode.JNeighbor != null )
            && ( UIHelper.isNPC( Mode.JNeighbor.id ) == false )
            && ( Mode.JNeighbor.energy >= 5 )
            && ( Mode.me.force.level >= Util_ServerValue.PVP.EnableLevel )
            && ( Mode.abs_me.force.level >= Util_ServerValue.PVP.EnableLevel )
            ;

        UIHelper.SetActive( Button_PVP, enable );

        if ( enable )
        {
            int limitPVPCount = Util_ServerValue.GetFriendPVPCountLimit();
            int currentPVPCount = Mode.abs_me.force.neighbor_pvp_count;
            // With a limit of 3 and 5 already used, the remainder clamps to 0, so the button is
            // shown but disabled.
            int remainPVPCount = Mathf.Max(0, limitPVPCount - currentPVPCount);

            // PVP 가능한 회수는 최대 회수에서 현재 회수
            Label_RemainPVPCount.text = UI.TooltipUtil.GetMinMaxWideValueString(remainPVPCount, limitPVPCount);

            bool enablePVP = (remainPVPCount > 0);
            UIHelper.EnableButton( Button_PVP, enablePVP );
        }
    }

    /// <summary>
    /// Entry from slot clicks: the big icon is prepared only when idle and every slot is available
    /// (5 slots with 4 available does nothing); a normal slot is prepared only if it still holds an
    /// item.
    /// </summary>
    public void PrepareThrow( int index )
    {
        if (Mode.abs_me.force.fame_level <= 2)
        {
            Util.RemoveTwinklePanel (Item_Icons [0]);
        }

        if ((index == BigItemIndex) == true)
        {
            int maxThrowCount = this.mAvailable.Length;
            if ((this.requestCount == 0) && ((mThrowItem == null) == true) && ((this.availableCount == maxThrowCount) == true))
            {
                PrepareThrow(this.Item_BigIcon, true);
            }
            else
            {
                return;
            }
        }
        else if ( mAvailable[ index ] )
        {
            PrepareThrow( Item_Icons[ index ], false );
        }
    }

    /// <summary>
    /// Cancels a prepared throw and restores the panel, tooltip and action button; in big-bomb mode
    /// the index is remapped, so the check uses the middle slot.
    /// </summary>
    public void CancelThrow( int index )
    {
        index = this.AdjustIndex(index);

        if ( requestCount == 0 &&
             mThrowItem != null &&
             mAvailable[ index ] )
        {
            mThrowItem.CancelThrow();
            mThrowItem = null;

            this.FakeHideEnergyPanel( false );
            UI.TooltipHelper.BCCenterHelp.Hide();
            UIHelper.EnableButton(Button_Action, true);

            SFXTable.Play( SFX.CLICK_1 );
        }
    }

    /// <summary>
    /// Starts a throw only when no request is pending and nothing is prepared; a big throw also
    /// resets its landing counter and collected targets before the ThrowItem is attached.
    /// </summary>
    void PrepareThrow( GameObject parentObj, bool isBigBomb )
    {
        if ( requestCount == 0 &&
             mThrowItem == null )
        {
            mIsBigBomb = isBigBomb;
            if ( mIsBigBomb == true)
            {
                this.mBigThrowRemainCount = this.mAvailable.Length;
                this.mBigSupportInfo.Clear();
            }
            
            mThrowItem = this.gameObject.AddComponent<ThrowItem>();
            mThrowItem.PrepareThrow( parentObj );
            
            // The energy panel is made invisible and unclickable while aiming; cancel, completion
            // or a failed request restores it.
            this.FakeHideEnergyPanel( true );

            SFXTable.Play( SFX.CLICK_1 );

            UI.TooltipHelper.BCCenterHelp.Show("SocialThrowHelp");
            // The action button stays disabled until the throw is cancelled or
            // ThrowCompleteShowPanel runs.
            UIHelper.EnableButton(Button_Action, false);
        }
    }

    /// <summary>
    /// In big-bomb mode every index maps to the middle slot, for example 5 slots give 2; otherwise
    /// the index passes through unchanged.
    /// </summary>
    int AdjustIndex( int index )
    {
        if ( mIsBigBomb == true )
        {
            int adjustIndex = this.mAvailable.Length/2;
            return Mathf.Max(adjustIndex, 0);
        }
        else
        {
            return index;
        }
    }

    /// <summary>
    /// A big throw fires every slot from last to first, each from its own freshly prepared
    /// ThrowItem; the first pass cancels and destroys the one prepared on the big icon.
    /// </summary>
    public bool Throw( int index, Vector2 dragAmount, float dragTime )
    {
        if ( mIsBigBomb == true)
        {
            index = this.AdjustIndex(index);

            bool result = true;
            for(int i=this.mAvailable.Length-1;i>=0;i--)
            {
                if(this.mThrowItem != null)
                {
                    this.mThrowItem.CancelThrow();

                    Destroy(this.mThrowItem);
                }
                
                this.mThrowItem = this.gameObject.AddComponent<ThrowItem>();
               
                this.mThrowItem.PrepareThrow(this.Item_Icons[i]);

                // Spreads the landings with an integer offset per axis in [-200, 200), added to
                // the shared drag.
                Vector2 centerOffset = new Vector2(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(-200, 200));

                // The lower bound is never below -dragTime, so the adjusted time stays at or above
                // zero; for dragTime 0.05 the offset lies between -0.05 and 0.1.
                float throwTimeOffset = UnityEngine.Random.Range(Mathf.Max(-dragTime, -0.1f), 0.1f);

                result = this.ThrowProc(i, dragAmount + centerOffset, dragTime + throwTimeOffset);
            }
            
            // Only the result from the last pass, slot 0, is returned.
            return result;
        }
        else
        {
            return this.ThrowProc(index, dragAmount, dragTime);
        }
    }

    /// <summary>
    /// Launches the prepared item; it needs no pending request, a prepared ThrowItem and an
    /// available slot, otherwise it returns false and changes nothing.
    /// </summary>
    public bool ThrowProc( int index, Vector2 dragAmount, float dragTime )
    {
        if ( requestCount == 0 &&
             mThrowItem != null &&
             mAvailable[ index ] )
        {
            _main_top_Anchor arrows = Util.GetTopMenu();
            
            if ( arrows != null )
            {
                // The return button stays disabled until a response handler re-enables it.
                arrows.EnableReturnButton( false );
            }

            UI.TooltipHelper.BCCenterHelp.Hide();
            UseHelp();

            Camera uicam = WarcloudApp.UICam.uiCamera.camera;
         
            Vector3 from = uicam.WorldToScreenPoint( Item_Icons[ index ].transform.position );
         
            // dragTime is clamped to [0.1, 0.5] and subtracted from 1.1, so faster flicks throw
            // farther; dragTime 0.3 gives 0.8 × camera scale, and after ThrowAdjustPower 0.7 that
            // becomes 0.56 × scale per drag pixel.
            float pw = Mathf.Clamp( 1.1f - Mathf.Clamp( dragTime, 0.1f, 0.5f) , 0, 1) * Util.GetCameraOrthographicScale(false);
         
            pw *= ThrowAdjustPower;

            Vector3 to = from;
         
            to.x += ( dragAmount.x*pw );
            to.y += ( dragAmount.y*pw );
            to.z = 0;

            Camera gamecam = WarcloudApp.Cam.mainCamera;
            // The start comes from the UI camera in screen space, and the offset end point is
            // projected into the world with the game camera.
            Vector3 wp = gamecam.ScreenToWorldPoint( to );

            if(this.mIsBigBomb == true)
            {
                mThrowItem.Throw(from, wp, BombingHeight,this.OnThrowBigComplete);
            }
            else
            {
                mThrowItem.Throw(from, wp, BombingHeight, this.OnThrowComplete);
            }

            mThrowItem = null;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Hides by alpha and collider state instead of deactivating, so the objects stay active;
    /// PlaneShadow keeps its alpha, and showing again recomputes the big icon.
    /// </summary>
    void FakeHideEnergyPanel( bool hide )
    {
        UIWidget[] widgets = Panel_Energy.GetComponentsInChildren<UIWidget>();

        foreach ( UIWidget w in widgets )
        {
            if(w.gameObject != PlaneShadow.gameObject)
            {
                Color c = w.color;
                c.a = ( hide == false ) ? 1f : 0f;
                w.color = c;
            }
        }

        BoxCollider[] bCols = Panel_Energy.GetComponentsInChildren<BoxCollider>();

        foreach ( BoxCollider bc in bCols )
        {
            bc.enabled = ( hide == false );
        }

        if ( hide == false )
        {
            RefreshBigIconButton();
        }
    }

    /// <summary>
    /// Returns empty strings when the target is neither a building nor a unit; if it is both, the
    /// unit wins because it is checked second.
    /// </summary>
    void GetSupportInfo(GameObject target, out string supportType, out string supportID)
    {
        supportType = string.Empty;
        supportID = string.Empty;

        BuildingControl building = Util.GetBuildingControl(target);
        if (building != null)
        {
            supportType = "bomb-building";
            supportID = building.building_.jvalue_.id.ToString();
        }

        UnitControl uc = Util.GetUnitControl(target);
        if (uc != null)
        {
            supportType = "bomb-unit";
            supportID = uc.unit.ju_.id.ToString();
        }
    }

    /**
     * @brief 폭격 완료시 콜백
     * @param[in] target 대상
     */
    private void OnThrowBigComplete(GameObject target, int x, int y)
    {
        --this.mBigThrowRemainCount;

        if((target != null) == true)
        {
            string supportType;
            string supportID;
            this.GetSupportInfo(target, out supportType, out supportID);
            if(((string.IsNullOrEmpty(supportType) == false) == true) && ((string.IsNullOrEmpty(supportID) == false) == true))
            {
                this.mBigSupportInfo.categoryList.Add(supportType);
                this.mBigSupportInfo.targetsList.Add(supportID.ToString());
            }
        }
        else
        {
            this.mBigSupportInfo.categoryList.Add("bomb-building");
            this.mBigSupportInfo.targetsList.Add(x.ToString() + " " + y.ToString());
        }

        // 발사한 레이더까지 리퀘스트 전부 큐에 잡히면 네트워크 전송
        if((this.mBigThrowRemainCount == 0) == true)
        {
            ++requestCount;

            BulkSendSupport req = new BulkSendSupport(Mode.JNeighbor.id, this.mBigSupportInfo.categoryList.ToArray(), this.mBigSupportInfo.targetsList.ToArray());
            Util.RPC_Send(req, new RPCHandlers(
                                   delegate(object _req, RPCClient client)
            {
                BulkSendSupport res = (BulkSendSupport)_req;
                
                // Each step sits in its own try block, so a failure in one still lets the panel
                // refresh and requestCount be decremented.
                try 
                {
                    if ( Mode.AtNeighbor == true )
                    {
                        _main_top_Anchor arrows = Util.GetTopMenu();
            
                        if ( arrows != null )
                        {
                            arrows.EnableReturnButton( true );
                        }
                    }
                    
                    Helper.Net.update_force( res.response.force );
                    // The reward is shown at the last landing's target, or at the menu when that
                    // landing missed.
                    Helper.Net.update_reward( res.response.reward, target != null ? target : WarcloudApp.BC.UI.Menu );
                    Helper.Net.update_neighbor( res.response.neighbor );
                } 
                catch (Exception ex) 
                {
                    if (DebugHelper.enableLog == true)
                    {
                        Debug.LogWarning(ex);
                    }
                }
                
                try 
                {
                    if ( Mode.AtNeighbor == true )
                    {
                        ThrowCompleteShowPanel();
                    }
                } 
                catch (Exception ex) 
                {
                    if (DebugHelper.enableLog == true)
                    {
                        Debug.LogWarning(ex);
                    }
                }
                
                requestCount--;
                
                return;
            }, 
                                   delegate(object req1, RPCClient client1) 
            {
                try 
                {
                    if ( Mode.AtNeighbor == true )
                    {
                        // On failure, the panel and return button are restored only if the player
                        // is still at the neighbor.
                        this.FakeHideEnergyPanel( false );

                        _main_top_Anchor arrows = Util.GetTopMenu();
            
                        if ( arrows != null )
                        {
                            arrows.EnableReturnButton( true );
                        }
                    }
                } 
                catch (Exception ex) 
                {
                    if (DebugHelper.enableLog == true)
                    {
                        Debug.LogWarning(ex);
                    }
                }
                
                requestCount--;
                
                return;
            })
                     );
        }
    }

    /// <summary>
    /// Single-throw landing: removes the ThrowItem component and builds a SendSupport for the hit
    /// target or the missed coordinates; if a hit target yields no type or id, no request is sent.
    /// </summary>
    void OnThrowComplete(GameObject target, int x, int y)
    {
        Destroy(this.gameObject.GetComponent<ThrowItem>());

        SendSupport req = null;

        if ( target != null )
        {
            string supportType;
            string supportID;
            this.GetSupportInfo(target, out supportType, out supportID);
            if(((string.IsNullOrEmpty(supportType) == false) == true) && ((string.IsNullOrEmpty(supportID) == false) == true))
            {
                req = new SendSupport(Mode.JNeighbor.id, supportType, supportID);
            }
        }
        else
        {
            req = new SendSupport(Mode.JNeighbor.id, "bomb-building", x, y);
        }

        if(req != null)
        {
            ++requestCount;

            Util.RPC_Send(req, new RPCHandlers( 
                                   delegate(object _req, RPCClient client)
            {
                SendSupport res = (SendSupport)_req;
                
                try 
                {
                    if ( Mode.AtNeighbor == true )
                    {
                        _main_top_Anchor arrows = Util.GetTopMenu();
            
                        if ( arrows != null )
                        {
                            arrows.EnableReturnButton( true );
                        }
                    }
                    
                    Helper.Net.update_force( res.response.force );
                    Helper.Net.update_reward( res.response.reward, target != null ? target : WarcloudApp.BC.UI.Menu );
                    Helper.Net.update_neighbor( res.response.neighbor );
                } 
                catch (Exception ex) 
                {
                    if (DebugHelper.enableLog == true)
                    {
                        Debug.LogWarning(ex);
                    }
                }
                
                try 
                {
                    if ( Mode.AtNeighbor == true )
                    {
                        ThrowCompleteShowPanel();
                    }
                } 
                catch (Exception ex) 
                {
                    if (DebugHelper.enableLog == true)
                    {
                        Debug.LogWarning(ex);
                    }
                }
                
                requestCount--;
                
                return;
            }, 
                                   delegate(object req1, RPCClient client1) 
            {
                try 
                {
                    if ( Mode.AtNeighbor == true )
                    {
                        this.FakeHideEnergyPanel( false );

                        _main_top_Anchor arrows = Util.GetTopMenu();
            
                        if ( arrows != null )
                        {
                            arrows.EnableReturnButton( true );
                        }
                    }
                } 
                catch (Exception ex) 
                {
                    if (DebugHelper.enableLog == true)
                    {
                        Debug.LogWarning(ex);
                    }
                }
                
                requestCount--;
                
                return;
            })
                     );
        }
    }

    /// <summary>
    /// Restores the panel after a response; once no items remain it leaves attack mode and opens
    /// the friend dialog, then re-enables the action button and refreshes PVP.
    /// </summary>
    void ThrowCompleteShowPanel()
    {
        FakeHideEnergyPanel(false);
        
        if ( availableCount == 0 )
        {
            UI.TooltipHelper.BCCenterHelp.Show("SocialThrowNoItem");

            StopAttackMode();

            Helper.View.PopupFriendDialog();
        }

        UIHelper.EnableButton(Button_Action, true);

        RefreshButtonPVP();
    }

    /// <summary>
    /// Paid energy refill: it does nothing when refill is off, a refill is pending or a support
    /// request is in flight; short cash opens the cash dialog, otherwise the purchase is confirmed.
    /// </summary>
    void OnCharge()
    {
        if (ContentsConfig.social_help_refill == false)
        {
            return;
        }

        if (waitCharge == true)
        {
            return;
        }

        if (requestCount > 0)
        {
            return;
        }

        int result_energy = Util_ServerValue.GetCashRefillNeighborEnergy();
        if (Mode.abs_me.force.cash < result_energy)
        {
            Helper.View.PopupCashDialog();
            return;
        }
        
        Helper.View.Modal.ShowCashBuyAsk(LangConf.GetText("text_neighbor_attack_energy"), result_energy, ChargeConfirm, null);
    }

    private void UpdateChargeButton(bool enable)
    {
        UIHelper.EnableButton(Button_Charge, enable);
        RefreshBigIconButton();
    }

    /// <summary>
    /// True from sending the refill request until either of its handlers runs.
    /// </summary>
    bool waitCharge = false;
    /// <summary>
    /// Repeats the OnCharge guards because state can change while the confirmation dialog is open.
    /// </summary>
    void ChargeConfirm()
    {
        if (ContentsConfig.social_help_refill == false)
        {
            return;
        }

        if (waitCharge == true)
        {
            return;
        }

        if (requestCount > 0)
        {
            return;
        }
        
        waitCharge = true;
        
        Util.ShowLoadingWait(true);

        UpdateChargeButton(false);

        RefillNeighborEnergy req = new RefillNeighborEnergy(Mode.JNeighbor.id);

        Util.RPC_Send (req, new RPCHandlers
                       (
                delegate (object _req, RPCClient c)
                {
                    RefillNeighborEnergy res = (RefillNeighborEnergy)_req;

                    Util.ShowLoadingWait (false);

                    Helper.Net.update_force (res.response.force);
                    Helper.Net.update_neighbor (res.response.neighbor);

                    // Buttons are touched only if the panel is still active when the response
                    // arrives.
                    if (gameObject.activeInHierarchy)
                    {
                        UpdateChargeButton(true);
                        RefreshButtonPVP ();
                    }

                    waitCharge = false;
                },
                delegate (object res, RPCClient c)
                {
                    Util.ShowLoadingWait (false);

                    if (gameObject.activeInHierarchy)
                    {
                        UpdateChargeButton(true);
                    }
                    
                    waitCharge = false;
                }
                       ));
        
        // The sound plays when the request is sent, not when the response arrives.
        SFXTable.Play(SFX.NOTIFICATION);
    }

    void OnPVPAttack()
    {
        PVPHelper.StartFriendPVP();
    }

    void OnFacebook()
    {
        const string textId = "text_ask_for_screenshot_posting_to_fb";
        const string iconId = "fb_icon";
        const string title = "facebook";

        // On confirm, a screenshot feed is posted with the player's nickname; cancelling does
        // nothing.
        Helper.View.SimpleAskDialog.Delegate confirmAction = delegate() {
            Dictionary<string, string> properties = new Dictionary<string, string>();
            properties.Add("name", Mode.abs_me.force.nickname);

            StartCoroutine(FBHelper.CO_FacebookScreenShotFeed("visitneighbor", properties));
        };

        Helper.View.SimpleAskDialog.Delegate cancelAction = delegate()
        {
        };

        Helper.View.Modal.ShowSimpleAsk(textId, iconId, title, confirmAction, cancelAction);
    }
}
