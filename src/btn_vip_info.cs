/*
 * Shows the player's current VIP tier, the next tier and the point progress toward it, by matching
 * the account's vip_point against the tier table in Mode.meta.vipInfos. Update fills the labels,
 * button sprites and progress bar, and Awake and Start also call it so the widgets are filled
 * before the first frame. When the widget sits inside a modal_vip_info dialog that has no level
 * yet, the current tier is passed to that dialog. Each click handler first closes the enclosing
 * cash-charge and VIP dialogs, then opens a new VIP info popup.
 */
using UnityEngine;

public class btn_vip_info : MonoBehaviour
{
    public UILabel current;
    public UILabel next;
    public UILabel desc;
    public UISlicedSprite bar;
    public UIImageButton currentButton;
    public UIImageButton nextButton;
    bool initialized = false;
    void Start()
    {
        Update();
    }
    void Awake()
    {
        Update();
    }
    void Update()
    {
        if (initialized)
            return;
        current.text = string.Empty;
        next.text = string.Empty;
        desc.text = string.Empty;
        JsonVipInfo jv = null;
        // nv starts as the vip1 entry, which is what a player with zero points sees as the next
        // tier.
        JsonVipInfo nv = Mode.meta.vipInfos["vip1"];
        if (0 < Mode.abs_me.account.vip_point)
        {
            // Keeps the last tier, in enumeration order, whose threshold the points reach; e.g.
            // thresholds 100, 500 and 1000 with 600 points leave jv at the 500 tier.
            foreach (JsonVipInfo vip in Mode.meta.vipInfos.Values)
            {
                if (vip.point <= Mode.abs_me.account.vip_point)
                    jv = vip;
            }
            // The next tier is looked up by the key vip plus level+1; when the level is at or
            // above the tier count, nv becomes null and the VIP MAX branch below is taken.
            if (jv == null)
                nv = Mode.meta.vipInfos["vip1"];
            else if (jv.level < Mode.meta.vipInfos.Count)
                nv = Mode.meta.vipInfos["vip" + (jv.level + 1)];
            else
                nv = null;
        }
        if (jv == null)
        {
            current.text = "NO VIP";
            SetButtonImage(currentButton, "vip0");
        }
        else
        {
            current.text = "VIP " + jv.level;
            SetButtonImage(currentButton, "vip" + jv.level);
        }
        if (nv == null)
        {
            next.text = "VIP MAX";
            desc.text = string.Empty + Mode.abs_me.account.vip_point;
            SetButtonImage(nextButton, "vip7");
        }
        else
        {
            next.text = "VIP " + nv.level;
            desc.text = Mode.abs_me.account.vip_point + " / " + nv.point;
            SetButtonImage(nextButton, "vip" + nv.level);
        }
		
		// Sets the level only when the dialog has none, so a level already chosen by a click
		// handler is kept.
		modal_vip_info vipDlg = gameObject.GetComponentInParent<modal_vip_info>();
		if(null != vipDlg)
		{
			if(string.IsNullOrEmpty(vipDlg.Level))
			{
				if(jv != null)
				{
					vipDlg.SetLevel(string.Empty + jv.level);
				}
			}
		}
        if (nv != null)
        {
            Vector3 scale = bar.transform.localScale;
            // The bar is 320 units wide at full progress; e.g. 250 of 500 points gives x = 160.
            // Multiplying by 1.0f makes the division floating point.
            scale.x = 320 * (1.0f * Mode.abs_me.account.vip_point / nv.point);
            bar.transform.localScale = scale;
        }

    }

    /// <summary>
    /// Closes the cash-charge anchor through its Close method and destroys the VIP dialog's
    /// GameObject, so the popup opened next replaces them.
    /// </summary>
    void CloseCashDlg()
    {
        _modal_cash_charge_Anchor modalCasDlg = gameObject.GetComponentInParent<_modal_cash_charge_Anchor>();
        if(null != modalCasDlg)
        {
            modalCasDlg.Close();
        }

        modal_vip_info modalVipDlg = gameObject.GetComponentInParent<modal_vip_info>();
        if (null != modalVipDlg)
        {
            NGUITools.Destroy(modalVipDlg.gameObject);   
        }
       

    }

    void OnVipInfo()
    {
        CloseCashDlg();
        Helper.View.PopupVipInfo();
    }
    void OnCurrentVipInfo()
    {
        CloseCashDlg();

        GameObject go = Helper.View.PopupVipInfo();
        modal_vip_info vipDlg = go.GetComponent<modal_vip_info>();
        if( vipDlg )
        {
            vipDlg.SetLevel(string.Empty + int.Parse(Util_ServerValue.vip_level) );
        }        
    }
    void OnNextVipInfo()
    {
        CloseCashDlg();

		GameObject go = Helper.View.PopupVipInfo();
        modal_vip_info vipDlg = go.GetComponent<modal_vip_info>();
		if( vipDlg )
		{
            // Level 7 is the ceiling here: below it the next level is preselected, and at or above
            // it the current level is shown again.
            if (int.Parse(Util_ServerValue.vip_level) < 7)
            {
                vipDlg.SetLevel(string.Empty + (int.Parse(Util_ServerValue.vip_level) + 1));
            }
            else
            {
			    vipDlg.SetLevel(string.Empty + int.Parse(Util_ServerValue.vip_level) );
            }
		}
    }

    /// <summary>
    /// Assigns one sprite to all four states, so the button looks the same whether idle, hovered,
    /// pressed or disabled.
    /// </summary>
    public void SetButtonImage(UIImageButton button, string spritename)
    {
        button.normalSprite = spritename;
        button.hoverSprite = spritename;
        button.pressedSprite = spritename;
        button.disabledSprite = spritename;
    }
}
