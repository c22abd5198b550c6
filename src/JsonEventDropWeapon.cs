/// <summary>
/// Event data: the named unit dropped the named weapon.
/// </summary>
public class JsonEventDropWeapon
{
	public string unit;
	public string weapon;
}
