// Stands in for the Unity engine: audio with no sound; a source keeps its settings and plays for the clip's length in game time.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip()
		{
		}

		// No sound is loaded: a clip holds no samples.
		public float length
		{
			get { return 0f; }
		}
	}

	public sealed class AudioListener : Behaviour
	{
	}

	public sealed class AudioSource : Behaviour
	{
		float mVolume = 1f;
		float mPitch = 1f;
		bool mPlaying;
		float mStartTime;

		public AudioClip clip { get; set; }

		public bool loop { get; set; }

		public bool mute { get; set; }

		public float volume
		{
			get { return mVolume; }
			set { mVolume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return mPitch; }
			set { mPitch = value; }
		}

		// Playing from Play until Stop or Pause, or until a clip that does not loop has run its length.
		public bool isPlaying
		{
			get
			{
				if (!mPlaying || clip == null)
					return false;
				return loop || (Time.time - mStartTime) * Mathf.Abs(mPitch) < clip.length;
			}
		}

		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			mPlaying = true;
			mStartTime = Time.time;
		}

		public void Stop()
		{
			mPlaying = false;
		}

		public void Pause()
		{
			mPlaying = false;
		}
	}
}
