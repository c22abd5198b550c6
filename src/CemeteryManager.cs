/*
 * Tracks a grid of ground tiles for placing units. Each tile is created lazily when first opened
 * and carries Open, Moving and Reserve flags plus the ID of the unit standing on it. A footprint
 * of size n covers the n×n block that extends toward lower x and y from a base tile. OpenGround,
 * ReserveUnit, AddUnit and, in most cases, RemoveUnit change tiles and then refresh a cached set
 * of base positions where a unit of each size fits; GetRandomEmptyPos samples that set. InitCamp
 * must run before any other tile call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CemeteryManager : MonoBehaviour {
	public const string TILE_EMPTY = "X";
	public const string ReserveUnitID = "*";

	private const int maxUnitSize = 1;

	public enum TileProp {
		Open,
		Moving,
		Reserve,
		Max,
	}
	private class CemeteryTile {
		/// <summary>
		/// Holds one bit per TileProp value below Max, and every bit starts cleared.
		/// </summary>
		private BitArray prop = new BitArray((int)TileProp.Max, false);
		public string unitID = TILE_EMPTY;
		
		public bool HasProp(TileProp p) { return prop.Get((int)p); }
		public void SetProp(TileProp p, bool value) { prop.Set((int)p, value); }
	}
	
	private CemeteryTile[,] tiles;
	/// <summary>
	/// Indexed by unit size, so slot 0 is unused and slot 1 serves single-tile units. Each size up
	/// to maxUnitSize needs its own set here.
	/// </summary>
	private HashSet<Vector2>[] emptyPositions = new HashSet<Vector2>[2] { null, new HashSet<Vector2>() };

	
	// Use this for initialization
    void Start()
    {
	
    }
    
    public void InitCamp(int width, int height)
    {
    	// Rows come from height and columns from width, so every access is tiles[y, x]. Every
    	// entry starts null, which the queries treat as closed ground.
    	tiles = new CemeteryTile[height, width];
    }

	public int openGroundCount { get { return emptyPositions[1].Count; } }

	/// <summary>
	/// The coordinates must lie inside the grid, because this indexing is not range-checked.
	/// </summary>
	public void OpenGround(int x, int y, bool open)
	{
		if (tiles[y,x] == null) {
			tiles[y,x] = new CemeteryTile();
		}
		tiles[y, x].SetProp(TileProp.Open, open);
		UpdateEmptyPosition(x, y, 1);
	}

	public void OpenGround(int baseX, int baseY, int size, bool open) {
		for (int y=0; y<size; y++) {
			for (int x=0; x<size; x++) {
				// The footprint extends toward lower coordinates: base (5,5) with size 2 covers
				// (5,5), (4,5), (5,4) and (4,4).
				int posX = baseX - x, posY = baseY - y;
				if (tiles[posY,posX] == null) {
					tiles[posY,posX] = new CemeteryTile();
				}
				tiles[posY, posX].SetProp(TileProp.Open, open);
			}
		}
		UpdateEmptyPosition(baseX, baseY, size);
	}

	public bool isValidPos(int x, int y)
	{
		return 0 <= x && 0 <= y
			&& y < tiles.GetLength(0)
			&& x < tiles.GetLength(1);
	}

	public bool isEmpty(int x, int y, bool includeMoving) {
		if (isValidPos(x, y)) {
			CemeteryTile tile = tiles[y, x];
			return tile != null && tile.HasProp(TileProp.Open) && !tile.HasProp(TileProp.Reserve)
				&& tile.unitID == TILE_EMPTY
				&& (includeMoving||!includeMoving&&!tile.HasProp(TileProp.Moving))
				;
		}
		return false;
	}

	public bool isEmpty(int x, int y, int size, bool includeTemporary) {
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				// Any tile that is out of range, closed, reserved, occupied or, unless allowed,
				// moving makes the whole block fail.
				if (!isEmpty(x-i, y-j, includeTemporary)) {
					return false;
				}
			}
		}
		return true;
	}

	public bool isOpen(int x, int y) {
		if (isValidPos(x, y)) {
			CemeteryTile tile = tiles[y, x];
			return tile != null && tile.HasProp(TileProp.Open);
		}
		return false;
	}

	public void UpdateEmptyPosition(int baseX, int baseY, int size)
	{
		for (int unitSize=1; unitSize<=maxUnitSize; unitSize++) {
			HashSet<Vector2> emptySet = emptyPositions[unitSize];
			
			// A change at the base can affect any candidate base whose footprint touches it. For
			// example, size 1 with unit size 1 gives checkRange 1, so the 3×3 square around the
			// base is rechecked.
			int checkRange = size + unitSize - 1;
			for (int y=-checkRange; y<=checkRange; y++) {
				for (int x=-checkRange; x<=checkRange; x++) {
					int newX = baseX+x, newY = baseY+y;
					Vector2 newPos = new Vector2(newX, newY);
					// Passing false keeps tiles that are freed for a move out of the cached set.
					if (isEmpty(newX, newY, unitSize, false)) {
						// add
						if (!emptySet.Contains(newPos)) {
							emptySet.Add(newPos);
						}
					} else if (emptySet.Contains(newPos)) {
						// erase
						emptySet.Remove(newPos);
					}
				}
			}
		}
	}
	
	public bool GetRandomEmptyPos(int size, out Vector2 retPos)
	{
		if (size > maxUnitSize) {
			if (DebugHelper.enableLog) {
				Debug.LogError("UnitSize is too big! check maxUnitSize or size");
			}
			retPos = Vector3.zero;
			return false;
		}
		
		HashSet<Vector2> emptySet = emptyPositions[size];

		// Range's upper bound is exclusive. With an empty set it returns 0, the loop never runs,
		// and the method returns false with a zero position.
		int rand = Random.Range(0, emptySet.Count);
		int index = 0;
		// HashSet has no indexer, so the loop walks forward to the randomly chosen element.
		foreach (var p in emptySet) {
			if (index == rand) {
				retPos = p;
				return true;
			}
			index++;
		}

		retPos = Vector3.zero;
		return false;
	}
	
	public void ReserveUnit(string unitID, int x, int y, int size) {
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				if (isValidPos(x-i, y-j)) {
					CemeteryTile tile = tiles[y-j, x-i];
					// Tiles that were never opened are skipped silently.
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
					CemeteryTile tile = tiles[y-j, x-i];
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
	
	public void RemoveUnit(string unitID, int x, int y, int size, bool forMoving) {
		for (int j=0; j<size; j++) {
			for (int i=0; i<size; i++) {
				if (isValidPos(x-i, y-j)) {
					CemeteryTile tile = tiles[y-j, x-i];
					if (tile != null) {
						// Clears tiles owned by this unit and also any tile with a pending move or
						// reservation, whichever unit it belongs to.
						if (tile.unitID == unitID || tile.HasProp(TileProp.Moving) || tile.HasProp(TileProp.Reserve)) {
							tile.SetProp(TileProp.Moving, forMoving);
							tile.SetProp(TileProp.Reserve, false);
							tile.unitID = TILE_EMPTY;
						}
					}
				}
			}
		}
		// When freeing for a move, the tiles become Moving, which the cached-set check rejects
		// anyway, so the refresh is skipped.
		if (!forMoving) {
			UpdateEmptyPosition(x, y, size);
		}
	}

	public Vector3 GetPixelPos(int tileX, int tileY)
	{
		return WarcloudApp.mapBuildingHelper.GetPixelPos(new Vector3(tileX, tileY, 0));
	}

	public TilePosition[] GetPosStatus(Vector3 _pos, int _size)
	{
		int i = 0;
		Vector3 tilePos = WarcloudApp.mapBuildingHelper.GetTilePos(_pos);
		// Filled row by row in y, then x, in the same footprint direction. Status 0 means empty,
		// with moving tiles counted as empty; status 1 means blocked.
		TilePosition[] buildingStatus = new TilePosition[_size * _size];

		for (int y=0; y<_size; y++)
		{
			for (int x=0; x<_size; x++)
			{
				int tilex = (int)tilePos.x - x;
				int tiley = (int)tilePos.y - y;

				buildingStatus[i++] = new TilePosition(tilex, tiley, isEmpty(tilex, tiley, true)? 0 : 1);
			}
		}
		return buildingStatus;
	}
	
	void Update() {
	}
}
