/*
 * Shows one battle-map obstacle as a tk2d sprite and plays its drop, hit and break animations. The
 * sprite comes from the obstacle's meta type: the broken sprite once its hp ratio falls to
 * brokenRatio or below, the normal one otherwise. Init is lazy and runs once, from Start or from
 * whichever public method comes first, so the sprite and its original scale are set before any
 * animation uses them. Each animation is a coroutine that combines tweens, an FX object and a
 * sound, and the flags and counters below keep overlapping runs from corrupting the scale.
 */
using UnityEngine;
using System.Collections;


// 전투맵의 장애물(ex; 바리케이드, 자원드랍지역) 를 표시하기 위한 클래스.
public class BattleObstacleControl : UI.ScriptBase {

	public tk2dSprite body;

	public JsonCombatObstacle jv_ = null;

	/// <summary>
	/// Shared by every obstacle. Example: hp 30 of hp_max 100 gives 0.3, which counts as broken.
	/// </summary>
	public static float brokenRatio = 0.3f;


	//	이 오브젝트의 초기화에 대한 플래그. 최초에 초기화가 실행됐는지를 체크한다
	bool	mInit	= false;

	/// <summary>
	/// Set in Init after the first sprite update; the drop bounce always settles back to this
	/// scale.
	/// </summary>
	Vector3 mOrgBodyScale;

	// Scale captured by the first of any overlapping hit tweens, shared by the later ones.
	int		mHitCount	= 0;
	Vector3 mHitOrgScale;

	void Start() {

		Init();

	}

	void Init()
	{
		if (mInit) return;
		mInit		= true;

		// Replaces any assigned sprite with the one on this GameObject, and needs jv_ set because
		// UpdateSprite reads it.
		body			= gameObject.GetComponent<tk2dSprite>();
		UpdateSprite();
		mOrgBodyScale	= body.transform.localScale;
	}

	void Update() {
	}

	public bool dropping = false;
	public void ShowDropVisual(bool firstDrop)
	{
		StartCoroutine(CO_DropVisual(firstDrop));
	}

	public void ShowDropVisual()
	{
		StartCoroutine(CO_DropVisual(false));
	}

	IEnumerator CO_DropVisual(bool firstDrop)
	{
		// A call that arrives while a drop is still running is ignored, even when firstDrop is
		// set.
		if(dropping)
			yield break;

		Init();
		dropping = true;

		if (firstDrop)
		{
			Vector3 pos = body.transform.localPosition;

			Vector3 dropStartPos = pos;
			// The drop starts 400 units higher and 600 units nearer in z, then eases back over 0.3
			// seconds.
			dropStartPos.y += 400f;
			dropStartPos.z -= 600f;
			body.transform.localPosition = dropStartPos;

			const float dropDuration = 0.3f;

			TweenPosition tp = TweenPosition.Begin(body.gameObject, dropDuration, pos);
			tp.method = UITweener.Method.EaseInOut;

			yield return new WaitForSeconds(dropDuration);

			// Snaps to the exact resting position and removes the tween so it no longer drives the
			// transform.
			body.transform.localPosition = pos;
			Destroy(tp);
		}

		AttachDropFX();

		SFXTable.Play (SFX.CLICK_1);

		// Pops to 110% and shrinks back over 0.2 seconds; the 0.35-second wait covers that before
		// dropping is cleared.
		body.transform.localScale = mOrgBodyScale * 1.1f;

		TweenScale ts = TweenScale.Begin(body.gameObject, 0.2f, mOrgBodyScale);
		ts.method = UITweener.Method.EaseInOut;

		yield return new WaitForSeconds(0.35f);

		dropping = false;
	}

	void AttachDropFX ()
	{
		AttachFX(WarcloudApp.BF.FX.DropUnitEffectPrefab, new Vector3(0, 0, -20));
	}

	void AttachFX(GameObject fxPrefab) {
		Vector3 adjustPos = new Vector3(0, 0, fxPrefab.transform.localPosition.z);
		StartCoroutine(AddInstantFX(fxPrefab, "FX", adjustPos, 2f));
	}
	
	void AttachFX(GameObject fxPrefab, Vector3 adjustPos) {
		// x and y come from adjustPos, while z adds the prefab's own z.
		Vector3 localPos = new Vector3(adjustPos.x, adjustPos.y, adjustPos.z + fxPrefab.transform.localPosition.z);
		StartCoroutine(AddInstantFX(fxPrefab, "FX", localPos, 2f));
	}

	
	IEnumerator AddInstantFX(GameObject fxPrefab, string fxName, Vector3 pos, float delayTime) {
		GameObject fx = AddPrefab(body.gameObject, fxPrefab, fxName);
		Vector3 ps = body.transform.lossyScale;
		// x and y are divided by the body's world scale so the offset is not enlarged by it.
		// Example: lossyScale.x 2 and pos.x 10 give a local x of 5. z is not divided.
		fx.transform.localPosition = new Vector3(pos.x/ps.x, pos.y/ps.y, pos.z);
		
		yield return new WaitForSeconds(delayTime * ContentsValue.battleSpeed);
		Destroy(fx);
	} 




