/*
 * Shows a world-space tooltip above a building in one of three modes: a small simple icon, a
 * detail panel with the stored amount and a timer, or a floating "+N" popup for gathered resources
 * or healed units. Callers bind a building with SetBuilding and pick a mode with ShowSimple,
 * ShowDetail, ShowGather or ShowUnitHeal. Update then rebuilds panel visibility, labels and the
 * click collider, throttled by updateDelayTime unless needUpdate or SetForceUpdate asks for an
 * immediate pass. ShowSimple and ShowDetail do not override Gather mode, which ends when
 * CO_GatherVisual sets None or when LateUpdate finds the owner inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class _tooltip_refinery : UI.GameObjectTooltipBase
{
	/// <summary>
	/// Gather covers both resource-collection and unit-heal popups, since ShowUnitHeal also uses
	/// it; None shows no panel.
	/// </summary>
	private enum ShowType
	{
		None,
		Simple,
		Detail,
		Gather,
	}

	public GameObject Panel_Simple;
	public UISprite Sprite_SimpleIcon;
	public GameObject BG_Simple;
	public GameObject Panel_Detail;
	public UILabel Label_Resource;
	public UISprite Sprite_Icon;
	public GameObject BG_Detail;
	public UILabel Label_Time;
	public GameObject Panel_Gather;
	public UISprite Sprite_GatherIcon;
	public UILabel Label_GatherResource;
	/// <summary>
	/// Captured once in Init; the icon scales are the sizes that ResizeFixedSizeSprite restores,
	/// and orgScale is the base size for the camera-zoom compensation in LateUpdate.
	/// </summary>
	private Vector3 orgScale;
	private Vector3 orgSimpleIconScale;
	private Vector3 orgIconScale;
	private Vector3 orgGatherIconScale;

	public BoxCollider boxCol;
	public UISprite[] vipIcons;

	/// <summary>
	/// When true, the next Update runs its pass even if the delay timer has not yet run out.
	/// </summary>
	private bool needUpdate = true;
	private BuildingControl bc_; 
	private ShowType showType;
	private bool mInit;
	/// <summary>
	/// When false, Init strips the simple panel's TweenPosition and the pulse and slide tweens are
	/// skipped.
	/// </summary>
	private bool tween_effect = true;

	/// <summary>
	/// BG_Simple and BG_Detail are dereferenced without a check, so both must be assigned in the
	/// inspector.
	/// </summary>
	void Awake()
	{
		BG_Simple_Transform = BG_Simple.transform;
		BG_Detail_Transform = BG_Detail.transform;
		if(Panel_Simple!=null) {
			Panel_Simple_Transform = Panel_Simple.transform;
		}
	}


	void Start()
	{
		Init();
	}

	/// <summary>
	/// Guarded by mInit so it runs once; it is public so callers can run it before Start. The
	/// original icon scales must be captured before SetBuilding resizes the icons against them.
	/// </summary>
	public void Init()
	{
		if(!mInit) {
			mInit = true;
			UIHelper.SetActive(Panel_Simple, false);
			UIHelper.SetActive(Panel_Detail, false);
			UIHelper.SetActive(Panel_Gather, false);

			orgScale = transform.localScale;
			orgSimpleIconScale = Sprite_SimpleIcon.transform.localScale;
			orgIconScale = Sprite_Icon.transform.localScale;
			orgGatherIconScale = Sprite_GatherIcon.transform.localScale;

			if(!tween_effect) {
				TweenPosition tp = Panel_Simple.GetComponent<TweenPosition>();
				if(tp!=null) {
					GameObject.Destroy(tp);
				}
			}

			UpdateVIPIconVisibility();
		}
	}

	bool isOwnerActive()
	{
		return bc_ != null && bc_.gameObject.activeInHierarchy && bc_.enabled;
	}

	/// <summary>
	/// Zeroing the timer lets the next Update pass run, because the timer drops below zero after
	/// deltaTime is subtracted, unless deltaTime is zero.
	/// </summary>
	public void SetForceUpdate()
	{
		updateDelayTime = 0f;
	}

	public void ShowVipIcons(bool bShow)
	{
		for( int i=0; i<vipIcons.Length; ++i ) {
			UIHelper.SetActive(vipIcons[i].gameObject, bShow);
		}
	}

	float updateDelayTime = 0f;
	/// <summary>
	/// The timer counts down every frame. After a pass it is reset to 5 s in Simple mode and to 1 s
	/// otherwise, so a simple icon is rechecked every five seconds.
	/// </summary>
	void Update()
	{
		updateDelayTime -= Time.deltaTime;
		if(!needUpdate) {
			if(updateDelayTime >= 0f) {
				return;
			}
		}
		needUpdate = false;
		updateDelayTime = showType != ShowType.Simple ? 1f : 5f;
		bool showSimple = showType == ShowType.Simple;
		bool showDetail = showType == ShowType.Detail;
		bool showGather = showType == ShowType.Gather;
		bool showFull = false;

		BuildingControl.ResourceGatherInfo gatherInfo;
		// Gather info is not queried in Gather mode, so showFull stays false there.
		if(bc_ != null
			&& !showGather
			&& bc_.GetCollectResourceAmount(out gatherInfo)) {

			showFull = gatherInfo.isFull;

			if(showDetail) {
				string sResourceAmountString = string.Empty;
				string sTextForDetailBuilding = string.Empty;
				int sec = 0;
				if(bc_.isTower) {
					// Towers show a truncated percentage: curAmount 30 of totalAmount 120 gives
					// 3000/120 = 25, shown as "25%".
					sResourceAmountString = string.Format("{0}%", (int)(gatherInfo.curAmount * 100f / gatherInfo.totalAmount));
					sTextForDetailBuilding = "text_resource_gather_defense_full";
					sec = gatherInfo.remainSec;
				} else {
					sResourceAmountString = string.Format("{0}/{1}", gatherInfo.curAmount, gatherInfo.totalAmount);
					sTextForDetailBuilding = "text_resource_gather_full";
					// The config chooses between the time until storage is full and the time until
					// the next single unit.
					if(ContentsConfig.showResourceTooltipFullTime) {
						sec = gatherInfo.remainSec;
					} else {
						sec = gatherInfo.remainSecForOne;
					}
				}
				Label_Resource.text = sResourceAmountString;
				// The test uses remainSec even when sec holds remainSecForOne; at zero the
				// localized "full" text replaces the timer.
				Label_Time.text = gatherInfo.remainSec > 0 ? Util.GetProgressTimeString(sec) : LangConf.GetText(sTextForDetailBuilding);
			}
			if(!gatherInfo.canGather || !gatherInfo.showSimple) {
				showSimple = false;
			}
		}

		if(showSimple) {
			// Simple is also hidden when there is nothing to act on: no injured or damaged units,
			// no won invasions, or the matching stock at its cap. For example, a refinery is
			// hidden when fuel has reached fuel_max.
			if( (bc_.isHospital && BasecampStatistics.numInjuredUnits <= 0)
				|| (bc_.isRepair && BasecampStatistics.numDamagedUnits <= 0)
				|| (bc_.isTower && BasecampStatistics.numInvasionsWin <= 0)
				|| (bc_.isFactory && Mode.abs_me.force.supply >= Mode.abs_me.force.supply_max)
				|| (bc_.isRefinery && Mode.abs_me.force.fuel >= Mode.abs_me.force.fuel_max)
				|| ((bc_.isHeadquarter || bc_.isGoldMine) && Mode.abs_me.force.coin >= Util_ServerValue.GetCoinMax()) ) {

				showSimple = false;
			}
		}

		UIHelper.SetActive(Panel_Simple, showSimple);
		UIHelper.SetActive(Panel_Detail, showDetail);
		UIHelper.SetActive(Panel_Gather, showGather);

		UpdateVIPIconVisibility();

		// The collider matches the visible background so that OnClick, which asks the building to
		// collect, only fires on a shown panel. In Gather and None modes the collider is off, so
		// the popup cannot be clicked.
		if(showSimple) {
			if(showFull) {
				ShowFullVisual(true);
			} else {
				ShowFullVisual(false);
			}

			if(boxCol.size != BG_Simple_Transform.localScale) {
				boxCol.size = BG_Simple_Transform.localScale;
			}
			if(!boxCol.enabled) {
				boxCol.enabled = true;
			}
		} else if( showDetail ) {
			if(boxCol.size != BG_Detail_Transform.localScale) {
				boxCol.size = BG_Detail_Transform.localScale;
			}
			if(!boxCol.enabled) {
				boxCol.enabled = true;
			}
		} else {
			// Simple과 Detail인 경우는 끄지 않는다.
			if(boxCol.enabled) {
				boxCol.enabled = false;
			}
		}
	}

	/// <summary>
	/// Tracks whether the pulse is running, so the tween is started or removed only when the full
	/// state changes.
	/// </summary>
	bool showFullVisual = false;
	void ShowFullVisual(bool show)
	{
		if(show) {
			if( !showFullVisual ) {
				// The icon pulses between its current size and 1.2 times that size: a 40×40 icon
				// swings to 48×48 and back every 0.5 s, and z is unchanged.
				float ratio = 1.2f;
				Vector3 scaleGlowSprite = Sprite_SimpleIcon.transform.localScale;
				Vector3 scaleMaxSprite = new Vector3(scaleGlowSprite.x*ratio, scaleGlowSprite.y*ratio, scaleGlowSprite.z);
				if(tween_effect) {
					TweenScale tsGlowSprite = TweenScale.Begin(Sprite_SimpleIcon.gameObject, 0.5f, scaleMaxSprite);
					tsGlowSprite.method = UITweener.Method.EaseInOut;
					tsGlowSprite.style = UITweener.Style.PingPong;
				}

				showFullVisual = true;
			}
		} else {
			if( showFullVisual ) {
				// Removing the tween can leave the icon mid-pulse, so its size is restored from
				// orgSimpleIconScale.
				GameObject.Destroy(Sprite_SimpleIcon.GetComponent<TweenScale>());
				Util.ResizeFixedSizeSprite(Sprite_SimpleIcon, orgSimpleIconScale);

				showFullVisual = false;
			}
		}
	}

	/// <summary>
	/// Runs after Update each frame. It hides the whole hierarchy and resets the mode when the
	/// building is gone or disabled; otherwise it keeps the on-screen size steady against the
	/// orthographic camera zoom.
	/// </summary>
	void LateUpdate()
	{
		if(!isOwnerActive()) {
			Util.SetActiveRecursively(gameObject, false);
			showType = ShowType.None;
			return;
		} 
		Util.ApplyCameraOrthographicScale(myTransform, orgScale);
	}

	/// <summary>
	/// Acts only when the building changes. All three icons take the building's icon and are
	/// resized to their captured sizes, and needUpdate forces a refresh.
	/// </summary>
	public void SetBuilding(BuildingControl bc)
	{
		if(bc_ != bc) {
			bc_ = bc;
			string icon = bc_.building_icon;
			Sprite_SimpleIcon.spriteName = icon;
			Sprite_Icon.spriteName = icon;
			Sprite_GatherIcon.spriteName = icon;

			Util.ResizeFixedSizeSprite(Sprite_SimpleIcon, orgSimpleIconScale);
			Util.ResizeFixedSizeSprite(Sprite_Icon, orgIconScale);
			Util.ResizeFixedSizeSprite(Sprite_GatherIcon, orgGatherIconScale);

			needUpdate = true;
		}
	}

	Transform BG_Simple_Transform;
	Transform BG_Detail_Transform;
	Transform Panel_Simple_Transform;

	/// <summary>
	/// Acts only when the tooltip is inactive, for example after LateUpdate hid it. Setting
	/// needUpdate makes the first Update after reactivation recompute everything, whatever the
	/// timer says.
	/// </summary>
	public void MakeThisActive()
	{
		if(!gameObject.activeInHierarchy) {
			gameObject.SetActive(true);
			needUpdate = true;

			if(!Panel_Simple_Transform.parent.gameObject.activeInHierarchy) {
				Panel_Simple_Transform.parent.gameObject.SetActive(true);
			} 

			UpdateVIPIconVisibility();
		}
	}

	/// <summary>
	/// A simple or detail request during the gather popup is dropped, not queued. needUpdate is set
	/// only on a real mode change, so repeated calls do not bypass the throttle.
	/// </summary>
	public void ShowSimple()
	{
		MakeThisActive();
		if(showType != ShowType.Gather) {
			if(showType != ShowType.Simple) {
				needUpdate = true;
			}
			showType = ShowType.Simple;
		}
	}
	public void ShowDetail()
	{
		MakeThisActive();
		if(showType != ShowType.Gather) {
			if(showType != ShowType.Detail) {
				needUpdate = true;
			}
			showType = ShowType.Detail;
		}
	}
	public void ShowGather(int gatherAmount)
	{
		MakeThisActive();

		showType = ShowType.Gather;

		Label_GatherResource.text = string.Format("+{0}", gatherAmount);
		StartCoroutine(CO_GatherVisual());
	}

	/// <summary>
	/// Adds one line per unit found in both Mode.me.units and prevUnitHPs, and skips any unit
	/// missing from either. For example, hp 80 against a previous 50 gives "+30"; a drop in HP is
	/// clamped to "+0".
	/// </summary>
	public void ShowUnitHeal(List<int> unitIDs, Dictionary<int, int> prevUnitHPs)
	{
		MakeThisActive();

		showType = ShowType.Gather;
		string txt = string.Empty;
		foreach(var unitID in unitIDs) {
			JsonUnit ju = null;
			if(Mode.me.units.TryGetValue(unitID, out ju)) {
				int prevHP = 0;
				if(prevUnitHPs.TryGetValue(unitID, out prevHP)) {
					if(!string.IsNullOrEmpty(txt)) {
						txt += "\n";
					}
					int healedHP = Mathf.Max(0, ju.hp - prevHP);
					txt += "+" + healedHP;
				}			
			}
		}

		Label_GatherResource.text = txt;

		StartCoroutine(CO_GatherVisual());
	}

	/// <summary>
	/// Puts the popup back at the origin, holds it for 1 s, slides it up 100 units over 1 s, then
	/// sets None so a later Update pass hides it. Each call starts its own coroutine, so an earlier
	/// one can end Gather mode while a newer popup is still showing.
	/// </summary>
	IEnumerator CO_GatherVisual()
	{
		Panel_Gather.transform.localPosition = Vector3.zero;
		yield return new WaitForSeconds(1f);
		Vector3 newPos = new Vector3(0f, 100f, 0f);

		if(tween_effect) {
			TweenPosition.Begin(Panel_Gather, 1f, newPos);
		}
		yield return new WaitForSeconds(1f);
		showType = ShowType.None;
	}

	void OnClick()
	{
		if(DebugHelper.enableLog) Debug.Log("OnClick:"+name);
		bc_.Request_Collect();
	}

	/// <summary>
	/// Chooses the VIP check that matches the building's resource, and hides the icons for other
	/// building types. With no building bound, the icons are left as they are.
	/// </summary>
	void UpdateVIPIconVisibility()
	{
		if(bc_ == null) {
			return;
		} else if(bc_.isFactory) {
			ShowVipIcons(UIHelper.IsVIPSupplySupported());
		} else if(bc_.isRefinery) {
			ShowVipIcons(UIHelper.IsVIPFuelSupported());
		} else if(bc_.isGoldMine || bc_.isHeadquarter) {
			ShowVipIcons(UIHelper.IsVIPCoinSupported());
		} else {
			ShowVipIcons(false);
		}
	}

}
