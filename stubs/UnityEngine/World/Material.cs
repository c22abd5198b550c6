// Stands in for the Unity engine: Material and Shader, which keep the values set on them (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		internal Shader(string name)
		{
			this.name = name;
		}

		// Any card would do: nothing is drawn.
		public bool isSupported
		{
			get { return true; }
		}
	}

	public class Material : Object
	{
		// Lists rather than dictionaries, so that Instantiate's copy gets its own values.
		List<string> mColorNames = new List<string>();
		List<Color> mColors = new List<Color>();
		List<string> mTextureNames = new List<string>();
		List<Texture> mTextures = new List<Texture>();
		List<string> mFloatNames = new List<string>();
		List<float> mFloats = new List<float>();
		Vector2 mMainTextureScale = new Vector2(1f, 1f);
		Vector2 mMainTextureOffset;

		// A blank material, for an asset that is not on disk.
		internal Material() : this(new Shader("Diffuse"))
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		// A copy of another material, with its own values.
		public Material(Material source)
		{
			shader = source.shader;
			mColorNames.AddRange(source.mColorNames);
			mColors.AddRange(source.mColors);
			mTextureNames.AddRange(source.mTextureNames);
			mTextures.AddRange(source.mTextures);
			mFloatNames.AddRange(source.mFloatNames);
			mFloats.AddRange(source.mFloats);
			mMainTextureScale = source.mMainTextureScale;
			mMainTextureOffset = source.mMainTextureOffset;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return mMainTextureScale; }
			set { mMainTextureScale = value; }
		}

		public Vector2 mainTextureOffset
		{
			get { return mMainTextureOffset; }
			set { mMainTextureOffset = value; }
		}

		// A colour never set reads as white, the usual default of a shader's colour.
		Color GetColor(string propertyName)
		{
			int i = mColorNames.IndexOf(propertyName);
			return i < 0 ? Color.white : mColors[i];
		}

		public void SetColor(string propertyName, Color color)
		{
			int i = mColorNames.IndexOf(propertyName);
			if (i < 0)
			{
				mColorNames.Add(propertyName);
				mColors.Add(color);
			}
			else
				mColors[i] = color;
		}

		public Texture GetTexture(string propertyName)
		{
			int i = mTextureNames.IndexOf(propertyName);
			return i < 0 ? null : mTextures[i];
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			int i = mTextureNames.IndexOf(propertyName);
			if (i < 0)
			{
				mTextureNames.Add(propertyName);
				mTextures.Add(texture);
			}
			else
				mTextures[i] = texture;
		}

		public void SetFloat(string propertyName, float value)
		{
			int i = mFloatNames.IndexOf(propertyName);
			if (i < 0)
			{
				mFloatNames.Add(propertyName);
				mFloats.Add(value);
			}
			else
				mFloats[i] = value;
		}
	}
}
