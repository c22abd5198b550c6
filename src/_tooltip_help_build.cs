using UnityEngine;

/// <summary>
/// Help balloon over a neighbor's building that is being built, upgraded or producing; a click
/// sends the help that fits what the building is doing.
/// </summary>
public class _tooltip_help_build : UI.GameObjectTooltipBase
{
	private BuildingControl bc_;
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

	public void ResetBuildInfo(BuildingControl _bc)
	{
		Init();
		bc_ = _bc;
	}

	void LateUpdate()
	{
		// The balloon goes with its building.
		if (bc_ == null || !bc_.gameObject.activeInHierarchy || !bc_.enabled)
		{
			gameObject.SetActive(false);
			return;
		}
		Util.ApplyCameraOrthographicScale(transform, orgScale);
	}

	void OnClick()
	{
		if (bc_ == null)
		{
			return;
		}
		if (false == WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.ClickPopupTooltip))
		{
			return;
		}

		if (bc_.isConstructProgress)
		{
			bc_.Request_ConstructHelp();
		}
		else if (bc_.isUpgradeProgress)
		{
			bc_.Request_UpgradeHelp();
		}
		else
		{
			bc_.Request_ProductHelp();
		}
	}
}
