/*
 * Shows a thrown item from preparation to impact. PrepareThrow spawns a pulsing sprite and its
 * shadow over a UI object. Throw then animates them along an arc to a world point, plays impact
 * sound, shake and effects, picks the nearest valid object as the target and reports it through
 * the callback. mThrowItem and mShadow are shared between these steps, so Throw does nothing
 * unless PrepareThrow ran first; CancelThrow or destruction removes both objects.
 */
using UnityEngine;
using System.Collections;

using UI;

public class ThrowItem : ScriptBase {
	
	/// <summary>
	/// target may be null when nothing was in range; x and y are the target's local position
	/// truncated to integers.
	/// </summary>
	public delegate void onThrowComplete(GameObject target, int x, int y);
	
	GameObject mThrowItem;

	public float effectShowTime;
	
	void OnDestroy() {
		CancelThrow();
	}
	
	/// <summary>
	/// The shadow is destroyed only when the item still exists.
	/// </summary>
	public void CancelThrow() {
		if (mThrowItem != null) {
			Destroy(mThrowItem);
			mThrowItem = null;
			Destroy(mShadow);
			mShadow = null;
		}
	}
	
	GameObject mShadow;
	Vector3 shadowGap;
	/// <summary>
	/// Does nothing while an item is already prepared. The parent's position is taken through the
	/// UI camera to the screen and back through the main camera, so the item appears over the UI
	/// object on the tile panel.
	/// </summary>
	public void PrepareThrow(GameObject parentObj) {
		if (mThrowItem == null) {
			Camera worldCamera = WarcloudApp.UICam.uiCamera.camera;
			Vector3 screenPos = worldCamera.WorldToScreenPoint(parentObj.transform.position);
			
			GameObject prefab = _Main.GetAsset("anim").Load("AttackSprite") as GameObject;
			GameObject go = AddPrefab(WarcloudApp.TilePanel, prefab, "AttackSprite");
			
			GameObject prefabShadow = _Main.GetAsset("anim").Load("AttackShadow") as GameObject;
			GameObject shadow = AddPrefab(WarcloudApp.TilePanel, prefabShadow, "AttackShadow");
			// The prefab's own local position serves as the shadow's offset from the item, here
			// and during the flight.
			shadowGap = prefabShadow.transform.localPosition;
			
			tk2dSprite sprite = go.GetComponent<tk2dSprite>();
			if (sprite != null) {
				sprite.spriteId = sprite.GetSpriteIdByName("explosive");
			}
			go.transform.localPosition = prefab.transform.localPosition;
			go.transform.localScale = prefab.transform.localScale;

			Camera wndSystemCamera = WarcloudApp.Cam.mainCamera;
			
			Vector3 worldPos = wndSystemCamera.ScreenToWorldPoint(screenPos);
			
			go.transform.position = worldPos;
			Vector3 pos = go.transform.localPosition;
			pos.z = -1000.0f;
			go.transform.localPosition = pos;
			float scale = Util.GetCameraOrthographicScale(false);
			Vector3 startScale = Vector3.one * scale;
			// Pulses between the camera-based scale and 1.2 times it every 0.5 seconds; with a
			// scale of 2, it runs from 2 to 2.4.
			Vector3 toScale = Vector3.one * (scale * 1.2f);
			go.transform.localScale = startScale;
			TweenScale ts = TweenScale.Begin(go, 0.5f, toScale);
			ts.method = UITweener.Method.EaseInOut;
			ts.style = UITweener.Style.PingPong;
			
			shadow.transform.localPosition = go.transform.localPosition + shadowGap;
			
			mThrowItem = go;
			mShadow = shadow;
		}
	}
	
	public void Throw(Vector3 startScreenPos, Vector3 targetWorldPos, float throwHeight, onThrowComplete throwCompleteCallback) {
		if (DebugHelper.enableLog) Debug.Log("ThrowItem: targetPos = " + targetWorldPos);

		if (mThrowItem != null) {
			StartCoroutine(CO_ShowThrowVisual(startScreenPos, targetWorldPos, throwHeight, throwCompleteCallback));
		}
	}
	
