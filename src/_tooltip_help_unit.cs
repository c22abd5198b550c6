/*
 * Tracks the unit given to ResetUnitInfo: each frame it hides the balloon once that unit is gone,
 * inactive or disabled, and otherwise rescales it to the camera zoom from the scale saved on the
 * first Init.
 */
using UnityEngine;

/// <summary>
/// Help balloon over a neighbor's unit; a click sends help to it.
/// </summary>
public class _tooltip_help_unit : UI.GameObjectTooltipBase
{
	private UnitControl uc_;
	private Vector3 orgScale;
	private bool mInit;

	void Start()
	{
		Init();
	}

	public void Init()
	{
		if (!mInit)
		{
			mInit = true;
			orgScale = transform.localScale;
		}
	}

	public void ResetUnitInfo(UnitControl _uc)
	{
		Init();
		uc_ = _uc;
	}

	void LateUpdate()
	{
		if (uc_ == null || !uc_.gameObject.activeInHierarchy || !uc_.enabled)
		{
			gameObject.SetActive(false);
			return;
		}
		Util.ApplyCameraOrthographicScale(transform, orgScale);
	}

	void OnClick()
	{
		if (uc_ == null)
		{
			return;
		}
		// Clicks do nothing while the UI state turns off popup tooltip clicks.
		if (false == WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.ClickPopupTooltip))
		{
			return;
		}
		uc_.Request_HelpUnit();
	}
}
