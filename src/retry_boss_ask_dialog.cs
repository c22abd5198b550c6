/*
 * Shows a confirm dialog for retrying a boss combat, priced by the combat's last result, and sends
 * one retry request when confirmed. SetCombatID must run first to fill in the combat ID and price
 * that OnOK checks, and both network callbacks close the dialog.
 */
using UnityEngine;

public class retry_boss_ask_dialog : MonoBehaviour
{
	public UILabel			Label_Text;
	public UILabel			Label_Cost;
	public UISprite			Sprite_CostIcon;
	public WCPopupHelp		PopupHelp_Cost;

	private string			mCombatID;
	private CostValue		mCostValue;
	private int				mCost;
	/// <summary>
	/// Set once a request is sent, so further OnOK presses send nothing more.
	/// </summary>
	private bool requested;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void		CloseDialog()
	{
		Destroy(gameObject);
	}
	
	void		OnOK()
	{
		if (!requested && !string.IsNullOrEmpty(mCombatID))
		{
			// The funds check runs before requested is set, so a refused attempt can be tried
			// again.
			if (!UI.TooltipUtil.HasEnoughCost(mCostValue, mCost))
			{
				Helper.View.Modal.ShowSimpleConfirm("text_combat_not_enough_retry_cost", null);
				return;
			}

			requested				= true;

			Helper.Net.RequestRetryCombat(mCombatID, OnRequestOK, OnRequestCancel);
		}
	}
	
	void		OnRequestOK()
	{
		CloseDialog();
	}
	
	void		OnRequestCancel()
	{
		CloseDialog();
	}

	public void	SetCombatID(string bossCombatID)
	{
		mCostValue				= CostValue.NONE;
		mCost					= 0;

		JsonCombat				combat;
		if (Mode.abs_me.combats.TryGetValue(bossCombatID, out combat))
		{
			mCombatID			= bossCombatID;

			JsonCombatType		cType	= Mode.meta.combatTypes[bossCombatID];


			Label_Text.text		= LangConf.GetText("text_ask_retry_boss_combat");

			// True when the boss's configured difficulty matches the difficulty of the last
			// attempt; it is passed to the server price lookups.
			bool		isSameMode	= (cType.difficulty == combat.last_difficulty);
			bool		isWin		= (combat.last_status == "win");
			int			cash;
			int			coin;
			// A won last attempt is priced in cash, a lost one in coin.
			if (isWin)
			{
				cash				= Util_ServerValue.GetCashBossWinReplay(isSameMode);
				mCostValue			= CostValue.Cash;
				mCost				= cash;
				PopupHelp_Cost.langHelpPrefix = "cash";
			}
			else
			{
				coin				= Util_ServerValue.GetCoinBossLoseReplay(isSameMode);
				mCostValue			= CostValue.Coin;
				mCost				= coin;
				PopupHelp_Cost.langHelpPrefix = "coin";
			}

			// The scale is read before the sprite name changes and is passed to the resize.
			Vector3				originalScale		= Sprite_CostIcon.transform.localScale;
			Sprite_CostIcon.spriteName				= UI.TooltipUtil.GetCostIcon(mCostValue);
			Util.ResizeFixedSizeSprite(Sprite_CostIcon, originalScale);
			Label_Cost.text		= mCost.ToString();
		}
	}
}
