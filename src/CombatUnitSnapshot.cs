// The state of one player unit when a combat is reported: which unit, and its level, experience
// and hp.
public class CombatUnitSnapshot
{
	public int original;
	public int level;
	public int exp;
	public int hp;

	public CombatUnitSnapshot(int original, int level, int exp, int hp)
	{
		this.original = original;
		this.level = level;
		this.exp = exp;
		this.hp = hp;
	}
}
