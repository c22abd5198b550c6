using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Command bar for the selected building or unit. UI.TooltipHelper.CommonTooltip builds its
/// buttons once and chooses which to show; a click sends the button's message to the owner set by
/// SetOwner. Tagged "commonTooltip" once its buttons are built.
/// </summary>
public class _tooltip_common_anchor : UI.GameObjectTooltipBase
{
	/// <summary>
	/// The shared panel of UI.TooltipHelper.StaticBase, null until it is first shown.
	/// </summary>
	public static _tooltip_common_anchor Tooltip { get { return UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Tooltip; } }

	public static void Hide()
	{
		UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Hide();
	}

	public GameObject Button_Prefab;
	public UIGrid buttonGrid;
	public UILabel targetName;

	public UILabel supplyLabel;
	public UILabel fuelLabel;
	public UILabel leadershipLabel;
	public UILabel energyLabel;

	/// <summary>
	/// The building or unit that receives the button messages.
	/// </summary>
	[HideInInspector]
	public GameObject mOwner;

	/// <summary>
	/// The main menu, hidden while the tooltip shows, comes back when it hides only if this is set.
	/// </summary>
	[HideInInspector]
	public bool popupMainMenuWhenDisable = true;

	private List<UIButtonMessage> buttonMessages = new List<UIButtonMessage>();

	/// <summary>
	/// Empty icon or label keeps the prefab's own.
	/// </summary>
	public GameObject AddButton(string _name, string _message)
	{
		return AddButton(_name, _message, string.Empty, string.Empty);
	}

	public GameObject AddButton(string _name, string _message, string _icon)
	{
		return AddButton(_name, _message, _icon, string.Empty);
	}

	public GameObject AddButton(string _name, string _message, string _icon, string _label)
	{
		if (buttonMessages.Count == 0)
		{
			ObjectTag.Tagging(gameObject, ObjectType.Dialog, "commonTooltip");
		}

		GameObject go = NGUITools.AddChild(buttonGrid.gameObject, Button_Prefab);
		// The grid keeps the order the buttons were added in.
		go.name = string.Format("{0:D2}_{1}", buttonMessages.Count, _name);

		UIButtonMessage msg = go.AddComponent<UIButtonMessage>();
		msg.target = mOwner;
		msg.functionName = _message;
		msg.trigger = UIButtonMessage.Trigger.OnClick;
		buttonMessages.Add(msg);

		_button_common_tooltip script = go.GetComponentsInChildren<_button_common_tooltip>(true)[0];
		if (!string.IsNullOrEmpty(_icon))
		{
			script.SetIcon(_icon);
		}
		if (!string.IsNullOrEmpty(_label))
		{
			script.label.text = _label;
		}
		return go;
	}

	/// <summary>
	/// Called on every show; the main menu steps aside while the tooltip is up.
	/// </summary>
	public void SetOwner(GameObject _owner)
	{
		mOwner = _owner;
		if (WarcloudApp.BC != null && WarcloudApp.BC.UI != null && (bool)WarcloudApp.BC.UI.Menu)
		{
			UIHelper.SetActive(WarcloudApp.BC.UI.Menu, false);
		}
		foreach (UIButtonMessage msg in buttonMessages)
		{
			if (msg != null)
			{
				msg.target = _owner;
			}
		}
	}

	public void Reposition()
	{
		buttonGrid.repositionNow = true;
		buttonGrid.Reposition();
	}

	/// <summary>
	/// Only the amounts above zero are shown.
	/// </summary>
	public void ShowCost(int supply, int fuel, int leadership, int energy)
	{
		SetCost(supplyLabel, supply);
		SetCost(fuelLabel, fuel);
		SetCost(leadershipLabel, leadership);
		SetCost(energyLabel, energy);
	}

	public void HideAllCost()
	{
		SetCost(supplyLabel, 0);
		SetCost(fuelLabel, 0);
		SetCost(leadershipLabel, 0);
		SetCost(energyLabel, 0);
	}

	void SetCost(UILabel label, int amount)
	{
		if (label == null)
		{
			return;
		}
		UIHelper.SetActive(label.gameObject, amount > 0);
		label.text = "+" + amount;
	}

	/// <summary>
	/// The tooltip steps aside while the dialog opened from it is up.
	/// </summary>
	public void SlideDownBy(GameObject go)
	{
		WCSlideWindow.SlideDown(gameObject, go);
	}

	/// <summary>
	/// Sent through the "commonTooltip" tag when the owner's state changed.
	/// </summary>
	void Refresh()
	{
		UI.TooltipHelper.CommonTooltip.Refresh();
	}

	/// <summary>
	/// Sent through the "commonTooltip" tag when UIState allows or blocks tooltip clicks.
	/// </summary>
	void EnableButtons(bool enable)
	{
		foreach (UIButtonMessage msg in buttonMessages)
		{
			if (msg != null)
			{
				msg.enabled = enable;
			}
		}
	}

	void OnDisable()
	{
		if (popupMainMenuWhenDisable && WarcloudApp.BC != null && WarcloudApp.BC.UI != null && (bool)WarcloudApp.BC.UI.Menu)
		{
			UIHelper.SetActive(WarcloudApp.BC.UI.Menu, true);
		}
	}
}
