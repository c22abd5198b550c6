/*
 * Hosts the shared frame of a build dialog: a category menu, a product grid stretched between two
 * pivots, an in-progress banner, an empty-state panel and a slide-down/slide-up animation. Init
 * runs once, from Start or from an earlier explicit call. It hides HideTargets and the
 * social_help, social_attack and pvp_invasion dialogs, wires the close button and moves both side
 * bars out of view. The building comes from ResetBuilding and drives the banner. CloseDialog
 * notifies destroyNotifyTarget once, destroys the object and reactivates HideTargets; OnDestroy
 * shows the three social dialogs again and resets the UI state to Normal.
 */
namespace UI
{
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Added to Close_Button in Init; one frame after a click, it closes the owning dialog.
/// </summary>
public class _CloseDialog : ClickHandler<BuildDialogBase>
{
    protected override IEnumerator OnClickTarget()
    {
        yield return null;
        Owner.CloseDialog();
    }
}

public class BuildDialogBase : ScriptBase
{
    /// <summary>
    /// Hidden in Init and reactivated, with disabled anchors re-enabled, in CloseDialog.
    /// </summary>
    [HideInInspector]
    public GameObject[] HideTargets;

    public GameObject BlackBG;

    public GameObject Column_Prefab;
    public GameObject FriendColumn_Prefab;
    public GameObject SystemFriends_Prefab;

    public GameObject Tooltip_Prefab;
    public GameObject Tooltip_hq_info_Prefab;
    public GameObject Tooltip_weapon_info_Prefab;
    public GameObject Tooltip_unit_info_Prefab;
    public GameObject Tooltip_tactic_info_Prefab;
    public GameObject Tooltip_vip_info_prefab;

    public GameObject Dialog_NamePanel;
    public UILabel Dialog_NameLabel;
    public GameObject Panel_HelpIcon;
    public GameObject Products_Grid;

    [HideInInspector]
    public UIGrid grid_;
    [HideInInspector]
    public List<_dialog_column> columns_;

    /// <summary>
    /// Set only through ResetBuilding; until then it is null, which RefreshInProgressPanel treats
    /// as nothing in progress.
    /// </summary>
    [HideInInspector]
    Building building_;
    [HideInInspector]
    public Building building
    {
        get
        {
            return building_;
        }
    }

    public GameObject Close_Button;

    public UISlicedSprite Category_BG;
    public GameObject Category_Name;

    public GameObject[] Category_Buttons;

    public UILabel CategoryName_Label;
    public SlicedSpriteObject Background_Sprite;

    public GameObject Category_Menu;
    public GameObject Panel_ListView;
    public GameObject SideBarLeft;
    public GameObject SideBarRight;
    public GameObject Panel_InProgress;
    public UILabel Label_InProgress;
    public GameObject Panel_Slide;

    public GameObject dragPanelObject;
    public GameObject pivotLeftTop;
    public GameObject pivotRightBottom;
    public GameObject stretchedView;
    public GameObject extraGridScaleObject;

    public UIDraggablePanel dragPanel;

    /// <summary>
    /// When both this and destroyNotifyFunctionName are set, the target receives that message with
    /// this dialog's GameObject on close or destroy.
    /// </summary>
    [HideInInspector]
    public GameObject destroyNotifyTarget;
    [HideInInspector]
    public string destroyNotifyFunctionName;
    /// <summary>
    /// Set by the first DestroyNotify, so that CloseDialog followed by OnDestroy notifies only
    /// once.
    /// </summary>
    bool mDestroyNotified;

    public GameObject Panel_Empty;
    public UILabel Label_EmptyDesc;
    public UILabel Label_EmptyButton;

    public GameObject Panel_FacebookLogin;
    public GameObject Panel_RegisterFriend;

    public int gridItemCount
    {
        get
        {
            // Counts every child transform of Products_Grid, inactive ones included.
            return Products_Grid.transform.childCount;
        }
    }

    /// <summary>
    /// Added to pivotRightBottom's local x in Init; for example, 40 moves that pivot 40 local units
    /// right, and zero leaves it untouched.
    /// </summary>
    public float adjustGridWidth;


    void Start()
    {
        Init();
    }

