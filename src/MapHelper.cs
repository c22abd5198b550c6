/*
 * Converts between pixel positions and isometric tile coordinates for a rectangular map and keeps
 * a per-tile status grid. Every tile starts locked (-1); reads and writes go through a bounds
 * check, so off-map tiles read as locked and writes to them are dropped. Footprint methods convert
 * a pixel position to an anchor tile and walk a size-by-size square toward lower x and y.
 */
using UnityEngine;

public class MapHelper 
{
	private const int LOCKED = -1;

	public int[,]	mapStatus;

	/// <summary>
	/// Vertical pixel offset used by both conversions: GetPixelPos adds it and GetTilePos subtracts
	/// it, so the two stay inverse.
	/// </summary>
	public int adjustY = -1536;

	public int mapWidth = 48;
	public int mapHeight = 48;

	public int tileWidth = 128;
	public int tileHeight = 64;

	public int tileHeightHalf = 64;
	public int tileWidthHalf = 32;

	public int gridSize = 1;

	private int pivotX;
	private int pivotY;

	public MapHelper(int _mapWidth, int _mapHeight, int _tileWidth, int _tileHeight)
	{
		mapWidth = _mapWidth;
		mapHeight = _mapHeight;
		tileWidth = _tileWidth;
		tileHeight = _tileHeight;

		tileWidthHalf = _tileWidth/2;
		tileHeightHalf = _tileHeight/2;

		// Centers the map on the origin: with 48x48 tiles of 128x64, pivotX = -3072 and pivotY =
		// -1536 - 64 = -1600.
		pivotX = (int) (-mapWidth*0.5f*tileWidth);
		pivotY = (int) (-mapHeight*0.5f*tileHeight-tileHeight);

		mapStatus = new int[mapWidth,mapHeight];
		for(int i=0; i<mapWidth; i++)
		{
			for(int j=0; j<mapHeight; j++)
			{
				mapStatus[i,j] = LOCKED;
			}
		}
	}

	void Update () 
	{
	}

	// createdTile의 위치를 가지고 타일 위치 반환
	public Vector3 GetTilePos(Vector3 pixelPos)
	{
		// Adding ADJUST tiles before the int cast and subtracting them after keeps the value
		// positive, so truncation acts as floor for positions slightly off the map instead of
		// rounding toward zero.
		int ADJUST = 1000;
		int adjTerrainY = tileHeight*ADJUST;

		pixelPos.x += -pivotX;
		pixelPos.y += (-pivotY-adjustY-tileHeight);

		int tileX = (int)(mapHeight + pixelPos.x/tileWidth - mapWidth/2.0f - (pixelPos.y - adjTerrainY)/tileHeight);
		int tileY = (int)(mapHeight - pixelPos.x/tileWidth + mapWidth/2.0f - (pixelPos.y - adjTerrainY)/tileHeight);
		
		tileX -= ADJUST;
		tileY -= ADJUST;
		
		return new Vector3(tileX, tileY, 0);
	}

	// 타일의 위치를 가지고 픽셀 위치 반환
	public Vector3 GetPixelPos(Vector3 tilePos)
	{
		float halfWidth = tileWidth*0.5f;
		float halfHeight = tileHeight*0.5f;
		
		// With a 48x48 map of 128x64 tiles and adjustY -1536, tile (0,0) gives pixelX = 3072 -
		// 3072 = 0 and pixelY = 3072 - 1600 - 1536 + 32 = -32; GetTilePos maps (0,-32) back to
		// (0,0), with both axes landing on 1000.5 before truncation.
		int pixelX = (int)(mapWidth*halfWidth + (tilePos.x-tilePos.y)*halfWidth);
		int pixelY = (int)(mapHeight*tileHeight - (tilePos.x+tilePos.y)*halfHeight);

		pixelX += pivotX;
		pixelY += pivotY + adjustY;

		pixelY += (int)(tileHeight*0.5f);
		
		return new Vector3(pixelX, pixelY, 0);
	}

	// 타일 위치가 맵에 들어감?
	private bool isValid(int _x, int _y)
	{
		return _x >= 0 && _x < mapWidth && _y >= 0 && _y < mapHeight;
	}

	private void SetMapStatus(int _x, int _y, int _stat)
	{
		if(isValid(_x, _y))
		{
			mapStatus[_x,_y] = _stat;
		}
	}

	public int GetMapStatus(int _x, int _y)
	{
		if(isValid(_x,_y))
		{
			return mapStatus[_x,_y];
		}

		return LOCKED;
	}

	// _pos를 기준으로 _size만큼 _stat로 설정
	public void SetPosStatus(Vector3 _pos, int _size, int _stat)
	{
		// The square anchors at the converted tile and reaches size-1 tiles toward lower x and y;
		// size 2 at tile (5,7) covers (5,7), (4,7), (5,6) and (4,6).
		Vector3 tilePos = GetTilePos(_pos);
		for(int i=0; i<_size; i++)
		{
			for(int j=0; j<_size; j++)
			{
				int x = (int)tilePos.x - i;
				int y = (int)tilePos.y - j;

				SetMapStatus(x,y,_stat);
			}
		}
	}

	public void ChangePosStatus(Vector3 _pos, int _size, int _fromStat, int _toStat)
	{
		Vector3 tilePos = GetTilePos(_pos);
		
		for(int i=0; i<_size; i++)
		{
			for(int j=0; j<_size; j++)
			{
				int x = (int)tilePos.x - i;
				int y = (int)tilePos.y - j;
				
				// Only cells currently holding _fromStat change; cells in any other state are left
				// alone.
				if(GetMapStatus(x,y) == _fromStat)
				{
					SetMapStatus(x,y,_toStat);
				}
			}
		}
	}

	/// <summary>
	/// Takes tile coordinates directly rather than a pixel position; true only when every cell of
	/// the square reads TilePosition.Empty, with off-map cells reading as LOCKED.
	/// </summary>
	public bool IsEmptyPos(int tileX, int tileY, int _size)
	{
		for(int i=0; i<_size; i++)
		{
			for(int j=0; j<_size; j++)
			{
				int x = tileX - j;
				int y = tileY - i;
				
				int _stat = GetMapStatus(x,y);
				if(_stat != TilePosition.Empty) return false;
			}
		}

		return true;
	}

	// _pos를 기준으로 _size만큼의 MapStatus를 반환
	public TilePosition[] GetPosStatus(Vector3 _pos, int _size)
	{
		int index = 0;
		
		Vector3 tilePos = GetTilePos(_pos);
		// Returns size*size entries: the outer loop steps y down, the inner loop steps x down, and
		// each entry carries its status.
		TilePosition[] tilePosList = new TilePosition[_size*_size];
		
		for(int i=0; i<_size; i++)
		{
			for(int j=0; j<_size; j++)
			{
				int x = (int)tilePos.x - j;
				int y = (int)tilePos.y - i;
				
				tilePosList[index++] = new TilePosition(x,y,GetMapStatus(x,y));
			}
		}
		
		return tilePosList;
	}

}
