/*
 * One slot in the revenge list, shown in one of three states: filled with a name, empty, or locked
 * behind an unlock price. Filled and empty share the normal panel and differ in which info panel
 * shows and whether the OK and remove buttons are enabled, while the locked state hides the normal
 * panel.
 */
using UnityEngine;



public class revenge_column : MonoBehaviour
{
	public UILabel			Label_Name;
	public UILabel			Label_Level;
	public UILabel			Label_FameLevel;
	public UILocalize		Local_ButtonOK;

	public GameObject		Panel_Normal;
	public GameObject		Panel_Locked;

	public GameObject		Panel_UserInfo;
	public GameObject		Panel_EmptyInfo;

	public GameObject		Button_OK;
	public GameObject		Button_Remove;

	public UISprite			Sprite_UnlockCost;
	public UILabel			Label_UnlockCost;

	/// <summary>
	/// Price last passed to SetColumnLocked, read by OnUnlock.
	/// </summary>
	int						unlockCost;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void	SetColumn(string _name)
	{
		UIHelper.SetActive(Panel_Normal		, true);
		UIHelper.SetActive(Panel_Locked		, false);

		innerSetColumnEmpty(false);

		Label_Name.text		= _name;
	}

	public void	SetColumnEmpty()
	{
		UIHelper.SetActive(Panel_Normal		, true);
		UIHelper.SetActive(Panel_Locked		, false);

		innerSetColumnEmpty(true);
	}

	/// <summary>
	/// Empty hides the user info, shows the placeholder panel and disables both buttons; not empty
	/// does the reverse.
	/// </summary>
	void		innerSetColumnEmpty(bool empty)
	{
		UIHelper.SetActive(Panel_UserInfo	, !empty);
		UIHelper.SetActive(Panel_EmptyInfo	, empty);

		UIHelper.EnableButton(Button_OK		, !empty);
		UIHelper.EnableButton(Button_Remove	, !empty);
	}

	public void SetColumnLocked(CostValue cost, int value)
	{
		UIHelper.SetActive(Panel_Normal		, false);
		UIHelper.SetActive(Panel_Locked		, true);

		// The scale is read before the sprite name changes and is passed to the resize.
		Vector3	originalScale	= Sprite_UnlockCost.transform.localScale;
		Sprite_UnlockCost.spriteName			= UI.TooltipUtil.GetCostIcon(cost);
		Util.ResizeFixedSizeSprite(Sprite_UnlockCost, originalScale);
		Label_UnlockCost.text	= value.ToString();
		unlockCost				= value;
	}

	void		OnDelete()
	{
		string name = "111";
		string content = string.Format(LangConf.GetText("RevengeDeleteAsk"), name);
		// Request_Delete runs only from the confirm delegate.
		Helper.View.Modal.ShowSimpleAsk(content, null, null, delegate
		{
			Request_Delete();
		}, null);
	}

	void		OnRevenge()
	{
		string name = "111";
		string stage = "1123";
		PVPHelper.AskRevenge(name, stage);
	}

	/// <summary>
	/// The unlock price comes from the cost shown in SetColumnLocked.
	/// </summary>
	void		OnUnlock()
	{
		string title	= LangConf.GetText("RevengeColumnUnlockProduct");
		Helper.View.Modal.ShowCoinBuyAsk(title, unlockCost, delegate
		{
			Request_Unlock();
		},
		null);
	}

	void		Request_Delete()
	{
	}

	void		Request_Unlock()
	{

	}
}
