using UnityEngine;

public class __AtlasSprite : UIWidget
{
	public UIAtlas mAtlas;
	public string mSpriteName;
	
	/// <summary>
	/// Per instance, so each instance keeps its own countdown and resets its sprite every 5 seconds.
	/// </summary>
	float interval = 5.0f;
	
	// Update is called once per frame
	void Update () {
		
		interval -= Time.deltaTime;
		if(0 < interval) return;
		interval = 5.0f;
		
		ResetSprite(mAtlas, mSpriteName, this.gameObject);
	}
	
	private void ResetSprite(UIAtlas _atlas, string _sprite, GameObject _go)
	{
		if(null != _atlas)
		{
			this.gameObject.renderer.material = _atlas.spriteMaterial;
			
			UIAtlas.Sprite s = _atlas.GetSprite(mSpriteName);
			if(null != s)
			{
				Texture t = _atlas.spriteMaterial.mainTexture;
				if(null != t)
				{
					Rect uv = s.outer;
					Rect uv2 = uv;
					
					// Pixel-based atlases are converted to 0..1 UVs before they become the texture
					// scale and offset.
					if (_atlas.coordinates == UIAtlas.Coordinates.Pixels)
						uv2 = NGUIMath.ConvertToTexCoords(uv2, t.width, t.height);
					
					_go.renderer.material.mainTextureScale = new Vector2(uv2.width, uv2.height);
					_go.renderer.material.mainTextureOffset = new Vector2(uv2.x, uv2.y);
				}
			}
		}
	}
}
