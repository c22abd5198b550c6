// Stands in for the tk2d toolkit: a sprite that plays the clips of its tk2dSpriteAnimation frame by frame.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
	public tk2dSpriteAnimation anim;
	public int clipId = 0;
	public bool playAutomatically = false;

	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);
	public AnimationEventDelegate animationEventDelegate;

	tk2dSpriteAnimationClip currentClip = null;
	float clipTime = 0.0f;
	float clipFps = -1.0f;
	int previousFrame = -1;
	bool playing = false;

	public tk2dSpriteAnimationClip CurrentClip
	{
		get { return currentClip; }
	}

	void Start()
	{
		if (playAutomatically)
			PlayFrom(clipId, 0);
	}

	void Update()
	{
		if (!playing)
			return;
		clipTime += Time.deltaTime * clipFps;
		UpdateFrame();
	}

	// -1 when the animation has no clip of that name.
	public int GetClipIdByName(string name)
	{
		if (anim == null)
			return -1;
		for (int i = 0; i < anim.clips.Length; ++i)
		{
			if (anim.clips[i] != null && anim.clips[i].name == name)
				return i;
		}
		return -1;
	}

	public void Play(string name)
	{
		PlayFrom(GetClipIdByName(name), 0);
	}

	public void PlayFromFrame(string name, int frame)
	{
		PlayFrom(GetClipIdByName(name), frame);
	}

	public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
	{
		currentClip = clip;
		if (clip == null || clip.frames.Length == 0)
		{
			playing = false;
			return;
		}
		clipFps = overrideFps;
		clipTime = clipStartTime * clipFps;
		previousFrame = (int)clipTime - 1;
		playing = true;
		UpdateFrame();
	}

	public void Stop()
	{
		playing = false;
	}

	void PlayFrom(int id, int frame)
	{
		clipId = id;
		if (anim == null || id < 0 || id >= anim.clips.Length)
		{
			playing = false;
			return;
		}
		tk2dSpriteAnimationClip clip = anim.clips[id];
		Play(clip, frame / clip.fps, clip.fps);
	}

	// Shows the frame that clipTime has reached and calls the event delegate for each frame
	// passed on the way. A Once clip stops on its last frame.
	void UpdateFrame()
	{
		int count = currentClip.frames.Length;
		int frame = (int)clipTime;
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && frame >= count)
		{
			frame = count - 1;
			playing = false;
		}
		if (frame == previousFrame)
			return;
		for (int i = previousFrame + 1; i <= frame; ++i)
		{
			tk2dSpriteAnimationFrame passed = currentClip.frames[i % count];
			if (passed.triggerEvent && animationEventDelegate != null)
				animationEventDelegate(this, currentClip, passed, i % count);
		}
		previousFrame = frame;
		tk2dSpriteAnimationFrame shown = currentClip.frames[frame % count];
		SwitchCollectionAndSprite(shown.spriteCollection, shown.spriteId);
	}
}
