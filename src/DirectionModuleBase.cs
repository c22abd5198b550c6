using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays one attack from its direction table row (JDirectionData): the attacker's action, the
/// effect on the defender and the defender's reaction, each on its own timing. DirectionModule
/// plays it on the battlefield; the direction editor plays this base between two scene objects.
/// </summary>
public class DirectionModuleBase : MonoBehaviour
{
	public JDirectionData jvalue_;

	public FieldUnit offenseFU;
	public FieldUnit defenseFU;
	public GameObject offenseObject;
	public GameObject defenseObject;
	public GameObject offenseEffectObject;

	public tk2dAnimatedSprite aniSpriteOffense;
	public tk2dAnimatedSprite aniSpriteDefense;
	public tk2dAnimatedSprite effSpriteOffense;

	public JsonCombatUnit historyOffense;
	public JsonCombatUnit historyDefense;

	public bool hasdamage_;
	public bool inverse_;

	// The defender's category, which picks the row's target point: infantry, artillery or armor.
	protected string mUnitCategory = "infantry";

	// Effects layered onto the attacker's sprite for the current attack.
	List<GameObject> mLayerEffects = new List<GameObject>();

	public JDirectionData JValue
	{
		get { return jvalue_; }
	}

	public void ResetJValue(JDirectionData _jvalue)
	{
		jvalue_ = _jvalue;
	}

	public void ResetUnitCategory(string _category)
	{
		mUnitCategory = _category;
	}

	/// <summary>
	/// Binds scene objects directly; each one's animated sprite is the first found under it.
	/// </summary>
	public void ResetObjects(GameObject _offense, GameObject _defense, GameObject _offenseEffect, bool _hasdamage, bool _inverse)
	{
		offenseObject = _offense;
		defenseObject = _defense;
		offenseEffectObject = _offenseEffect;
		aniSpriteOffense = _offense != null ? _offense.GetComponentInChildren<tk2dAnimatedSprite>() : null;
		aniSpriteDefense = _defense != null ? _defense.GetComponentInChildren<tk2dAnimatedSprite>() : null;
		effSpriteOffense = _offenseEffect != null ? _offenseEffect.GetComponentInChildren<tk2dAnimatedSprite>() : null;
		hasdamage_ = _hasdamage;
		inverse_ = _inverse;
	}

	public void ResetOffenseAnimation(tk2dSpriteAnimation _anim)
	{
		if (aniSpriteOffense != null)
			aniSpriteOffense.anim = _anim;
	}

	public void ResetDefenseAnimation(tk2dSpriteAnimation _anim)
	{
		if (aniSpriteDefense != null)
			aniSpriteDefense.anim = _anim;
	}

	public void ResetEffectAnimation(tk2dSpriteAnimation _anim)
	{
		if (effSpriteOffense != null)
			effSpriteOffense.anim = _anim;
	}

	/// <summary>
	/// Plays the whole attack. With no row for the attacker there is nothing to play.
	/// </summary>
	public IEnumerator Simulate()
	{
		if (jvalue_ == null)
		{
			yield break;
		}
		yield return Util.StartCoroutine(SimulateBattle());
	}

	protected virtual IEnumerator SimulateBattle()
	{
		Util.StartCoroutine(SimulateDefense());
		Util.StartCoroutine(SimulateOffenseEffect());
		Util.StartCoroutine(SimulateOffense());
		yield return new WaitForSeconds(jvalue_.direction_total * ContentsValue.battleSpeed);
	}

	protected virtual IEnumerator SimulateOffense()
	{
		if (aniSpriteOffense == null)
		{
			yield break;
		}
		aniSpriteOffense.Play(jvalue_.offense_action);
		yield return new WaitForSeconds(jvalue_.offense_total * ContentsValue.battleSpeed);
		ReleaseAttackEffects();
		aniSpriteOffense.Play("idle");
	}

