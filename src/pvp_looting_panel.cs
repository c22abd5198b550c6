/*
 * Builds the post-win PvP message panel. Init fills a grid with shuffled default comments, wires
 * each one to a click handler that calls SelectMessage, and shows either the neighbor group or the
 * normal group. In neighbor mode the selected comment is copied into an editable input, and the
 * final message is the input text. Otherwise the final message is the selected comment itself.
 * OnConfirm validates the message with ConfirmRename and, if it is accepted, passes the looting
 * checkbox and the message to ResetLootingValue and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ClickHandler = UI.ClickHandler<pvp_looting_panel>;
using Facebook;
using static Helper.View;

/**
 * PvP戦闘開始UI(ネタ選択！)
 */
public class _OnClickPVPMessage : ClickHandler
{
    /// <summary>
    /// Assigned by Init when the handler is attached to an item's button.
    /// </summary>
    public pvp_looting_panel_message_item targetObject = null;
    
    /// <summary>
    /// Forwards the click to the owning panel, then yields once.
    /// </summary>
    protected override IEnumerator OnClickTarget()
    {
        Owner.SelectMessage(targetObject);
        yield return null;
    }
}


/**
 * pvp_looting_panel : attack panel 
 */
public class pvp_looting_panel : UI.ScriptBase 
{
    public UIInput Input_Message;
    public UIButtonEx FacebookBtn;
    public UICheckbox Check_Looting;
    public UILabel Label_Title;
    public UIPanel ClippingPanel;
    public UIGrid GridObject;
    public GameObject MessagePrefab;

    public GameObject dragPanelObject;
    public GameObject stretchedView;
    public GameObject pivotLeftTop;
    public GameObject pivotRightBottom;
    public GameObject neighborPVPGroup;
    public GameObject normalPVPGroup;

    /// <summary>
    /// Supplies the target name for the Facebook post; when it is null, nothing is posted.
    /// </summary>
    [HideInInspector]public JsonCombatStatus combatStatus = null;

    private bool mInit = false;
	
    /// <summary>
    /// Read in Init, so it has to be set before Start runs for the right group to show;
    /// GetFinalPVPMessage reads it too.
    /// </summary>
    public bool isNeighborPVP = true;
    
    /// <summary>
    /// Makes the grid stretch coroutine start only once, on the first LateUpdate.
    /// </summary>
    private bool applyStretch = true;
    
    private List<pvp_looting_panel_message_item> mMessageObjectList = new List<pvp_looting_panel_message_item>();

    void Start () 
    {
        Init();
    }

    void Update()
    {
    }

    void LateUpdate()
    {
        if (applyStretch) {
            StartCoroutine(ApplyStretch());
            applyStretch = false;
        }
    }   
    
    /// <summary>
    /// Waits one frame, then stretches the grid between the two pivot objects.
    /// </summary>
    IEnumerator ApplyStretch()
    {
        yield return null;
        
        UIHelper.StretchGrid(dragPanelObject, GridObject.gameObject, stretchedView, 
            pivotLeftTop, pivotRightBottom);
    }

    /// <summary>
    /// Selection is exclusive: the matching item gets the bright background and a checked box, and
    /// every other item is dimmed and unchecked. An item not in the list unchecks all of them, and
    /// the selected message then becomes empty.
    /// </summary>
    public void SelectMessage(pvp_looting_panel_message_item selectedItem) {
        foreach(pvp_looting_panel_message_item item in mMessageObjectList) {
            bool isSelected = selectedItem == item;
            if (isSelected) {
                item.SetSelectedBackgroundColor();
            } else {
                item.SetDeselectedBackgroundColor();
            }

            item.checkBox.isChecked = isSelected;
        }

        if (isNeighborPVP && Input_Message != null) {
            Input_Message.text = GetSelectedMessage();
        }
    }

    /// <summary>
    /// Returns the label of the first checked item, or an empty string when none is checked.
    /// </summary>
    private string GetSelectedMessage() {
        foreach(pvp_looting_panel_message_item item in mMessageObjectList) {
            if (item.checkBox.isChecked) {
                return item.button.Label.GetValue();
            }
        }

        return string.Empty;
    }
    
    private string GetFinalPVPMessage() {
        if (isNeighborPVP) {
            return Input_Message.text;
        } else {
            return GetSelectedMessage();
        }
    }