	/// <summary>
	/// Start and target local positions are found by placing the item at each world point and
	/// reading localPosition back; then it returns to the start. Removing the pulse tween first
	/// keeps it from overriding the flight scale.
	/// </summary>
	IEnumerator CO_ShowThrowVisual(Vector3 startScreenPos, Vector3 targetWorldPos, float throwHeight, onThrowComplete throwCompleteCallback) {
	
		GameObject go = mThrowItem;
		Destroy(go.GetComponent<TweenScale>());
		
		Camera cam = WarcloudApp.Cam.mainCamera;
		Vector3 startWorldPos = cam.ScreenToWorldPoint(startScreenPos);
		go.transform.position = startWorldPos;
		Vector3 startPos = go.transform.localPosition;
		startPos.z = -Util.GetCommonBuildingDepth(go);
		Vector3 startScale = go.transform.localScale;
		Vector3 targetScale = Vector3.one * 0.5f;
		
		go.transform.position = targetWorldPos;
		Vector3 targetPos = go.transform.localPosition;
		targetPos.z = -Util.GetCommonBuildingDepth(go);
		
		go.transform.localPosition = startPos;

		SFXTable.Play(SFX.OBJECT_DROP_3);
		TweenRotationForever tr = TweenRotationForever.Begin(go, 1.0f);
		float gapX = startPos.x - targetPos.x;
		// The spin follows the horizontal gap: gapX = 150 gives 90 + 100 = 190 degrees per second,
		// and gapX = -150 gives -190.
		tr.angleVelocity = Mathf.Sign(gapX) * (90.0f + Mathf.Abs(gapX) / 1.5f);
		tr.style = UITweener.Style.Loop;
		
		float maxTime = 0.7f;
		float remainTime = maxTime;
		// Runs at least one frame; the flight lasts 0.7 seconds. ratio = sin(90° t) eases into the
		// target, and heightRatio = sin(180° t) peaks mid-flight. At t = 0.5, ratio ≈ 0.71 and
		// height is the full throwHeight. On the last frame t can exceed 1, where the clamps hold
		// ratio at 1 and height at 0.
		do {
			remainTime -= Time.deltaTime;
			float baseRatio = 1.0f - remainTime / maxTime;
			float ratio = Mathf.Clamp(Mathf.Sin(Mathf.Deg2Rad * 90.0f * baseRatio), 0.0f, 1.0f);
			float heightRatio = Mathf.Clamp(Mathf.Sin(Mathf.Deg2Rad * 180.0f * baseRatio), 0.0f, 1.0f);
			Vector3 pos = PMath.Lerp(startPos, targetPos, ratio);
			Vector3 scale = PMath.Lerp(startScale, targetScale, ratio);
			float height = throwHeight * heightRatio;
			
			// The shadow stays on the ground path, without the height, and its offset shrinks with
			// the scale.
			mShadow.transform.localPosition = pos + shadowGap * scale.y;
			mShadow.transform.localScale = scale;
			
			pos.y += height;
			go.transform.localPosition = pos;
			go.transform.localScale = scale;
			
			yield return null;
		}
		while(remainTime > 0.0f);
		
		Destroy(mShadow);
		tr.enabled = false;

		SFXTable.Play(SFX.EXPLOSION1);
		AttachGrenadeHitFX(go.transform.localPosition);
		// A strong shake, then a weaker one 0.05 seconds later. The target is chosen then, and the
		// item is removed about 0.55 seconds after landing.
		WarcloudApp.BC.Cameras.cameraImpact.ImpactRandom(new Vector3(-12.0f, -18.0f, 0.0f), new Vector3(12.0f, 18.0f, 0.0f), 0.03f);

		yield return new WaitForSeconds(0.05f);
		WarcloudApp.BC.Cameras.cameraImpact.ImpactRandom(new Vector3(-5.0f, -7.0f, 0.0f), new Vector3(5.0f, 7.0f, 0.0f), 0.02f);
		GameObject target = ApplyHitEffect(go);
		
		yield return new WaitForSeconds(0.1f);
		
		Util.Vibrate();
		
		yield return new WaitForSeconds(0.4f);

		Destroy(go);
		mThrowItem = null;
		if (throwCompleteCallback != null) {
			throwCompleteCallback(target, (int)targetPos.x, (int)targetPos.y);
		}
	}
	
	void AttachGrenadeHitFX(Vector3 pos) {
		StartCoroutine(FXUtil.AddInstantFX(WarcloudApp.TilePanel, WarcloudApp.BC.FX.BasecampBombingPrefab, "Bombing", pos, 2.0f));
	}
	
	/// <summary>
	/// Yields every unit, plus buildings that have a BuildingControl and are not ground, road or
	/// camp ground.
	/// </summary>
	IEnumerable GetTargetObjectTags() {
		foreach (ObjectTag ot in ObjectTag.GetTagTypeList(ObjectType.Unit).Values) {
			yield return ot;
		}
		foreach (ObjectTag ot in ObjectTag.GetTagTypeList(ObjectType.Building).Values) {
			BuildingControl bc = Util.GetBuildingControl(ot.gameObject);
			if (bc != null) {
				JsonBuilding jb = bc.building_.jvalue_;
				if (!Util.IsGround(jb) && !Util.IsRoad(jb) && !Util.IsCampGround(jb)) {
					yield return ot;
				}
			}
		}
	}
	
	/// <summary>
	/// Keeps the closest tag within range, ignoring z. Each position is raised by half the
	/// building's height. A size-1 object must lie within half a tile width, others within a full
	/// tile width; with TileWidth 100, the squared limits are 2500 and 10000. The first object in
	/// range is taken whatever minDist2 holds; on a tie the earlier one stays.
	/// </summary>
	GameObject ApplyHitEffect(GameObject go) {
		Vector3 pos = go.transform.position;
		GameObject target = null;
		float minDist2 = 0.0f;
		float d = WarcloudApp.TileWidth * WarcloudApp.TileWidth;
		float md = WarcloudApp.TileWidth * 0.5f * WarcloudApp.TileWidth * 0.5f;		// for mini tile target

		foreach (ObjectTag ot in GetTargetObjectTags()) {
			Vector3 target_pos = ot.gameObject.transform.position;
			int buildingSize = Util.GetBuildingSize(ot.gameObject);
			target_pos.y += buildingSize * WarcloudApp.TileHeight * 0.5f;
			float maxDist2 = buildingSize <= 1 ? md : d;
			Vector3 dif = target_pos - pos;
			dif.z = 0.0f;
			float dist2 = dif.sqrMagnitude;
			if (dist2 <= maxDist2) {
				if (target == null || dist2 < minDist2) {
					minDist2 = dist2;
					target = ot.gameObject;
				}
			}
		}

		// Building and unit effects are checked separately, so an object carrying both gets both.
		if (target != null) {
			BuildingControl buildingControl = Util.GetBuildingControl(target);
			if (buildingControl != null) {
				buildingControl.AttachFireFX(effectShowTime);
				SFXTable.Play(SFX.EXPLOSION2);
			}

			UnitControl unit = Util.GetUnitControl(target);
			if (unit != null) {
				unit.ShowChat("tease");
				UnitSoundTable.GetKilledSound(unit.isFemale).PlaySFX(unit.gameObject);
				unit.AttachTeaseFX(effectShowTime);
			}
		}
		
		return target;
	}
}
