using System.Collections.Generic;

/// <summary>
/// The buy button of a dialog column: its starting look and the cost shown on it.
/// </summary>
public static class ProductHelper
{
	/// <summary>
	/// A new column starts with no lock and a normal button without a cost.
	/// </summary>
	public static void ResetButton(_dialog_column _col)
	{
		_col.Lock.SetActive(false);
		UIHelper.SetActive(_col.Researched, false);
		_col.SetNormalButton();
	}

	/// <summary>
	/// Shows the first two costs that are set, in the order cash, coin, supply, fuel, energy,
	/// items; a cost with none of them leaves the button as it is.
	/// </summary>
	public static void SetButtonCost(_dialog_column _col, JsonBuildCost cost)
	{
		if (cost == null)
			return;

		var items = new List<_dialog_column.CostItem>();
		AddCost(items, CostValue.Cash, cost.cash);
		AddCost(items, CostValue.Coin, cost.coin);
		AddCost(items, CostValue.Supply, cost.supply);
		AddCost(items, CostValue.Fuel, cost.fuel);
		AddCost(items, CostValue.Energy, cost.energy);
		if (cost.items != null)
		{
			foreach (JsonGenericItem gi in cost.items)
			{
				JsonGameItemType git;
				string icon = Mode.meta.gameItemTypes.TryGetValue(gi.id, out git) ? git.sprite : UI.TooltipUtil.GetCostIcon(CostValue.Item);
				items.Add(new _dialog_column.CostItem(icon, gi.count.ToString()));
			}
		}
		_col.SetCostItems(items.ToArray());
	}

	public static void SetButtonCost(_dialog_column _col, CostValue cv, int value)
	{
		_col.SetCostIcon(UI.TooltipUtil.GetCostIcon(cv), value.ToString(), string.Empty, string.Empty);
	}

	static void AddCost(List<_dialog_column.CostItem> items, CostValue cv, int value)
	{
		if (value > 0)
			items.Add(new _dialog_column.CostItem(UI.TooltipUtil.GetCostIcon(cv), value.ToString()));
	}
}
