/*
 * Tweens all four color channels of a tk2dSprite the same way: after delay, each frame moves the
 * sprite color toward the target by the accumulated ratio, and Loop mode alternates targets
 * between to and from.
 */
using UnityEngine;

public class TKTweenColor : MonoBehaviour {
	public tk2dSprite targetSprite;

	public float duration = 1f;
	public Color from = Color.white, to = Color.white;
	
	public bool startOnAwake = true;
	private float mDelay;
	public float delay;
	
	private bool mChangeColor;
	private Color mTargetColor;
	public enum TweenType{ One, Loop};
	public TweenType tweenType = TweenType.One;
	
	float mColorRatio =0f;
	
	// Use this for initialization
	public static TKTweenColor Begin(GameObject go, float _duration, Color _targetColor)
	{
		TKTweenColor comp = go.GetComponent<TKTweenColor>();
		if (comp == null)
		{
			comp = go.AddComponent<TKTweenColor>();
		}
		comp.duration = _duration;
		comp.StartTween(_targetColor);
        comp.to = _targetColor;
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
	
	void StartTween(Color targetColor)
	{
		if(targetSprite != null)
		{
			// delay is reapplied on every restart, so a looping tween pauses delay seconds at each
			// end.
			mDelay = delay;
			mTargetColor = targetColor;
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
			
			// With duration 2 and 0.5 s frames the ratio goes 0.25, 0.5, 0.75, 1; since each step
			// lerps from the current color, the remaining gap shrinks by factors 0.75, 0.5, 0.25,
			// then closes.
			mColorRatio += duration == 0f ? 1f : Time.deltaTime/duration ;
			bool deligateComplete = false;
			if(mColorRatio >=1f) {
				mColorRatio = 1f;
				mChangeColor = false;
				deligateComplete = true;
			}
			
			tar.r = Mathf.Lerp(tarBeforeColor.r, mTargetColor.r, mColorRatio);
			tar.g = Mathf.Lerp(tarBeforeColor.g, mTargetColor.g, mColorRatio);
			tar.b = Mathf.Lerp(tarBeforeColor.b, mTargetColor.b, mColorRatio);
			tar.a = Mathf.Lerp(tarBeforeColor.a, mTargetColor.a, mColorRatio);
			

			targetSprite.color = tar;
			if(deligateComplete) {
				if(tweenType == TweenType.Loop) {
					// After reaching to, the next leg heads to from; otherwise it heads to to.
					StartTween(mTargetColor == to ? from: to);			
				}
			}
		}
	}
}
