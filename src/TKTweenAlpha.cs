/*
 * Fades a tk2dSprite's alpha toward a target over duration seconds after an optional delay; Begin
 * adds or reuses the component and starts a tween, and in Loop mode each finish restarts toward
 * the other of from and to.
 */
using UnityEngine;

public class TKTweenAlpha : MonoBehaviour {
	public tk2dSprite targetSprite;

	public float duration = 1f;
	public float from =1, to = 1;
	
	public bool startOnAwake = true;
	private float mDelay;
	public float delay;
	
	private bool mChangeColor;
	private float mTargetAlpha;
	public enum TweenType{ One, Loop};
	public TweenType tweenType = TweenType.One;
	
	float mColorRatio =0f;
	
	// Use this for initialization
	public static TKTweenAlpha Begin(GameObject go, float _duration, float _targetAlpha)
	{
		TKTweenAlpha comp = go.GetComponent<TKTweenAlpha>();
		if (comp == null)
		{
			comp = go.AddComponent<TKTweenAlpha>();
		}
		comp.duration = _duration;
		comp.StartTween(_targetAlpha);
        comp.to = _targetAlpha;
		return comp;
	}
	
	void Start () {
		if(targetSprite == null)
			targetSprite = GetComponent<tk2dSprite>();
		
		if(startOnAwake)
		{
			StartTween(to);
		}
	}

	void StartTween(float targetAlpha)
	{
		if(targetSprite != null)
		{
			mDelay = delay;
			mTargetAlpha = targetAlpha;
			mChangeColor = true;
			mColorRatio = 0f;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if(mDelay > 0f)
		{
			mDelay -= Time.deltaTime;
			return;
		}
		
		if(mChangeColor && targetSprite != null)
		{
			Color tarBeforeColor= targetSprite.color ;
			Color tar= tarBeforeColor ;
			
			// A duration of 0 finishes in a single frame.
			mColorRatio += duration == 0f ? 1f : Time.deltaTime/duration ;
			bool deligateComplete = false;
			if(mColorRatio >=1f) {
				mColorRatio = 1f;
				mChangeColor = false;
				deligateComplete = true;
			}

			// Lerps from the sprite's current alpha each frame rather than a fixed start, so the
			// approach is eased rather than linear, yet it lands exactly on the target when the
			// ratio reaches 1.
			tar.a = Mathf.Lerp(tarBeforeColor.a , mTargetAlpha, mColorRatio);

			targetSprite.color = tar;

			if(deligateComplete) {
				if(tweenType == TweenType.Loop) {
					StartTween(mTargetAlpha != to ? to: from);			
				}
			}
		}
	}
}