    /// <summary>
    /// Keeps Init to a single run; the side-bar and pivot offsets are relative and would add up if
    /// repeated.
    /// </summary>
    bool mInit = false;

    public void Init()
    {
        if (mInit)
            return;

        mInit = true;

        HideEmptyPanel();
        HideFacebookLoginPanel();
        HideRegisterFriendPanel();

        foreach (GameObject target in HideTargets)
            NGUITools.SetActive(target, false);

        _CloseDialog scDestory = Close_Button.AddComponent<_CloseDialog>();
        scDestory.SetOwner(this);

        grid_ = this.Products_Grid.GetComponent<UIGrid>();
        columns_ = new List<_dialog_column>();

        Background_Sprite.Sync();

        Vector3 posSideBarLeft = SideBarLeft.transform.localPosition;
        Vector3 posSideBarRight = SideBarRight.transform.localPosition;
        // The side bars are pushed 5000 local units down from where they were placed, not
        // deactivated.
        posSideBarLeft.y += -5000f;
        posSideBarRight.y += -5000f;
        SideBarLeft.transform.localPosition = posSideBarLeft;
        SideBarRight.transform.localPosition = posSideBarRight;

        if (adjustGridWidth != 0)
        {
            Vector3 pos = pivotRightBottom.transform.localPosition;
            pos.x += adjustGridWidth;
            pivotRightBottom.transform.localPosition = pos;
        }

        RefreshInProgressPanel();

        UIHelper.HideFromStart(stretchedView);

        // These dialogs stay hidden while this one exists; OnDestroy sends the matching
        // ShowDialog.
        ObjectTag.SendMessage(ObjectType.Dialog, "social_help", "HideDialog");
        ObjectTag.SendMessage(ObjectType.Dialog, "social_attack", "HideDialog");
        ObjectTag.SendMessage(ObjectType.Dialog, "pvp_invasion", "HideDialog");
    }

    private void AdjustListPos()
    {
        // Centers Panel_ListView between the two pivots in world space but keeps its own z; pivots
        // at (-100, 50) and (100, -50) put it at (0, 0).
        Vector3 posTop = pivotLeftTop.transform.position;
        Vector3 posBottom = pivotRightBottom.transform.position;
        Vector3 center = (posTop + posBottom) * 0.5f;
        center.z = Panel_ListView.transform.position.z;
        Panel_ListView.transform.position = center;
    }

    public void ResetBuilding(Building _b)
    {
        building_ = _b;
    }
    public void HideCategoryMenu()
    {
        NGUITools.SetActive(Category_Menu, false);
    }

    public void ShowRightSideBar(bool show)
    {
        UIHelper.SetActive(SideBarRight, show);
    }

    public void SetInProgress(string txtProgress)
    {
        // A null or empty text hides the banner; any other text shows it.
        bool active = !string.IsNullOrEmpty(txtProgress);
        Label_InProgress.text = txtProgress;
        UIHelper.SetActive(Panel_InProgress, active);
    }

    public void RefreshInProgressPanel()
    {

        string strProgress = string.Empty;

        // No banner appears for a null building or one whose category contains "headquarter". A
        // producing building shows research, bomb or build text by type category, and remaining
        // construction time overrides any of them with the upgrade text.
        if (building_ != null && building.jvalue_.category.IndexOf("headquarter") < 0)
        {
            bool isBuilding = building_.jvalue_.current_item != null;
            if (isBuilding)
            {
                if (building_.Type.category_ == "research")
                {
                    strProgress = LangConf.GetText("text_build_dialog_research_in_progress");
                }
                else if (building_.Type.category_ == "bomb-factory")
                {
                    bool isBlockingOver = false;
                    // A bomb factory switches to the complete text once Time.realtimeSinceStartup
                    // reaches BuildItemCompleteTime; while that has no value, the build text
                    // stays.
                    if (building_.jvalue_.BuildItemCompleteTime.HasValue &&
                        building_.jvalue_.BuildItemCompleteTime.HasValue &&
                        Time.realtimeSinceStartup >= building_.jvalue_.BuildItemCompleteTime.Value)
                    {
                        isBlockingOver = true;
                        strProgress = LangConf.GetText("text_build_dialog_build_complete_bomb");
                    }
                    if (!isBlockingOver)
                    {
                        strProgress = LangConf.GetText("text_build_dialog_build_in_progress");
                    }
                }
                else
                {
                    strProgress = LangConf.GetText("text_build_dialog_build_in_progress");
                }
            }

            if (building_.jvalue_.construct_remain_time != null)
            {
                strProgress = LangConf.GetText("text_build_dialog_upgrade_in_progress");
            }
        }

        SetInProgress(strProgress);
    }

