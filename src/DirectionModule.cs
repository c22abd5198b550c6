/*
 * Plays one attack-and-defense presentation between two field units, driven by the timings and
 * animation names in jvalue_ and the hit results in the combat records. ResetObjects and
 * ResetHistory fill the shared fields that the coroutines read, so they come first. SimulateBattle
 * then starts the defense, offense-effect and offense coroutines side by side and only waits out
 * the total time. Every wait is multiplied by ContentsValue.battleSpeed and PlayAni divides clip
 * frame rates by it, so animations and waits stretch together.
 */
using UnityEngine;
using System.Collections;

/*
    전투 연출 시스템 
        * 전투 연출 시스템에 사용하는 스크립트는 서버에서 오는 직접적인 입력을 사용함.
*/
public class DirectionModule : DirectionModuleBase
{
    /// <summary>
    /// Shared hit effect: ResetObjects creates it if null and copies it into offenseEffectObject,
    /// and ReleaseEffect destroys and nulls it at the end of SimulateOffenseEffect, so each battle
    /// gets a fresh one.
    /// </summary>
    public GameObject mEffectObject;
    /// <summary>
    /// Created only when an invincible defender takes a plain hit without damage, and destroyed
    /// together with mEffectObject in ReleaseEffect.
    /// </summary>
    public GameObject mShieldEffect;
    /// <summary>
    /// Added to the defender's world position when SimulateOffenseEffect places the effect and the
    /// boss tile explosion.
    /// </summary>
    private Vector3 adjustEffectPos = Vector3.zero;

    public DirectionModule()
    {

    }

    /// <summary>
    /// Picks the defender's visual in priority order: obstacle object, then unit object, then
    /// lattice tile. Each side's animated body comes from its BattleUnitControl, and the animated
    /// sprites are assigned only when that component is found; offenseObject is assigned only when
    /// an attacker is given.
    /// </summary>
    public void ResetObjects(FieldUnit _OffenseFU, FieldUnit _DefenseFU, bool _hasdamage, bool _inverse)
    {
        // Runs first so mEffectObject exists when it is copied into offenseEffectObject and moved
        // onto the defender below.
        CreateEffect();
        adjustEffectPos = Vector3.zero;
        offenseFU = _OffenseFU;
        defenseFU = _DefenseFU;
        if (_OffenseFU != null ) 
            offenseObject = _OffenseFU.mUnitObject;

        if (_DefenseFU != null) 
        {
            if (_DefenseFU.isObstacle && _DefenseFU.obstacleObject != null)
                defenseObject = _DefenseFU.obstacleObject;
            else if (_DefenseFU.mUnitObject != null)
                defenseObject = _DefenseFU.mUnitObject;
            else
            {
                // Only set on the lattice path; it is cleared at the start of each ResetObjects call.
                adjustEffectPos = new Vector3(0f, -120f, -128f);
                defenseObject = _DefenseFU.latticeObject;
            }
        }

        offenseEffectObject = mEffectObject;

        if (null != offenseObject)
        {
            BattleUnitControl cOffense = offenseObject.GetComponent<BattleUnitControl>();
            if (cOffense != null)
            {
                aniSpriteOffense = cOffense.body;
            }
            else if(DebugHelper.enableLog)
            {
                Debug.LogError("Maybe this is obstacle attack! change position!");
            }
        }

        if (null != defenseObject)
        {
            BattleUnitControl cDefense = defenseObject.GetComponent<BattleUnitControl>();
            if (cDefense != null)
            {
                aniSpriteDefense = cDefense.body;
            }
        }

        if(null != offenseEffectObject)
        {
            effSpriteOffense = offenseEffectObject.GetComponent<tk2dAnimatedSprite>();
        }

        hasdamage_ = _hasdamage;
        inverse_ = _inverse;

        if (mEffectObject != null && defenseObject != null)
            mEffectObject.transform.position = defenseObject.transform.position;
    }

    /// <summary>
    /// The defense record's _hit value ("miss", "hit", "critical") and the offense record's _action
    /// steer SimulateBattle and SimulateDefense; a null defense record counts as an empty hit type.
    /// </summary>
    public void ResetHistory(JsonCombatUnit _huOffense, JsonCombatUnit _huDefense)
    {
        historyOffense = _huOffense;
        historyDefense = _huDefense;
    }

    private void CreateEffect()
    {
        if (mEffectObject == null)
            mEffectObject = CreateEffectObject();
    }

