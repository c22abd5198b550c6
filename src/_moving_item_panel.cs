/*
 * Animates one reward icon in steps driven by Update. After an optional random delay it drops to a
 * random nearby spot in an arc, pauses, then flies to the object found by ObjectTag.Find with the
 * type and tag set in SetIcon. On arrival it blinks and calls the apply handler once with that
 * object, then destroys itself. If the target is missing when the icon starts or continues flying,
 * it is destroyed at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class _moving_item_panel : MonoBehaviour
{
    private enum Phase
    {
        None,
        Drop,//落とす演出
        Waiting,//ふるーっと待つ
        Moving,//ふわ～っと最終場所に飛んで来る
        Apply,//アップデートを適用
        End,//終了
    }

    /// <summary>
    /// Callback that receives the target object once, when the Apply phase begins.
    /// </summary>
    public delegate void ApplyHandler(GameObject go);

    public UISprite Sprite_Icon;
    public UISprite Sprite_Shadow;

    private float dropTime = 0.35f;
    private float waitingTime = 0.15f;
    private float gatherTime = 0.5f;
    private float applyShowTime = 1f;
    /// <summary>
    /// Arc height in the Drop phase; SetPhase gives it a random value for Drop and sets it to 0 for
    /// Moving, so flying has no arc.
    /// </summary>
    private float popupHeight = 100f;
    private bool randomDelay = true;
    
    private Vector3 startPos;
    private Vector3 targetPos;
    private float phaseRemainTime;
    private Vector3 orgIconPos;
    private Vector3 orgNumberPos;
    private Phase phase = Phase.None;
    private bool mInit;

    ObjectType targetType = ObjectType.Unit;
    string targetTagName;
    ApplyHandler mApplyHandler;
    
    void Start()
    {
        Init();
    }

    private void Init()
    {
        if (!mInit)
        {
            orgIconPos = Sprite_Icon.transform.localPosition;
            
            if (randomDelay)
            {
                // Gives each icon a random start delay of 0 to 0.5 s, so several icons spawned
                // together do not move in step.
                float delayTime = UnityEngine.Random.Range(0.0f, 0.5f);
                StartCoroutine( DelayedShow( delayTime ) );
            }
            else
            {
                SetPhase(Phase.Drop);
            }
            
            mInit = true;
        }
    }

    /// <summary>
    /// Must be called before the Moving phase, since UpdateTargetPos and Apply look up the target
    /// with these values.
    /// </summary>
    public void SetIcon(string iconSpriteName, ObjectType _targetType, string _targetTagName, int _amount, ApplyHandler applyHandler = null)
    {
        Sprite_Icon.spriteName = iconSpriteName;
        this.targetType = _targetType;
        this.targetTagName = _targetTagName;
        this.mApplyHandler = applyHandler;
        
    }

    private void ShowAll( bool show )
    {
        UIHelper.SetActive( Sprite_Icon.gameObject, show );
        UIHelper.SetActive( Sprite_Shadow.gameObject, show );
    }

    private IEnumerator DelayedShow( float delayTime )
    {
        if ( 0 < delayTime )
        {
            ShowAll( false );
            yield return new WaitForSeconds(delayTime);
            ShowAll( true );
        }
        
        SetPhase( Phase.Drop );
    }
    
    private void SetPhase(Phase _phase)
    {
        phase = _phase;
        switch (phase)
        {
            case Phase.Drop:
                startPos = transform.localPosition;
                targetPos = transform.localPosition;
		//Lvによる重なり防止対策
				targetPos.x += UnityEngine.Random.Range(-WarcloudApp.TileWidth * 2f, WarcloudApp.TileWidth * 2f);
				targetPos.y += UnityEngine.Random.Range(-WarcloudApp.TileHeight * 2f, WarcloudApp.TileHeight * 2f);
                popupHeight = UnityEngine.Random.Range(WarcloudApp.TileHeight * 1f, WarcloudApp.TileHeight * 3f);
                phaseRemainTime = dropTime;
                SFXTable.Play(SFX.REWARD_POPUP);
                break;
            case Phase.Waiting:
                phaseRemainTime = waitingTime;
                break;
            case Phase.Moving:
                
                UIHelper.SetActive( Sprite_Shadow.gameObject, false );
                startPos = transform.localPosition;
                UpdateTargetPos();
                popupHeight = 0;
                phaseRemainTime = gatherTime;
                break;
            case Phase.Apply:
                // Alpha ping-pongs between the current value and 0 every 0.2 s, making the icon
                // blink during applyShowTime.
                TweenAlpha blink = TweenAlpha.Begin(gameObject, 0.2f, 0f);
                blink.method = UITweener.Method.EaseInOut;
                blink.style = UITweener.Style.PingPong;
                if(mApplyHandler != null)
                {
                    ObjectTag objectTag = ObjectTag.Find(targetType, targetTagName);
                    if (objectTag != null)
                    {
                        mApplyHandler( objectTag.gameObject );
                    }
                    // Cleared after the call so the handler is never invoked twice.
                    mApplyHandler = null;
                }
                phaseRemainTime = applyShowTime;
                break;
            case Phase.End:
                UIHelper.SetActive( Sprite_Icon.gameObject, false );
				UIHelper.SetActive( Sprite_Shadow.gameObject, false );
				Destroy(gameObject);
                break;
            default:
                break;
        }
    }

    private void UpdateTargetPos()
    {
        // Called on entering Moving and on every Moving frame, so the icon follows a target that
        // moves.
        ObjectTag objectTag = ObjectTag.Find(targetType, targetTagName);
        if (objectTag != null)
        {
            targetPos = objectTag.gameObject.transform.localPosition;
            if (targetType == ObjectType.Unit)
            {
                // For units, the UnitControl's local position is added to the tagged object's
                // position.
                UnitControl uc = Util.GetUnitControl( objectTag.gameObject );
                if (uc != null)
                {
                    targetPos += uc.transform.localPosition;
                }
            }
            // Puts the end point 50 up and 10 nearer in z than the target.
            targetPos.z -= 10;
            targetPos.y += 50;
        }
        else
        {
            // 対象部隊が死亡していたら、終了してしまう
            SetPhase(Phase.End);
        }
    }

    private void Update()
    {
        // Phase None means the phase sequence has not started yet (for example during the start
        // delay), so nothing is animated.
        if (phase != Phase.None && phaseRemainTime > 0)
        {
            phaseRemainTime -= Time.deltaTime;

            // ズレて表示させたい
            if(phase == Phase.Drop || phase == Phase.Moving)
            {
                
                if (phase == Phase.Moving)
                {
                    //targetが移動してしまっている場合の対策
                    UpdateTargetPos();
                }

                // Each phase is timed against its own length: Drop by dropTime, Moving by gatherTime.
                float percentTime = 1 - (phaseRemainTime / (phase == Phase.Moving ? gatherTime : dropTime));
                if (percentTime <= 0)
                {
                    percentTime = 0;
                }
                // Ease-out: position moves fast at first and slows near the target.
                percentTime = Mathf.Sin(Mathf.PI / 2 * percentTime);
                
                float amountZ = Mathf.Sin(Mathf.PI * percentTime) * popupHeight;
                float x = Mathf.Lerp(startPos.x, targetPos.x, percentTime);
                float y = Mathf.Lerp(startPos.y, targetPos.y, percentTime);
                float z = Mathf.Lerp(startPos.z, targetPos.z, percentTime);
                transform.localPosition = new Vector3( x, y, z );
                
                Vector3 iconPos = Sprite_Icon.transform.localPosition;
                // The arc is applied to the icon only, relative to its original y, so the shadow
                // stays on the ground path.
                iconPos.y = orgIconPos.y + amountZ;
                Sprite_Icon.transform.localPosition = iconPos;
            }

            // The phases run Drop, Waiting, Moving, Apply, End; each step is taken once its timer
            // has run out.
            if (phaseRemainTime <= 0)
            {
                if (phase == Phase.Drop)
                {
                    SetPhase(Phase.Waiting);
                }
                else if (phase == Phase.Waiting)
                {
                    SetPhase(Phase.Moving);
                }
                else if (phase == Phase.Moving)
                {
                    SetPhase(Phase.Apply);
                }
                else if (phase == Phase.Apply)
                {
                    SetPhase(Phase.End);
                }
                
            }
        }
    }
}
