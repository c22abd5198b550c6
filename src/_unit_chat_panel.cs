using UnityEngine;

/// <summary>
/// Speech balloon over a unit, in the base (through UI.TooltipHelper.UnitChat) and in battle.
/// </summary>
public class _unit_chat_panel : UI.GameObjectTooltipBase
{
	public UILabel Label_Chat;

	/// <summary>
	/// When set, the balloon keeps its screen size as the camera zooms.
	/// </summary>
	[HideInInspector]
	public bool orthographicResize = false;

	public void SetLabel(string text)
	{
		Label_Chat.text = text;
	}

	void LateUpdate()
	{
		if (orthographicResize)
		{
			Util.ApplyCameraOrthographicScale(transform);
		}
	}
}