    /// <summary>
    /// Starts at 3 and follows the last count passed while the menu was active;
    /// SelectCategoryButton uses it as its bound.
    /// </summary>
    int categoryButtonCount = 3;
    public int categoryButtonWidth = 80;
    public void SetCategoryButtonCount(int count)
    {
        // While Category_Menu is inactive in the hierarchy, nothing changes and the count is not
        // recorded.
        if (!Category_Menu.activeInHierarchy)
            return;

        // The background is 8 plus one button width per button: count 3 at width 80 gives 248.
        int backGroundWidth = 8 + count * categoryButtonWidth;

        Vector3 backgroundScale = Category_BG.transform.localScale;
        backgroundScale.x = backGroundWidth;
        Category_BG.transform.localScale = backgroundScale;

        categoryButtonCount = count;

        // From four buttons on, the background moves left 50 per button above three, relative to
        // where it is now, so repeated calls keep moving it; count 5 moves it 100 left.
        if (count >= 4)
        {
            Vector3 pos = Category_BG.transform.localPosition;
            pos.x -= 50f * (count - 3);
            Category_BG.transform.localPosition = pos;
        }

        float posX = Category_BG.transform.localPosition.x;
        // Buttons are centered on the background's x: count 3 at width 80 puts them at x-80, x and
        // x+80, and buttons past count are deactivated.
        posX -= (count - 1) * categoryButtonWidth * 0.5f;
        for (int i = 0; i < Category_Buttons.GetLength(0); i++)
        {
            GameObject obj = Category_Buttons[i];
            if (i < count)
            {
                NGUITools.SetActive(obj, true);
                Vector3 tmp = obj.transform.localPosition;
                tmp.x = posX;
                posX += categoryButtonWidth;
                obj.transform.localPosition = tmp;
            }
            else
            {
                NGUITools.SetActive(obj, false);
            }
        }
    }

    public void SelectCategoryButton(int index)
    {
        if (!Category_Menu.activeInHierarchy)
            return;

        // Indexes outside 0 to categoryButtonCount-1 are ignored; otherwise Category_Name moves in
        // world x under the chosen button.
        if (index >= 0 && index < categoryButtonCount)
        {
            Vector3 tmp = Category_Name.gameObject.transform.position;
            tmp.x = Category_Buttons[index].transform.position.x;
            Category_Name.gameObject.transform.position = tmp;
        }
    }

    public void HideDialogName()
    {
        NGUITools.SetActive(Dialog_NamePanel, false);
        // Requires Dialog_NamePanel to carry a collider.
        Dialog_NamePanel.collider.enabled = false;
    }

    public void SetDialogName(string txtName)
    {
        SetDialogName(txtName, false);
    }

    public void SetDialogName(string txtName, bool enableClick)
    {
        Dialog_NameLabel.text = txtName;
        // Each name change hides the help icon, so ShowHelpIcon has to come after SetDialogName to
        // keep it.
        UIHelper.SetActive(Panel_HelpIcon, false);
        Dialog_NamePanel.collider.enabled = enableClick;
    }

    /// <summary>
    /// Runs Show, SlideDown, Hide, SlideUp, then back to Show; the two moving states last until the
    /// tween's finish callback.
    /// </summary>
    enum SlideState
    {
        Show,
        SlideDown,
        Hide,
        SlideUp,
    }
    SlideState slideState = SlideState.Show;

    public bool IsDialogSlideHide()
    {
        return slideState == SlideState.Hide;
    }

    public bool IsDialogSlideUp()
    {
        return slideState == SlideState.SlideUp;
    }

    public bool IsDialogShow()
    {
        return slideState == SlideState.Show;
    }

