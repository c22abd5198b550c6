/*
 * Switches the basecamp between its normal UI and a map editor panel, creates placeholder units,
 * and writes or reads the base layout. SaveToFile writes a version line, an expansions line and
 * separator-delimited building and unit tables from Mode.me. LoadFromFile reads that format back
 * through a phase state machine into a new MapDataCollection without touching game data.
 * SaveToServerFile writes a different form with one line per item.
 */
using System;
using System.IO;
using UnityEngine;

public class MapEditorUtil {
	/// <summary>
	/// The sections in file order; LoadFromFile moves through them in this sequence.
	/// </summary>
	public enum ParsePhase {
		Version      = 0,
		Expansions   = 1,
		Buildings    = 2,
		Units        = 3,
	}

	/// <summary>
	/// The whole first line must equal this string exactly before loading moves past the version
	/// phase.
	/// </summary>
	static string MapFileVersion = "\"version\" : \"2012.11.02\"";
	static string MapSeparator = "==========";
	
	public static string sLastConstructBuildingDir = "R";
	public static BuildingType sLastConstructBuildingType;

	#region Public Methods

	public static void EnableMapEditor(bool enable) {

		// The normal base UI is shown when the editor is not.
		bool showBaseUI = !enable;

		UIHelper.SetActive(WarcloudApp.BC.UI.Top, showBaseUI);
		UIHelper.SetActive(WarcloudApp.BC.UI.BottomLeft, showBaseUI);
		ObjectTag.SetActive(ObjectType.Button, "gift", showBaseUI);

		UIHelper.SetActive(ObjectTag.Find(ObjectType.Button, "inventory").gameObject, showBaseUI);
		UIHelper.SetActive(ObjectTag.Find(ObjectType.Button, "operation").gameObject, showBaseUI);
		UIHelper.SetActive(ObjectTag.Find(ObjectType.Dialog, "option_menu").gameObject, showBaseUI);

		ObjectTag mapPanel = ObjectTag.Find(ObjectType.DEV, "mapEditor");
		// At most one panel exists: it is created when enabling with none present and destroyed
		// when disabling with one present.
		if (enable && mapPanel == null) {
			GameObject menuPanel = NGUITools.AddChild(WarcloudApp.UICam.mainObject, WarcloudApp.Common.MapEditorPanelPrefab);
			if (menuPanel != null) {
				menuPanel.name = "map_editor_panel";
			}
		} else if (!enable && mapPanel != null) {
			UnityEngine.Object.Destroy(mapPanel.gameObject);

			Helper.View.ReloadBasecamp(true, false);
			WarcloudApp.TilePanel.BroadcastMessage("OnGroundCheck", false, SendMessageOptions.DontRequireReceiver);
		}
	}


	public static void CreateDummyJsonUnit(int baseID, JsonUnitType jut, out JsonUnit ju) {
		int id = baseID;
		// Takes the first ID at or above baseID that is not already used. For example, baseID 100
		// with 100 and 101 taken gives 102.
		while (Mode.me.units.ContainsKey(id)) {
			id++;
		}
		
		ju = new JsonUnit();
		ju.id = id;
		ju.key = "Key_" + id;
		ju.kind = "Unit";
		ju.nickname = "Nick" + id;
		ju.unit_type = jut.id;
		ju.direction = "R";
		ju.level = 1;
		ju.hp = jut.hp;
		// A new unit starts at full health, with hp_max copied from the type's hp.
		ju.hp_max = jut.hp;
		ju.fury = jut.fury;
		ju.attack = jut.attack;
		ju.armor = jut.armor;
		ju.accuracy = jut.accuracy;
		ju.evade = jut.evade;
		ju.critical = jut.critical;
		ju.range = jut.range;
		ju.speed = jut.speed;
		ju.counter = jut.counter;
	}

	public static GameObject CreateDummyUnit(int baseID, JsonUnitType jut, out JsonUnit ju) {
		CampManager camp = WarcloudApp.BC.camp;
		CreateDummyJsonUnit(baseID, jut, out ju);
		int unitSize = Util.GetUnitSize(jut);
		Vector2 emptyPos;
		// If there is no free position, the unit is neither registered nor created and null is
		// returned, although ju is still filled.
		if (camp.GetRandomEmptyPos(unitSize, out emptyPos)) {
			Vector3 unitPos = Util.GetJsonBuildingPos(emptyPos, unitSize);
			ju.x = (int)unitPos.x;
			ju.y = (int)unitPos.y;
			Mode.me.units.Add(ju.id, ju);
			Mode.Player.Units.Refresh(ju);
			return Util.CreateBasecampUnit(ju, true);
		}
		return null;
	}

