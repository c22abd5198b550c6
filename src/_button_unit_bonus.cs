/*
 * Medal slot button with three looks: an empty or promote placeholder, a medal from
 * Mode.meta.unitMedalTypes, or a pulsing new-selection marker. Each public setter funnels into the
 * private five-argument SetButton, which sets the sprites and hides any sprite left with an empty
 * name. Clicks are forwarded to the parent object as a ClickButton message carrying this button.
 */
using UnityEngine;

public class _button_unit_bonus : MonoBehaviour
{
    public UISlicedSprite Sprite_BG;
    public UISprite Sprite_IconBG;
    public UISprite Sprite_IconMain;
    public UILabel label;
    [HideInInspector]
    public string medalID;
    private Vector3 orgIconBGScale;
    private Vector3 orgIconMainScale;
    private bool mInit = false;
    private bool mIsNewSelect = false;

    private string EmptyButtonBG = "btn_list1_Disable";
    private string EmptyButtonIcon = "medal_empty";
    private string PromoteButtonBG = "btn_list1_Disable";
    private string PromoteButtonIcon = "medal_promote";

    public bool isNewSelect { get { return mIsNewSelect; } }

    /// <summary>
    /// Both an unset slot and the promote placeholder count as empty.
    /// </summary>
    public bool isEmpty { get { return string.IsNullOrEmpty(medalID) || medalID == "promote";  } }

    void Start()
    {
        Init();
    }

    private void Init()
    {
        if (mInit == false)
        {
            orgIconBGScale = Sprite_IconBG.transform.localScale;
            orgIconMainScale = Sprite_IconMain.transform.localScale;
            mInit = true;
        }
    }

    public void SetNewButton()
    {
        SetNewButton(false);
    }

    public void SetNewButton(bool isPromoteMedal)
    {
        Init();
        mIsNewSelect = true;
        string spriteNameNew = !isPromoteMedal ? "img_oper_event" : "icon_promote";
        // medalID becomes empty here, so isEmpty is true while isNewSelect marks the slot.
        SetButton(string.Empty, "btn_barrack_finish_Push", spriteNameNew, string.Empty, string.Empty);
        // The scale is reset before the tween because the tween starts from the current scale.
        // With a stored scale of (40,40,1), the icon pulses to (48,48,1.2) and back, 0.5 seconds
        // each way.
        Sprite_IconBG.transform.localScale = orgIconBGScale;
        UIHelper.SetActive(Sprite_IconMain.gameObject, false);

        Vector3 targetScale = orgIconBGScale * 1.2f;
        TweenScale tween = TweenScale.Begin(Sprite_IconBG.gameObject, 0.5f, targetScale);
        tween.method = UITweener.Method.EaseInOut;
        tween.style = UITweener.Style.PingPong;
    }

    public void SetUnableButton()
    {
        Init();

        string text = LangConf.GetText("text_upgrade_unable_unit_bonus");

        SetButton(string.Empty, "btn_barrackinfo_social_Normal", string.Empty, string.Empty, text);
    }

    public void SetButton(string _medalID)
    {
        SetButton(_medalID, true);
    }

    public void SetButton(string _medalID, bool showAbbr)
    {
        Init();
        mIsNewSelect = false;

        // SetNewButton may have left a ping-pong TweenScale on the icon background. It is removed
        // and the scale restored so a real medal does not keep pulsing.
        TweenScale tween = Sprite_IconBG.gameObject.GetComponent<TweenScale>();
        if (null != tween)
        {
            tween.enabled = false;
            Destroy(tween);
        }
        Sprite_IconBG.transform.localScale = orgIconBGScale;

        if (string.IsNullOrEmpty(_medalID))
        {
            SetButton(_medalID, EmptyButtonBG, EmptyButtonIcon, string.Empty, string.Empty);
        }
        else if (_medalID == "promote")
        {
            SetButton(_medalID, PromoteButtonBG, PromoteButtonIcon, string.Empty, string.Empty);
        }
        else
        {
            // Real medals take their background and main sprites from the medal type, and the
            // abbreviation appears only when showAbbr is true.
            JsonUnitMedalType jumt = Mode.meta.unitMedalTypes[_medalID];

            string spriteNameBtnBg = "btn_barrackinfo_social_Normal";  //Change Button BG to native Sprite BG Name
            SetButton(_medalID, spriteNameBtnBg, jumt.spriteBG, jumt.sprite, showAbbr ? jumt.abbr : string.Empty);
        }
    }

    private void SetButton(string _medalID, string bgName,  string iconNameBG, string iconNameMain, string labelText)
    {
        this.medalID = _medalID;
        Sprite_BG.spriteName = bgName;
        Sprite_IconBG.spriteName = iconNameBG;
        Sprite_IconMain.spriteName = iconNameMain;
        // A null label is skipped; the sprites are still set.
        if (label != null)
        {
            label.text = labelText;
        }        
        // Sprites with an empty name are hidden, then both are resized against the scales captured
        // in Init.
        UIHelper.SetActive(Sprite_IconBG.gameObject, !string.IsNullOrEmpty(iconNameBG));
        UIHelper.SetActive(Sprite_IconMain.gameObject, !string.IsNullOrEmpty(iconNameMain));
        Util.ResizeFixedSizeSprite(Sprite_IconBG, orgIconBGScale);
        Util.ResizeFixedSizeSprite(Sprite_IconMain, orgIconMainScale);
    }

    void OnClick()
    {
        if (transform.parent != null)
        {
            // DontRequireReceiver lets the button sit under a parent with no ClickButton handler
            // without raising an error.
            transform.parent.gameObject.SendMessage("ClickButton", this, SendMessageOptions.DontRequireReceiver);
        }
    }
}
