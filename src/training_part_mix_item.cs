/*
 * Shows one required part in the mix dialog. The dialog sets itemType and calls Refresh, which
 * shows the part's sprite and a short label. If the part is owned, it shows the count on one
 * background; otherwise it hides the count panel and uses another background.
 */
using UnityEngine;

public class training_part_mix_item : MonoBehaviour {
	public UISprite bgSprite;
	public UISprite itemSprite;
	public UILabel label;
	public UILabel possessCount;
	public GameObject possessPanel;
	
	[HideInInspector]
	public JsonGameItemType itemType;
	
	void Start () {
	}
	
	void Update () {
	}
	
	/// <summary>
	/// Training ids ending in 1 to 10 for the infantry, artillery and armor kinds map to NO.01 to
	/// NO.10; for example, "training-armor-3" gives "NO.03". Any other id falls back to the type's
	/// name.
	/// </summary>
	public static string GetItemName(JsonGameItemType itemType)
	{
		
		switch (itemType.id)
		{
		case "training-infantry-1":
		case "training-artillery-1":
		case "training-armor-1":	return "NO.01";
			
		case "training-infantry-2":
		case "training-artillery-2":
		case "training-armor-2":	return "NO.02";
			
		case "training-infantry-3":
		case "training-artillery-3":
		case "training-armor-3":	return "NO.03";
			
		case "training-infantry-4":
		case "training-artillery-4":
		case "training-armor-4":	return "NO.04";
			
		case "training-infantry-5":
		case "training-artillery-5":
		case "training-armor-5":	return "NO.05";
			
		case "training-infantry-6":
		case "training-artillery-6":
		case "training-armor-6":	return "NO.06";
			
		case "training-infantry-7":
		case "training-artillery-7":
		case "training-armor-7":	return "NO.07";
			
		case "training-infantry-8":
		case "training-artillery-8":
		case "training-armor-8":	return "NO.08";
			
		case "training-infantry-9":
		case "training-artillery-9":
		case "training-armor-9":	return "NO.09";
			
		case "training-infantry-10":
		case "training-artillery-10":
		case "training-armor-10":	return "NO.10";
		}
		
		return itemType.name;
	}
	
	public void Refresh() {
		itemSprite.spriteName = itemType.sprite;
		label.text = GetItemName(itemType);
				
		bool isHaveInInven = Util.HasItemInInventory(itemType.id);
		if (isHaveInInven == true) {
			UIHelper.SetActive( possessPanel, true );
			bgSprite.spriteName = "btn_barrackinfo_social_Normal";
			possessCount.text = Util.GetItemCountInInventory(itemType.id).ToString();
		}
		else {
			UIHelper.SetActive( possessPanel, false );
			bgSprite.spriteName = "btn_barrack_cancel_Normal";
		}
	}
}