	public static void SaveToFile(string path) {
		
		// FileMode.Create truncates an existing file at this path.
		FileStream fs = new FileStream(path, FileMode.Create);
		StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);  
		sw.BaseStream.Seek(0, SeekOrigin.Begin);
		
		sw.WriteLine(MapFileVersion);
			
		// Expansions
		string str = string.Empty;
		for (int i = 0, max = Mode.me.force.expansions.GetLength(0); i < max; ++i) {
			int area = Mode.me.force.expansions[i];
			// Values are separated by a comma and a space. LoadFromFile splits on commas, and
			// Convert.ToInt32 accepts the leading space.
			if (i > 0) str += ", ";
			str += area;
		}
		sw.WriteLine(str);
		
		sw.WriteLine(MapSeparator);
		sw.WriteLine(MapJsonBuilding.GetDictHeader());
		foreach (JsonBuilding jsonBuilding in Mode.me.buildings.Values) {
			MapJsonBuilding info = new MapJsonBuilding(jsonBuilding);
			sw.WriteLine(info.ToDict());
		}

		sw.WriteLine(MapSeparator);
		sw.WriteLine(MapJsonUnit.GetDictHeader());
		foreach (JsonUnit jsonUnit in Mode.me.units.Values) {
			// Inventory units are left out of both map formats.
			if (!Util.IsInventoryUnit(jsonUnit)) {
				MapJsonUnit info = new MapJsonUnit(jsonUnit);
				sw.WriteLine(info.ToDict());
			}
		}
		// This closing separator is what LoadFromFile needs before it reports success.
		sw.WriteLine(MapSeparator);

		sw.Flush();
		sw.Close();
	}

	public static void SaveToServerFile(string path) {
		FileStream fs = new FileStream(path, FileMode.Create);
		StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);  
		sw.BaseStream.Seek(0, SeekOrigin.Begin);

		// Expansions
		string str = "expansions ";
		for (int i = 0, max = Mode.me.force.expansions.GetLength(0); i < max; ++i) {
			int area = Mode.me.force.expansions[i];
			if (i > 0) str += " ";
			str += area;
		}
		sw.WriteLine(str);

		foreach (JsonBuilding jsonBuilding in Mode.me.buildings.Values) {
			MapJsonBuilding info = new MapJsonBuilding(jsonBuilding);
			sw.WriteLine(info.ToServerData());
		}
		
		foreach (JsonUnit jsonUnit in Mode.me.units.Values) {
			if (!Util.IsInventoryUnit(jsonUnit)) {
				MapJsonUnit info = new MapJsonUnit(jsonUnit);
				sw.WriteLine(info.ToServerData());
			}
		}

		sw.Flush();
		sw.Close();
	}
	
	public static bool LoadFromFile(string path, out MapDataCollection mdc) {
		mdc = new MapDataCollection();
		bool retVal = false;

		ParsePhase phase = ParsePhase.Version;
		FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read); 
		StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8);  
		sr.BaseStream.Seek(0, SeekOrigin.Begin);
		
		string buffer = string.Empty;
		while (sr.Peek() > -1) {
			string line = sr.ReadLine();
			switch (phase) {
				case ParsePhase.Version:
					mdc.version = line;
					// A mismatched line leaves the phase unchanged, so each following line is
					// tried as the version until one matches.
					if (mdc.version != MapFileVersion)
						break;				
					phase = ParsePhase.Expansions;
					break;
				case ParsePhase.Expansions:
					if (line == MapSeparator) {
						phase = ParsePhase.Buildings;
						buffer = string.Empty;
					} else {
						// Each line before the separator replaces expansions, so only the last
						// such line counts.
						string[] areas = line.Split(new char[] { ',' });
						int count = areas.GetLength(0);
						mdc.expansions = new int[count];
						for (int i = 0; i < count; ++i) {
							mdc.expansions[i] = Convert.ToInt32(areas[i]);
						}
					}
					break;
				case ParsePhase.Buildings:
					if (line == MapSeparator) {
						// The buffer starts with the header line from GetDictHeader, followed by
						// one row per line.
						mdc.buildings.FromString(buffer, MapJsonBuilding.Parse, MapJsonBuilding.GetID);
						phase = ParsePhase.Units;
						buffer = string.Empty;
					} else {
						buffer += line + "\n";
					}
					break;
				case ParsePhase.Units:
					if (line == MapSeparator) {
						mdc.units.FromString(buffer, MapJsonUnit.Parse, MapJsonUnit.GetID);
						// Success requires reaching the trailing separator. A file that ends
						// earlier returns false with mdc partly filled.
						retVal = true;
					} else {
						buffer += line + "\n";
					}
					break;
			} // switch
		}
		sr.Close();
		return retVal;
	}
	#endregion
}
