// Stands in for the NGUI toolkit: an atlas, a list of named sprites on one material.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Material, sprites and coordinates are read and written through the replacement atlas when one is
/// set, and through its own replacement after that; GetSprite returns the first exact name match,
/// or null.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
		public float paddingLeft = 0f;
		public float paddingRight = 0f;
		public float paddingTop = 0f;
		public float paddingBottom = 0f;
	}

	public enum Coordinates
	{
		Pixels,
		TexCoords,
	}

	Material material;
	List<Sprite> sprites = new List<Sprite>();
	Coordinates mCoordinates = Coordinates.Pixels;
	UIAtlas mReplacement;

	/// <summary>
	/// Another atlas that stands in for this one; everything is read from it when set.
	/// </summary>
	public UIAtlas replacement
	{
		get { return mReplacement; }
		set { mReplacement = (value == this) ? null : value; }
	}

	public Material spriteMaterial
	{
		get { return (mReplacement != null) ? mReplacement.spriteMaterial : material; }
		set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
	}

	public List<Sprite> spriteList
	{
		get { return (mReplacement != null) ? mReplacement.spriteList : sprites; }
		set { if (mReplacement != null) mReplacement.spriteList = value; else sprites = value; }
	}

	public Texture texture
	{
		get
		{
			Material mat = spriteMaterial;
			return (mat != null) ? mat.mainTexture : null;
		}
	}

	public Coordinates coordinates
	{
		get { return (mReplacement != null) ? mReplacement.coordinates : mCoordinates; }
		set { if (mReplacement != null) mReplacement.coordinates = value; else mCoordinates = value; }
	}

	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in spriteList)
		{
			if (s.name == name) return s;
		}
		return null;
	}
}