    /// <summary>
    /// Builds a hit effect from the battlefield prefab under the battlefield object, loads the
    /// "damage_effect" library into its child sprite and hides that sprite, which
    /// SimulateOffenseEffect shows only after offense_effect_start. Also used for the shield
    /// effect.
    /// </summary>
    public static GameObject CreateEffectObject()
    {
        WarcloudBattlefield battleField = WarcloudApp.BF.CoreScript;
        
        GameObject effectObject = (GameObject)Instantiate(battleField.prefabBattleEffect_);
        effectObject.name = "EffectAnimationObject";
        effectObject.layer = LayerMask.NameToLayer("sprite");
        effectObject.transform.parent = battleField.gameObject.transform;

        tk2dAnimatedSprite effectSprite = effectObject.GetComponentInChildren<tk2dAnimatedSprite>();
        if(effectSprite != null)
        {
            effectSprite.anim = battleField.spriteAnimations_.Get(string.Empty,"damage_effect");
            effectSprite.renderer.enabled = false;
        }

        effectObject.transform.localScale = Vector3.one;
        effectObject.transform.localPosition = Vector3.zero;

        return effectObject;
    }

    private void ReleaseEffect()
    {
        if (mEffectObject != null)
        {
            Destroy(mEffectObject);
            mEffectObject = null;
        }
        if (mShieldEffect != null)
        {
            Destroy(mShieldEffect);
            mShieldEffect = null;
        }
    }

    /// <summary>
    /// A null sprite is ignored. At a battleSpeed other than 1 the clip is started, then restarted
    /// from time 0 at its fps divided by battleSpeed; a 12 fps clip at battleSpeed 2 runs at 6 fps,
    /// matching the doubled waits. An "attack" clip also gets three layer effects plus the first
    /// two extra_animations entries, so that array needs at least two items.
    /// </summary>
    private void PlayAni(tk2dAnimatedSprite aniSpr, string aniName)
    {
        if (aniSpr == null)
        {
            return;
        }

        if (ContentsValue.battleSpeed == 1)
        {
            aniSpr.Play(aniName);
        }
        else
        {
            aniSpr.Play(aniName);
            tk2dSpriteAnimationClip currentClip = aniSpr.CurrentClip;
            if (currentClip != null)
            {
                float newFPS = currentClip.fps / ContentsValue.battleSpeed;
                aniSpr.Play(currentClip, 0f, newFPS);
            }
        }

        if (aniName == "attack")
        {
            AttachLayerEffect(aniSpr, "attack_effect");
            AttachLayerEffect(aniSpr, "attack_effect2");
            AttachLayerEffect(aniSpr, "attack_effect3");
            AttachLayerCommonEffect(aniSpr, jvalue_.extra_animations[0]);
            AttachLayerCommonEffect(aniSpr, jvalue_.extra_animations[1]);
        }
    }

