/*
 * Click handlers for gift products on a friend screen. One opens a product tooltip filled with the
 * product type and fame level. The other shows the column's tooltip when its button is inactive;
 * otherwise it closes tooltips and opens a single gift-to-friends dialog that carries the chosen
 * product type.
 */
using System.Collections;
using UI;
using UnityEngine;

namespace UI {

public class _TooltipGiftProduct : ClickTooltipHandler<FriendHandler>
{
	public JsonProductType	productType;
	public int				fame_level;
	
	protected override IEnumerator OnClickTarget()
	{			
		_tooltip_hq_info tooltip = Owner.AddProductTooltip(gameObject);
		if(productType != null)
		{
			tooltip.UpdateGiftProduct(productType, fame_level);
		}
			
		yield return null;
	}
}

//============================================================
public class _GiftProduct : ClickHandler<FriendHandler>
{
    public JsonProductType mProductType;
    public _dialog_column column;
	
	protected override IEnumerator OnClickTarget()
    {
        if (!column.buttonActive)
        {
            column.ClickTooltip();
        }
        else
        {
            Owner.CloseTooltip();
            // If a dialog with that tag is already active, the handler stops here so that repeated
            // clicks do not open a second gift dialog.
            if (ObjectTag.IsActive( ObjectType.Dialog, "GiftFriendsDialog") == true)
                yield break;
            yield return null;

            GameObject goDialog = WarcloudApp.Main.Script.AddPrefab( WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.GiftFriendsPrefab, "GiftFriendsDialog" );
    		
            _dialog_giftfriends_Anchor anchor = goDialog.GetComponent<_dialog_giftfriends_Anchor>();
            anchor.mProductType = mProductType;

            // The owner keeps the new dialog object as its gift menu.
            Owner.mGiftMenu = goDialog;
        }
    }
}
}
