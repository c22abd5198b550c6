// Stands in for the NGUI toolkit: a widget showing a whole texture.
using UnityEngine;

public class UITexture : UIWidget
{
	Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { if (mTexture != value) { mTexture = value; mChanged = true; } }
	}
}
