// Stands in for the NGUI toolkit: tweens the colour of a widget (on the object or below it), else of its material or light.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) return w.color;
			Renderer ren = gameObject.renderer;
			if (ren != null) return ren.material.color;
			Light lt = gameObject.light;
			if (lt != null) return lt.color;
			return Color.black;
		}
		set
		{
			UIWidget w = GetComponentInChildren<UIWidget>();
			if (w != null) { w.color = value; return; }
			Renderer ren = gameObject.renderer;
			if (ren != null) { ren.material.color = value; return; }
			Light lt = gameObject.light;
			if (lt != null) lt.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	/// <summary>
	/// Tints go from its colour now to color; a duration of 0 or less sets it at once.
	/// </summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
