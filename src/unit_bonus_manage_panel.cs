/*
 * Runs the dialog for one medal slot on a unit, with an upgrade tab and a remove tab. SetInfo
 * records the unit, the medal id and the slot positions, then fills whichever tab is active; the
 * tab handlers refill from that stored state. Each click checks item counts and asks for
 * confirmation, then sends an RPC. The requested flag blocks further clicks and closing until a
 * visual coroutine clears it. On success, effects play on the owner's bonus-grid button before the
 * dialog closes and the owner refreshes; on failure, both happen at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;
using Helper;
using static Helper.View;

public class unit_bonus_manage_panel : MonoBehaviour {
    public _button_unit_bonus       Button_Bonus;
    public UILabel                  Label_HaveCount;
    public UILabel                  Label_HaveCountAll;
    /// <summary>
    /// The remove columns are moved at runtime, so their layout positions are recorded once in Init
    /// into OrgColumnPos (slot 0 for RemoveOne, slot 1 for RemoveAll).
    /// </summary>
    public _column_tooltip_need_cost Column_RemoveOne;
    public _column_tooltip_need_cost Column_RemoveAll;

    /// <summary>
    /// mUpgradePanel is shown when the medal has a next tier, and mUpgradeDonePanel when it does
    /// not; SetInfoUpgrade switches between them.
    /// </summary>
    public upgrade_panel mUpgradePanel;
    public upgrade_done_panel mUpgradeDonePanel;

    /// <summary>
    /// Both arrays are indexed by Tab values, and SelectTab reads indices 0 through Tab.Max - 1, so
    /// each needs at least two entries.
    /// </summary>
    public tab_panel[]      mTabPanel;
    public GameObject[]     Panel_TabContent;

    private JsonUnit    ju;
    private string      medalID;
    /// <summary>
    /// index is the button position in owner.bonusGrid used by the visual coroutines, while
    /// medalIndex is the value sent to the server.
    /// </summary>
    private int         index;
    private int         medalIndex;
    private bool        mIsPromoted;

    private _dialog_unit_info_anchor owner;

    /// <summary>
    /// These item ids are keys into Mode.meta.gameItemTypes and TooltipUtil.GetItemCount; the
    /// upgrade id is a property rather than a field but works the same way.
    /// </summary>
    private static string removeItemID      = "remove-medal";
    private static string removeItemIDAll   = "remove-medal-all";
    private string upgradeItemID    { get { return "upgrade-medal"; } }

    /// <summary>
    /// Shop category used both by the cost columns and by the buy prompt in AskBuyItem.
    /// </summary>
    private static int gotoBuyCategory = 2;

    private Vector3[]   OrgColumnPos = new Vector3[2];

    [System.Serializable]
    public class upgrade_panel {
        public GameObject               Panel;
        public _button_unit_bonus       Button_BonusCur;
        public _button_unit_bonus       Button_BonusNext;
        public UILabel                  Label_HaveCount;
        public UISprite                 Sprite_UpgradeItem;
        public UILabel                  Label_UpgradeItemCount;
        public GameObject               Button_Upgrade;
        public _column_tooltip_need_cost Column_Upgrade;
    }

    [System.Serializable]
    public class upgrade_done_panel {
        public GameObject               Panel;
        public _button_unit_bonus       Button_BonusCur;
        public UILocalize               Local_Cannot;
    }

    [System.Serializable]
    public class tab_panel
    {
        public GameObject Panel;
        public UISprite Sprite_BG;
        public UILabel Label_Text;
    }

    enum Tab
    {
        Upgrade,
        Remove,

        Max
    }

    /// <summary>
    /// Starting at Max means the first SelectTab call never hits the early return, whichever tab it
    /// picks.
    /// </summary>
    Tab mCurTab = Tab.Max;

    /// <summary>
    /// False from StartRequest until a visual coroutine clears requested; EndRequest alone does not
    /// reopen closing.
    /// </summary>
    public bool enableClose {
        get {
            if( requested ) {
                return false;
            }
            return true;
        }
    }

    void Start( )
    {
        // SetInfo also calls Init, so whichever runs first records the column positions and picks
        // the tab.
        Init( );
    }

    bool mInit = false;
    void Init( )
    {
        if( !mInit ) {
            mInit = true;

            OrgColumnPos[0] = Column_RemoveOne.transform.localPosition;
            OrgColumnPos[1] = Column_RemoveAll.transform.localPosition;

            // With medal upgrades disabled, the remove tab is selected and the upgrade tab header
            // (index 0) is hidden.
            if ( ContentsConfig.enableMedalUpgrade ) {
                SelectTab( Tab.Upgrade );
            }
            else
            {
                SelectTab( Tab.Remove );
                UIHelper.SetActive( mTabPanel[0].Panel, false );
            }
        }
    }

    void Update( )
    {
    }

    /// <summary>
    /// Before SetInfo has run, ju is null, so the tab only switches and nothing is filled.
    /// </summary>
    void OnTabRemove( )
    {
        SelectTab( Tab.Remove );
        if( ju != null ) {
            SetInfoRemove( );
        }
    }

    void OnTabUpgrade( )
    {
        SelectTab( Tab.Upgrade );
        if( ju != null ) {
            SetInfoUpgrade( );
        }
    }

    /// <summary>
    /// The chosen tab shows its content, a white frame, a yellow label and full scale; the other
    /// tab is hidden, gets the disabled frame and a gray label, and is scaled to 0.9. Re-selecting
    /// the current tab returns early and redraws nothing.
    /// </summary>
    void SelectTab( Tab _tab )
    {
        if( mCurTab == _tab ) {
            return;
        }

        mCurTab = _tab;

        for( int i = 0; i < (int)Tab.Max; ++i ) {
            tab_panel tPanel = mTabPanel[i];
            UISprite sprite = tPanel.Sprite_BG;
            UILabel label = tPanel.Label_Text;

            if( i == (int)_tab ) {
                UIHelper.SetActive( Panel_TabContent[i], true );
                sprite.spriteName = "frame_whiteback";
                label.color = Util.ColorGameYellow;
                tPanel.Panel.transform.localScale = Vector3.one;
            }
            else {
                UIHelper.SetActive( Panel_TabContent[i], false );
                sprite.spriteName = "frame_prize_Disable";
                label.color = Color.gray;
                tPanel.Panel.transform.localScale = Vector3.one * 0.9f;
            }
        }


    }

    public void SetInfo( UnitControl _uc, _button_unit_bonus _btn, int _index, int _medalIndex, _dialog_unit_info_anchor _owner )
    {
        Init( );

        ju = _uc.unit.ju_;
        medalID = _btn.medalID;
        index = _index;
        medalIndex = _medalIndex;
        // Decides whether the remove-all column appears. For example, if GameConfig.MAX_UNIT_LEVEL
        // were 5, medal indices 4 and above would count as promoted.
        mIsPromoted = (_medalIndex >= GameConfig.MAX_UNIT_LEVEL - 1);

        owner = _owner;

        // Only the active tab is filled here; the other is filled when the user switches to it
        // through OnTabRemove or OnTabUpgrade.
        if( mCurTab == Tab.Remove ) {
            SetInfoRemove( );
        }
        else if( mCurTab == Tab.Upgrade ) {
            SetInfoUpgrade( );
        }
    }

    /// <summary>
    /// Both labels start as "?" and keep that text if the upgrade item type is missing from meta.
    /// </summary>
    void SetInfoUpgrade( )
    {
        bool hasNextMedal = false;

        mUpgradePanel.Label_HaveCount.text = "?";
        mUpgradePanel.Label_UpgradeItemCount.text = "?";

        bool isDisabled = false;

        JsonGameItemType gameItemType;
        if( Mode.meta.gameItemTypes.TryGetValue( upgradeItemID, out gameItemType ) ) {
            mUpgradePanel.Sprite_UpgradeItem.spriteName = gameItemType.sprite;
            mUpgradePanel.Sprite_UpgradeItem.MakePixelPerfect( );

            int itemCnt = TooltipUtil.GetItemCount( upgradeItemID );
            mUpgradePanel.Label_HaveCount.text = itemCnt.ToString( );

            JsonUnitMedalType unitMedalType;
            // hasNextMedal becomes true only when the item type exists, the medal type exists and
            // its upgrade id is non-empty; any other case falls through to the done panel.
            if( Mode.meta.unitMedalTypes.TryGetValue( medalID, out unitMedalType ) ) {
                string nextMedalID = unitMedalType.upgrade;
                if( !string.IsNullOrEmpty( nextMedalID ) ) {
                    mUpgradePanel.Button_BonusNext.SetButton( nextMedalID );

                    // For example, with upgrade_count 3 and 2 items held, isDisabled is true and
                    // the unable mark is shown. The button stays enabled either way, and
                    // OnUpgradeClick checks the count again.
                    isDisabled = unitMedalType.upgrade_count > itemCnt;

                    mUpgradePanel.Label_UpgradeItemCount.text = "x " + unitMedalType.upgrade_count.ToString( );

                    hasNextMedal = true;
                }
            }
        }

        if( hasNextMedal ) {
            mUpgradePanel.Button_BonusCur.SetButton( medalID );

            UIHelper.SetActive( mUpgradePanel.Panel, true );
            UIHelper.SetActive( mUpgradeDonePanel.Panel, false );

            UIHelper.SetActive( mUpgradePanel.Button_Upgrade, true );
            UIHelper.EnableButton( mUpgradePanel.Button_Upgrade, true );
            UIHelper.SetActive( mUpgradePanel.Column_Upgrade.Panel_UnableMark, isDisabled );
        }
        else {
            mUpgradeDonePanel.Button_BonusCur.SetButton( medalID );

            UIHelper.SetActive( mUpgradePanel.Panel, false );
            UIHelper.SetActive( mUpgradeDonePanel.Panel, true );

            UIHelper.SetActive( mUpgradePanel.Button_Upgrade, false );
            UIHelper.EnableButton( mUpgradePanel.Button_Upgrade, false );

            JsonUnitMedalType jumt;
            if (Mode.meta.unitMedalTypes.TryGetValue(medalID, out jumt))
            {
                // A ratio of zero or less selects the "cannot upgrade" text; otherwise the
                // "impossible upgrade" text is used.
                var isNotUpgradable = (jumt.ratio <= 0);
                mUpgradeDonePanel.Local_Cannot.key = (isNotUpgradable)?"CannotUpgradeMedalDesc" : "ImpossibleUpgradeMedalDesc";
                mUpgradeDonePanel.Local_Cannot.Localize();
            }
        }
    }

    void SetInfoRemove( )
    {
        Button_Bonus.SetButton( medalID );

        string iconname = GetRemoveItemIcon( removeItemID );
        string iconnameAll = GetRemoveItemIcon( removeItemIDAll );
        int itemCnt = TooltipUtil.GetItemCount( removeItemID );
        int itemCntAll = TooltipUtil.GetItemCount( removeItemIDAll );
        Label_HaveCount.text = itemCnt.ToString( );
        Label_HaveCountAll.text = itemCntAll.ToString( );

        {
            // Each column shows a cost of one of its own item and is marked lacking when none are
            // held.
            bool lack = (itemCnt == 0);
            Column_RemoveOne.SetColumn( CostValue.Item, iconname, "1", lack, false );
            Column_RemoveOne.gotoBuyCategory = gotoBuyCategory;
        }

        if( mIsPromoted ) {
            UIHelper.SetActive( Column_RemoveAll.gameObject, false );

            // With promotion, the remove-all column is hidden and remove-one is centered between
            // the two recorded spots; for example, x positions -100 and 100 give 0.
            Vector3 pos = (OrgColumnPos[0] + OrgColumnPos[1]) * 0.5f;
            UpdateColumnPos( Column_RemoveOne, pos );
        }
        else {
            // Restores both original positions, because an earlier promoted call may have left
            // remove-one centered.
            UpdateColumnPos( Column_RemoveOne, OrgColumnPos[0] );
            UpdateColumnPos( Column_RemoveAll, OrgColumnPos[1] );

            UIHelper.SetActive( Column_RemoveAll.gameObject, true );

            bool lack = (itemCntAll == 0);
            Column_RemoveAll.SetColumn( CostValue.Item, iconnameAll, "1", lack, false );
            Column_RemoveAll.gotoBuyCategory = gotoBuyCategory;
        }
    }

    /// <summary>
    /// Each UIButtonOffsetEx under the column is re-initialised after the position is set, so the
    /// move has to come first.
    /// </summary>
    void UpdateColumnPos( _column_tooltip_need_cost column, Vector3 pos )
    {
        column.transform.localPosition = pos;

        var list = column.GetComponentsInChildren<UIButtonOffsetEx>();
        foreach( var tt in list )
            tt.Init( );
    }

    /// <summary>
    /// Falls back to "medal_empty" when the item id is not in gameItemTypes.
    /// </summary>
    string GetRemoveItemIcon( string itemID )
    {
        string icon = "medal_empty";

        JsonGameItemType itemType;
        if( Mode.meta.gameItemTypes.TryGetValue( itemID, out itemType ) )
            icon = itemType.sprite;
        return icon;
    }

    /// <summary>
    /// If the panel is destroyed while a request is pending, the owner is still refreshed; any
    /// exception is discarded so destruction completes.
    /// </summary>
    void OnDestroy( )
    {
        if( requested ) {
            try {
                RefreshOwner( );
            }
            catch( System.Exception ) { }
        }
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so statements after CloseDialog in the same
    /// frame still run, such as RefreshOwner in the visual coroutines.
    /// </summary>
    void CloseDialog( )
    {
        try {
            Destroy( gameObject );
        }
        catch( System.Exception ) { }
    }

    /// <summary>
    /// With no remove items, a shop prompt is shown. Otherwise a confirmation appears whose text
    /// depends on whether the medal's ratio is positive, and the request is sent only from its
    /// confirm callback.
    /// </summary>
    void OnRemoveClick()
    {
        if( requested )
            return;

        if( DebugHelper.enableLog ) Debug.Log( "OnRemoveClick" );
        SFXTable.Play( SFX.TOO_BAD_2 );

        int itemCnt = TooltipUtil.GetItemCount( removeItemID );
        if( itemCnt == 0 )
        {
            string iconname = GetRemoveItemIcon( removeItemID );
            AskBuyItem( iconname );
        }
        else
        {
            JsonUnitMedalType medalType = Mode.meta.unitMedalTypes[ medalID ];
            string subTitle = ( medalType.ratio > 0 ) ? "text_remove_unit_bonus_ask" : "text_remove_unique_unit_bonus_ask";
            string title = string.Format( LangConf.GetText( subTitle ), medalType.name );
            string content = title;
            string btnOk = string.Empty;
            string btnCancel = string.Empty;
            Modal.ShowSimpleAsk( content, btnOk, btnCancel, ( ) => {
                Request_RemoveMedal( );
            }, ( ) => {
            } );
        }
    }

    /// <summary>
    /// Like OnRemoveClick, but uses the remove-all item, and the confirmation text depends on
    /// whether the unit holds a unique medal.
    /// </summary>
    void OnRemoveAllClick()
    {
        if( requested )
            return;

        if( DebugHelper.enableLog ) Debug.Log("OnRemoveAllClick");
        SFXTable.Play( SFX.TOO_BAD_2 );

        int itemCnt = TooltipUtil.GetItemCount( removeItemIDAll );
        if( itemCnt == 0 )
        {
            string iconname = GetRemoveItemIcon( removeItemIDAll );
            AskBuyItem( iconname );
        }
        else
        {
            bool hasU = ju.hasUniqueMedal;
            string subTitle = ( !hasU ) ? "text_remove_all_unit_bonus_ask" : "text_remove_all_unique_unit_bonus_ask";
            string title = LangConf.GetText( subTitle );
            string content = title;
            string btnOk = string.Empty;
            string btnCancel = string.Empty;
            Modal.ShowSimpleAsk( content, btnOk, btnCancel, ( ) => {
                Request_RemoveAllMedal( );
            }, ( ) => {
            } );
        }
    }

    /// <summary>
    /// The item count is rechecked at click time; for example, 3 held against an upgrade_count of 3
    /// is enough. Nothing happens if the medal type is unknown.
    /// </summary>
    void OnUpgradeClick()
    {
        if( requested )
            return;

        if( DebugHelper.enableLog ) Debug.Log( "OnUpgradeClick" );

        bool enoughCnt = false;

        JsonUnitMedalType unitMedalType;
        if( Mode.meta.unitMedalTypes.TryGetValue( medalID, out unitMedalType ) ) {

            string itemName = string.Empty;

            JsonGameItemType gameItemType;
            if( Mode.meta.gameItemTypes.TryGetValue( upgradeItemID, out gameItemType ) ) {
                itemName = gameItemType.name;

                string nextMedalID = unitMedalType.upgrade;
                if( !string.IsNullOrEmpty( nextMedalID ) ) {

                    // If the upgrade item type or next medal is missing, enoughCnt stays false and
                    // the not-enough message is shown, with an empty item name when the item type
                    // is missing.
                    int itemCnt = TooltipUtil.GetItemCount( upgradeItemID );

                    enoughCnt = itemCnt >= unitMedalType.upgrade_count;
                }
            }

            if( enoughCnt ) {
                string title = string.Format(LangConf.GetText("text_upgrade_unit_bonus_ask"), unitMedalType.name);
                string content = title;
                string btnOk = string.Empty;
                string btnCancel = string.Empty;
                Modal.ShowSimpleAsk(content, btnOk, btnCancel, () => {
                    Request_UpgradeMedal();
                }, () => {
                });
            }
            else {
                string title = string.Format( LangConf.GetText( "text_not_enough_upgrade_unit_bonus_item" ), itemName );
                string content = title;
                Modal.ShowSimpleConfirm( content, ( ) => {} );
            }
        }
    }

    /// <summary>
    /// Confirming opens the shop at gotoBuyCategory; cancelling does nothing.
    /// </summary>
    void AskBuyItem(string iconName)
    {
        string content = "text_item_buy_ask_comment";
        string sprite = iconName;
        string title = "remove_medal";
        Helper.View.Modal.ShowSimpleAsk(content, sprite, title,
            () => {
                Util.PopupShopDialog(gotoBuyCategory);
            },
            () => {
            }
        );
    }

    /// <summary>
    /// Sets requested, which every click handler and request method checks; only the visual
    /// coroutines reset it.
    /// </summary>
    void StartRequest()
    {
        Util.ShowLoadingWait( true );
        requested = true;
    }

    /// <summary>
    /// Hides the loading indicator but leaves requested set, so input stays blocked while the
    /// effects play.
    /// </summary>
    void EndRequest()
    {
        Util.ShowLoadingWait( false );
    }

    bool requested = false;

    void Request_RemoveMedal()
    {
        if( DebugHelper.enableLog ) Debug.Log( "Request_RemoveMedal" );
        if( requested )
            return;
        
        StartRequest();

        // Sends the unit id, medal id and medalIndex. On success, the visual coroutine starts
        // before Net.update_unit and EndRequest. On failure, the dialog closes and the owner
        // refreshes at once.
        RemoveUnitMedal request = new RemoveUnitMedal( ju.id, medalID, medalIndex );
        Util.RPC_Send( request, new RPCHandlers(
            ( req, client ) =>
            {
                RemoveUnitMedal res = (RemoveUnitMedal)req;
                try {
                    StartCoroutine( ShowRemoveMedalVisual( index ) );

                    Net.update_unit( res.response.unit );
                    SFXTable.Play( SFX.CONGRATULATION_2 );
                }
                catch( System.Exception ex ) {
                    if( DebugHelper.enableLog )
                        Debug.LogWarning( ex );
                }

                EndRequest();
                return;
            },
            ( req, client ) =>
            {
                EndRequest();
                CloseDialog( );
                RefreshOwner( );
                return;
            }
        ) );
    }

    void Request_RemoveAllMedal( )
    {
        if( DebugHelper.enableLog ) Debug.Log( "Request_RemoveAllMedal" );
        if( requested )
            return;

        StartRequest( );

        // The medal count is taken before sending, so the animation covers the slots present at
        // request time. For example, 3 medals animate slots 0, 1 and 2 at about a second each.
        int curMedalCount = (ju.medals != null) ? ju.medals.Length : 0;

        // The constructor that takes only the unit id is the remove-all form; no medal id or index
        // is sent.
        RemoveUnitMedal request = new RemoveUnitMedal( ju.id );
        Util.RPC_Send( request, new RPCHandlers(
            ( req, client ) =>
            {
                RemoveUnitMedal res = (RemoveUnitMedal)req;
                try {
                    StartCoroutine( ShowRemoveAllMedalVisual( curMedalCount ) );

                    Net.update_unit( res.response.unit );
                    SFXTable.Play( SFX.CONGRATULATION_2 );
                }
                catch( System.Exception ex ) {
                    if( DebugHelper.enableLog )
                        Debug.LogWarning( ex );
                }

                EndRequest( );
                return;
            },
            ( req, client ) =>
            {
                EndRequest( );
                CloseDialog( );
                RefreshOwner( );
                return;
            }
        ) );
    }

    void Request_UpgradeMedal( )
    {
        if( DebugHelper.enableLog ) Debug.Log( "Request_UpgradeMedal" );
        if( requested )
            return;

        StartRequest( );
        
        UpgradeUnitMedal request = new UpgradeUnitMedal( ju.id, medalID, medalIndex );
        Util.RPC_Send( request, new RPCHandlers(
            ( req, client ) =>
            {
                UpgradeUnitMedal res = (UpgradeUnitMedal)req;
                try {
                    JsonUnitMedalType unitMedalType;
                    // The next medal id comes from the current medal's type when the response
                    // arrives. If that type is missing, no effect plays and requested is never
                    // cleared.
                    if( Mode.meta.unitMedalTypes.TryGetValue( medalID, out unitMedalType ) ) {
                        string nextMedalID = unitMedalType.upgrade;
                        StartCoroutine( ShowUpgradeMedalVisual( index, nextMedalID ) );

                        Net.update_unit( res.response.unit );
                        SFXTable.Play( SFX.CONGRATULATION_2 );
                    }
                }
                catch( System.Exception ex ) {
                    if( DebugHelper.enableLog )
                        Debug.LogWarning( ex );
                }

                EndRequest( );
                return;
            },
            ( req, client ) =>
            {
                EndRequest( );
                CloseDialog( );
                RefreshOwner( );
                return;
            }
        ) );
    }

    void RefreshOwner()
    {
        // Finds the unit's scene object by id and refreshes the owner from its UnitControl; if
        // either lookup fails, nothing is refreshed.
        GameObject goUnit = TagUtil.FindUnit( ju.id );
        if( goUnit != null ) {
            UnitControl uc = Util.GetUnitControl( goUnit );
            if( uc != null ) {
                owner.Refresh( uc );
            }
        }
    }
    
    /// <summary>
    /// Animates one slot at a time, waiting for each to finish, then clears requested, closes the
    /// dialog and refreshes the owner.
    /// </summary>
    IEnumerator ShowRemoveAllMedalVisual(int medalCount)
    {
        for( int i = 0; i < medalCount; ++i ) {
            yield return StartCoroutine( CO_ShowRemoveMedalVisual( i ) );
        }

        requested = false;

        CloseDialog();
        RefreshOwner();
    }

    /// <summary>
    /// Same ending as the remove-all variant, but for the single slot that was removed.
    /// </summary>
    IEnumerator ShowRemoveMedalVisual(int index)
    {
        yield return StartCoroutine( CO_ShowRemoveMedalVisual( index ) );

        requested = false;

        CloseDialog();
        RefreshOwner();
    }

    /// <summary>
    /// Plays the removal effect and stamp sound on the grid button, then resets it to an empty
    /// button. The one-second wait runs only when no exception was thrown, and it also runs when
    /// the button is null.
    /// </summary>
    IEnumerator CO_ShowRemoveMedalVisual( int index )
    {
        bool error = false;

        _button_unit_bonus btn = null;

        try {
            btn = owner.bonusGrid.GetButton( index );
            if( btn != null ) {
                Util.AddFX( btn.gameObject, WarcloudApp.BC.FX.RemoveUnitBonusPrefab, Vector3.zero );
                SFXTable.Play( SFX.STAMP );
                btn.SetNewButton( );
            }
        }
        catch( System.Exception ex ) {
            if( DebugHelper.enableLog )
                Debug.LogWarning( ex );
            error = true;
        }

        if( !error ) {
            yield return new WaitForSeconds( 1.0f );
        }
    }

    /// <summary>
    /// Unlike the remove variants, this closes the dialog before the effect runs, and then clears
    /// requested and refreshes the owner.
    /// </summary>
    IEnumerator ShowUpgradeMedalVisual(int index, string newMedalID)
    {
        CloseDialog();

        yield return StartCoroutine( CO_ShowUpgradeMedalVisual( index, newMedalID ) );

        requested = false;

        RefreshOwner( );
    }

    /// <summary>
    /// Same flow as CO_ShowRemoveMedalVisual, but with the award effect, and the grid button is set
    /// to the new medal id instead of being reset.
    /// </summary>
    IEnumerator CO_ShowUpgradeMedalVisual( int index, string newMedalID )
    {
        bool error = false;

        _button_unit_bonus btn = null;

        try {
            btn = owner.bonusGrid.GetButton( index );
            if( btn != null ) {
                Util.AddFX( btn.gameObject, WarcloudApp.BC.FX.AwardUnitBonusPrefab, Vector3.zero );
                SFXTable.Play( SFX.STAMP );
                btn.SetButton( newMedalID );
            }
        }
        catch( System.Exception ex ) {
            if( DebugHelper.enableLog )
                Debug.LogWarning( ex );
            error = true;
        }

        if( !error ) {
            yield return new WaitForSeconds( 1.0f );
        }
    }
}
