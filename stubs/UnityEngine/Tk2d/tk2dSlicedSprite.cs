// Stands in for the tk2d toolkit: a sliced sprite; the scripts use only what tk2dBaseSprite keeps.
public class tk2dSlicedSprite : tk2dBaseSprite
{
}
