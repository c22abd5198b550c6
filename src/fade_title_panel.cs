/*
 * Fading title panel driven by the phase chain None, FadeIn, Show, FadeOut, Done. SetPhase sets
 * the alpha of active widget targets, starts tweens and loads phaseDelay; Update counts the delay
 * down and moves to the next phase. Done runs fadeOutCallback and destroys the object. With the
 * default times, a panel started by StartFadeIn is destroyed about 4 s later (1 + 2.5 + 0.5). Each
 * public entry point runs Init lazily, so they work before Start.
 */
using UnityEngine;

public class fade_title_panel : MonoBehaviour
{
	public enum Phase
	{
		None,	
		FadeIn,
		Show,
		FadeOut,
		Done,
	}
	
	public delegate void FadeOutCallback();

	public UILabel Label_Title;
	public GameObject BlackBG;
	
	public float fadeInTime = 1;
	public float showTime = 2.5f;
	public float fadeOutTime = 0.5f;

	public GameObject[] tweenTargets;

	protected Phase phase;
	/// <summary>
	/// Seconds left in the current phase; zero means Update waits, as it does in None.
	/// </summary>
	float phaseDelay;
	
	public FadeOutCallback fadeOutCallback;

	private bool mInit = false;
	private bool destroyed = false;
	public bool isHiding { get { return phase == Phase.FadeOut || phase == Phase.Done; } }

	
	protected virtual void Start()
	{
		Init();
	}

	private void Init()
	{
		if(!mInit)
		{
			mInit = true;
			Label_Title.text = string.Empty;
			SetPhase(Phase.None);
		}
	}

	private void OnDestroy()
	{
		this.destroyed = true;
	}

	void Update()
	{
		// A phase entered with a delay of 0 or less is not advanced here, so a zero fadeInTime,
		// showTime or fadeOutTime stops the chain at that phase.
		if(phaseDelay > 0)
		{
			phaseDelay -= Time.deltaTime;
			if(phaseDelay <= 0 && phase != Phase.Done)
			{
				SetPhase(phase+1);
			}
		}
	}
	
	public void SetTitle(string title, FadeOutCallback _fadeOutCallback)
	{
		SetTitleLabel(title);
		fadeOutCallback = _fadeOutCallback;
	}
	
	protected virtual void SetTitleLabel(string title)
	{
		Init();
		Label_Title.text = title;
	}
	
	public void ShowBlackBG(bool show)
	{
		Init();
		UIWidget widget = BlackBG.GetComponent<UIWidget>();
		if(widget != null)
		{
			widget.alpha = show ? 1 : 0;
		}
	}
	
	public void StartFadeIn()
	{
		Init();
		SetPhase(Phase.FadeIn);
	}
	
	public void StartShow()
	{
		Init();
		SetPhase(Phase.Show);
	}
	
	public virtual void SetPhase(Phase _phase)
	{
		if (this.destroyed)
		{
			return;
		}

		phase = _phase;
		
		switch(phase)
		{
		case Phase.None:
			SetAlpha(0);
			phaseDelay = 0;
			break;
			
		case Phase.FadeIn:
			SetAlpha(0);
			SetTweenAlpha(1, fadeInTime);
			phaseDelay = fadeInTime;
			break;
			
		case Phase.Show:
			SetAlpha(1);
			phaseDelay = showTime;
			break;
			
		case Phase.FadeOut:
			SetAlpha(1);
			SetTweenAlpha(0, fadeOutTime);
			// The black background is faded out here as well, with its own tween.
			TweenAlpha ta = TweenAlpha.Begin(this.BlackBG.gameObject, fadeOutTime, 0);
			ta.method = UITweener.Method.EaseInOut;
			phaseDelay = fadeOutTime;
			break;
			
		case Phase.Done:
			if(fadeOutCallback != null)
			{
				fadeOutCallback();
			}
			
			Destroy(this.gameObject);
			break;
		}
	}
	
	void SetTweenAlpha(float a, float time)
	{
		if (this.destroyed)
		{
			return;
		}
		
		foreach(GameObject target in this.tweenTargets)
		{
			// Inactive targets and targets without a UIWidget are skipped.
			if(target.active)
			{
				if(target.GetComponent<UIWidget>() != null)
				{
					TweenAlpha ta = TweenAlpha.Begin(target, time, a);
					ta.method = UITweener.Method.EaseInOut;
				}
			}
		}		
	}
	
	void SetAlpha(float a)
	{
		if (this.destroyed)
		{
			return;
		}
		
		foreach(GameObject target in this.tweenTargets)
		{
			if(target.active)
			{
				UIWidget widget = target.GetComponent<UIWidget>();
				if(widget != null)
				{
					widget.alpha = a;
				}
			}
		}
	}
}