    void Init()
    {
        if (!mInit)
        {
            mInit = true;
            
            if (isNeighborPVP) {
                Util.SetActiveRecursively(normalPVPGroup, false);
                Util.SetActiveRecursively(neighborPVPGroup, true);
            } else {
                Util.SetActiveRecursively(normalPVPGroup, true);
                Util.SetActiveRecursively(neighborPVPGroup, false);
            }

            // Each text is a localization key resolved through Localization.instance. A prefab
            // instance without the item component stays in the grid but is not selectable.
            var list = TextTable.userPVPDefaultComments.getAllTextsShuffled();
            foreach(var text in list) {
                GameObject obj = AddPrefab(GridObject.gameObject, MessagePrefab, "pvp-message");
                pvp_looting_panel_message_item item = obj.GetComponent<pvp_looting_panel_message_item>();
                if (item != null) {
                    item.button.Sync();
                    item.button.Label.SetValue(Localization.instance.Get(text));

                    _OnClickPVPMessage clickHandler = ClickHandler.AttachScript<_OnClickPVPMessage>(item.button.Button, this);
                    clickHandler.targetObject = item;

                    mMessageObjectList.Add(item);
                }
            }
            
            // Selecting the first item up front means neighbor mode opens with a message already
            // in the input.
            if (mMessageObjectList.Count > 0) {
                SelectMessage(mMessageObjectList[0]);
            }
            
			GridObject.Reposition();
		}
	}
	
	private void CloseDialog()
	{
        try
        {
            // Any exception from Destroy is swallowed.
            Object.Destroy(gameObject);
        }
        catch (System.Exception)
        {
            // already destroyed
        }
	}
    
    private void OnConfirm()
    {
        string message = GetFinalPVPMessage();
        bool canResetLootingValue = ConfirmRename(message);
        
        if (canResetLootingValue)
        {
            bool doLooting = Check_Looting.isChecked;
                
            UT.CombatViewHelper.ResetLootingValue(doLooting, message, isNeighborPVP);
            
            CloseDialog();
        }
    }
    
    /// <summary>
    /// Returns true when the message may be used. An empty message is accepted at once. The limit
    /// is 27 characters. Over the limit, it shows an error, cuts the input to 27 characters and
    /// returns false, so the player has to confirm again. Example: a 30-character message comes
    /// back as its first 27 characters. A font failure blocks only outside one-world builds. A
    /// word-filter failure always blocks.
    /// </summary>
    bool ConfirmRename(string text) // returns proper or not
    {
        if (text.Length <= 0) {
            return true;
        }

        int checkLen = 27;

        // ベトナムバグ用暫定処理
        if (Version.isVietnam() || Version.isIndonesia()) {
            checkLen = 27;
        }
        
        if (text.Length > checkLen)
        {
            Modal.ShowSimpleConfirm("text_pvpmsg_length_too_long", null);
            
            if (text.Length > checkLen)
            {
                Input_Message.text = Input_Message.text.Substring(0,checkLen);
            }
            
            return false;
        }
        
        if( !UIHelper.IsValidFont(text, Input_Message.label.font, "message")){
            if(!Version.isOneWorld()){
                Modal.ShowSimpleConfirm("text_include_unavailable_character", null);
                return false;
            }
        }
        
        if (!UIHelper.IsValidWord(text))
        {
            Modal.ShowSimpleConfirm("text_name_invalid_word", null);
            return false;
        }

        return true;
    }
    
    private void PostOnFacebook() {
        JsonCombatForce target = null;
        if (combatStatus != null) {
            // The second force is used as the target only when there are exactly two forces.
            if (combatStatus.forces != null && combatStatus.forces.Length == 2) {
                target = combatStatus.forces[1];
            }
        }

        // The button is disabled before the checks; the post itself needs both a target and the
        // player's own force.
        FacebookBtn.isEnabled = false;

        if (target != null && Mode.abs_me.force != null) {
            Dictionary<string, string> mapping = new Dictionary<string, string>();
            mapping.Add("name", Mode.abs_me.force.nickname);
            mapping.Add("target", target.name);
            StartCoroutine(FBHelper.CO_PostOnMyWall("winpvp", mapping));
        }
    }
        
    /// <summary>
    /// A logged-out player goes through the Facebook login first, and FBCallback posts only when
    /// the login returns no error.
    /// </summary>
    private void OnFacebook() {
        if (!FB.IsLoggedIn) {
            ExternalAPIModule.FacebookLogin(new FacebookDelegate(FBCallback));    
        } else {
            PostOnFacebook();
        }
    }
    
        
    private void FBCallback(FBResult result) {
        if (!string.IsNullOrEmpty(result.Error)) {
        } else {
            PostOnFacebook();
        }    
    }
}
