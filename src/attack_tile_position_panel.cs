using UnityEngine;

/// <summary>
/// A 5x5 grid of marks that shows where a unit's attack lands around its target; Tiles are given
/// row by row.
/// </summary>
public class attack_tile_position_panel : MonoBehaviour
{
	const int GridSize = 5;

	public UISprite[] Tiles;

	/// <summary>
	/// The pattern is indexed [column, row]; a cell outside it gets no mark.
	/// </summary>
	public void SetAttackTiles(int[,] damage_pattern)
	{
		int xLength = damage_pattern != null ? damage_pattern.GetLength(0) : 0;
		int yLength = damage_pattern != null ? damage_pattern.GetLength(1) : 0;

		for (int i = 0; i < Tiles.Length; i++)
		{
			int x = i % GridSize;
			int y = i / GridSize;
			bool hit = x < xLength && y < yLength && damage_pattern[x, y] > 0;
			UIHelper.SetActive(Tiles[i].gameObject, hit);
		}
	}
}