    /// <summary>
    /// Moving states are ignored, so a toggle during a tween does nothing.
    /// </summary>
    void ToggleSlideState()
    {
        if (slideState == SlideState.Show)
        {
            SlideDown();
        }
        else if (slideState == SlideState.Hide)
        {
            SlideUp();
        }
    }

    public void SlideDown()
    {
        // Starts only from Show.
        if (slideState != SlideState.Show)
            return;

        SFXTable.Play(SFX.CLICK_1);
        slideState = SlideState.SlideDown;

        // Anchors under Panel_Slide are disabled so they do not reposition it while the tween
        // runs.
        foreach (var anchor in Panel_Slide.GetComponentsInChildren<UIAnchor>())
        {
            anchor.enabled = false;
        }

        // The drop follows the stretched view's vertical scale: scale 1 gives y -212, scale 1.5
        // gives -318.
        Vector3 tos = new Vector3(0, -212f * stretchedView.transform.localScale.y, 0f);
        TweenPosition tp = TweenPosition.Begin(Panel_Slide, 0.2f, tos);
        tp.method = UITweener.Method.EaseInOut;
        tp.eventReceiver = gameObject;
        tp.callWhenFinished = "SlideDownDone";

        SendMessage("CloseTooltip", SendMessageOptions.DontRequireReceiver);
    }

    void SlideDownDone()
    {
        // Advances only if no SlideUp began meanwhile, so a late finish of the down tween cannot
        // mark a raised dialog as hidden.
        if (slideState == SlideState.SlideDown)
            slideState = SlideState.Hide;
    }

    public void SlideUp()
    {
        // Allowed from Hide and also during SlideDown, where it starts a 0.1 second tween from the
        // panel's current place back to 0.
        if (slideState != SlideState.Hide && slideState != SlideState.SlideDown)
            return;

        SFXTable.Play(SFX.CLICK_1);
        slideState = SlideState.SlideUp;

        foreach (var anchor in Panel_Slide.GetComponentsInChildren<UIAnchor>())
        {
            anchor.enabled = false;
        }

        Vector3 tos = new Vector3(0, 0, 0f);
        TweenPosition tp = TweenPosition.Begin(Panel_Slide, 0.1f, tos);
        tp.method = UITweener.Method.EaseInOut;
        tp.eventReceiver = gameObject;
        tp.callWhenFinished = "SlideUpDone";
    }

    void SlideUpDone()
    {
        // Advances only if no new SlideDown began while this tween ran.
        if (slideState == SlideState.SlideUp)
            slideState = SlideState.Show;
    }

    public void ShowHelpIcon(string langHelp)
    {
        UIHelper.SetActive(Panel_HelpIcon, true);
        WCPopupHelp scHelp = Panel_HelpIcon.GetComponent<WCPopupHelp>();
        scHelp.langHelpPrefix = langHelp;
    }

    public void HideEmptyPanel()
    {
        UIHelper.SetActive(Panel_Empty, false);
    }

    public void ShowEmptyPanel(string system_txt_empty_item_desc, string system_txt_empty_item_buy)
    {
        UIHelper.SetActive(Panel_Empty, true);
        Label_EmptyDesc.text = LangConf.GetText(system_txt_empty_item_desc);
        // An empty buy key hides the button's parent object; the label is still set from the key.
        bool showBuy = !string.IsNullOrEmpty(system_txt_empty_item_buy);
        UIHelper.SetActive(Label_EmptyButton.transform.parent.gameObject, showBuy); ;
        Label_EmptyButton.text = LangConf.GetText(system_txt_empty_item_buy);
    }

    public void HideFacebookLoginPanel()
    {
        UIHelper.SetActive(Panel_FacebookLogin, false);
    }

    public void ShowFacebookLoginPanel()
    {
        UIHelper.SetActive(Panel_FacebookLogin, true);
    }

    public void HideRegisterFriendPanel()
    {
        UIHelper.SetActive(Panel_RegisterFriend, false);
    }

    public void ShowRegisterFriendPanel()
    {
        UIHelper.SetActive(Panel_RegisterFriend, true);
    }