    /// <summary>
    /// The three coroutines are started, not awaited; this only waits out the battle length. On a
    /// miss it waits at most offense_effect_total plus offense_total: with direction_total 3.0,
    /// offense_effect_total 0.2 and offense_total 1.5 it waits 1.7 times battleSpeed.
    /// </summary>
    protected override IEnumerator SimulateBattle()
    {
        Util.StartCoroutine(SimulateDefense());
        Util.StartCoroutine(SimulateOffenseEffect());
        Util.StartCoroutine(SimulateOffense());

        float totalWaitTime = jvalue_.direction_total;
        string hitType = historyDefense != null ? historyDefense._hit : string.Empty;
        bool isMiss = hitType == "miss";
        if (isMiss)
        {
            float shortTime = jvalue_.offense_effect_total + jvalue_.offense_total;
            totalWaitTime = Mathf.Min(shortTime, totalWaitTime);
        }

        yield return new WaitForSeconds(totalWaitTime*ContentsValue.battleSpeed);
    }
    /// <summary>
    /// Each step sits in its own try block, so a failure is logged and the coroutine still waits
    /// offense_total and then returns the attacker to idle.
    /// </summary>
    protected override IEnumerator SimulateOffense()
    {
        if (null == aniSpriteOffense)
        {
            yield break;
        }

        yield return null;

        try
        {
            PlayAni(aniSpriteOffense, jvalue_.offense_action);
            if(null != offenseObject)
            {
                BattleUnitControl buc = offenseObject.GetComponent<BattleUnitControl>();
                if(buc != null)
                {
                    buc.PlayAction(jvalue_.offense_action, defenseObject);
                }
            }
            Util.StartCoroutine(WDirection.SimulateSound(jvalue_.attack_sound));
        }
        catch (System.Exception ex)
        {
            if (DebugHelper.enableLog)
                Debug.LogError(ex);
        }

        yield return new WaitForSeconds(jvalue_.offense_total * ContentsValue.battleSpeed);

        try
        {
            ReleaseAttackEffects();
            aniSpriteOffense.Play("idle");
        }
        catch (System.Exception ex)
        {
            if (DebugHelper.enableLog)
                Debug.LogError(ex);
        }
    }
    /// <summary>
    /// Places the effect on the defender at once, waits offense_effect_start, shows it and sets the
    /// chosen clip to loop or play once, plays it with the damage sound, waits
    /// offense_effect_total, then destroys the effect and any shield effect.
    /// </summary>
    protected override IEnumerator SimulateOffenseEffect()
    {
        if (null == effSpriteOffense)
        {
            yield break;
        }
        try
        {
            Vector3 pos = GoToEffectPosition(defenseObject.transform.position + adjustEffectPos, inverse_);

            // Obstacle targets get the effect lowered by half the obstacle sprite's height and set
            // to a fixed depth.
            if(defenseFU != null && defenseFU.obstacleObject != null && defenseFU.obstacle_ != null)
            {
                BattleObstacleControl boc = defenseFU.obstacleObject.GetComponent<BattleObstacleControl>();
                if(boc != null)
                {
                    Vector3 size = Util.GetSpriteSize(boc.body);
                    pos.y += (-size.y) * 0.5f;
                    pos.z = -138f;
                }
            }

            NGUITools.SetLayer(offenseEffectObject, LayerMask.NameToLayer("stance"));
            offenseEffectObject.transform.localScale = Vector3.one;
            offenseEffectObject.transform.position = pos;

            if (inverse_)
            {
                Util.SetReverseRender(offenseEffectObject);
            }
        }
        catch (System.Exception ex)
        {
            if (DebugHelper.enableLog)
                Debug.LogError(ex);
        }
        yield return new WaitForSeconds(jvalue_.offense_effect_start * ContentsValue.battleSpeed);

        try
        {
            effSpriteOffense.renderer.enabled = true;
            // The wrap mode is set on the matching clip in the sprite's library before PlayAni
            // starts it; the loop stops at the first name match.
            foreach (tk2dSpriteAnimationClip clip in effSpriteOffense.anim.clips)
            {
                if (jvalue_.offense_effect == clip.name)
                {
                    if (jvalue_.offense_effect_loop)
                    {
                        clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Loop;
                    }
                    else
                    {
                        clip.wrapMode = tk2dSpriteAnimationClip.WrapMode.Once;
                    }
                    break;
                }
            }
        }
        catch (System.Exception ex)
        {
            if (DebugHelper.enableLog)
                Debug.LogError(ex);
        }

        GameObject tileHitFX = null;
        try
        {
            PlayAni(effSpriteOffense, jvalue_.offense_effect);
            Util.StartCoroutine(WDirection.SimulateSound(jvalue_.damage_sound));

            if (TypeUtil.isBossUnit(jvalue_.unit_type))
            {
                // 보스 유닛들(210002,210004,210005,210007)의 피격 시 타일이 터진다.
                Vector3 tilePos = GoToEffectPosition(defenseObject.transform.position + adjustEffectPos, inverse_);
                GameObject hitFXPrefab = WarcloudApp.BF.FX.GroundExplosionTilePrefab;
                tileHitFX = NGUITools.AddChild(defenseObject, hitFXPrefab); // defenseObject 자식으로 만들어놓으면 defenseFU.unit동기화에 따라 FU아래 유닛 밑으로 움직이고 있음
                tileHitFX.transform.position = tilePos; // 좌표 세팅을 먼저해준다
                Vector3 localPos = tileHitFX.transform.localPosition; // 이후 localPos를 다시 구해서 prefab과 합쳐준다
                tileHitFX.transform.localPosition = localPos + hitFXPrefab.transform.localPosition;
            }
        }
        catch (System.Exception ex)
        {
            if (DebugHelper.enableLog)
                Debug.LogError(ex);
        }

        yield return new WaitForSeconds(jvalue_.offense_effect_total * ContentsValue.battleSpeed);

        try
        {
            // Nulling mEffectObject here makes the next ResetObjects build a new one.
            ReleaseEffect();
        }
        catch (System.Exception ex)
        {
            if (DebugHelper.enableLog)
                Debug.LogError(ex);
        }
    }
    /// <summary>
    /// The attacker counts as the player's when offenseFU is not an enemy, or by unit type when
    /// offenseFU is null. A miss drops the effect by a random 50 to 80 units and shows the miss
    /// visual after defense_start. A damage-free, non-buff attack may only show the shield and then
    /// ends without the defense animation, shake, vibration or idle reset. Otherwise the defender
    /// plays defense_action and a hit visual, the camera shakes when the attack is not the
    /// player's, a critical vibrates, and after defense_total the defender returns to idle.
    /// </summary>
    protected override IEnumerator SimulateDefense()
    {
        bool myUnitAttack = offenseFU != null ? !offenseFU.isEnemy : Util.IsMyUnit(jvalue_.unit_type);
        BattleUnitControl buc = null;
        if(defenseObject != null)
        {
            buc = defenseObject.GetComponent<BattleUnitControl>();
        }
        string hitType = historyDefense != null ? historyDefense._hit : string.Empty;
        bool isMiss = hitType == "miss";
        // One frame's wait lets the offense-effect coroutine, started after this one, place the
        // effect before the miss offset below is applied to it.
        yield return null;
        if (isMiss && buc != null)
        {
            // 미스시 이펙트 위치 조정
            offenseEffectObject.transform.parent = WarcloudApp.BF.CoreScript.gameObject.transform;
            Vector3 effectPos = offenseEffectObject.transform.localPosition;
            effectPos.y -= Random.Range(50.0f, 80.0f);
            offenseEffectObject.transform.localPosition = effectPos;
        }
        yield return new WaitForSeconds(jvalue_.defense_start * ContentsValue.battleSpeed);
        if (isMiss && buc != null)
        {
            if (offenseFU != null && offenseFU.bunit != null && offenseFU.bunit.Type.category_ == "infantry")
                SFXTable.Play(SFX.MISS_GUN);
            buc.ShowMissVisual();
        }

        // With a null offense record or a "buff" action this branch is skipped and the defender
        // animates as if hit.
        if (hasdamage_ == false && historyOffense != null && historyOffense._action != "buff")
        {
            // 쉴드 처리
            if (!isMiss && buc != null)
            {
                if (buc.hasInvincible == true && hitType == "hit")
                {
                    // 실드가 해제된 후에 방어해도 실드 방어 이펙트가 보이지 않도록 수정
                    if (mShieldEffect == null)
                        mShieldEffect = CreateEffectObject();
                    tk2dAnimatedSprite effectSpr = mShieldEffect.GetComponent<tk2dAnimatedSprite>();
                    if (effectSpr != null)
                    {
                        NGUITools.SetLayer(mShieldEffect, LayerMask.NameToLayer("stance"));
                        mShieldEffect.transform.localScale = Vector3.one;
                        mShieldEffect.transform.position = defenseObject.transform.position;
                        if (inverse_)
                            Util.SetReverseRender(mShieldEffect);

                        mShieldEffect.renderer.enabled = true;
                        effectSpr.Play("shield");
                    }
                }
            }
            yield break;
        }
        if (aniSpriteDefense != null)
        {
            PlayAni(aniSpriteDefense, jvalue_.defense_action);
        }

        if (!isMiss)
        {
            // The obstacle visual is tried whenever this unit branch does not run, including a
            // "critical" on a unit.
            if (buc != null && hitType == "hit")
            {
                buc.ShowHitVisual();
            }
            else if (defenseObject != null)
            {
                BattleObstacleControl boc = defenseObject.GetComponent<BattleObstacleControl>();
                if (boc != null && boc.IsShow())
                {
                    boc.ShowHitVisual();
                }
            }
        }
        if (!myUnitAttack)
        {
            WarcloudApp.BF.Cameras.cameraImpact.ImpactRandom(new Vector3(-5.0f, -5.0f, 15.0f), new Vector3(5.0f, 5.0f, 20.0f), 0.05f);
        }

        if (hitType == "critical")
        {
            // 치명타 Vibrate!
            Util.Vibrate();
        }
        yield return new WaitForSeconds(jvalue_.defense_total* ContentsValue.battleSpeed);
        if (aniSpriteDefense != null)
        {
            aniSpriteDefense.Play("idle");
        }
    }
}
