// Stands in for the tk2d toolkit: one animation clip, its frames played at fps.
[System.Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		Once,
	}

	public string name = "Default";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30.0f;
	public WrapMode wrapMode = WrapMode.Loop;
}
