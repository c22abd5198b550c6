using UnityEngine;

/// <summary>
/// Where every script reaches the running game. _Main.StartProc fills the holders once; the camera
/// group, the tile panel, the level name and the map helpers change with each scene load.
/// </summary>
public static class WarcloudApp
{
	public static _MainObject			Main;
	public static _UICameraObjects		UICam;
	public static _CommonObjects		Common;
	public static _FontObjects			FONT;

	public static _BasecampObjects		BC;
	public static _BattlefieldObjects	BF;

	/// <summary>
	/// The camera group of the scene on show, Basecamp or Battlefield; set by _Main.ResetCamera.
	/// </summary>
	public static _CameraObjects		Cam;

	/// <summary>
	/// Parent of the basecamp's buildings and units; null outside the basecamp.
	/// </summary>
	public static GameObject			TilePanel;

	/// <summary>
	/// "Login", "Basecamp" or "Battlefield", the scene _Main loaded last.
	/// </summary>
	public static string				loadedLevelName;

	/// <summary>
	/// One basecamp tile is a 2:1 isometric diamond of this size in world units.
	/// </summary>
	public const int TileWidth		= 128;
	public const int TileHeight		= 64;
	public const int TileWidthHalf	= TileWidth / 2;
	public const int TileHeightHalf	= TileHeight / 2;

	/// <summary>
	/// An expansion area (map cover) is this many tiles on each side.
	/// </summary>
	public const int CoverTileSize	= 8;

	/// <summary>
	/// The basecamp is this many tiles on each side.
	/// </summary>
	private const int MapSize		= 48;

	public static MapHelper mapBuildingHelper;
	public static MapHelper mapGroundHelper;
	public static MapHelper mapCoverHelper;

	/// <summary>
	/// Fresh maps for a basecamp load, every tile locked. The cover map has one cell per expansion
	/// area, laid out so that its cells sit exactly over the tiles they cover.
	/// </summary>
	public static void InitMapHelpers()
	{
		mapBuildingHelper	= new MapHelper(MapSize, MapSize, TileWidth, TileHeight);
		mapGroundHelper		= new MapHelper(MapSize, MapSize, TileWidth, TileHeight);
		mapCoverHelper		= new MapHelper(MapSize / CoverTileSize, MapSize / CoverTileSize, TileWidth * CoverTileSize, TileHeight * CoverTileSize);
	}
}
