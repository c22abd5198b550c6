/*
 * Static helpers for scene effects, unit shadows, sounds and cameras. Fades and turn banners
 * attach components to the main camera. Direction data is read once from a CSV resource and
 * searched by unit type to size and place shadows, and coroutines play sounds from timing records.
 * LoadData must run before GetData, ResetShadow or ResetBasecampShadow, which read direction_.data
 * without a null check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;
using UT;
using UT.JSON;

public class WDirection
{
	public delegate void Delegate_DarkBackground(Color color);

	//====================================================
	// Scene Functions
	//====================================================
	public static void FadeIn_Scene(float _seconds, Delegate.VoidDelegate _del)
	{
		try
		{
			if(null != Camera.main && null != Camera.main.gameObject) {
				Scene_FadeOut fadeOut = Camera.main.gameObject.GetComponent<Scene_FadeOut>();
				if (null != fadeOut) {
					GameObject.Destroy(fadeOut);
				}
				Scene_FadeIn fadeIn = Camera.main.gameObject.AddComponent<Scene_FadeIn>();
				fadeIn.seconds = _seconds;
				fadeIn.func_after = _del;
			}
		}
		catch(Exception e) {
			if (DebugHelper.enableLog) {
				Debug.LogError(e);
			}
		}
	}

	public static void FadeOut_Scene(float _seconds, Delegate.VoidDelegate _del)
	{
		try
		{
			if(null != Camera.main && null != Camera.main.gameObject) {
				Scene_FadeIn fadeIn = Camera.main.gameObject.GetComponent<Scene_FadeIn>();
				if (null != fadeIn) {
					GameObject.Destroy(fadeIn);
				}
				Scene_FadeOut fadeOut = Camera.main.gameObject.AddComponent<Scene_FadeOut>();
				fadeOut.seconds = _seconds;
				fadeOut.func_after = _del;
			}
		}
		catch(Exception e) {
			if (DebugHelper.enableLog) {
				Debug.LogError(e);
			}
		}
	}
	
	/// <summary>
	/// Adds a new Scene_TurnStart on each call without removing an earlier one.
	/// </summary>
	public static void TurnStart_Scene(int _turn, bool startCombat, Delegate.VoidDelegate _del)
	{
		try
		{
			if(null != Camera.main && null != Camera.main.gameObject) {
				Scene_TurnStart scene = Camera.main.gameObject.AddComponent<Scene_TurnStart>();
				scene.Turn = _turn;
				scene.startCombat = startCombat;
				scene.func_after = _del;
			}
		}
		catch(Exception e) {
			if (DebugHelper.enableLog) {
				Debug.LogError(e);
			}
		}
	}

	//====================================================
	// Information Functions
	//====================================================
	private static JDirection direction_;
		
	/// <summary>
	/// Loads only while direction_ is null. The first line becomes version, and LoadCSV receives
	/// the rest starting at that newline. A text with no newline makes Substring throw.
	/// </summary>
	public static void LoadData()
	{
		if(direction_ == null)
		{
			TextAsset src = (TextAsset)Resources.Load("Json/System_Direction_CSV");
			int firstEnter = src.text.IndexOf('\n');
			
			direction_ = new JDirection();
			direction_.version = src.text.Substring(0, firstEnter);
			direction_.data = DirectionSimulator.LoadCSV(src.text.Substring(firstEnter, src.text.Length - firstEnter));
		}
	}
	
	/// <summary>
	/// Passes the ID through Util.ConvTutorialUnitID, then searches linearly and returns the first
	/// entry with that unit_type, or null.
	/// </summary>
	public static JDirectionData GetData(string _unittype)
	{
		_unittype = Util.ConvTutorialUnitID(_unittype);
		foreach(JDirectionData data in direction_.data)
		{
			if(data.unit_type == _unittype)
				return data;
		}
		
		return null;
	}

	public static void ResetShadow(GameObject go, string unit_type)
	{
		unit_type = Util.ConvTutorialUnitID(unit_type);
		Transform body = go.transform.FindChild("body");
		Transform shadow = body.FindChild("shadow");
		GameObject shadowObject = shadow.gameObject;
		
		float body_Height_Rate = 1.0f;
		
		tk2dAnimatedSprite anim = body.gameObject.GetComponent<tk2dAnimatedSprite>();
		// Offset and scale follow the sprite's vertical scale: scale.y 268.5 gives a rate of 0.5,
		// so shadow_position (0,-20,0) becomes (0,-10,0). With no matching entry the shadow is
		// left unchanged.
		body_Height_Rate = anim.scale.y / 537f;
		
		foreach(JDirectionData data in direction_.data)
		{		
			if(data.unit_type == unit_type)
			{
				shadowObject.transform.localPosition = data.shadow_position.Vector * body_Height_Rate;
				shadowObject.transform.localScale = data.shadow_scale.Vector * body_Height_Rate;
				break;
			}
		}
	}
	
	/// <summary>
	/// The shadow is moved under body so that its local position and scale are set in body's space,
	/// then returned to its original parent. Unity's parent setter keeps the world placement, so
	/// the shadow stays where body's space put it. Without a body child, nothing changes.
	/// </summary>
	public static void ResetBasecampShadow(GameObject shadow, string unit_type)
	{
		unit_type = Util.ConvTutorialUnitID(unit_type);
		Transform go = shadow.transform.parent;
		Transform body = shadow.transform.parent.FindChild("body");
		if(body == null) return;
		
		shadow.transform.parent = body;
		
		float body_Height_Rate = 1.0f;
		
		tk2dAnimatedSprite anim = body.gameObject.GetComponent<tk2dAnimatedSprite>();
		body_Height_Rate = anim.scale.y / 537f;
		
		foreach(JDirectionData data in direction_.data)
		{
			if(data.unit_type == unit_type)
			{
				Vector3 pos = data.shadow_position.Vector * body_Height_Rate;
				
				if(body.transform.localScale.x > 0) // if reversed..
					pos.x = -pos.x;
				
				shadow.transform.localPosition = pos;
				shadow.transform.localScale = data.shadow_scale.Vector * body_Height_Rate;
				break;
			}
		}
		
		shadow.transform.parent = go;
	}
	//====================================================
	// Direction Sound Functions
	//====================================================
	public static IEnumerator SimulateSound(JDirectionSoundType _jv, AudioSource _as)
	{
		// After the delay, a positive time loops the clip for that many seconds. Otherwise loop 3
		// gives three plays back to back, each awaited, while loop 1 starts one play without
		// waiting. A null record only yields once.
		if(_jv != null)
		{
			float delay = _jv.delay;
			int loop = _jv.loop;
			float time = _jv.time;
			
			yield return new WaitForSeconds(delay);
			
			if(0.0f < time) {
				_as.loop = true;
				_as.Play();
				yield return new WaitForSeconds(time);
				_as.Stop();
			} else if(1 < loop) {
				_as.loop = false;

				for(int i = 0 ; i < loop ; i++)
				{
					_as.Play();
					while(_as.isPlaying)
					{
						yield return null;
					}
				}
				_as.Stop();
			} else if(loop == 1) {
				_as.loop = false;
				_as.Play();
			} else {
				if (DebugHelper.enableLog) {
				Debug.LogError("Sound Not Defined Properly!!");
			}
			}
		}
		
		yield return null;
	}
	
	public static IEnumerator SimulateSound(JDirectionSoundType _jv)
	{
		// Only the delay is multiplied by ContentsValue.battleSpeed; the wait for time below is
		// not.
		yield return new WaitForSeconds(_jv.delay * ContentsValue.battleSpeed);
		AudioSource source = SFXTable.Play(_jv.type);
		
		if(source == null) {
			yield break;
		}
		
		// The clip is cut only if it outlasts time by more than 0.1 seconds: with time 1.0, a 1.05
		// second clip plays out, while a 2 second clip stops after 1 second.
		bool needStop = (_jv.time > 0.0f && source.clip.length > (_jv.time + 0.1f));
		yield return new WaitForSeconds(_jv.time);
		
		if(needStop) {
			source.Pause();
			source.Stop();
		}
		
		yield break;
	}
	
	//====================================================
	// SceneChange Functions
	//====================================================
	private static void SetCamera()
	{
		// Cameras are enabled or disabled by name, but every camera gets the same black clear,
		// projection and size.
		foreach(Camera cv in Camera.allCameras)
		{
			if("Main Camera" == cv.gameObject.name)
				cv.enabled = true;
			else if("Camera1" == cv.gameObject.name)
				cv.enabled = false;
			else if("Camera1-1" == cv.gameObject.name)
				cv.enabled = false;
			else if("Camera2" == cv.gameObject.name)
				cv.enabled = false;
			else if("Camera3" == cv.gameObject.name)
				cv.enabled = true;
			
			cv.clearFlags = CameraClearFlags.SolidColor;
			cv.backgroundColor = Util.Black;
			cv.DoClear();
			cv.orthographic = true;
			// Uses integer math on the smaller screen side: 1280 by 720 gives 720/2 + 140 = 500,
			// and an odd 721 also gives 500.
			cv.orthographicSize = Mathf.Min(Screen.height, Screen.width)/2 + 140;
			cv.nearClipPlane = -1000f;
		}
	}
	
	public static void SceneChange_Start(float _seconds, string _targetScene)
	{	
		// An existing Scene_Change on Util.RPC means a change is under way, so a second start is
		// ignored.
		Scene_Change scene = Util.RPC.gameObject.GetComponent<Scene_Change>();
		if (null != scene) {
			return;
		}
		
		scene = Util.RPC.gameObject.AddComponent<Scene_Change>();
		Util.StartCoroutine(scene.Start_Change(_seconds));
	}
	
	public static void SceneChange_Finish(float _seconds)    
	{
		// Relies on SceneChange_Start having added the component; without it, scene is null and
		// the call throws.
		Scene_Change scene = Util.RPC.gameObject.GetComponent<Scene_Change>();
		Util.StartCoroutine(scene.Finish_Change(_seconds));
	}
	//====================================================
	// GUI related functions
	//====================================================
	public static void GUI_HelpMessage(Color color, string msg, Texture _tex)
	{

	}

	public static void GUI_DarkBackground(Color color)
	{

	}
}
