using UnityEngine;

/// <summary>
/// Buttons are interactive UI components that allow you to define 2 additional colors: hover, and pressed, which tween to from the original color when needed.
/// This can be used to show hover and pressed states of your widgets, such as buttons. It's highly recommended to use this script in addition to UIButtonScale
/// when you need additional visual feedback, as UIButtonScale modifies a transform, which is not compatible with widgets and thus can't be batched by UIPanels.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Color Ex")]
public class UIButtonColorEx : MonoBehaviour
{
    /// <summary>
    /// Every target is tweened, but only the first target's colour is cached as the default.
    /// </summary>
    public GameObject[] tweenTargets;
	public Color hover = Color.white;   // Color used on mouse hover
	public Color pressed = Color.white; // Color used on mouse down
	public float duration = 0.2f;       // Transition duration, if any

	protected Color mColor;
	protected bool mInitDone = false;
	protected bool mStarted = false;
	protected bool mHighlighted = false;

	/// <summary>
	/// What color is being used by the button?
	/// </summary>

	public Color defaultColor { get { return mColor; } set { mColor = value; } }

	/// <summary>
	/// Initialize on start if not done yet.
	/// </summary>

	void Start ()
	{
		mStarted = true;
		if (!mInitDone) Init();
	}

	/// <summary>
	/// Refresh the hover state when re-enabled.
	/// </summary>

	protected virtual void OnEnable ()
	{
		// Re-checks only if it was highlighted when disabled, so a pointer still over it restores
		// hover.
		if (mStarted && mHighlighted)
			OnHover(UICamera.IsHighlighted(gameObject));
	}

	/// <summary>
	/// Restore the default color on disable.
	/// </summary>

	void OnDisable ()
	{
        foreach (GameObject button in tweenTargets)
        {
            // Inactive targets keep their tween.
            if (button != null && button.active)
            {
                TweenColor tc = button.GetComponent<TweenColor>();

                if (tc != null)
                {
                    // Snaps back to the default and stops the tween so re-enabling does not resume
                    // a half-finished colour.
                    tc.color = mColor;
                    tc.enabled = false;
                }
            }
        }
	}

	/// <summary>
	/// Cache the default color.
	/// </summary>

	protected void Init ()
	{
		mInitDone = true;

        // With no targets set, the button colours itself.
        if (tweenTargets == null || tweenTargets.Length == 0)
        {
            tweenTargets = new GameObject[1] { gameObject };
        }

        if (tweenTargets[0] == null)
        {
            tweenTargets[0] = gameObject;
        }
        GameObject target = tweenTargets[0];
        UIWidget widget = target.GetComponent<UIWidget>();

		// Source order is UIWidget colour, then renderer material, then light. With none, the
		// component disables itself and ignores input.
		if (widget != null)
		{
			mColor = widget.color;
		}
		else
		{
            Renderer ren = target.renderer;

			if (ren != null)
			{
				mColor = ren.material.color;
			}
			else
			{
				Light lt = target.light;

				if (lt != null)
				{
					mColor = lt.color;
				}
				else
				{
					if (DebugHelper.enableLog) Debug.LogWarning(NGUITools.GetHierarchy(gameObject) + " has nothing for UIButtonColor to color", this);
					enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Visual feedback: pressed or not?
	/// </summary>

	protected virtual void OnPress (bool isPressed)
	{
		// A press may arrive before Start, so the default colour is cached on demand.
		if (!mInitDone) Init();
		if (enabled)
        {
            foreach (GameObject button in tweenTargets)
            {
                // On release, returns to hover while the pointer is still over the button,
                // otherwise to the default.
                TweenColor.Begin(button, duration, isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor));
            }
        }
	}

	/// <summary>
	/// Visual feedback: hover or not?
	/// </summary>

	protected virtual void OnHover (bool isOver)
	{
		if (enabled)
		{
			if (!mInitDone) Init();

            foreach (GameObject button in tweenTargets)
            {
                TweenColor.Begin(button, duration, isOver ? hover : mColor);
            }

			// Only updated while enabled, so OnEnable sees the last enabled hover state.
			mHighlighted = isOver;
		}
	}
}
