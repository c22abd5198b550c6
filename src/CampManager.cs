using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Where the basecamp's units stand: the ground of the training grounds, in map tiles, with the
/// unit on each tile. Works like CemeteryManager, for units of up to maxUnitSize tiles a side.
/// </summary>
public class CampManager : MonoBehaviour {
	public const string TILE_EMPTY = "X";

	private const int maxUnitSize = 2;

	public enum TileProp {
		Open,
		Moving,
		Reserve,
		Max,
	}
	private class CampTile {
		private BitArray prop = new BitArray((int)TileProp.Max, false);
		public string unitID = TILE_EMPTY;

		public bool HasProp(TileProp p) { return prop.Get((int)p); }
		public void SetProp(TileProp p, bool value) { prop.Set((int)p, value); }
	}

	private CampTile[,] tiles;
	/// <summary>
	/// The free base positions for each unit size; slot 0 is not used.
	/// </summary>
	private HashSet<Vector2>[] emptyPositions = new HashSet<Vector2>[maxUnitSize + 1];

	public void InitCamp(int width, int height)
	{
		// Indexed [row, column]; cells stay null, and closed, until OpenGround creates them.
		tiles = new CampTile[height, width];
		for (int unitSize=1; unitSize<=maxUnitSize; unitSize++) {
			emptyPositions[unitSize] = new HashSet<Vector2>();
		}
	}

	/// <summary>
	/// A footprint grows toward smaller coordinates from its base, as buildings and units do.
	/// </summary>
	public void OpenGround(int baseX, int baseY, int size, bool open) {
		for (int y=0; y<size; y++) {
			for (int x=0; x<size; x++) {
				int posX = baseX - x, posY = baseY - y;
				if (tiles[posY,posX] == null) {
					tiles[posY,posX] = new CampTile();
				}
				tiles[posY, posX].SetProp(TileProp.Open, open);
			}
		}
		UpdateEmptyPosition(baseX, baseY, size);
	}

	private bool isValidPos(int x, int y)
	{
		return 0 <= x && 0 <= y
			&& y < tiles.GetLength(0)
			&& x < tiles.GetLength(1);
	}

	private bool isEmpty(int x, int y, bool includeMoving) {
		if (isValidPos(x, y)) {
			CampTile tile = tiles[y, x];
			return tile != null && tile.HasProp(TileProp.Open) && !tile.HasProp(TileProp.Reserve)
				&& tile.unitID == TILE_EMPTY
				&& (includeMoving || !tile.HasProp(TileProp.Moving));
		}
		return false;
	}

	/// <summary>
	/// True when every tile of the footprint is open ground with no unit on it, reserved or, unless
	/// includeMoving, left by a unit being moved.
	/// </summary>
	public bool isEmpty(int x, int y, int size, bool includeMoving) {
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				if (!isEmpty(x-i, y-j, includeMoving)) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Rechecks every footprint, of each unit size, that could overlap the changed area.
	/// </summary>
	private void UpdateEmptyPosition(int baseX, int baseY, int size)
	{
		for (int unitSize=1; unitSize<=maxUnitSize; unitSize++) {
			HashSet<Vector2> emptySet = emptyPositions[unitSize];

			int checkRange = size + unitSize - 1;
			for (int y=-checkRange; y<=checkRange; y++) {
				for (int x=-checkRange; x<=checkRange; x++) {
					int newX = baseX+x, newY = baseY+y;
					Vector2 newPos = new Vector2(newX, newY);
					if (isEmpty(newX, newY, unitSize, false)) {
						emptySet.Add(newPos);
					} else {
						emptySet.Remove(newPos);
					}
				}
			}
		}
	}

	/// <summary>
	/// A free base position for a unit of this size, picked at random; false when there is none.
	/// </summary>
	public bool GetRandomEmptyPos(int size, out Vector2 retPos)
	{
		if (size > maxUnitSize) {
			if (DebugHelper.enableLog) {
				Debug.LogError("UnitSize is too big! check maxUnitSize or size");
			}
			retPos = Vector2.zero;
			return false;
		}

		HashSet<Vector2> emptySet = emptyPositions[size];

		int rand = Random.Range(0, emptySet.Count);
		int index = 0;
		foreach (var p in emptySet) {
			if (index == rand) {
				retPos = p;
				return true;
			}
			index++;
		}

		retPos = Vector2.zero;
		return false;
	}

	/// <summary>
	/// Holds the tiles for a unit whose placement the server has not answered yet.
	/// </summary>
	public void ReserveUnit(string unitID, int x, int y, int size) {
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				if (isValidPos(x-i, y-j)) {
					CampTile tile = tiles[y-j, x-i];
					if (tile != null) {
						tile.SetProp(TileProp.Reserve, true);
						tile.unitID = unitID;
					}
				}
			}
		}
		UpdateEmptyPosition(x, y, size);
	}

	public void AddUnit(string unitID, int x, int y, int size)
	{
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				if (isValidPos(x-i, y-j)) {
					CampTile tile = tiles[y-j, x-i];
					if (tile != null) {
						tile.SetProp(TileProp.Moving, false);
						tile.SetProp(TileProp.Reserve, false);
						tile.unitID = unitID;
					}
				}
			}
		}
		UpdateEmptyPosition(x, y, size);
	}

	/// <summary>
	/// Clears the unit's tiles, and any tile already moving or reserved. forMoving marks them as
	/// left by a unit being dragged, so that the unit may be put back on them.
	/// </summary>
	public void RemoveUnit(string unitID, int x, int y, int size, bool forMoving = false) {
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				if (isValidPos(x-i, y-j)) {
					CampTile tile = tiles[y-j, x-i];
					if (tile != null) {
						if (tile.unitID == unitID || tile.HasProp(TileProp.Moving) || tile.HasProp(TileProp.Reserve)) {
							tile.SetProp(TileProp.Moving, forMoving);
							tile.SetProp(TileProp.Reserve, false);
							tile.unitID = TILE_EMPTY;
						}
					}
				}
			}
		}
		if (!forMoving) {
			UpdateEmptyPosition(x, y, size);
		}
	}

	/// <summary>
	/// size*size entries in row order, from the base tile down and left; status 0 means free
	/// (tiles left by a moving unit count as free) and 1 means blocked.
	/// </summary>
	public TilePosition[] GetPosStatus(Vector3 _pos, int _size)
	{
		int i = 0;
		Vector3 tilePos = WarcloudApp.mapBuildingHelper.GetTilePos(_pos);
		TilePosition[] campStatus = new TilePosition[_size * _size];

		for (int y=0; y<_size; y++)
		{
			for (int x=0; x<_size; x++)
			{
				int tilex = (int)tilePos.x - x;
				int tiley = (int)tilePos.y - y;

				campStatus[i++] = new TilePosition(tilex, tiley, isEmpty(tilex, tiley, true)? 0 : 1);
			}
		}
		return campStatus;
	}
}
