using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A face or web picture: defaultSprite shows a sprite from the atlas, wwwTexture a picture
/// downloaded from a URL, and one of the two is on show. Faces are kept by URL until ClearCache;
/// web pictures are fetched every time.
/// </summary>
public class WWWTexture : MonoBehaviour
{
	public UISprite defaultSprite;
	public UITexture wwwTexture;

	static Dictionary<string, Texture2D> mCache = new Dictionary<string, Texture2D>();

	// The URL the picture on show should come from; a later call wins over a download still on its way.
	string mURL;

	/// <summary>
	/// Shows the sprite instead of any picture.
	/// </summary>
	public string spriteName
	{
		get { return defaultSprite.spriteName; }
		set
		{
			mURL = null;
			defaultSprite.spriteName = value;
			UIHelper.SetActive(defaultSprite.gameObject, true);
			UIHelper.SetActive(wwwTexture.gameObject, false);
		}
	}

	/// <summary>
	/// The sprite stays on show until the face has come.
	/// </summary>
	public void SetURL(string _url)
	{
		mURL = _url;
		Texture2D tex;
		if (mCache.TryGetValue(_url, out tex) && tex != null)
		{
			ShowTexture(tex);
			return;
		}
		Util.StartCoroutine(CO_Load(_url, true));
	}

	public void SetWebImageURL(string _url)
	{
		mURL = _url;
		Util.StartCoroutine(CO_Load(_url, false));
	}

	public static void ClearCache()
	{
		foreach (Texture2D tex in mCache.Values)
		{
			if (tex != null)
			{
				Destroy(tex);
			}
		}
		mCache.Clear();
	}

	IEnumerator CO_Load(string _url, bool _keep)
	{
		WWW www = new WWW(_url);
		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			if (DebugHelper.enableLog) Debug.Log("WWWTexture : WWW Error : " + www.error + " : " + _url);
			yield break;
		}

		Texture2D tex = www.texture;
		if (_keep)
		{
			mCache[_url] = tex;
		}
		// The texture may have been destroyed or given another picture meanwhile.
		if (this != null && mURL == _url)
		{
			ShowTexture(tex);
		}
	}

	void ShowTexture(Texture2D _tex)
	{
		wwwTexture.mainTexture = _tex;
		UIHelper.SetActive(wwwTexture.gameObject, true);
		UIHelper.SetActive(defaultSprite.gameObject, false);
	}
}
