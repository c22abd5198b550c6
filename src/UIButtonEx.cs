/*
 * Makes a colour-tinting button whose interactivity is its collider's enabled state. Hover and
 * press reach the base handlers only while that collider is on and the matching flag is set.
 * Setting isEnabled toggles the collider and tweens every tween target to defaultColor or
 * disabledColor.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/ButtonEx")]
public class UIButtonEx : UIButtonColorEx
{
    public Color disabledColor = Color.grey;
	public bool applyHover = true;
	public bool applyPress = true;

    protected override void OnEnable ()
    {
        // A disabled button skips the base enable handling and snaps straight to disabledColor
        // instead of animating.
        if (isEnabled) base.OnEnable();
        else UpdateColor(false, true);
    }

    protected override void OnHover(bool isOver)
    {
        if (applyHover && isEnabled) base.OnHover(isOver);
    }

    protected override void OnPress(bool isPressed)
    {
		if (applyPress && isEnabled) base.OnPress(isPressed);
    }

    public bool isEnabled
    {
        get
        {
            Collider col = collider;
            return col && col.enabled;
        }
        set
        {
            Collider col = collider;
            if (!col) return;

            // Only an actual change toggles the collider and starts a tween. Without a collider
            // the setter does nothing.
            if (col.enabled != value) {
                col.enabled = value;
                UpdateColor(value, false);
            }
        }
    }

    public void UpdateColor (bool shouldBeEnabled, bool immediate)
    {
        if (tweenTargets != null) {
            if (!mInitDone) Init();
            var clr = shouldBeEnabled ? defaultColor : disabledColor;
            
            foreach (GameObject target in tweenTargets)
            {
                TweenColor tc = TweenColor.Begin(target, 0.15f, clr);
                    
                // Immediate mode still starts the 0.15-second tween, then sets its end colour and
                // stops it, so the target jumps to the colour.
                if (immediate)
                {
                    tc.color = clr;
                    tc.enabled = false;
                }
            }
        }
    }
}
