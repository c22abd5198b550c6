using UnityEngine;

/// <summary>
/// Balloon over the player's building when its product is done: what was made. A click takes it.
/// </summary>
public class _tooltip_build_complete : UI.GameObjectTooltipBase
{
	public UI.MixedSprite Sprite;
	public UILabel Label_Name;

	/// <summary>
	/// Name of the finished product, for the gather balloon shown when it is taken.
	/// </summary>
	[HideInInspector]
	public string itemName = string.Empty;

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

	public void SetBuilding(BuildingControl _bc)
	{
		Init();
		bc_ = _bc;

		BuildType prodType = _bc.buildStat != null ? _bc.buildStat.prodType_ : null;
		_tooltip_build_progress.SetBuildTypeIcon(Sprite, prodType);
		itemName = (prodType != null) ? prodType.name : string.Empty;
		if (Label_Name != null)
		{
			Label_Name.text = itemName;
		}
	}

	void LateUpdate()
	{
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
		bc_.SendComplete();
	}
}
