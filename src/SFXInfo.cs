/*
 * Holds per-effect settings and plays clips through AudioSources on one cached AudioListener
 * object. Play scales the volume by the music, environment or sound setting, and PlaySound reuses
 * an idle source or adds a new one. SFXArray builds one SFXInfo per SFX value and flags the music,
 * ambient and looping entries by index.
 */
using UnityEngine;

[System.Serializable]
public class SFXInfo
{
	static AudioListener mListener;
	
	[HideInInspector]
	public string name;
	public AudioClip clip;
	public bool loop;
	public bool isBGM;
	public bool isENV;
	public float volume = 1.0f;

	/// <summary>
	/// Play this clip.
	/// </summary>
	public AudioSource Play (float _volume, float pitch)
	{
		if (clip != null)
		{
			// A negative argument selects this entry's own volume, so Play(-1, 1) uses the
			// inspector value before the category scaling is applied.
			float vol = (_volume < 0f) ? volume : _volume;
			
			if(isBGM) {
				vol *= PConf.Ins.Value.volume_music;
			}else if(isENV) {
				vol *= PConf.Ins.Value.volume_env;
			}else {
				vol *= PConf.Ins.Value.volume_sound;
			}
			
			return PlaySound(clip, vol, pitch, loop);
		}
		return null;
	}
	
	static public void ResetAudioListener()
	{
		mListener = null;
	}

	/// <summary>
	/// Play the specified audio clip with the specified volume and pitch.
	/// </summary>
	static public AudioSource PlaySound (AudioClip clip, float volume, float pitch, bool loop)
	{
		// Volumes at or below 0.01 play nothing and return null; for example, 0.5 scaled by a
		// music setting of 0.01 gives 0.005.
		if (clip != null && volume > 0.01f)
		{
			if (SFXInfo.mListener == null)
			{
				// The listener is cached across calls; Unity's overloaded null test makes a
				// destroyed listener trigger this search again, and ResetAudioListener forces a
				// new search.
				SFXInfo.mListener = GameObject.FindObjectOfType(typeof(AudioListener)) as AudioListener;
				
				if (SFXInfo.mListener == null)
				{
					Camera cam = Camera.main;
					if (cam == null) cam = GameObject.FindObjectOfType(typeof(Camera)) as Camera;
					
					if(cam != null)
					{
						SFXInfo.mListener = cam.gameObject.AddComponent<AudioListener>();
					}
				}
			}
			
			if (SFXInfo.mListener != null)
			{
				AudioSource source = null;
				AudioSource[] sources = mListener.gameObject.GetComponents<AudioSource>();
				
				foreach(AudioSource s in sources)
				{
					if(s.enabled && !s.isPlaying)
					{
						source = s;
						break;
					}
				}
				
				// No sources are removed here, so the pool grows to the largest number of clips
				// that have played at once.
				if(null == source) source = mListener.gameObject.AddComponent<AudioSource>();
				source.pitch = pitch;
				source.loop = loop;
				source.clip = clip;
				source.volume = volume;
				source.Play();
				return source;
			}
		}
		return null;
	}
}

[System.Serializable]
public class SFXArray
{
	[SerializeField]
	public SFXInfo[] mSFXInfos = new SFXInfo[(int)SFX.MAX];
	
	public SFXArray()
	{
		for(int i=0; i<(int)SFX.MAX; i++)
		{
			SFXInfo info = new SFXInfo();
			
			string _name = ((global::SFX)i).ToString();
			
			info.name = _name;
			mSFXInfos[i] = info;
			
			if(i == (int)global::SFX.BGM_DEFAULT || 
				i == (int)global::SFX.BGM_BATTLE ||
				i == (int)global::SFX.BGM_INTRO ||
			   		i == (int)global::SFX.BGM_W_SARENA
			)
				info.isBGM = true;
			
			if(i == (int)global::SFX.AMB_DEFAULT || i == (int)global::SFX.AMB_DEFAULT + 1)
				info.isENV = true;
			
			if(i == (int)global::SFX.BGM_DEFAULT || 
				i == (int)global::SFX.BGM_BATTLE ||
				i == (int)global::SFX.AMB_DEFAULT || 
				i == (int)global::SFX.BGM_W_LOBBY ||
				   	i == (int)global::SFX.BGM_W_SARENA
			)
				info.loop = true;
		}
	}

	public SFXInfo Get(global::SFX type)
	{
		// Values from MAX upward return null.
		if(type < global::SFX.MAX)
		{
			return mSFXInfos[(int)type];
		}
		
		return null;
	}
}
