/*
 * Shows a clickable balloon over a unit with its icon. When the unit is selected, alive and not in
 * combat, the balloon widens to a 163-unit layout with an HP bar and label. ResetUnitInfo binds
 * the owner, shows the sprites, picks the layout and sets the icon. LateUpdate hides the balloon
 * when the owner is inactive and keeps its size steady against camera zoom. A click asks the owner
 * for a unit command, gated by the UI state.
 */
using UnityEngine;
using System;

public class _tooltip_unit_balloon : UI.GameObjectTooltipBase {
	public UISprite iconSprite;

	bool mInit;
	public UISprite backSprite;
	public UILabel hpLabel;
	public UISlider hpSlider;
	public GameObject labelObject;

	/// <summary>
	/// There are two layouts: the wide selected layout and the compact 50-unit one, whose
	/// background is 3 units wider than its collider.
	/// </summary>
	const float selected_unit_p = 163;
	static Vector3 extended_selected_unit_size = new Vector3(selected_unit_p, 50f, 0f);
	static Vector3 extended_selected_unit_local_scale = new Vector3(selected_unit_p, 53f, 1f);
	static Vector3 extended_selected_unit_local_position = new Vector3(-58.5f, 26f, -1f);

	const float unit_p = 50;
	static Vector3 extended_unit_size = new Vector3(unit_p, 50f, 0f);
	static Vector3 extended_unit_local_scale = new Vector3(unit_p+3, 53f, 1f);
	static Vector3 extended_unit_local_position = new Vector3(-0.5f, 26, -1f);
	
	public UISprite tipSprite;
	
	BoxCollider btnCollider;
	UnitControl Owner;
	
	Vector3 orgScale;
	Vector3 orgIconSpriteScale;

	void Start()
	{
		Init();
	}
	
	public void Init()
	{
		if(!mInit)
		{
			// Takes the first BoxCollider among the children, inactive ones included; at least one
			// must exist, or indexing the empty array throws.
			btnCollider = gameObject.GetComponentsInChildren<BoxCollider>(true)[0];
			orgScale = transform.localScale;
			orgIconSpriteScale = iconSprite.transform.localScale;
			mInit = true;
		}
	}

	void Update()
	{
	}

	void LateUpdate()
	{
		if(Owner!=null) {
			// With no owner bound, nothing is hidden; only the camera scaling runs.
			if(!Owner.gameObject.activeInHierarchy || !Owner.enabled) {
				gameObject.SetActive(false);
				if(backSprite != null) {
					UIHelper.SetActive(backSprite.gameObject, false);
				}
				if(tipSprite != null) {
					UIHelper.SetActive(tipSprite.gameObject, false);
				}
				if(iconSprite != null) {
					UIHelper.SetActive(iconSprite.gameObject, false);
				}
			}
		}
		Util.ApplyCameraOrthographicScale(myTransform, orgScale);
	}
	
	public void ResetUnitInfo(UnitControl _owner)
	{
		Init();
		if(_owner == null) {
			gameObject.SetActive(false);
			return;
		}
		
		Owner = _owner;
		
		
		gameObject.SetActive(true);
		if(backSprite != null) {
			UIHelper.SetActive(backSprite.gameObject, true);
		}
		if(tipSprite != null) {
			UIHelper.SetActive(tipSprite.gameObject, true);
		}
		if(iconSprite != null) {
			UIHelper.SetActive(iconSprite.gameObject, true);
		}

		CheckExtended();

		string icon = Owner.GetUnitIcon();
		// With no icon name yet, the owner is asked by SendMessage to refresh its tooltip. The
		// layout is already applied, but the icon sprite is left unchanged.
		if(string.IsNullOrEmpty(icon)) {
			Owner.SendMessage("UpdateUnitTooltip", SendMessageOptions.DontRequireReceiver);
			return;
		}
		if(iconSprite.spriteName != icon) {
			iconSprite.spriteName = icon;
			iconSprite.MarkAsChanged();
			// Resizing runs only when the sprite name changes. Names containing "icon" are fitted
			// to the captured original size; others use their native pixel size.
			if(icon.IndexOf("icon")>=0) {
				Util.ResizeFixedSizeSprite(iconSprite, orgIconSpriteScale);
			} else {
				iconSprite.MakePixelPerfect();
			}
		}
	}
	
	void CheckExtended() {
		if(btnCollider==null) {
			return;
		}
		if(null!=Owner && Owner.isSelect 
			&& Owner.unit.ju_.hp>0
			&& string.IsNullOrEmpty(Owner.unit.ju_.combat)) {
			btnCollider.size = extended_selected_unit_size;
			backSprite.gameObject.transform.localScale = extended_selected_unit_local_scale;
			iconSprite.gameObject.transform.localPosition = extended_selected_unit_local_position;
			NGUITools.SetActive(labelObject, true);
			NGUITools.SetActive(hpSlider.gameObject, true);
			JsonUnit ju = Owner.unit.ju_;
			// Multiplying by 1.0f forces float division: 45 of 60 HP gives 0.75 on the slider and
			// "45/60" on the label.
			hpSlider.sliderValue = 1.0f * ju.hp / ju.hp_max;
			hpLabel.text = ju.hp + "/" + ju.hp_max;
		} else {
			btnCollider.size = extended_unit_size;
			backSprite.gameObject.transform.localScale = extended_unit_local_scale;
			iconSprite.gameObject.transform.localPosition = extended_unit_local_position;
			NGUITools.SetActive(labelObject, false);
			NGUITools.SetActive(hpSlider.gameObject, false);
		}
	}
	
	void OnClick()
	{
		if(DebugHelper.enableLog) Debug.Log("_tooltip_unit_balloon Click");
		// If the unit info dialog is already open, the command goes through even when
		// ClickPopupTooltip is disabled. Otherwise the disabled state blocks it. Exceptions are
		// swallowed and logged only when logging is on.
		try {
			if (null != UI.TooltipHelper.StaticBase<_dialog_unit_info_anchor>.Tooltip 
				&& UI.TooltipHelper.StaticBase<_dialog_unit_info_anchor>.Tooltip.gameObject.activeInHierarchy ) {
				// is already opened.
		    } else if (false==WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.ClickPopupTooltip)) {
		    	return;
		    }
			Owner.RequestUnitCommand();
		} catch(Exception e) {
			if(DebugHelper.enableLog) Debug.LogWarning(e);
		}
	}

	
}
