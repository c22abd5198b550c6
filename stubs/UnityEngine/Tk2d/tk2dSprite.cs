// Stands in for the tk2d toolkit: a plain sprite; what it keeps is in tk2dBaseSprite.
public class tk2dSprite : tk2dBaseSprite
{
}
