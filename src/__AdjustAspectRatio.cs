/*
 * Scales a UISprite's transform so its atlas sprite keeps its aspect ratio against baseSize,
 * either fitting inside it or covering it; AdjustFit repeats the last chosen mode one frame later.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class __AdjustAspectRatio : MonoBehaviour {
	
	public float baseSize = 0.0f;
	
	public bool innerFit = false;
	public bool outerFit = false;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void AdjustFit(UISprite _ui)
	{
		StartCoroutine(CO_AdjustFit(_ui));
	}
	
	private IEnumerator CO_AdjustFit(UISprite _ui)
	{
		yield return null; // dummy render 완료를 대기한다음...
		if (innerFit) InnerFit(_ui);
		if (outerFit) OuterFit(_ui);
	}
	
	public void InnerFit(UISprite _ui)
	{
		innerFit = true;
		outerFit = false;
		
		float w = baseSize;
		float h = 0.0f;

		if(_ui.GetAtlasSprite().outer.width < _ui.GetAtlasSprite().outer.height)
		{
			// For baseSize 100 and a 50 by 200 sprite, h is 25, giving a scale of (25, 100), so
			// the long side equals baseSize.
			h = w * _ui.GetAtlasSprite().outer.width/_ui.GetAtlasSprite().outer.height;
			_ui.transform.localScale = new Vector3(h, w, 0.0f);
		}
		else
		{
			h = w * _ui.GetAtlasSprite().outer.height/_ui.GetAtlasSprite().outer.width;
			_ui.transform.localScale = new Vector3(w, h, 0.0f);
		}
	}
	
	public void OuterFit(UISprite _ui)
	{
		innerFit = false;
		outerFit = true;
		
		float w = 0.0f;
		float h = baseSize;
		
		if(_ui.GetAtlasSprite().outer.width < _ui.GetAtlasSprite().outer.height)
		{
			/// 현재보고 있는 사이즈가 대상보다 세로로 더 길때.!
			w = h * _ui.GetAtlasSprite().outer.height/_ui.GetAtlasSprite().outer.width;
			// The same sprite gives w = 400 here and a scale of (100, 400), so the short side
			// equals baseSize and the sprite overflows it.
			_ui.transform.localScale = new Vector3(h, w, 0.0f);
		}
		else
		{
			/// 현재보고 있는 사이즈가 대상보다 가로로 더 길때.!
			w = h * _ui.GetAtlasSprite().outer.width/_ui.GetAtlasSprite().outer.height;
			_ui.transform.localScale = new Vector3(w, h, 0.0f);
		}
	}
}
