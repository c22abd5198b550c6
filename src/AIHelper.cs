using UnityEngine;

/// <summary>
/// Field look-ups for the battle camera and the AI turn.
/// </summary>
public class AIHelper
{
	/// <summary>
	/// The living unit or standing obstacle of the other side closest to fu, counting cells across
	/// and down; null when the other side has none.
	/// </summary>
	public static FieldUnit FindAnyNearestTarget(FieldUnit fu)
	{
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		if (fu == null || wbf == null)
			return null;

		JsonPosition from = WarcloudBattlefield.GetJsonPosition(fu);
		// Columns 0 to 4 are one side, 5 to 9 the other.
		int startX = from.x < 5 ? 5 : 0;

		FieldUnit nearest = null;
		int nearestDist = int.MaxValue;
		for (int x = startX; x < startX + 5; x++)
		{
			for (int y = 0; y < 5; y++)
			{
				FieldUnit target = wbf.GetJsonField(x, y);
				if (target == null || target.isEmpty || !target.IsAlive())
					continue;

				int dist = Mathf.Abs(x - from.x) + Mathf.Abs(y - from.y);
				if (dist < nearestDist)
				{
					nearest = target;
					nearestDist = dist;
				}
			}
		}
		return nearest;
	}
}
