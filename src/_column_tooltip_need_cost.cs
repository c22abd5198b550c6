using UnityEngine;
using System.Collections;

public class _NeedCostBuyClick : UI.ClickHandler<_column_tooltip_need_cost>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.OnBuy();
		yield return null;
	}
}

/// <summary>
/// One cost row: icon, amount, a mark when the player lacks it and, when the row has one, a buy
/// button that opens the shop while the cost is short.
/// </summary>
public class _column_tooltip_need_cost : MonoBehaviour
{
	public UISprite Sprite_Icon;
	public UILabel Label_Number;
	public GameObject Panel_UnableMark;
	public GameObject Button_Buy;
	public GameObject Panel_MaxCostLimit;

	/// <summary>
	/// With this off a cost above the force's storage is not flagged, even when SetColumn asks.
	/// </summary>
	[HideInInspector]
	public bool showMaxCostLimit = true;

	/// <summary>
	/// Shop category that the buy button opens.
	/// </summary>
	[HideInInspector]
	public int gotoBuyCategory = 0;

	private Vector3 orgIconScale;
	private bool mInit = false;

	void Start()
	{
		Init();
	}

	private void Init()
	{
		if (mInit == false)
		{
			mInit = true;
			orgIconScale = Sprite_Icon.transform.localScale;
			if (Button_Buy != null)
			{
				UI.ClickHandler<_column_tooltip_need_cost>.AttachScript<_NeedCostBuyClick>(Button_Buy, this);
			}
		}
	}

	public void SetColumn(CostValue costValue, string iconName, string itemName, bool unableMark)
	{
		SetColumn(costValue, iconName, itemName, unableMark, false);
	}

	public void SetColumn(CostValue costValue, string iconName, int number, bool unableMark, bool checkMaxCost)
	{
		SetColumn(costValue, iconName, number.ToString(), unableMark, checkMaxCost);
	}

	/// <summary>
	/// With checkMaxCost set, a supply, fuel or energy cost above what the force can hold is
	/// flagged, since it can never be paid.
	/// </summary>
	public void SetColumn(CostValue costValue, string iconName, string itemName, bool unableMark, bool checkMaxCost)
	{
		Init();

		Sprite_Icon.spriteName = iconName;
		Util.ResizeFixedSizeSprite(Sprite_Icon, orgIconScale);
		Label_Number.text = itemName;

		UIHelper.SetActive(Panel_UnableMark, unableMark);
		if (Button_Buy != null)
		{
			UIHelper.SetActive(Button_Buy, unableMark);
		}

		if (Panel_MaxCostLimit != null)
		{
			bool overMax = false;
			int cost;
			if (checkMaxCost && showMaxCostLimit && int.TryParse(itemName, out cost))
			{
				JsonForce force = Mode.abs_me.force;
				if (costValue == CostValue.Supply)
				{
					overMax = cost > force.supply_max;
				}
				else if (costValue == CostValue.Fuel)
				{
					overMax = cost > force.fuel_max;
				}
				else if (costValue == CostValue.Energy)
				{
					overMax = cost > force.energy.max;
				}
			}
			UIHelper.SetActive(Panel_MaxCostLimit, overMax);
		}
	}

	public void AddPopupHelp(string helpPrefix)
	{
		Init();

		WCPopupHelp help = Sprite_Icon.gameObject.GetComponent<WCPopupHelp>();
		if (help == null)
		{
			help = Sprite_Icon.gameObject.AddComponent<WCPopupHelp>();
		}
		help.langHelpPrefix = helpPrefix;
		help.Sprite_Icon = Sprite_Icon;
	}

	public void OnBuy()
	{
		Util.PopupShopDialog(gotoBuyCategory);
	}
}
