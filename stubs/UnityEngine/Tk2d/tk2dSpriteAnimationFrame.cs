// Stands in for the tk2d toolkit: one frame of an animation clip.
[System.Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	// When set, the animated sprite calls its event delegate as this frame shows.
	public bool triggerEvent = false;
}
