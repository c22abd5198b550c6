using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The game's sounds by SFX name. It plays them through SFXInfo, keeps the mute switch, and keeps
/// the music and ambience sources so that the options can pause them or change their volume.
/// </summary>
public class SFXTable : MonoBehaviour
{
	public static SFXTable sInstance;

	public SFXArray sfxs = new SFXArray();

	static bool mMute = false;
	static Dictionary<AudioSource, SFXInfo> mBGMs = new Dictionary<AudioSource, SFXInfo>();
	static Dictionary<AudioSource, SFXInfo> mENVs = new Dictionary<AudioSource, SFXInfo>();

	SFXControl mControl;

	void Awake()
	{
		sInstance = this;
		mControl = GetComponent<SFXControl>();

		// A clip that is not set on the object is loaded by its SFX name.
		foreach (SFXInfo info in sfxs.mSFXInfos)
		{
			if (info.clip == null)
			{
				info.clip = Resources.Load("Sound/" + info.name, typeof(AudioClip)) as AudioClip;
			}
		}
	}

	void OnDestroy()
	{
		if (sInstance == this)
		{
			sInstance = null;
		}
	}

	/// <summary>
	/// The table of the scene, or a kept one made the first time when the scene holds none.
	/// </summary>
	static SFXTable Ins
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("_SFXTable");
				DontDestroyOnLoad(go);
				go.AddComponent<SFXTable>();
			}
			return sInstance;
		}
	}

	public static bool isMute
	{
		get { return mMute; }
	}

	/// <summary>
	/// While muted, Play starts nothing; sounds already playing go on. reason is only logged.
	/// </summary>
	public static void SetMute(bool mute, string reason)
	{
		if (DebugHelper.enableLog) Debug.Log("SFXTable.SetMute " + mute + " : " + reason);
		mMute = mute;
	}

	public static AudioSource Play(SFX type)
	{
		return Play(type, null, 1.0f);
	}

	/// <summary>
	/// Gives null when muted, when sounds are off in the options, or when SFXControl already counts
	/// enough plays of this kind for owner. Music and ambience start muted when they are off.
	/// </summary>
	public static AudioSource Play(SFX type, GameObject owner, float pitch)
	{
		if (mMute) return null;

		SFXTable table = Ins;
		SFXInfo info = table.sfxs.Get(type);
		if (info == null) return null;

		JSystemConfig conf = PConf.Ins.Value;
		if (!info.isBGM && !info.isENV && !conf.sound) return null;
		if (table.mControl != null && !table.mControl.CanPlay(owner, type)) return null;

		AudioSource source = info.Play(-1f, pitch);
		if (source == null) return null;

		// SFXInfo reuses idle sources, so this one may have been music or ambience before.
		mBGMs.Remove(source);
		mENVs.Remove(source);
		source.mute = false;
		if (info.isBGM)
		{
			mBGMs[source] = info;
			source.mute = !conf.music;
		}
		else if (info.isENV)
		{
			mENVs[source] = info;
			source.mute = !conf.env;
		}

		if (table.mControl != null) table.mControl.Play(owner, type, info.clip.length);
		return source;
	}

	/// <summary>
	/// The SFX of that name in any letter case, or SFX.NONE, which plays nothing.
	/// </summary>
	public static SFX ToSFX(string name)
	{
		SFX type;
		if (!string.IsNullOrEmpty(name) && Enum.TryParse(name.Trim(), true, out type))
		{
			return type;
		}
		return SFX.NONE;
	}

	public static void PauseBGM()
	{
		MuteSources(mBGMs, true);
	}

	public static void ResumeBGM()
	{
		MuteSources(mBGMs, false);
	}

	public static void PauseENV()
	{
		MuteSources(mENVs, true);
	}

	public static void ResumeENV()
	{
		MuteSources(mENVs, false);
	}

	public static void SetVolumeBGM(float volume)
	{
		SetSourcesVolume(mBGMs, volume);
	}

	public static void SetVolumeENV(float volume)
	{
		SetSourcesVolume(mENVs, volume);
	}

	static void MuteSources(Dictionary<AudioSource, SFXInfo> sources, bool mute)
	{
		foreach (AudioSource source in sources.Keys)
		{
			if (source != null) source.mute = mute;
		}
	}

	static void SetSourcesVolume(Dictionary<AudioSource, SFXInfo> sources, float volume)
	{
		foreach (KeyValuePair<AudioSource, SFXInfo> kv in sources)
		{
			if (kv.Key != null) kv.Key.volume = kv.Value.volume * volume;
		}
	}

	/// <summary>
	/// Forgets the kept sources and the plays that SFXControl counts, once the sources are removed.
	/// </summary>
	public static void Clear()
	{
		mBGMs.Clear();
		mENVs.Clear();
		if (sInstance != null && sInstance.mControl != null)
		{
			sInstance.mControl.Clear();
		}
	}
}
