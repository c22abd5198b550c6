// Stands in for the NGUI toolkit: a widget showing one sprite of an atlas.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;
	UIAtlas.Sprite mSprite;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				mSprite = null;
				mChanged = true;
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				mSprite = null;
				mChanged = true;
			}
		}
	}

	/// <summary>
	/// The atlas entry for spriteName, or null when there is no atlas or no such sprite.
	/// </summary>
	public UIAtlas.Sprite GetAtlasSprite()
	{
		if (mSprite == null && mAtlas != null && !string.IsNullOrEmpty(mSpriteName))
			mSprite = mAtlas.GetSprite(mSpriteName);
		return mSprite;
	}

	/// <summary>
	/// Sizes the sprite to its pixel size in the atlas.
	/// </summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp != null)
		{
			Rect outer = sp.outer;
			Texture tex = mAtlas.texture;
			float w = outer.width;
			float h = outer.height;
			if (mAtlas.coordinates == UIAtlas.Coordinates.TexCoords && tex != null)
			{
				w *= tex.width;
				h *= tex.height;
			}
			Vector3 scale = transform.localScale;
			scale.x = Mathf.Round(w);
			scale.y = Mathf.Round(h);
			scale.z = 1f;
			transform.localScale = scale;
		}
		base.MakePixelPerfect();
	}
}
