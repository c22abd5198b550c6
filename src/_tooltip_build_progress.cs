using UnityEngine;

/// <summary>
/// Balloon over the player's building while it produces or researches: what it makes, how far it
/// is and the time left. A click offers to finish it at once for cash.
/// </summary>
public class _tooltip_build_progress : UI.GameObjectTooltipBase
{
	public UI.MixedSprite Sprite_Icon;
	public UISlider Slider_Progress;
	public UILabel Label_Time;

	private BuildingControl bc_;
	private BuildType prodType_;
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

	/// <summary>
	/// The icon is set again only when the product changed.
	/// </summary>
	public void SetBuilding(BuildingControl _bc)
	{
		Init();
		bc_ = _bc;

		BuildType prodType = _bc.buildStat.prodType_;
		if (prodType != prodType_)
		{
			prodType_ = prodType;
			SetBuildTypeIcon(Sprite_Icon, prodType);
		}
	}

	/// <summary>
	/// Units show their unit sprite; items, tactics and ammo their own sprite.
	/// </summary>
	public static void SetBuildTypeIcon(UI.MixedSprite sprite, BuildType prodType)
	{
		if (prodType == null)
		{
			sprite.SetSprite(string.Empty);
		}
		else if ("UnitType" == prodType.kind_)
		{
			sprite.SetUnitSprite(prodType.UnitType.id_);
		}
		else if ("GameItemType" == prodType.kind_)
		{
			sprite.SetSprite(prodType.GameItemType.jvalue_.sprite);
		}
		else if ("TacticType" == prodType.kind_)
		{
			sprite.SetSprite(prodType.TacticType.sprite);
		}
		else if ("AmmoType" == prodType.kind_)
		{
			sprite.SetSprite(prodType.AmmoType.sprite);
		}
	}

	void Update()
	{
		if (bc_ == null || bc_.buildStat == null)
		{
			return;
		}
		Slider_Progress.sliderValue = bc_.buildStat.GetPercentNew() / 100.0f;
		Label_Time.text = Util.GetProgressTimeString(bc_.buildStat.RemainTime());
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

		if (bc_.isResearch)
		{
			bc_.PopupInstantResearch();
		}
		else
		{
			bc_.PopupInstantProduct();
		}
	}
}