    public void ResetGridPosition()
    {
        // Acts only when dragPanelObject is set. The panel's x and its clip range x both return to
        // 0 so content and clip stay aligned, and a SpringPanel is disabled so it cannot pull the
        // panel off again.
        if (dragPanelObject != null)
        {
            Vector3 currentPosition = dragPanelObject.transform.localPosition;
            currentPosition.x = 0;
            dragPanelObject.transform.localPosition = currentPosition;

            UIPanel p = dragPanelObject.GetComponent<UIPanel>();
            if (p != null)
            {
                Vector4 currentClipRange = p.clipRange;
                currentClipRange.x = 0;
                p.clipRange = currentClipRange;
            }

            SpringPanel sp = dragPanelObject.GetComponent<SpringPanel>();
            if (sp != null)
            {
                sp.enabled = false;
            }
        }
    }

    void OnDestroy()
    {
        ObjectTag.SendMessage(ObjectType.Dialog, "social_help", "ShowDialog");
        ObjectTag.SendMessage(ObjectType.Dialog, "social_attack", "ShowDialog");
        ObjectTag.SendMessage(ObjectType.Dialog, "pvp_invasion", "ShowDialog");

        // Skipped when CloseDialog already notified.
        DestroyNotify();

        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);
    }

    void DestroyNotify()
    {
        if (!mDestroyNotified)
        {
            // Needs both a target and a function name; the flag is set even when nothing is sent.
            if (destroyNotifyTarget != null && !string.IsNullOrEmpty(destroyNotifyFunctionName))
            {
                destroyNotifyTarget.SendMessage(destroyNotifyFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
            }
            mDestroyNotified = true;
        }
    }

    void OnBGClick()
    {
        if (DebugHelper.enableLog)
            Debug.Log("OnBGClick");
        // A background click only asks components on this object to close their tooltip; the
        // dialog stays open.
        SendMessage("CloseTooltip", SendMessageOptions.DontRequireReceiver);
    }

    void OnSlideDown(bool begin)
    {
        // The black background disappears as a slide down begins and comes back when a slide up
        // ends; each OnSlideUp also asks for a new grid stretch.
        if (begin)
        {
            UIHelper.SetActive(BlackBG, false);
        }
    }

    void OnSlideUp(bool begin)
    {
        applyStretch = true;
        if (!begin)
        {
            UIHelper.SetActive(BlackBG, true);
        }
    }

    public void SetNeedApplyStretch()
    {
        applyStretch = true;
    }

    void OnEnable()
    {
        // Each enable asks for a new grid stretch in the next LateUpdate.
        applyStretch = true;
    }

    public void CloseDialog()
    {
        // Notifying here first makes the later call from OnDestroy a no-op.
        DestroyNotify();
        try
        {
            // Unity defers Destroy to the end of the frame, so the code below still runs on a live
            // object.
            Destroy(gameObject);
        }
        catch (System.Exception e)
        {
            if (DebugHelper.enableLog)
                Debug.LogWarning(e);
        }

        foreach (GameObject target in HideTargets)
        {
            // Null targets are skipped here.
            if (target == null)
                continue;

            NGUITools.SetActive(target, true);
            UIAnchor anchor = target.GetComponent<UIAnchor>();
            if (anchor != null && !anchor.enabled)
            {
                anchor.enabled = true;
            }
        }

        // OnDestroy sets the same state again when the object is really removed.
        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);
    }

    bool applyStretch = true;

    void LateUpdate()
    {
        // Stretching waits while the dialog is off the Default layer; applyStretch stays set until
        // the layer is Default.
        if (applyStretch && gameObject.layer == LayerMask.NameToLayer("Default"))
        {
            StartCoroutine(ApplyGridPosStretch());
            applyStretch = false;
        }
    }

    IEnumerator ApplyGridPosStretch()
    {
        // Waits one frame, then centers the list between the pivots and stretches the grid between
        // them using extraGridScaleObject's local scale.
        yield return null;

        AdjustListPos();
        UIHelper.StretchGridEx(dragPanelObject, Products_Grid, stretchedView, pivotLeftTop, pivotRightBottom, 0.0f, extraGridScaleObject.transform.localScale);
    }
}

} // namespace UI