	// Update Visual
	public void UpdateSprite() {
		Init();
		// The float cast makes this a fractional ratio rather than integer division.
		bool isBroken = jv_.hp/(float)jv_.hp_max <= brokenRatio;

		JsonCombatObstacleType type = Mode.meta.combatObstacleTypes[jv_.obstacle_type];
		body.spriteId = body.GetSpriteIdByName(isBroken ? type.spriteBroken : type.sprite);
	}

	public void Hide()
	{
		Init();

		if(body != null)
		{
			// Hides the body and every child sprite. IsShow checks only the body's renderer.
			body.gameObject.renderer.enabled = false;
			foreach(tk2dSprite spr in body.gameObject.GetComponentsInChildren<tk2dSprite>())
			{
				GameObject child = spr.gameObject;
				if(child == body.gameObject)
					continue;
				
				child.renderer.enabled = false;
			}
		}
	}

	public bool IsShow()
	{
		return (body != null && body.gameObject.renderer.enabled);
	}

	public void ShowHitVisual()
	{
		StartCoroutine(CO_ShowHitVisual());
	}

	public void ShowBrokenVisual()
	{
		StartCoroutine(CO_ShowBrokenVisual());
	}

	JsonCombatObstacleType obstacleType
	{
		get
		{
			return Mode.meta.combatObstacleTypes[jv_.obstacle_type];
		}
	}

	GameObject GetFXPrefab(string fxName)
	{
		AssetBundle eff = _Main.GetAsset("fx");
		// A null result makes the hit and break coroutines skip everything, including the sound.
		return eff.Load(fxName) as GameObject;
	}

	GameObject HitFXPrefab
	{
		get
		{
			return GetFXPrefab(obstacleType.fx_hit);
		}
	}

	GameObject BrokenFXPrefab
	{
		get
		{
			return GetFXPrefab(obstacleType.fx_broken);
		}
	}


	IEnumerator CO_ShowHitVisual()
	{
		GameObject fxPrefab = HitFXPrefab;
		if(fxPrefab != null)
		{
			SFXTable.Play (SFX.EXPLOSION1);
			Util.AddFX(gameObject, fxPrefab, Vector3.zero);
			
			// Later hits reuse the scale recorded by the first hit instead of a scale that is
			// already shrinking. Example: hit at scale 1, a second hit at 0.95, both target 0.9
			// and restore to 1.
			if (mHitCount == 0)
				mHitOrgScale = transform.localScale;
			mHitCount++;
			Vector3 orgScale = mHitOrgScale;
			Vector3 targetScale = orgScale * 0.9f;
			TweenScale ts = TweenScale.Begin(gameObject, 0.1f * ContentsValue.battleSpeed, targetScale);
			ts.method = UITweener.Method.BounceOut;
			
			yield return new WaitForSeconds(0.1f * ContentsValue.battleSpeed);
			
			// Stops the tween so it cannot overwrite the restored scale.
			ts.enabled = false;
			mHitCount--;
			transform.localScale = orgScale;
		}
	}

	IEnumerator CO_ShowBrokenVisual()
	{
		GameObject fxPrefab = BrokenFXPrefab;
		if(fxPrefab != null)
		{
			SFXTable.Play (SFX.EXPLOSION2);
			Util.AddFX(gameObject, fxPrefab, Vector3.zero);
			
			Vector3 targetScale = transform.localScale;
			targetScale *= 0.2f;
			
			// Shrinks to 20% over 0.5 seconds. The resource popup appears after 0.15 seconds and
			// the fade starts after 0.3 seconds.
			TweenScale ts = TweenScale.Begin(gameObject, 0.5f * ContentsValue.battleSpeed, targetScale);
			ts.method = UITweener.Method.BounceOut;
			
			yield return new WaitForSeconds(0.15f * ContentsValue.battleSpeed);
			// 자원 획득하면 띄우기
			if(!string.IsNullOrEmpty(jv_.resource))
			{
				WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
				wbf.ShowGatherResource(gameObject, jv_.resource, jv_.amount.ToString());
			}
			
			yield return new WaitForSeconds(0.15f * ContentsValue.battleSpeed);
			
			TKTweenAlpha.Begin(gameObject, 0.3f * ContentsValue.battleSpeed, 0f);
			// GetComponentsInChildren also returns the root sprite, which has already been faded,
			// so it is skipped.
			foreach(tk2dSprite childSpr in gameObject.GetComponentsInChildren<tk2dSprite>())
			{
				GameObject childGameObject = childSpr.gameObject;
				if(childGameObject == gameObject)
					continue;
				
				TKTweenAlpha.Begin(childGameObject, 0.3f * ContentsValue.battleSpeed, 0f);
			}
			yield return null;
		}
	}
}
