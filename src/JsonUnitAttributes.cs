/// <summary>
/// Holds a unit's hp, attack, defense, hit and speed values.
/// </summary>
public class JsonUnitAttributes
{
	public int hp;
	public int attack;
	public int defense;
	public int hit;
	public int speed;
}
