/*
 * Edits and exports the battle grid held in the Field1_ and Field2_ FieldUnit arrays, as used by
 * the battle editor. Raycast helpers turn a clicked lattice collider back into a FieldUnit by
 * parsing its object name. Placement searches test whether a multi-cell footprint fits on a side.
 * Export methods walk myFieldUnits_ and obstacleUnits_ and write units and obstacles as flat
 * string lists, editor text lines or JsonCombatType arrays. AddUnit ties unit creation together:
 * it binds the BattleUnit, builds the sprite object, starts the status-UI coroutine and registers
 * the cell in fieldUnits_ under the unit's link key.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;


public partial class WarcloudBattlefield : MonoBehaviour
{
	/// <summary>
	/// Logs one line per first index of Field2_, listing each cell's lattice instance id with the
	/// occupying unit's link id, or "(None)" when the cell is empty.
	/// </summary>
	private void PrintBorder()
	{
		string str = string.Empty;
		for (int i = 0; i < BattleFieldArea.XMAX; i++)
		{
			str = "Line : " + i + " : ";
			for (int j = 0; j < BattleFieldArea.YMAX; j++)
			{
				if (this.Field2_[i, j].bunit != null)
				{
					str = str + this.Field2_[i, j].latticeObject.GetInstanceID() + "(" + this.Field2_[i, j].bunit.jlink_.id_ + "),";
				}
				else
				{
					str = str + this.Field2_[i, j].latticeObject.GetInstanceID() + "(None),";
				}
			}
			if (DebugHelper.enableLog)
			{
				UnityEngine.Debug.Log(str);
			}
			// The string is still built when logging is off; only the Debug.Log call is gated.
			str = string.Empty;
		}
	}

	public FieldUnit HitBorder(Ray _ray)
	{
		RaycastHit raycastHit;
		// Side and coordinates come from the hit collider's object name. A name that splits on ','
		// and ':' into exactly five parts maps to a cell: part 0 selects the side ("1" or "2") and
		// parts 1 and 2 are x and y. Any other name returns null, and a non-numeric x or y makes
		// int.Parse throw.
		UnityEngine.Physics.Raycast(_ray, out raycastHit);
		if (null == raycastHit.collider)
		{
			return null;
		}
		string name = raycastHit.collider.gameObject.name;
		char[] c = new char[]
		{
			',',
			':'
		};
		string[] array = name.Split(c);
		if (array.Length == 5)
		{
			int x = int.Parse(array[1]);
			int y = int.Parse(array[2]);
			if ("1" == array[0])
			{
				return this.Field1_[x, y];
			}
			if ("2" == array[0])
			{
				return this.Field2_[x, y];
			}
		}
		return null;
	}
	
	public FieldUnit GetRandomFieldUnit(string forceCategory, int _x, int _y)
	{
		// A negative coordinate means "pick at random", so GetRandomFieldUnit("enemy", -1, 2)
		// returns a random column of row 2 on Field2_. Only the exact category "player" selects
		// Field1_.
		int x = (_x >= 0) ? _x : UnityEngine.Random.Range(0, BattleFieldArea.XMAX);
		int y = (_y >= 0) ? _y : UnityEngine.Random.Range(0, BattleFieldArea.YMAX);
		if (forceCategory == "player")
		{
			return this.Field1_[x, y];
		}
		return this.Field2_[x, y];
	}
	
	public FieldUnit HitAllMyBorder(Ray _ray)
	{
		RaycastHit raycastHit;
		// The current collider states of both areas are saved first so they can be restored after
		// the ray is cast.
		bool[,] allCollider = this.BFArea1_.GetAllCollider();
		bool[,] allCollider2 = this.BFArea2_.GetAllCollider();
		this.BFArea1_.SetAllCollider(true);
		// With every side-1 lattice collider enabled and every side-2 collider disabled, the ray
		// cannot land on side 2, even on cells whose colliders were switched off before the call.
		this.BFArea2_.SetAllCollider(false);
		UnityEngine.Physics.Raycast(_ray, out raycastHit);
		// The saved states are restored before the result is examined, so the early null return
		// below leaves no collider changed.
		this.BFArea1_.SetAllCollider(allCollider);
		this.BFArea2_.SetAllCollider(allCollider2);
		if (null == raycastHit.collider)
		{
			return null;
		}
		string name = raycastHit.collider.gameObject.name;
		char[] c = new char[]
		{
			',',
			':'
		};
		string[] array = name.Split(c);
		if (array.Length == 5)
		{
			int x = int.Parse(array[1]);
			int y = int.Parse(array[2]);
			if ("1" == array[0])
			{
				return this.Field1_[x, y];
			}
			if ("2" == array[0])
			{
				return this.Field2_[x, y];
			}
		}
		return null;
	}

	public bool IsValidBorder(int _x, int _y)
	{
		return _x >= 0 && _y >= 0 && _x < BattleFieldArea.XMAX && _y < BattleFieldArea.YMAX;
	}

	public bool IsEmptyBorder(FieldUnit[,] fields, int _x, int _y, UnityEngine.Vector2 _size)
	{
		return this.IsEmptyBorder(fields, _x, _y, _size, null);
	}
	
	/// <summary>
	/// Checks a footprint of _size.x by _size.y cells whose corner is (_x, _y). Any cell outside
	/// the grid fails the whole check. An occupied cell fails it unless ignoreCheckBU is given and
	/// is the unit occupying that cell, so a unit can be tested against its own footprint when it
	/// moves. For example, size (2,1) at x = XMAX-1 fails because x+1 is out of range.
	/// </summary>
	public bool IsEmptyBorder(FieldUnit[,] fields, int _x, int _y, UnityEngine.Vector2 _size, BattleUnit ignoreCheckBU)
	{
		// The float bounds round a fractional size up: a size of 1.5 still tests two cells.
		for (int i = 0; i < _size.x; i++)
		{
			for (int j = 0; j < _size.y; j++)
			{
				int x = _x + i;
				int y = _y + j;
				if (this.IsValidBorder(x, y))
				{
					FieldUnit fieldUnit = fields[x, y];
					if (!fieldUnit.isEmpty)
					{
						if (ignoreCheckBU == null || fieldUnit.bunit != ignoreCheckBU)
						{
							return false;
						}
					}
				}
				else
				{
					return false;
				}
			}
		}
		return true;
	}

	public FieldUnit GetEmptyBorder(UnityEngine.Vector2 _size, bool myField)
	{
		FieldUnit[,] fields = (!myField) ? this.Field2_ : this.Field1_;
		// Columns are scanned in ascending order. Rows are tried in the order given by the first
		// five entries of searchIndexY. The first corner where the footprint fits is returned, or
		// null if none fits.
		for (int i = 0; i < BattleFieldArea.XMAX; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				int y = this.searchIndexY[j];
				if (this.IsEmptyBorder(fields, i, y, _size))
				{
					FieldUnit result = fields[i, y];
					if (DebugHelper.enableLog)
					{
						UnityEngine.Debug.Log(string.Concat(new object[]
						{
							"GetEmptyBorder: size=",
							_size,
							" --> (",
							i,
							", ",
							y,
							")"
						}));
					}
					return result;
				}
			}
		}
		return null;
	}
	
	public FieldUnit GetEmptyBunkerBorder(BattleUnit bu, bool myField)
	{
		FieldUnit[,] fields = (!myField) ? this.Field2_ : this.Field1_;
		for (int i = 0; i < BattleFieldArea.XMAX; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				int y = this.searchIndexY[j];
				FieldUnit fieldUnit = fields[i, y];
				// Unlike GetEmptyBorder, only the single cell is tested, and the FieldUnit decides
				// through CanDeployWith whether the unit may be placed there.
				if (fieldUnit.bunit == null && fieldUnit.CanDeployWith(bu, null))
				{
					return fieldUnit;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// 현재 전투참여 유닛리스트 문자열 반환
	/// </summary>
	public List<string> GetFieldUnitsString()
	{
		// Output is a flat list of triples: link id, x, y, for each occupied cell in the
		// "cat-myunit" category.
		List<string> list = new List<string>();
		foreach (FieldUnit current in this.myFieldUnits_.Values)
		{
			if (current.bunit != null && "cat-myunit" == current.category)
			{
				list.Add(current.bunit.jlink_.id_.ToString());
				UnityEngine.Vector2 size_ = current.bunit.Type.size_;
				// Coordinates are flipped and moved to the far corner of the unit. On the left
				// area x becomes 4 - x, and y is always 4 - y. Both are then reduced by size minus
				// one. For example, a 2x1 unit on the left at (1, 0) gives x = 4-1-1 = 2 and y =
				// 4-0-0 = 4.
				int x = (!current.isLeftArea) ? current.x : (4 - current.x);
				int y = 4 - current.y;
				x -= (int)(size_.x - 1f);
				y -= (int)(size_.y - 1f);
				list.Add(x.ToString());
				list.Add(y.ToString());
			}
		}
		return list;
	}

	public int GetDeployedUnitLeadership()
	{
		int leadership = 0;
		List<string> list = new List<string>();
		foreach (FieldUnit current in this.myFieldUnits_.Values)
		{
			if (current.bunit != null && "cat-myunit" == current.category)
			{
				// Sums the leadership values of the unit types of occupied "cat-myunit" cells.
				leadership += current.bunit.Type.jvalue_.leadership;
			}
		}
		return leadership;
	}

	public List<string> GetDeployObstacleString()
	{
		return this.GetDeployObstacleString(false);
	}
	
	public List<string> GetDeployObstacleString(bool onlyLeftSide)
	{
		List<string> list = new List<string>();
		List<JsonPosition> exportedPositions = new List<JsonPosition>();
		// Output is a flat list of triples: obstacle type, x, y. With onlyLeftSide set, only
		// obstacles whose cell is on the left area are included.
		foreach (FieldUnit current in this.obstacleUnits_.Values)
		{
			if (current.obstacle_ != null)
			{
				if (!onlyLeftSide || (onlyLeftSide && current.isLeftArea))
				{
					JsonCombatObstacle obstacle_ = current.obstacle_;
					bool alreadyExported = false;
					// A bunker-type obstacle is left out when any earlier exported obstacle has
					// the same x and y. Several cells can then refer to one obstacle that is
					// written only once. Obstacles of other types are never skipped.
					if (obstacle_.obstacle_type.StartsWith("bunker"))
					{
						foreach (JsonPosition position in exportedPositions)
						{
							if (position.x == obstacle_.x && position.y == obstacle_.y)
							{
								alreadyExported = true;
							}
						}
					}
					if (!alreadyExported)
					{
						list.Add(obstacle_.obstacle_type);
						list.Add(obstacle_.x.ToString());
						list.Add(obstacle_.y.ToString());
						// Every exported obstacle's position is recorded, including non-bunkers,
						// so a later bunker at the same spot is also skipped.
						exportedPositions.Add(new JsonPosition(obstacle_.x, obstacle_.y));
					}
				}
			}
		}
		return list;
	}

	public List<string> GetBattleEdit_PlayerUnitsString()
	{
		List<string> list = new List<string>();
		foreach (FieldUnit current in this.myFieldUnits_.Values)
		{
			if (current.bunit != null && "cat-myunit" == current.category)
			{
				// Only units whose combat nickname is "player" are exported. Each gives three
				// entries: the packed position, then the flipped x and y computed as in
				// GetFieldUnitsString.
				if (current.bunit.jcvalue_.nickname == "player")
				{
					JsonPosition jsonPosition = GetJsonPosition(current);
					// Packs the JSON position into one number as x*100 + y, so (7, 3) becomes
					// "703".
					int packedPosition = jsonPosition.x * 100 + jsonPosition.y;
					list.Add(packedPosition.ToString());
					UnityEngine.Vector2 size_ = current.bunit.Type.size_;
					int x = (!current.isLeftArea) ? current.x : (4 - current.x);
					int y = 4 - current.y;
					x -= (int)(size_.x - 1f);
					y -= (int)(size_.y - 1f);
					list.Add(x.ToString());
					list.Add(y.ToString());
				}
			}
		}
		return list;
	}
	
	public string GetBattleEditorUnitString(FieldUnit fu)
	{
		// Builds the line "typeId level x y". When the unit has extra abilities or visuals it
		// appends " low 0 " and then the abilities followed by the visuals, joined by commas. For
		// example, ability ["a"] and visual ["b"] give "12 3 7 2 low 0 a,b". A unit without combat
		// data gets level 1.
		JsonCombatUnit jsonCombatUnit = fu.bunit.jcvalue_;
		JsonPosition jsonPosition = GetJsonPosition(fu);
		int level = (jsonCombatUnit == null) ? 1 : jsonCombatUnit.level;
		string line = string.Concat(new object[]
		{
			fu.bunit.Type.jvalue_.id,
			" ",
			level,
			" ",
			jsonPosition.x,
			" ",
			jsonPosition.y
		});
		if (jsonCombatUnit != null && ((jsonCombatUnit.extraAbility != null && jsonCombatUnit.extraAbility.Length > 0) || (jsonCombatUnit.extraVisual != null && jsonCombatUnit.extraVisual.Length > 0)))
		{
			line += " low 0 ";
			string events = string.Empty;
			if (jsonCombatUnit.extraAbility != null)
			{
				string[] extraAbility = jsonCombatUnit.extraAbility;
				for (int i = 0; i < extraAbility.Length; i++)
				{
					string ability = extraAbility[i];
					if (!string.IsNullOrEmpty(events))
					{
						events += ",";
					}
					events += ability;
				}
			}
			if (jsonCombatUnit.extraVisual != null)
			{
				string[] extraVisual = jsonCombatUnit.extraVisual;
				for (int j = 0; j < extraVisual.Length; j++)
				{
					string visual = extraVisual[j];
					if (!string.IsNullOrEmpty(events))
					{
						events += ",";
					}
					events += visual;
				}
			}
			line += events;
		}
		return line;
	}
	
	public void GetBattleEditorString(out string strMyUnits, out string strEnemyUnits, out string strObstacles)
	{
		strMyUnits = string.Empty;
		strEnemyUnits = string.Empty;
		strObstacles = string.Empty;
		// Units are split by comparing the unit type's nationality with the local force's
		// nationality. Each of the three outputs is newline-separated with no trailing newline,
		// and the outputs stay empty when nothing matches.
		string nationality = Mode.me.force.nationality;
		foreach (FieldUnit current in this.myFieldUnits_.Values)
		{
			if (current.bunit != null)
			{
				if (current.bunit.Type.nationality_ == nationality)
				{
					if (!string.IsNullOrEmpty(strMyUnits))
					{
						strMyUnits += "\n";
					}
					strMyUnits += this.GetBattleEditorUnitString(current);
				}
			}
		}
		foreach (FieldUnit current in this.myFieldUnits_.Values)
		{
			if (current.bunit != null)
			{
				if (current.bunit.Type.nationality_ != nationality)
				{
					if (!string.IsNullOrEmpty(strEnemyUnits))
					{
						strEnemyUnits += "\n";
					}
					strEnemyUnits += this.GetBattleEditorUnitString(current);
				}
			}
		}
		foreach (FieldUnit current in this.obstacleUnits_.Values)
		{
			if (current.obstacle_ != null)
			{
				JsonCombatObstacle jsonCombatObstacle = current.obstacle_;
				if (!string.IsNullOrEmpty(strObstacles))
				{
					strObstacles += "\n";
				}
				// Obstacle lines carry hp as a fourth field, unlike GetDeployObstacleString.
				strObstacles = strObstacles + jsonCombatObstacle.obstacle_type + " " + jsonCombatObstacle.x + " " + jsonCombatObstacle.y + " " + jsonCombatObstacle.hp;
			}
		}
	}
	
	/// <summary>
	/// Copies the unit type, level (1 when no combat data), JSON position and, when present, the
	/// editor fields into a new record. ai_type always starts empty, so any unit with extra
	/// abilities or visuals gets ai_type "low". Its nickname falls back to the type name when
	/// empty, and its events string joins the abilities and then the visuals with commas.
	/// </summary>
	private JsonCombatUnitType CreateJsonCombatUnit(int id, FieldUnit fu, JsonCombatType jct)
	{
		JsonCombatUnit jsonCombatUnit = fu.bunit.jcvalue_;
		JsonPosition jsonPosition = GetJsonPosition(fu);
		int level = (jsonCombatUnit != null) ? jsonCombatUnit.level : 1;
		JsonCombatUnitType jsonCombatUnitType = new JsonCombatUnitType();
		jsonCombatUnitType.unit_type = fu.bunit.Type.id_;
		jsonCombatUnitType.level = level;
		jsonCombatUnitType.x = jsonPosition.x;
		jsonCombatUnitType.y = jsonPosition.y;
		jsonCombatUnitType.ai_type = string.Empty;
		if (jsonCombatUnit != null)
		{
			jsonCombatUnitType.nickname = jsonCombatUnit.nickname;
			jsonCombatUnitType.incoming_turn = jsonCombatUnit.editor_incoming_turn;
			jsonCombatUnitType.extraAbility = jsonCombatUnit.extraAbility;
			jsonCombatUnitType.extraVisual = jsonCombatUnit.extraVisual;
		}
		if (jsonCombatUnitType.extraVisual != null && jsonCombatUnitType.extraVisual.Length > 0 || jsonCombatUnitType.extraAbility != null && jsonCombatUnitType.extraAbility.Length > 0)
		{
			string events = string.Empty;
			if (jsonCombatUnitType.extraAbility != null)
			{
				string[] extraAbility = jsonCombatUnitType.extraAbility;
				for (int i = 0; i < extraAbility.Length; i++)
				{
					string ability = extraAbility[i];
					if (!string.IsNullOrEmpty(events))
					{
						events += ",";
					}
					events += ability;
				}
			}
			if (jsonCombatUnitType.extraVisual != null)
			{
				string[] extraVisual = jsonCombatUnitType.extraVisual;
				for (int j = 0; j < extraVisual.Length; j++)
				{
					string visual = extraVisual[j];
					if (!string.IsNullOrEmpty(events))
					{
						events += ",";
					}
					events += visual;
				}
			}
			if (jsonCombatUnitType.ai_type.Length == 0)
			{
				jsonCombatUnitType.ai_type = "low";
			}
			if (jsonCombatUnitType.nickname.Length == 0)
			{
				jsonCombatUnitType.nickname = fu.bunit.Type.name_;
			}
			jsonCombatUnitType.events = events;
		}
		return jsonCombatUnitType;
	}
	
	/// <summary>
	/// Overwrites the three arrays of jct. Units from myFieldUnits_ whose nationality differs from
	/// the local force become enemy_units, and the rest become npc_units. When includePlayer is
	/// false, the unit nicknamed "player" is left out. Enemies are counted before NPCs, so nextId
	/// numbers all enemies first.
	/// </summary>
	public void GetBattleEditorData(JsonCombatType jct, bool includePlayer)
	{
		int nextId = 0;
		List<JsonCombatUnitType> enemyUnits = new List<JsonCombatUnitType>();
		List<JsonCombatUnitType> npcUnits = new List<JsonCombatUnitType>();
		List<JsonCombatObstacleInstance> obstacles = new List<JsonCombatObstacleInstance>();
		string nationality = Mode.me.force.nationality;
		foreach (FieldUnit current in this.myFieldUnits_.Values)
		{
			if (current.bunit != null && current.bunit.Type.nationality_ != nationality)
			{
				enemyUnits.Add(this.CreateJsonCombatUnit(nextId++, current, jct));
			}
		}
		foreach (FieldUnit current in this.myFieldUnits_.Values)
		{
			if (current.bunit != null && current.bunit.Type.nationality_ == nationality)
			{
				if (includePlayer || (!includePlayer && current.bunit.jcvalue_.nickname != "player"))
				{
					npcUnits.Add(this.CreateJsonCombatUnit(nextId++, current, jct));
				}
			}
		}
		foreach (FieldUnit current in this.obstacleUnits_.Values)
		{
			if (current.obstacle_ != null)
			{
				JsonCombatObstacle ob = current.obstacle_;
				obstacles.Add(this.CreateCombatObstacleInstance(ob));
			}
		}
		jct.enemy_units = enemyUnits.ToArray();
		jct.npc_units = npcUnits.ToArray();
		jct.obstacles = obstacles.ToArray();
	}
	
	public JsonCombatObstacleInstance CreateCombatObstacleInstance(JsonCombatObstacle ob)
	{
		return new JsonCombatObstacleInstance
		{
			obstacle_type = ob.obstacle_type,
			x = ob.x,
			y = ob.y,
			hp = ob.hp
		};
	}
	
	/// <summary>
	/// Destroys only the sprite objects of occupied unit cells and the obstacle visuals. The
	/// FieldUnit entries and their BattleUnits stay in the dictionaries, so the data can still be
	/// exported after the visuals are gone.
	/// </summary>
	public void CleanBattleEditorObjectForStart()
	{
		foreach (KeyValuePair<string, FieldUnit> current in this.myFieldUnits_)
		{
			FieldUnit value = current.Value;
			if (value.bunit != null)
			{
				if (value.unitObject != null)
				{
					value.Hide();
					UnityEngine.Object.Destroy(value.unitObject);
					value.unitObject = null;
				}
			}
		}
		foreach (FieldUnit current in this.obstacleUnits_.Values)
		{
			this.DestroyObstacle(current);
		}
	}
	
	/// <summary>
	/// Only cells that carry obstacle data are touched; other entries of obstacleUnits_ are
	/// skipped.
	/// </summary>
	private void DestroyObstacle(FieldUnit fu)
	{
		if (fu != null)
		{
			if (fu.obstacle_ != null)
			{
				fu.Hide();
				UnityEngine.Object.Destroy(fu.unitObject);
				fu.obstacleObject = null;
			}
		}
	}
	
	/// <summary>
	/// Returns null without creating anything when the cell has no unit or the unit has no type.
	/// Callers such as AddUnit then store null as unitObject.
	/// </summary>
	public GameObject AddUnitObject(FieldUnit _fu)
	{
		if (_fu == null || _fu.bunit == null || _fu.bunit.Type == null)
		{
			return null;
		}
		tk2dSpriteAnimation spriteAnimation = null;
		// With showDummyUnit on, units on the right area get a dummy animation chosen from the
		// type's data instead of their own.
		if (this.showDummyUnit && !_fu.isLeftArea)
		{
			spriteAnimation = this.spriteAnimations_.GetDummy(_fu.bunit.Type.jvalue_);
		}
		else
		{
			spriteAnimation = this.spriteAnimations_.Get(_fu.bunit.Type.nationality_, _fu.bunit.Type.id_);
		}
		GameObject unitObject;
		// The animated prefab is used only when an animation was found; otherwise the static
		// prefab is created.
		if (null != spriteAnimation)
		{
			unitObject = (GameObject)UnityEngine.Object.Instantiate(this.prefabBattleUnitAni_);
		}
		else
		{
			unitObject = (GameObject)UnityEngine.Object.Instantiate(this.prefabBattleUnit_);
		}
		if (unitObject.collider != null)
		{
			// Removing the collider keeps the unit sprite from catching the Physics.Raycast calls
			// in HitBorder and HitAllMyBorder, so clicks reach the lattice cell underneath.
			UnityEngine.Object.Destroy(unitObject.collider);
		}
		unitObject.layer = LayerMask.NameToLayer("sprite");
		if (_fu.isEnemy)
		{
			unitObject.name = _fu.bunit.jlink_.id_ + "-EnemyUnit";
		}
		else
		{
			unitObject.name = _fu.bunit.jlink_.id_ + "-MyUnit";
		}
		BattleUnitControl control = unitObject.GetComponent<BattleUnitControl>();
		tk2dAnimatedSprite body = control.body;
		if (null != body)
		{
			body.anim = spriteAnimation;
			// Each call multiplies the body scale by 0.7, so the scale is applied once per newly
			// created object.
			body.scale *= 0.7f;
			body.Play("idle");
		}
		else if (DebugHelper.enableLog)
		{
			UnityEngine.Debug.LogError("not exist tk2dAnimatedSprite for UnitObject: " + unitObject.name);
		}
		if (!_fu.isLeftArea)
		{
			// Units on the right area are rendered mirrored.
			Util.SetReverseRender(unitObject);
		}
		if (_fu.isEnemy)
		{
			unitObject.transform.parent = this.EnemyGroup.transform;
		}
		else
		{
			unitObject.transform.parent = this.MyGroup.transform;
		}
		if (control != null)
		{
			control.SetBattleUnit(_fu.bunit);
		}
		return unitObject;
	}

	public void RefreshAllUnitAnimation()
	{
		// Visits a 5x5 block of JSON coordinates, columns 5 to 9 and rows 0 to 4. Only cells that
		// have a unit object are refreshed.
		for (int i = 5; i < 10; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				FieldUnit fu = this.GetJsonField(i, j);
				if (fu != null)
				{
					if (fu.unitObject != null)
					{
						this.RefreshUnitAnimation(fu);
					}
				}
			}
		}
	}

	public void RefreshUnitAnimation(FieldUnit fu)
	{
		if (fu.unitObject != null)
		{
			BattleUnitControl battleUnitControl = fu.unitObject.GetComponent<BattleUnitControl>();
			if (battleUnitControl != null)
			{
				if (battleUnitControl.body != null)
				{
					// Always looks up the unit's own animation by nationality and type id, never
					// the dummy one, so a dummy sprite set up by AddUnitObject is replaced. If no
					// animation is found, the current one keeps playing, but the control is still
					// rebound and its hiding visual is cleared.
					tk2dSpriteAnimation spriteAnimation = this.spriteAnimations_.Get(fu.bunit.Type.nationality_, fu.bunit.Type.id_);
					if (spriteAnimation != null)
					{
						battleUnitControl.body.Stop();
						battleUnitControl.body.anim = spriteAnimation;
						battleUnitControl.body.Play("idle");
					}
					battleUnitControl.SetBattleUnit(fu.bunit);
					battleUnitControl.ShowRemoveHidingVisual();
				}
			}
			if (fu.statusUI != null)
			{
				if (fu.statusUI.UnitNameLabel)
				{
					UIHelper.SetActive(fu.statusUI.UnitNameLabel.gameObject, true);
				}
			}
		}
	}
	
	public GameObject AddStanceObject(GameObject _golattice, bool _enemy)
	{
		// Stance and buff icons are created beside the lattice, not under it. Each is parented to
		// the lattice's parent and offset from its local position: stance above and buff below.
		// The horizontal offset is mirrored for enemies. Both start with a transparent white
		// texture on the "stance" layer.
		if (this.prefabStanceImage_ == null)
		{
			return null;
		}
		GameObject stanceObject = (GameObject)UnityEngine.Object.Instantiate(this.prefabStanceImage_);
		stanceObject.transform.parent = _golattice.transform.parent;
		if (_enemy)
		{
			stanceObject.transform.localPosition = _golattice.transform.localPosition + new Vector3(-80f, 70f, 0f);
		}
		else
		{
			stanceObject.transform.localPosition = _golattice.transform.localPosition + new Vector3(80f, 70f, 0f);
		}
		stanceObject.renderer.material.mainTexture = Util.texTransparent_;
		stanceObject.renderer.material.SetColor("_Color", Util.White);
		stanceObject.renderer.material.mainTextureScale = new Vector2(1f, 1f);
		stanceObject.layer = LayerMask.NameToLayer("stance");
		return stanceObject;
	}
	
	public GameObject AddBuffObject(GameObject _golattice, bool _enemy)
	{
		if (this.prefabBuffImage_ == null)
		{
			return null;
		}
		GameObject buffObject = (GameObject)UnityEngine.Object.Instantiate(this.prefabBuffImage_);
		buffObject.transform.parent = _golattice.transform.parent;
		if (_enemy)
		{
			buffObject.transform.localPosition = _golattice.transform.localPosition + new Vector3(80f, -70f, 0f);
		}
		else
		{
			buffObject.transform.localPosition = _golattice.transform.localPosition + new Vector3(-80f, -70f, 0f);
		}
		buffObject.renderer.material.mainTexture = Util.texTransparent_;
		buffObject.renderer.material.SetColor("_Color", Util.White);
		buffObject.renderer.material.mainTextureScale = new Vector2(1f, 1f);
		buffObject.layer = LayerMask.NameToLayer("stance");
		return buffObject;
	}
	
	/// <summary>
	/// Runs as a coroutine. An obstacle cell first waits one frame, then stops if its obstacle data
	/// is gone or its hp is negative.
	/// </summary>
	public System.Collections.IEnumerator AddStatusObject(FieldUnit _fu, bool showUnitName)
	{
		if (_fu.isObstacle)
		{
			yield return null;
			if (_fu.obstacle_ == null || _fu.obstacle_.hp < 0)
			{
				yield break;
			}
		}
		bool isUnit = false;
		if (_fu.unitObject == null)
		{
			yield break;
		}
		BattleUnitControl control = _fu.unitObject.GetComponent<BattleUnitControl>();
		if (control != null)
		{
			isUnit = true;
		}
		AttachUI attachUI = null;
		_battle_unit_hp_panel hpPanel = null;
		bool atFirstCreate = false;
		// An existing HP panel is reused only if both it and its AttachUI are still active in the
		// hierarchy. Otherwise a fresh status panel is made under the unit object, along with an
		// HP panel under the UI camera root. A reused panel keeps its facing direction, because
		// SetDirectionToRight runs only on first creation.
		if (_fu.statusUI != null)
		{
			foreach (GameObject current in _fu.statusUI.attachUIList)
			{
				_battle_unit_hp_panel panel = current.GetComponent<_battle_unit_hp_panel>();
				if (panel != null)
				{
					hpPanel = panel;
					attachUI = current.gameObject.GetComponent<AttachUI>();
					break;
				}
			}
		}
		if (attachUI == null || hpPanel == null || !attachUI.gameObject.activeInHierarchy || !hpPanel.gameObject.activeInHierarchy)
		{
			GameObject statusObject = (GameObject)UnityEngine.Object.Instantiate(WarcloudApp.BF.TT.BattleUnitStatusPrefab);
			statusObject.transform.parent = _fu.unitObject.transform;
			statusObject.transform.localPosition = new Vector3(0f, -180f, -20f);
			statusObject.layer = LayerMask.NameToLayer("sprite");
			statusObject.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
			GameObject battleUnitHPPrefab = WarcloudApp.BF.TT.BattleUnitHPPrefab;
			GameObject hpPanelObject = NGUITools.AddChild(WarcloudApp.UICam.mainObject, battleUnitHPPrefab);
			hpPanelObject.transform.localPosition = battleUnitHPPrefab.transform.localPosition;
			hpPanel = hpPanelObject.GetComponent<_battle_unit_hp_panel>();
			attachUI = hpPanelObject.AddComponent<AttachUI>();
			_fu.statusUI = statusObject.GetComponent<_BattleUnitStatusPanel>();
			_fu.statusUI.SetUICamPanel(hpPanelObject, hpPanel);
			if (_fu.bunit != null)
			{
				// Boss units never show their HP bar.
				if (TypeUtil.isBossUnit(_fu.bunit.Type.id_))
				{
					_fu.statusUI.SetShowHP(false);
				}
			}
			atFirstCreate = true;
		}
		if (isUnit)
		{
			attachUI.Owner = control.body.gameObject;
			Vector3 spriteSize = Util.GetSpriteSize(control.body);
			// The HP panel is lifted by the sprite height, but by at least 180. A 250-tall sprite
			// gives 250 and a 120-tall sprite gives 180. Obstacles use their height minus 10, and
			// only when that height is over 10.
			if (spriteSize.y > 180f)
			{
				attachUI.adjustPos = new Vector3(0f, spriteSize.y, 0f);
			}
			else
			{
				attachUI.adjustPos = new Vector3(0f, 180f, 0f);
			}
		}
		else
		{
			attachUI.Owner = _fu.unitObject;
			tk2dSprite sprite = _fu.unitObject.GetComponent<tk2dSprite>();
			Vector3 spriteSize2 = Util.GetSpriteSize(sprite);
			if (spriteSize2.y > 10f)
			{
				attachUI.adjustPos = new Vector3(0f, spriteSize2.y - 10f, 0f);
			}
		}

		if (isUnit)
		{
			if (_fu.bunit != null)
			{
				// Combat data comes first for HP, fury, name and the editor turn-order badge. A
				// unit with negative hp keeps its data but has its status panel hidden. Without
				// combat data, the unit's own record supplies HP and a coloured localized name
				// shown as a player name.
				JsonCombatUnit jcvalue_ = _fu.bunit.jcvalue_;
				if (jcvalue_ != null)
				{
					_fu.SetHP(jcvalue_.hp, jcvalue_.hp_max, true);
					if (_fu.has_fury)
					{
						_fu.SetFury(jcvalue_.fury, GameConfig.FURY_MAX);
					}
					_fu.RefreshUnitNameStatus();
					if (jcvalue_.hp < 0)
					{
						UIHelper.SetActive(_fu.statusUI.gameObject, false);
					}
					if (DebugConfig.isBattleEditor)
					{
						if (jcvalue_.editor_incoming_turn != 0)
						{
							_fu.statusUI.SetTurnOrder(jcvalue_.editor_incoming_turn);
						}
					}
				}
				else if (_fu.bunit.GetUnit() != null)
				{
					JsonUnit jvalue_ = _fu.bunit.GetUnit().jvalue_;
					if (jvalue_ != null)
					{
						_fu.SetHP(jvalue_.hp, jvalue_.hp_max, true);
						string nickname = jvalue_.nameColorStr + UIHelper.LocalizeUnitNickname(jvalue_, _fu.bunit.Type.jvalue_);
						_fu.statusUI.SetUnitNameLevel(nickname, jvalue_.level, _BattleUnitStatusPanel.NameType.Player);
					}
					if (_fu.statusUI.UnitNameLabel != null)
					{
						UIHelper.SetActive(_fu.statusUI.UnitNameLabel.gameObject, true);
					}
				}
			}
		}
		else
		{
			if (_fu.obstacle_ != null)
			{
				BattleObstacleControl obstacleControl = _fu.unitObject.GetComponent<BattleObstacleControl>();
				if (obstacleControl != null)
				{
					obstacleControl.UpdateSprite();
				}
				_fu.SetHP(_fu.obstacle_.hp, _fu.obstacle_.hp_max, false);
			}
		}
		// The buff and stance icons are resized and then hidden. Later buff or stance updates are
		// expected to show them again.
		_fu.statusUI.Buff.MakePixelPerfect();
		_fu.statusUI.Stance.MakePixelPerfect();
		NGUITools.SetActive(_fu.statusUI.Buff.gameObject, false);
		NGUITools.SetActive(_fu.statusUI.Stance.gameObject, false);
		if (atFirstCreate)
		{
			_fu.statusUI.SetDirectionToRight(_fu.isLeftArea);
		}
		if (showUnitName && _fu.statusUI.UnitNameLabel != null)
		{
			UIHelper.SetActive(_fu.statusUI.UnitNameLabel.gameObject, true);
		}
		// Waits one more frame before finishing.
		yield return null;
		yield break;
	}

	public FieldUnit AddUnit(BattleUnit _bunit, FieldUnit _fu, bool _showhp)
	{
		// The unit must be bound first, because AddUnitObject reads _fu.bunit to choose the sprite
		// and name.
		_fu.SetBattleUnit(_bunit);
		_fu.unitObject = this.AddUnitObject(_fu);
		_fu.bunit.UpdateFieldUnits(_fu);
		// The status UI is built by a coroutine, so statusUI may still be unset when this method
		// returns; for obstacles it waits at least a frame.
		Util.StartCoroutine(this.AddStatusObject(_fu, false));
		_fu.UpdateUnitObjectPosition();
		_fu.UpdateBuffVisual();
		if (_bunit.jcvalue_ != null && _bunit.jcvalue_.extraVisual != null)
		{
			_fu.UpdateUnitVisual(_bunit.jcvalue_.extraVisual);
		}
		// The parent group is set again after the position and visual updates; this only matters
		// when a unit object exists.
		if (_fu.unitObject != null)
		{
			if (_fu.isEnemy)
			{
				_fu.unitObject.transform.parent = this.EnemyGroup.transform;
			}
			else
			{
				_fu.unitObject.transform.parent = this.MyGroup.transform;
			}
		}
		// A unit already registered under the same link key is replaced after an error is logged,
		// so fieldUnits_ holds at most one cell per key.
		if (this.fieldUnits_.ContainsKey(_bunit.jlink_.key_))
		{
			UnityEngine.Debug.LogError("the unit is already in field. " + _bunit.jlink_.key_);
			this.fieldUnits_.Remove(_bunit.jlink_.key_);
		}
		this.fieldUnits_.Add(_bunit.jlink_.key_, _fu);
		return _fu;
	}
	
	public void AddMyFieldUnit(FieldUnit _fu)
	{
		// Keyed by the unit's link key; a second call for the same key replaces the earlier cell
		// instead of throwing.
		string key_ = _fu.bunit.jlink_.key_;
		if (this.myFieldUnits_.ContainsKey(key_))
		{
			this.myFieldUnits_.Remove(key_);
		}
		this.myFieldUnits_.Add(key_, _fu);
	}
}
