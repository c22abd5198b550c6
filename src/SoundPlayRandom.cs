using UnityEngine;

/// <summary>
/// A set of sounds of which each play picks one at random.
/// </summary>
public class SoundPlayRandom
{
	SFX[] mSounds;

	public SoundPlayRandom(SFX[] sounds)
	{
		mSounds = sounds;
	}

	public AudioSource PlaySFX(GameObject owner, float pitch = 1.0f)
	{
		if (mSounds == null || mSounds.Length == 0) return null;

		return SFXTable.Play(mSounds[Random.Range(0, mSounds.Length)], owner, pitch);
	}
}
