// Stands in for the phone's game-centre achievements: no player is signed in, so nothing is reported.
// Built into Assembly-CSharp because CheckCombatEnd takes the game's JsonCombatStatus.
public class GameCenterEvent
{
	static readonly GameCenterEvent sInstance = new GameCenterEvent();

	public static GameCenterEvent Instance
	{
		get { return sInstance; }
	}

	public void CheckMultiKill(int killCount)
	{
	}

	public void CheckCombatEnd(JsonCombatStatus combat)
	{
	}
}
