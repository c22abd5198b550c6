// Stands in for the NGUI toolkit: a sprite drawn as nine slices that keep their borders when scaled.
using UnityEngine;

public class UISlicedSprite : UISprite
{
	bool mFillCenter = true;

	public bool fillCenter
	{
		get { return mFillCenter; }
		set { if (mFillCenter != value) { mFillCenter = value; MarkAsChanged(); } }
	}

	/// <summary>
	/// A sliced sprite keeps its size; only its position and size are rounded.
	/// </summary>
	public override void MakePixelPerfect()
	{
		Vector3 scale = transform.localScale;
		base.MakePixelPerfect();
		transform.localScale = new Vector3(Mathf.Round(scale.x), Mathf.Round(scale.y), 1f);
	}
}