	protected virtual IEnumerator SimulateOffenseEffect()
	{
		if (effSpriteOffense == null || defenseObject == null)
		{
			yield break;
		}
		offenseEffectObject.transform.position = GoToEffectPosition(defenseObject.transform.position, inverse_);
		yield return new WaitForSeconds(jvalue_.offense_effect_start * ContentsValue.battleSpeed);
		effSpriteOffense.renderer.enabled = true;
		effSpriteOffense.Play(jvalue_.offense_effect);
		yield return new WaitForSeconds(jvalue_.offense_effect_total * ContentsValue.battleSpeed);
		effSpriteOffense.renderer.enabled = false;
	}

	protected virtual IEnumerator SimulateDefense()
	{
		yield return new WaitForSeconds(jvalue_.defense_start * ContentsValue.battleSpeed);
		if (aniSpriteDefense == null || !hasdamage_)
		{
			yield break;
		}
		aniSpriteDefense.Play(jvalue_.defense_action);
		yield return new WaitForSeconds(jvalue_.defense_total * ContentsValue.battleSpeed);
		aniSpriteDefense.Play("idle");
	}

	/// <summary>
	/// The point on the defender where the effect lands: pos moved by the row's target point for
	/// the defender's category, with x mirrored when the attack comes from the other side.
	/// </summary>
	protected Vector3 GoToEffectPosition(Vector3 pos, bool inverse)
	{
		if (jvalue_ != null && jvalue_.target_types != null)
		{
			foreach (JDirectionTargetType target in jvalue_.target_types)
			{
				if (target != null && target.type == mUnitCategory)
				{
					pos.x += inverse ? -target.x : target.x;
					pos.y += target.y;
					break;
				}
			}
		}
		return pos;
	}

	/// <summary>
	/// Plays the clip of that name from the attacker's own animation in a layer over its sprite;
	/// nothing when the attacker has no such clip.
	/// </summary>
	protected void AttachLayerEffect(tk2dAnimatedSprite aniSpr, string clipName)
	{
		if (aniSpr == null || aniSpr.GetClipIdByName(clipName) < 0)
		{
			return;
		}
		AddLayer(aniSpr, aniSpr.anim, clipName, Vector3.zero);
	}

	/// <summary>
	/// Plays an extra animation of the row from the common effect animations at its offset;
	/// "none" plays nothing.
	/// </summary>
	protected void AttachLayerCommonEffect(tk2dAnimatedSprite aniSpr, JDirectionExtraAnimation extra)
	{
		if (aniSpr == null || extra == null || string.IsNullOrEmpty(extra.aniName) || extra.aniName == "none")
		{
			return;
		}
		if (effSpriteOffense == null || effSpriteOffense.GetClipIdByName(extra.aniName) < 0)
		{
			return;
		}
		AddLayer(aniSpr, effSpriteOffense.anim, extra.aniName, new Vector3(extra.x, extra.y, 0f));
	}

	void AddLayer(tk2dAnimatedSprite aniSpr, tk2dSpriteAnimation anim, string clipName, Vector3 offset)
	{
		GameObject layer = new GameObject(clipName);
		layer.layer = aniSpr.gameObject.layer;
		layer.transform.parent = aniSpr.transform;
		// The layer sits just in front of the sprite it covers.
		layer.transform.localPosition = offset + new Vector3(0f, 0f, -1f);
		layer.transform.localScale = Vector3.one;
		tk2dAnimatedSprite sprite = layer.AddComponent<tk2dAnimatedSprite>();
		sprite.anim = anim;
		sprite.scale = aniSpr.scale;
		sprite.Play(clipName);
		mLayerEffects.Add(layer);
	}

	/// <summary>
	/// Removes the effects layered onto the attacker for this attack.
	/// </summary>
	protected void ReleaseAttackEffects()
	{
		foreach (GameObject layer in mLayerEffects)
		{
			if (layer != null)
				Destroy(layer);
		}
		mLayerEffects.Clear();
	}
}
