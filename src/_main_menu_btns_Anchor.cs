/*
 * Drives the main menu's button bar. In the BASECAMP_MINE state it attaches click scripts to the
 * construction, inventory and operation buttons; whenever Mode.AtHome is false it hides all five
 * menu buttons. On each enable it repeats that visibility check a frame later. In BASECAMP_MINE it
 * also hides the operation button until loading finishes, then shows it and pulses its background
 * while combat or war is underway. The Open*Dialog methods instantiate a dialog prefab under the
 * UI camera, give it the HUD pieces to hide, tag it, clear selection and switch the UI state to
 * the common building-menu popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class _main_menu_btns_Anchor : UI.ScriptBase {
    public GameObject Main;

    public GameObject Construction_Button;
    public GameObject Inventory_Button;
    public GameObject Operation_Button;
    public GameObject Shop_Button;
    public GameObject Option_Button;

    public UISprite OperationButtonBG;

    GameObject mConstructionDialog_Prefab=null;
    GameObject mInventoryDialog_Prefab=null;
    GameObject mOperationDialog_Prefab=null;

    public float zoomValue;
    public GameObject DebugDialogPrefab;

    /// <summary>
    /// Loads a prefab from Resources under Prefabs_UI, stores it in the given cache field and
    /// returns it. A failed load yields null, so the calling property tries again on its next get.
    /// </summary>
    GameObject Load(out GameObject container, string prefabeName){
        container = Resources.Load("Prefabs_UI/"+prefabeName) as GameObject;
        return container;

    }

    public GameObject ConstructionDialog_Prefab{
        // Unity's object-to-bool check treats a null or destroyed cached prefab as false, which
        // triggers a load.
        get { return mConstructionDialog_Prefab ? mConstructionDialog_Prefab : Load (out mConstructionDialog_Prefab, "dialog_build_dialog_Anchor"); }
    }
    public GameObject InventoryDialog_Prefab{
        // Loads the same prefab name as the construction dialog but caches it in its own field.
        get { return mInventoryDialog_Prefab ? mInventoryDialog_Prefab : Load (out mInventoryDialog_Prefab, "dialog_build_dialog_Anchor"); }
    }
    public GameObject OperationDialog_Prefab{
        get { return mOperationDialog_Prefab ? mOperationDialog_Prefab : Load (out mOperationDialog_Prefab, "dialog_operation_map_Anchor"); }
    }

    void Start() {
        // Only this state gets click scripts. In any other state, Start hides the buttons when
        // Mode.AtHome is false.
        if (Mode.IsState(Mode.STATE.BASECAMP_MINE)) {
            UI.ClickHandler<_main_menu_btns_Anchor>.AttachScript<_OpenConstructionDialog>(Construction_Button, this);
            UI.ClickHandler<_main_menu_btns_Anchor>.AttachScript<_OpenInventoryDialog>(Inventory_Button, this);
            UI.ClickHandler<_main_menu_btns_Anchor>.AttachScript<_OpenOperationDialog>(Operation_Button, this);
        } else {
            UpdateNeighborButtonState();
        }
    }
    void Update() {
    }
    void OnEnable()
    {
        // Runs on every enable, so the visibility check is repeated one frame later even after
        // Start has run it.
        StartCoroutine(LateUpdateNeighborButtonState());

        if(DebugConfig.isMapEditor) {
            StartCoroutine( CheckEnableMapEditor() );
        }

        StartCoroutine( CO_RefreshCombatStatus() );
    }
    IEnumerator LateUpdateNeighborButtonState(){
        yield return null;
        UpdateNeighborButtonState();
    }
    void UpdateNeighborButtonState(){
        // This method only hides buttons; it never turns them back on when AtHome is true.
        if( Mode.AtHome == false ){
            UIHelper.SetActive( Construction_Button, false );
            UIHelper.SetActive( Inventory_Button, false );
            UIHelper.SetActive( Operation_Button, false );
            UIHelper.SetActive( Shop_Button, false );
            UIHelper.SetActive( Option_Button, false );
        }
    }

    IEnumerator CO_RefreshCombatStatus(){
        // Outside BASECAMP_MINE the coroutine ends at once and leaves the operation button as it
        // is.
        if (Mode.IsState(Mode.STATE.BASECAMP_MINE))
        {
            try
            {
                // The button stays hidden while the waits below run; a failure here is only
                // logged.
                UIHelper.SetActive(Operation_Button, false);
            }
            catch (System.Exception ex)
            {
                if (DebugHelper.enableLog)
                {
                    Debug.LogWarning(ex);
                }
            }

            // Polls every 0.3 seconds until the basecamp object exists with no loading scene, then
            // checks each frame until the main phase is InGame.
            while (WarcloudApp.BC == null || null != WarcloudApp.BC.LoadingScene)
            {
                yield return new WaitForSeconds(0.3f);
            }

            while (WarcloudApp.Main.Script.phase != _Main.Phase.InGame)
            {
				yield return null;
			}

            RefreshCombatStatus();
        }
    }
    void RefreshCombatStatus()
    {
        try
        {
            UIHelper.SetActive(Operation_Button, true);
            // Resetting to white first means removing the tween below leaves the background white,
            // not at whatever color the pulse had reached.
            OperationButtonBG.color = Util.White;
            if(Util.CheckCombatsUnderway() != null || DefenseHelper.getTotalWarInProgress() != null)
            {
                // While any combat or total war is in progress, the background fades between white
                // and yellow over half a second, back and forth.
                TweenColor tween = TweenColor.Begin(OperationButtonBG.gameObject, 0.5f, Util.Yellow);
                tween.method = UITweener.Method.EaseInOut;
                tween.style = UITweener.Style.PingPong;
            } else
            {
                Destroy(OperationButtonBG.GetComponent<TweenColor>());
            }
        }
        catch (System.Exception ex)
        {
            if (DebugHelper.enableLog)
            {
                Debug.LogWarning(ex);
            }
        }
    }

    IEnumerator CheckEnableMapEditor(){
        yield return null;
        // The map editor is enabled only once a button tagged operation is active.
        while( ObjectTag.IsActive(ObjectType.Button, "operation")==false) {
            yield return null;
        }

        MapEditorUtil.EnableMapEditor(true);

    }

    public GameObject OpenConstructionDialog() {
        // The prefab comes from the lazy property and is placed under the UI camera's main object,
        // with its scale reset to 1.
        var go = AddPrefab( WarcloudApp.UICam.mainObject, ConstructionDialog_Prefab, "dialog_build_dialog_Anchor" );
        go.transform.localScale = new Vector3(1,1,1);

        var script = go.GetComponent<_dialog_build_dialog_Anchor>();
        // The dialog receives the menu bar itself, the bottom-left panel and the menu as objects
        // to hide while it is open.
        script.HideTargets = new GameObject[]{
            gameObject,
            WarcloudApp.BC.UI.BottomLeft,
            WarcloudApp.BC.UI.Menu,
        };

        // When a headquarters exists and has a BuildingControl, the dialog starts on that
        // building; otherwise it keeps its default.
        GameObject HQ=Util.GetHeadquarter();
        if(HQ!=null){
            BuildingControl bc = Util.GetBuildingControl(HQ);
            if(bc!=null){
                script.ResetBuilding( bc.building_ );
            }
        }

        // The BuildingHandler supplies construction content. The inventory dialog uses the same
        // prefab with an InventoryHandler instead.
        var tempFacility = go.AddComponent< UI.BuildingHandler >();
        tempFacility.Owner = script;

        script.HideDialogName();
        // The tag lets other code look up this dialog by type and name, as OnPopupOption does for
        // the option tag.
        ObjectTag.Tagging( go, ObjectType.Dialog, "construct" );

        Util.DeselectAll(gameObject);
        PopupCommonBuildingMenu();

        return go;
    }

    public GameObject OpenInventoryDialog() {

        var go = AddPrefab( WarcloudApp.UICam.mainObject, InventoryDialog_Prefab, "dialog_build_dialog_Anchor" );
        go.transform.localScale = new Vector3(1,1,1);

        var script = go.GetComponent<_dialog_build_dialog_Anchor>();
        script.HideTargets = new GameObject[]{
            gameObject,
            WarcloudApp.BC.UI.BottomLeft,
            WarcloudApp.BC.UI.Menu,
        };

        var tempInventory = go.AddComponent< UI.InventoryHandler >();
        tempInventory.Owner = script;

        script.HideDialogName();
        ObjectTag.Tagging( go, ObjectType.Dialog, "inventory" );
        Util.DeselectAll(gameObject);
        PopupCommonBuildingMenu();
        return go;
    }

    public GameObject OpenOperationDialog() {
        var go = AddPrefab( WarcloudApp.UICam.mainObject, OperationDialog_Prefab, "dialog_operation_map_Anchor" );
        go.transform.localScale = new Vector3(1,1,1);

        var script = go.GetComponent<_dialog_operation_map_Anchor>();

        // The top bar may be absent; then only the four fixed panels are hidden.
        _main_top_Anchor script_Top=null;
        if(WarcloudApp.BC.UI.Top!=null) {
            script_Top = WarcloudApp.BC.UI.Top.GetComponent<_main_top_Anchor>();
        }

        // Besides the panels the other dialogs hide, the operation map also hides the notification
        // panel and each object the top bar lists in HideInOperation.
        List<GameObject> temp = new List<GameObject>();
        temp.Add(gameObject);
        temp.Add(WarcloudApp.BC.UI.BottomLeft);
        temp.Add(WarcloudApp.BC.UI.Menu);
        temp.Add(WarcloudApp.BC.UI.Notification);
        if(script_Top!=null)
            for(int i =0; i<script_Top.HideInOperation.Length; i++) {
                temp.Add(script_Top.HideInOperation[i]);
            }
        script.HideTargets = temp.ToArray();

        ObjectTag.Tagging( go, ObjectType.Dialog, "operation" );

        Util.DeselectAll(gameObject);
        PopupCommonBuildingMenu();

        Util.StartCoroutine(Helper.Combatmode.ModeDescDisplayer(string.Empty, false));
        
        return go;
    }

    void PopupCommonBuildingMenu()
    {
        // Each Open*Dialog method ends here, moving the shared UI state to
        // Popup_CommonBuildingMenu.
        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Popup_CommonBuildingMenu);
    }

    /// <summary>
    /// [설정] 버튼을 눌렀을 때
    /// </summary>
    void OnPopupOption()
    {
        // No second option dialog is created while one tagged option is active.
        if (ObjectTag.IsActive(ObjectType.Dialog, "option") == true)
            return;

        WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.NewOptionDialogPrefab, "option_dialog_new");
    }

	/// <summary>
	/// [디버그] 버튼을 눌렀을 때
	/// </summary>
	void OnPopupDebug()
    {
        // A debug dialog is created only when none tagged debug is found.
        if(ObjectTag.Find(ObjectType.Dialog, "debug") == null)
        {
            var prefab = DebugDialogPrefab;

            var go = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, prefab, "DebugDialog");

            go.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// [옵션] 버튼을 눌렀을 때
    /// </summary>
    void OnClickOption()
    {
        // Same action as the settings popup handler.
        OnPopupOption();
    }


    /// <summary>
    /// [ショップ] 버튼을 눌렀을 때
    /// </summary>
    void OnPopupShop()
    {
        Util.PopupShopDialog();
    }
}
