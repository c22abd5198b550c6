/*
 * Limits how many copies of a sound effect may overlap per game object. Each SFXControlInfo rule
 * matches sound names by prefix. Play records a countdown per playback under a key built from the
 * object name, the prefix and the control type. CanPlay refuses once that key's count has reached
 * its limit. Update counts the timers down and drops finished playbacks and emptied keys. The
 * table is static, so every SFXControl shares it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SFXPlayInfo
{
	public class PlayTime
	{
		public float time;
		
		public PlayTime(float _time)
		{
			time = _time;
		}
	}
	
	public GameObject owner;
	public SFX sfxType;
	public int limitCount;
	public int curCount;
	public List<PlayTime> audioTimes;
	
	public SFXPlayInfo(GameObject _owner, SFX _sfx, int _limitCount)
	{
		owner = _owner;
		sfxType = _sfx;
		limitCount = _limitCount;
		// Starts at one because Play creates an entry only for the playback it is recording at
		// that moment.
		curCount = 1;
		audioTimes = new List<PlayTime>();
	}
	
	public bool CanPlay()
	{
		return curCount < limitCount;
	}
}

[Serializable]
public class SFXControlInfo
{
	public SFXControlType controlType;
	public string prefixName;
	public int limitCount = 1;
	
	public bool isMatch(string sfxName)
	{
		return sfxName.StartsWith(prefixName);
	}
}

public class SFXControl : MonoBehaviour
{
	public SFXControlInfo[] controlInfos;

	[HideInInspector]
	static Dictionary<string, SFXPlayInfo> playInfos = new Dictionary<string, SFXPlayInfo>();

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		List<string> removeKeys = null;
		
		foreach(KeyValuePair<string, SFXPlayInfo> kv in playInfos)
		{
			SFXPlayInfo playInfo = kv.Value;
			List<int> removeIndex = null;
			
			int i = 0;
			foreach(SFXPlayInfo.PlayTime pt in playInfo.audioTimes)
			{
				pt.time -= Time.deltaTime;
				if(pt.time <= 0)
				{
					if(null == removeIndex)
						removeIndex = new List<int>();
					removeIndex.Add(i);
				}
				
				i++;
			}
			
			if(null != removeIndex)
			{
				int removeCount = 0;
				
				foreach(int index in removeIndex)
				{
					// Indices were collected in ascending order, so each earlier removal shifts
					// the later ones down by one; a collected list of [0, 2] removes at 0 and then
					// at 1.
					playInfo.audioTimes.RemoveAt(index-removeCount);
					playInfo.curCount--;
					removeCount++;
				}
			}
			
			if(playInfo.curCount <= 0)
			{
				if(null == removeKeys)
					removeKeys = new List<string>();
				removeKeys.Add(kv.Key);
			}
		}
		
		if(null != removeKeys)
		{
			foreach(string key in removeKeys)
			{
				playInfos.Remove(key);
			}
		}
	}
	
	void Init()
	{
	}
	
	public bool CanPlay(GameObject go, SFX type)
	{
		foreach(SFXControlInfo info in controlInfos)
		{
			if(type.ToString().StartsWith(info.prefixName)) {
				string key = GetKey(go, info.prefixName, info.controlType);
				SFXPlayInfo playInfo;
				if(playInfos.TryGetValue(key, out playInfo)) {
					if(!playInfo.CanPlay()) return false;
				}
			}
		}
		return true;
	}
	
	string GetKey(GameObject go, string prefix, SFXControlType control)
	{
		// Objects are keyed by name, so objects with the same name share a limit; an object named
		// Tank with prefix GUN gives "Tank_GUN_" followed by the control type name, and a null
		// object uses NULL.
		return (go != null ? go.name : "NULL") + "_" + prefix + "_" + control;
	}
	
	public void Play(GameObject go, SFX type, float length)
	{
		string typeName = type.ToString();
		
		foreach(SFXControlInfo info in controlInfos)
		{
			if(info.isMatch(typeName)) {
				string key = GetKey(go, info.prefixName, info.controlType);
				SFXPlayInfo playInfo;
				if(playInfos.TryGetValue(key, out playInfo)) {
					playInfo.curCount++;
				}
				else {
					playInfo = new SFXPlayInfo(go, type, info.limitCount);
					playInfos.Add(key, playInfo);
				}
				
				playInfo.audioTimes.Add(new SFXPlayInfo.PlayTime(length));
			}
		}
	}
	
	public void Clear()
	{
		playInfos.Clear();
	}
}
