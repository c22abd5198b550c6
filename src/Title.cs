/*
 * Wires up the bottom-left HUD. _bottom_left_Anchor attaches click handlers to the friends and
 * requests buttons, and each handler waits one frame before calling back into its Owner to open a
 * dialog. In Update, unless interval.Pass is true, the anchor counts pending app requests that are
 * not corps invites. It shows the request button with that count only while Mode.AtHome is true
 * and the count is above zero. The flag button class uses the same set-once init guard and swaps
 * sprites for enable state, clear state, grade and force icon.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook;

using UnityEngine;


public class _OpenFriendsDialog : UI.ClickHandler<_bottom_left_Anchor>
{
    protected override IEnumerator OnClickTarget()
    {
        yield return null;
        Owner.OpenFriendsDialog();
    }
}

public class _OpenRequestsDialog : UI.ClickHandler<_bottom_left_Anchor>
{
    protected override IEnumerator OnClickTarget()
    {
        yield return null;
        Owner.OpenRequestsDialog();
    }
}

public class _bottom_left_Anchor : UI.ScriptBase
{
    public GameObject Friend_Button;
    public UI.LabelButton Request_Button;
    
    /// <summary>
    /// Checked at the top of Update; while its Pass is true, the request count is not recomputed
    /// that frame.
    /// </summary>
    IntervalChecker interval = new IntervalChecker(1f);

    private Vector3 orgRequestButtonPos;
    private bool mInit = false;

    private void Start()
    {
        Init();
    }

    /// <summary>
    /// Guarded by mInit so the handlers are attached only once. The button's position must be read
    /// before HideRequestButton moves it, because Update restores the button to that saved
    /// position.
    /// </summary>
    private void Init()
    {
        if(mInit == false)
        {
            mInit = true;
            UI.ClickHandler<_bottom_left_Anchor>.AttachScript<_OpenFriendsDialog>(Friend_Button, this);
            UI.ClickHandler<_bottom_left_Anchor>.AttachScript<_OpenRequestsDialog>(Request_Button.mButton, this);
            orgRequestButtonPos = Request_Button.mButton.transform.localPosition;
            HideRequestButton();
        }
    }

    private void HideRequestButton()
    {
        // Moves the button off-screen by the screen size instead of deactivating it, so Update can
        // show it again just by restoring orgRequestButtonPos.
        Request_Button.mButton.transform.localPosition = new Vector3(-Screen.width, -Screen.height, 0);
    }

    void Update()
    {
        if (interval.Pass)
        {
            return;
        }

        // Corps join invites are left out: with three requests of which one is "join-corps", the
        // label shows "2".
        int requestCount = 0;
        foreach (JsonAppRequest req in Mode.abs_me.apprequests.Values)
        {
            if (req.category != "join-corps")
            {
                ++requestCount;
            }
        }

        // Away from home the button stays hidden even when requests are pending.
        if (Mode.AtHome && requestCount > 0)
        {
            Request_Button.mButton.transform.localPosition = orgRequestButtonPos;
            Request_Button.mLabel.text = string.Empty + requestCount;
        }
        else
        {
            HideRequestButton();
        }
    }

    public GameObject OpenFriendsDialog()
    {
        GameObject panel = AddPrefab(WarcloudApp.UICam.mainObject,
                                     WarcloudApp.BC.UI.CommonBuildDialog_Prefab,
                                     "FriendsDialog");
        panel.transform.localScale = new Vector3(1, 1, 1);

        // Hook Event.
        _dialog_build_dialog_Anchor anchor = panel.GetComponent<_dialog_build_dialog_Anchor>();
        anchor.HideTargets = new GameObject[] { gameObject, WarcloudApp.BC.UI.BottomLeft, WarcloudApp.BC.UI.Menu };

        // Contents Attach
        UI.FriendHandler content = panel.AddComponent<UI.FriendHandler>();
        content.Owner = anchor;
        content.SetState(UI.FriendHandler.State.Normal);
        anchor.SetDialogName(LangConf.GetText("text_friend_list"));
        anchor.ShowHelpIcon("friends");

        // The panel is tagged as the friends dialog, the selection under this object is cleared
        // and the UI state switches to the common building popup, all before the panel is
        // returned.
        ObjectTag.Tagging(panel, ObjectType.Dialog, "friends");
        Util.DeselectAll(gameObject);
        WarcloudApp.Main.Script.uiState.SetState(UIState.State.Popup_CommonBuildingMenu);
        
        return panel;
    }

    public void OpenRequestsDialog()
    {
        // Only one requests dialog exists at a time: while WarcloudApp.BC.UI.Requests still
        // references an instance, clicks do nothing.
        if (null != WarcloudApp.BC.UI.Requests)
        {
            return;
        }
        
        Util.DeselectAll(gameObject);

        WarcloudApp.BC.UI.Requests = WarcloudApp.Main.Script.AddPrefab(
                                    WarcloudApp.UICam.mainObject,
                                    WarcloudApp.BC.UI.RequestsPrefab, 
                                    "RequestsDialog");

        _dialog_requests_Anchor anchor = WarcloudApp.BC.UI.Requests.GetComponent<_dialog_requests_Anchor>();
        anchor.isCorpsMode = false;
    }
}

public class _button_combat_group_flag : MonoBehaviour
{
    public UISprite wave;
    public UISprite Sprite_ClearGrade;
    public UISprite Sprite_ForceIcon;

    public GameObject imgNew;
    public GameObject button;
    public UISprite sprButton;

    private bool mInit = false;

	// Use this for initialization
	void Start () {
        Init();
	}

    /// <summary>
    /// Being public, this can run before Start, and the mInit guard stops Start from repeating it;
    /// the new marker and force icon start hidden.
    /// </summary>
    public void Init()
    {
        if(mInit == false)
        {
            mInit= true;
            ShowNew(false);
            UIHelper.SetActive(Sprite_ForceIcon.gameObject, false);
        }
    }

    public void SetEnable(bool enable)
    {
        if (enable)
        {
            sprButton.color = Color.white;
            button.SetActive(true);
        }
        else
        {
            // Disabling removes any TweenColor on the sprite before graying it, so a running
            // colour tween cannot overwrite the gray.
            Destroy(sprButton.GetComponent<TweenColor>());
            sprButton.color = Color.gray;
            button.SetActive(false);
        }
    }

    public void SetGroupClear(bool isClear)
    {
        string spriteName;
        // A cleared group shows allies for a "us" player and germany for others, and an uncleared
        // group is the reverse. For example, a non-"us" player with isClear false gets the allies
        // flag.
        if( (Mode.nationality == "us" && isClear) ||
            (Mode.nationality != "us" && !isClear) )
        {
            spriteName = "img_oper_flag_allies";
        }
        else
        {
            spriteName = "img_oper_flag_germany";
        }

        sprButton.spriteName = spriteName;
    }

    public void ShowNew(bool show)
    {
        NGUITools.SetActive(imgNew, show);
    }

    public void ShowWave(bool show)
    {
        NGUITools.SetActive(wave.gameObject, show);
    }

    public void ShowClearGrade(int grade)
    {
        if (grade > 0)
        {
            UIHelper.SetActive(Sprite_ClearGrade.gameObject, true);
            // Grades above 5 are clamped, so 7 gives "img_oper_grade_5"; zero or negative grades
            // hide the sprite.
            string spriteName = "img_oper_grade_" + Mathf.Clamp(grade, 1, 5);
            Sprite_ClearGrade.spriteName = spriteName;
            Sprite_ClearGrade.MakePixelPerfect();
        }
        else
        {
            UIHelper.SetActive(Sprite_ClearGrade.gameObject, false);
        }
    }
    public void ShowForceIcon(bool show, bool elite = false)
    {
        UIHelper.SetActive(Sprite_ForceIcon.gameObject, show);
        if (elite)
        {
            Sprite_ForceIcon.spriteName = "elite_clear_icon";
            Sprite_ForceIcon.transform.localScale = new Vector3(55, 33, 0);
            
        }
        else
        {
            Sprite_ForceIcon.spriteName = "icon_unit_revive";
            Sprite_ForceIcon.transform.localScale = new Vector3(28, 33, 0);
        }
        
    }

	// Update is called once per frame
	void Update () {
	
	}

   
}
