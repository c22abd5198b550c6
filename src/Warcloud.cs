using UnityEngine;

/// <summary>
/// The game's state that lives across scenes: the battle under way, the two players' tables and
/// the friend being visited.
/// </summary>
public class Warcloud
{
	public static readonly Warcloud Instance = new Warcloud();

	public WCombatStatus CurrentCombat;
	public WPlayer wPlayer = new WPlayer();
	public WPlayer wNeighbor = new WPlayer();
	public Friend Friend;

	/// <summary>
	/// The battle that the main script has loaded.
	/// </summary>
	public UT.CombatIssue CombatIssue	{ get { return WarcloudApp.Main.Script.combatIssue; } }

	/// <summary>
	/// Sets every expansion area to _stat; OpenMapCover then opens the player's own ones.
	/// </summary>
	public void FillMap(int _stat)
	{
		MapHelper h = WarcloudApp.mapCoverHelper;
		for (int i = 0; i < h.mapWidth; i++)
		{
			for (int j = 0; j < h.mapHeight; j++)
			{
				h.mapStatus[i, j] = _stat;
			}
		}
	}

	public void SetPosStatus(Vector3 _pos, int _size, int _stat)
	{
		WarcloudApp.mapBuildingHelper.SetPosStatus(_pos, _size, _stat);
	}
}
