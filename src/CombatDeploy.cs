/*
 * Builds an enemy defense layout on a 5-row by 10-column grid: obstacles first, then defending
 * units, both recorded in the shared placed array so later placements avoid occupied cells.
 * PlaceObstacles and PickDefenseUnits use a stored defense field's saved positions when the mode
 * is neighbor, invasion or basecamp visit and that field is active; otherwise they generate
 * positions. Generated positions start from a preferred cell passed to FindDeployPosition, which
 * spirals outward until CanDeploy accepts the footprint. Call PlaceObstacles before
 * PickDefenseUnits on the same instance, since infantry start positions read obstacle cells from
 * the grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CombatDeploy
{
	/// <summary>
	/// Grid dimensions; placed is indexed [row, column], so a JsonPosition's y is the row and x the
	/// column.
	/// </summary>
	public const int max_rows   = 5;
	public const int max_columns= 10;


	private const int MaxCategory = 3;
	private const int checkDirCount = 4;
	/// <summary>
	/// Cell state in placed; CanDeploy accepts only Empty cells, and GetUnitDeployStartPosition
	/// looks for Obstacle cells.
	/// </summary>
	private enum PlaceType {
		Empty = 0,
		Obstacle = 1,
		Unit = 2,
	}

	private PlaceType[,] placed = new PlaceType[max_rows, max_columns];
	/// <summary>
	/// Four unit steps taken in rotation; FindDeployPosition walks them in turn, optionally
	/// negated, to trace a square spiral around its start cell.
	/// </summary>
	private JsonPosition[] checkDir = new JsonPosition[checkDirCount]{
		new JsonPosition(0,-1),
		new JsonPosition(-1,0),
		new JsonPosition(0,1),
		new JsonPosition(1,0),
	};


	/// <summary>
	/// Every cell starts Empty, so the first placement can go anywhere in bounds.
	/// </summary>
	public CombatDeploy() {
		for (int r = 0; r < placed.GetLength( 0 ); r ++) {
			for (int c = 0; c < placed.GetLength( 1 ); c ++) {
				placed[r, c] = PlaceType.Empty;
			}
		}
	}

	/// <summary>
	/// Maps a category to an index into the per-category unit lists and the PickUnitInfo ratio
	/// rows; any category other than infantry or artillery shares index 2.
	/// </summary>
	private int GetCategoryIndex(string category) {
		if (category == "infantry") {
			return 0;
		}
		else if (category == "artillery") {
			return 1;
		}
		else {
			return 2;
		}
	}

	/// <summary>
	/// Copies the piece at index onto obs, raising hp to at least 1 so the obstacle cannot start at
	/// zero or negative health.
	/// </summary>
	private void DistributeResource(JsonCombatObstacleInstance obs, Util_ServerValue.PVP.DefenseResource dr, int index) {
		Util_ServerValue.PVP.DefenseResource.Piece dp = dr.pieces[index];
		obs.resource	= dp.resource;
		obs.amount		= dp.amount;
		obs.hp			= Mathf.Max(1, dp.hp);
	}

	// 构建障碍物instance
	public JsonCombatObstacleInstance[] PlaceObstacles(JsonForce e) {
		// Only these modes consult the stored defense field; an absent or inactive field falls
		// through to fully automatic placement.
		if (Mode.AtNeighbor || Mode.AtInvasion || Mode.IsVisitingBasecamp()) {
			JsonDefenseField jdf = Mode.GetDefenseField();
			if (jdf != null && jdf.isActive) {
				return PlaceObstacles_DefenseField(e, jdf);
			}
		}
		return PlaceObstacles_Auto(e);
	}

	/// <summary>
	/// Places each stored field obstacle at its saved cell without a free-cell check, skipping ids
	/// with no matching obstacle type, then still adds randomly placed attacker-side obstacles
	/// around them.
	/// </summary>
	private JsonCombatObstacleInstance[] PlaceObstacles_DefenseField(JsonForce e, JsonDefenseField jdf) {
		List<JsonCombatObstacleInstance> obstacles	= new List<JsonCombatObstacleInstance> ();
		JsonPosition deploySize = new JsonPosition(1, 1); // 1x1
		foreach (JsonDefenseObstacle jdin in jdf.obstacles) {
			string obsKnd				= jdin.id;
			JsonPosition obsPos			= new JsonPosition (jdin.x, jdin.y);
			JsonCombatObstacleInstance newObs = PlaceObstacleInfo.CreateObstacle(obsKnd, obsPos.x, obsPos.y);
			if (newObs != null) {
				Helper.Net.FixEnemyObstacles(newObs);
				obstacles.Add(newObs);
				// Marks the cell so attacker obstacles and units placed later avoid it; the saved
				// position must lie inside the grid because SetPlaced indexes the array directly.
				SetPlaced(obsPos, deploySize, PlaceType.Obstacle);
			}
		}
		// 别跳过自动部署障碍物
		PlaceObstacles_AutoAttacker(e, obstacles);
		return obstacles.ToArray();
	}

	private JsonCombatObstacleInstance[] PlaceObstacles_Auto(JsonForce e) {
		List<JsonCombatObstacleInstance> obstacles	= new List<JsonCombatObstacleInstance> ();
		// Both passes share the grid through SetPlaced, so the second pass never reuses a cell the
		// first one took.
		PlaceObstacles_AutoDefender(e, obstacles);
		PlaceObstacles_AutoAttacker(e, obstacles);
		return obstacles.ToArray();
	}

	// 1 defender obstacles
	private void PlaceObstacles_AutoDefender(JsonForce e, List<JsonCombatObstacleInstance> obstacles) {
		PlaceObstacleInfo objSelector = new PlaceObstacleInfo();
		int ObsresCount			= Util_ServerValue.PVP.GetDefenseResourceCount();
		int ObsSceCount			= Util_ServerValue.PVP.GetDefenseObstacleCount();

		// The loop index covers resource obstacles first, then scene obstacles; with 3 resources
		// and 4 scene obstacles, indices 0 to 2 are resources and 3 to 6 become scene indices 0 to
		// 3.
		int obsCount			= ObsresCount + ObsSceCount;
		JsonPosition deploySize = new JsonPosition(1, 1); // 1x1

		// ---- start ----
		RandomSelect rs			= new RandomSelect ();
		rs.Init (new int[] {0, 1,2,3,4});


		// 资源障碍物和场景障碍物混合由此生成
		for (int dcpObe = 0; dcpObe < obsCount; ++dcpObe) {
			bool isRes				= dcpObe < ObsresCount;
			JsonPosition preferPos	= null;
			// The row spreads outward from the middle row: index 0 gives row 2, 1 gives 1, 2 gives
			// 3, 3 gives 0, 4 gives 4, and 5 gives -1, clamped to 0.
			int obsIndexForRole		= (dcpObe >= ObsresCount) ? (dcpObe - ObsresCount) : dcpObe;

			// row
			int preferPosRow		= Mathf.Clamp(2 + ((obsIndexForRole % 2 == 1) ? - (obsIndexForRole+1)/2 : (obsIndexForRole+1)/2), 0, max_rows-1);

			// Resources take their row from rs over rows 0 to 4, reset once it reports nothing
			// available, and sit in column 9; scene obstacles use the spread row in column 5.
			if (isRes) {
				if (!rs.avaiable) { rs.Reset();	}				// reseting

				preferPosRow		= rs.Select();
				preferPos			= new JsonPosition (9, preferPosRow);
			} else {
				preferPos			= new JsonPosition (5, preferPosRow);
			}

			// A null result means the spiral found no free cell, and that obstacle is dropped.
			JsonPosition deployPos		= FindDeployPosition (preferPos, deploySize);
			if (deployPos != null) {
				// True selects the defender weight table; resources always become the box type.
				JsonCombatObstacleInstance newObs = objSelector.CreateObstacle(isRes, deployPos.x, deployPos.y, true);
				if (newObs != null) {
					obstacles.Add(newObs);
					SetPlaced(deployPos, deploySize, PlaceType.Obstacle);
				}
			}
		}
	}

	// 2 attacker obstacles
	private void PlaceObstacles_AutoAttacker(JsonForce e, List<JsonCombatObstacleInstance> obstacles) {

		PlaceObstacleInfo objSelector = new PlaceObstacleInfo();

		int ObsSceCount			= Util_ServerValue.PVP.GetDefenseObstacleCount();
		JsonPosition deploySize = new JsonPosition(1, 1); // 1x1


		if (Util_ServerValue.PVP.IsEnableDeployAttackerObstacle()) {
			// Random.Range with ints excludes its upper bound, so the count is ObsSceCount-3 or
			// ObsSceCount-2; for 6 scene obstacles that is 3 or 4.
			int obsCount			= UnityEngine.Random.Range(ObsSceCount-3, ObsSceCount-1);			// need 1 extra empty
			for (int dcpObe = 0; dcpObe < obsCount; ++dcpObe) {
				// The column is 4, the last left-half column, 60% of the time and otherwise a
				// random column 0 to 3; FindDeployPosition then keeps the obstacle in the left
				// half.
				JsonPosition preferPos	= null;

				// col
				int preferPosCol		= (UnityEngine.Random.Range (0, 100) >= 60) ? UnityEngine.Random.Range(0, max_columns/2-1) : max_columns/2 - 1;	// 0 ~ 3

				// row
				int preferPosRow		= Mathf.Clamp(2 + ((dcpObe % 2 == 1) ? - (dcpObe+1)/2 : (dcpObe+1)/2), 0, max_rows-1);
				// Rows follow the same outward spread as defender obstacles (2, 1, 3, 0, 4, ...),
				// replaced 30% of the time by any row 0 to 4.
				if (UnityEngine.Random.Range (0, 100) < 30) {
					preferPosRow = UnityEngine.Random.Range(0, max_rows);
				}
				preferPos				= new JsonPosition (preferPosCol, preferPosRow);

				JsonPosition deployPos	= FindDeployPosition (preferPos, deploySize);
				if (deployPos != null) {
					// Never a resource, and weighted by the attacker table.
					JsonCombatObstacleInstance newObs = objSelector.CreateObstacle(false, deployPos.x, deployPos.y, false);
					if (newObs != null) {
						obstacles.Add(newObs);
						SetPlaced(deployPos, deploySize, PlaceType.Obstacle);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the enemy's defending units: the stored field's layout when the mode uses one, it is
	/// active and at least one of its units exists in Mode.me.units; otherwise an automatic pick
	/// limited to maxLeadership.
	/// </summary>
	public JsonCombatUnit[] PickDefenseUnits(JsonForce e, int maxLeadership)
	{
		// 优先部署防守部队
		if (Mode.AtNeighbor || Mode.AtInvasion || Mode.IsVisitingBasecamp()) {
			JsonDefenseField jdf = Mode.GetDefenseField();
			if (jdf != null && jdf.isActive) {
				int validUnitCount = 0;
				try {
					for (int u =0; u < jdf.units.Length; ++u) {
						JsonDefenseUnit jdfu = jdf.units[u];
						if (Mode.me.units.ContainsKey(jdfu.id)) {
							validUnitCount += 1;
						}
					}
				} catch (Exception e1) {
					Debug.LogError(e1.ToString());
				}
				if (validUnitCount > 0) {
					return PickDefenseUnits_DefenseField (jdf);
				} else {
					Debug.LogWarning ("defense field exists, but no units availble. deploy automatically instead of defense field.");
				}
			}
		}
		return PickDefenseUnits_Auto (e, maxLeadership);
	}

	/// <summary>
	/// Uses each field unit's saved cell as is, with no grid marking or free-cell check; units
	/// missing from Mode.me.units or with hp 0 or less are left out, and instance ids count up from
	/// 0 over included units only.
	/// </summary>
	private JsonCombatUnit[] PickDefenseUnits_DefenseField (JsonDefenseField jdf) {
		List<JsonCombatUnit> picked	 = new List<JsonCombatUnit> ();
		int unitInstanceId			= 0;
		foreach (JsonDefenseUnit jdfu in jdf.units) {
			JsonUnit ju				= null;
			if (Mode.me.units.TryGetValue(jdfu.id, out ju)) {
				if (ju.hp > 0) {
					JsonPosition deployPos	= new JsonPosition (jdfu.x, jdfu.y);
					
					JsonCombatUnit cu	= JsonCombatUnit.Create(ju, "e", unitInstanceId ++, deployPos.x, deployPos.y);
					cu.original			= ju.id;
					// Every deployed unit starts at full health, whatever its stored hp.
					cu.hp				= cu.hp_max;
					picked.Add (cu);
				}
			}
		}
		return picked.ToArray ();
	}

	/// <summary>
	/// Buckets living units by category, sorts each bucket, then repeatedly picks a unit through
	/// SelectUnit, places it near a category-specific start cell and spends its leadership,
	/// stopping when leadership reaches 0 or below or nothing fits.
	/// </summary>
	private JsonCombatUnit[] PickDefenseUnits_Auto(JsonForce e, int maxLeadership)
	{
		List<JsonCombatUnit> picked	 = new List<JsonCombatUnit> ();

		//构建部队数据
		List<Unit>[] unitsByCategory = new List<Unit>[MaxCategory]; // 3 classes
		for (int c=0; c < MaxCategory; ++ c) {
			unitsByCategory[c]		= new List<Unit> ();
		}
		foreach (Unit u in Mode.Player.Units.VCollection)
		{
			int cat					= GetCategoryIndex(u.Type.category_);
			if (u.jvalue_.hp > 0)
			{
				unitsByCategory[cat].Add(u);
			}
		}

		foreach (List<Unit> unitList in unitsByCategory) {
			// Ascending by leadership, then build level; SelectUnit picks randomly among fitting
			// units, so the order only decides which unit a random index lands on.
			unitList.Sort(SortUnit);
		}

		// select units
		int remainingLeadership		= maxLeadership;
		PickUnitInfo pickUnitInfo	= new PickUnitInfo();
		int pickCount				= 0;
		// 起始位置确定：尽量在场景障碍物边缘；注意按兵种走不同路线；
		for (;;)
		{
			// 有剩余部兴就尽力部署，直到没有备选部队
			JsonUnit choice			= SelectUnit(unitsByCategory, remainingLeadership, pickUnitInfo);
			if (choice != null)
			{
				JsonUnitType jut	= Mode.meta.unitTypes[choice.unit_type];
				JsonPosition preferPos		= GetUnitDeployStartPosition(jut);
				JsonPosition deploySize		= SimTarget.GetSize(jut.size);
				JsonPosition deployPos		= FindDeployPosition(preferPos, deploySize);
				if (deployPos != null)
				{
					JsonCombatUnit unitData = JsonCombatUnit.Create(choice, "e", pickCount++, deployPos.x, deployPos.y);
					unitData.original	= choice.id;
					unitData.hp			= unitData.hp_max;
					picked.Add(unitData);
					SetPlaced(deployPos, deploySize, PlaceType.Unit);
				}
				// 类型移除：
				int catIndex			= GetCategoryIndex(jut.category);
				List<Unit> unitList		= unitsByCategory[catIndex];
				unitList.RemoveAll(u=>u.jvalue_.id == choice.id);
				remainingLeadership		-= jut.leadership;
			} else { 
				// No category has a unit within the remaining leadership, so the loop is forced to
				// end.
				remainingLeadership		= 0;
			}
			if (remainingLeadership <= 0) { break; }
		}
		return picked.ToArray();
	}

	// 布朗运动 => 碎片地块
	private JsonPosition GetUnitDeployStartPosition (JsonUnitType jut)
	{
		// The default start is column 5, row 2, the middle of the right half.
		int preferPosCol	= max_columns / 2;
		int preferPosRow	= 2;

		int	posColStart		= preferPosCol;
		// Infantry scans rows top to bottom and columns 5 to 7 for obstacle cells, taking each one
		// found with 80% chance and starting just right of it.
		if (jut.category == "infantry") {
			// position for infantry... startPosRow == blockRow; 寻找时，最好能有5格的房子边距。。。
			for (int blockRow = 0; blockRow < placed.GetLength( 0 ); blockRow ++) {
				for (int blockCol = posColStart; blockCol < placed.GetLength( 1 )-2; blockCol ++) {
					if (placed[blockRow, blockCol] == PlaceType.Obstacle) {
						if (UnityEngine.Random.Range (0, 100) < 80) {
							preferPosCol	= Mathf.Min (blockCol + UnityEngine.Random.Range(1, 3), max_columns-1);            // 留下缝隙
							preferPosRow	= blockRow;
							// The first try is the obstacle's column plus 1 or 2, capped at 9; if
							// that cell is taken, Random.Range(10, 40)/10 gives a new offset of 1
							// to 3.
							if (placed[preferPosRow, preferPosCol] != PlaceType.Empty) {
								preferPosCol	= Mathf.Min (blockCol + UnityEngine.Random.Range(max_columns, 40)/max_columns, max_columns-1);
							}
							return new JsonPosition (preferPosCol, preferPosRow);
						}
					}
				}
			}
			// Reached only when no obstacle was taken; heal units then start 2 or 3 columns
			// further right, capped at 9.
			if (jut.buff_category == "heal") {
				// position for heal partitle effect.				...
				preferPosCol		= Mathf.Min(preferPosCol + UnityEngine.Random.Range(2, 4), max_columns-1);
			}
		} else if (jut.category == "artillery") {
			// position for artillery
			if (UnityEngine.Random.Range (0, 100) < 60) {
				// 60% of the time artillery shifts right by 0 to 2 columns, landing in column 5 to
				// 7; other categories keep the default.
				preferPosCol		= preferPosCol + UnityEngine.Random.Range(0, 3);
			}
		}

		return new JsonPosition (preferPosCol, preferPosRow);
	}

	// place
	private void SetPlaced(JsonPosition pos, JsonPosition sz, PlaceType type)
	{
		// Writes type into every cell of the sz.x by sz.y footprint whose top-left is pos; callers
		// must keep the footprint inside the grid, as these indices are not checked.
		for (int r = 0; r < sz.y; ++r) {
			for (int c = 0; c < sz.x; ++c) {
				placed[pos.y+r, pos.x+c] = type;
			}
		}
	}

	// select unit
	private class PickUnitInfo
	{
		/// <summary>
		/// Each row gives how many consecutive picks to take for category indices 0, 1 and 2,
		/// consumed from index 2 downward; one row is chosen at random per instance, and every row
		/// has a nonzero count, so NextCategory always ends.
		/// </summary>
		private int[,] categoryRatio = new int[,] {
			{1,1,2}, {2,1,2}, {3,1,2}, {1,2,2}, {1,1,3}, {1,0,2}, {1,2,0}, {0,1,2}, {0,1,4}, {0,1,6}
		};
		private int categoryRatioIndex;
		private int[] pickCount = new int[3];
		private int curIndex;
		private int curCount;

		public PickUnitInfo() {
			categoryRatioIndex		= UnityEngine.Random.Range(0, categoryRatio.GetLength(0));
			Array.Clear(pickCount, 0, pickCount.Length);
			curIndex				= 2;
			curCount				= 0;
		}

		/// <summary>
		/// Returns curIndex while its count is not used up, else steps to the next lower index,
		/// wrapping from 0 to 2; row {1,1,2} yields 2, 2, 1, 0, 2, 2, 1, 0, and row {1,0,2} skips
		/// category 1.
		/// </summary>
		public int NextCategory() {
			while (true) {
				int needCount		= categoryRatio[categoryRatioIndex, curIndex];
				if (curCount < needCount) {
					curCount 		+= 1;
					break;
				}
				curIndex 			= curIndex - 1;

				if (curIndex < 0) {
					curIndex		= 2;
				}
				curCount			= 0;
			}
			return curIndex;
		}
	}

	private JsonUnit SelectUnit(List<Unit>[] unitByCategory, int remainLeadership, PickUnitInfo pickInfo) {
		JsonUnit choice					= null;
		int nextCategory				= pickInfo.NextCategory();
		for (int c = 0, cc = unitByCategory.Length; c < cc && choice == null; ++c) {
			// Tries the suggested category first, then lower indices wrapping around, so a
			// suggestion of 1 checks 1, 0, 2; the first category holding a unit within
			// remainLeadership supplies a uniformly random choice.
			int checkCategory			= (nextCategory - c + cc) % cc;
			List<Unit> ultype			= unitByCategory[checkCategory];
			int ultypecount				= ultype.Count;
			if (ultypecount > 0) {
				List<Unit> utCanUseList			= ultype.FindAll(u=>(u.Type.jvalue_.leadership <= remainLeadership));
				if (utCanUseList.Count > 0) {
					int chooseRand				= UnityEngine.Random.Range (0, utCanUseList.Count);
					int chooseCount				= 0;
					foreach (Unit u in utCanUseList) {
						if (chooseCount ++ == chooseRand) {						// 为了随机，而不是非得按数值
							choice				= u.jvalue_;
							break;
						}
					}
				}
			}
		}
		return choice;
	}

	// deploy point
	private bool isValidPos(JsonPosition pos)
	{
		return ((pos.x >= 0 && pos.x < max_columns) && (pos.y >= 0 && pos.y < max_rows));
	}

	// get pos
	private JsonPosition FindDeployPosition(JsonPosition basePos, JsonPosition sz)
	{
		// An out-of-grid start gets no search and returns null.
		if (isValidPos(basePos))
		{
			int midCol					= max_columns / 2;
			JsonPosition pos			= new JsonPosition(basePos.x, basePos.y);
			int dir						= 0;

			// A random sign mirrors the spiral so it can turn either way.
			int walkDir					= (UnityEngine.Random.Range(0, 100) >= 50) ? -1 : 1;

			// Step lengths run 1, 1, 2, 2 up to 7, 7 along the rotating directions, checking up to
			// 56 cells, starting with basePos itself because each move happens only after its
			// check.
			for (int wid = 1; wid < 8; ++ wid)
			{
				for (int turn = 0; turn < 2; ++turn)
				{
					JsonPosition walkDirJPos	= checkDir[(dir ++) % 4];
					for (int checkStep = 0; checkStep < wid; pos.x += (walkDirJPos.x * walkDir), pos.y += (walkDirJPos.y * walkDir), ++ checkStep)
					{
						// Keeps the footprint on the start's side of column 5: a left-half start
						// skips cells whose right edge reaches column 5, a right-half start skips
						// cells left of it.
						if (((basePos.x < midCol && (pos.x + (sz.x-1) >= midCol))        || 
						     (basePos.x >= midCol && pos.x < midCol)))            // 尽可能不与其他单位混布
						{
							continue;
						}

						if (CanDeploy(pos, sz))
						{
							return new JsonPosition(pos.x, pos.y);
						}
					}
				}
			}
		}

		if (DebugHelper.enableLog) {
			Debug.LogError("Cannot Find Position: pos=(" + basePos.x + ", " + basePos.y + "), size=(" + sz.x + ", " + sz.y + ")");
		}
		return null;
	}

	/// <summary>
	/// True only if every cell of the footprint lies inside the grid and is Empty.
	/// </summary>
	private bool CanDeploy(JsonPosition checkPos, JsonPosition sz)
	{
		for (int c = 0; c < sz.x; ++c)
		{
			for (int r = 0; r < sz.y; ++r)
			{
				var _ = new JsonPosition(checkPos.x + c, checkPos.y + r);
				if (!isValidPos(_) || placed[_.y, _.x] != PlaceType.Empty)
				{
					return false;
				}
			}
		}
		return true;
	}

	// unit sort
	private int SortUnit(Unit a, Unit b)
	{
		// Orders by leadership ascending, ties by build level ascending, and returns 0 when both
		// match.
		int aval			= a.Type.jvalue_.leadership;
		int bval			= b.Type.jvalue_.leadership;

		if (aval < bval)
		{
			return -1;
		}
		else if (aval > bval)
		{
			return 1;
		}

		int ald				= a.Type.jvalue_.build_cost.level;
		int bld				= b.Type.jvalue_.build_cost.level;
		if (ald < bld)
		{
			return -1;
		}
		else if (ald > bld)
		{
			return 1;
		}
		return 0;
	}

	// building info
	private class PlaceObstacleInfo
	{
		/// <summary>
		/// Weighted obstacle tables for defender-side and attacker-side placement; each total is
		/// its weights' sum and bounds the random roll.
		/// </summary>
		private List<ObstacleRatio> ratiosDefender = new List<ObstacleRatio>();
		private List<ObstacleRatio> ratiosAttacker = new List<ObstacleRatio>();

		private int totalRatioDefender	= 0;
		private int totalRatioAttacker	= 0;

		#region initial
		public PlaceObstacleInfo() {
			// defender information ---------
			int lvl					= Mathf.Max(0, Mode.me.force.level - max_columns);
			ratiosDefender.Add (new ObstacleRatio("rock1",			200));
			ratiosDefender.Add (new ObstacleRatio("rock2",			50  + lvl));
			ratiosDefender.Add (new ObstacleRatio("rock3",			 max_columns  + lvl * 2));

			ratiosDefender.Add (new ObstacleRatio("tree4",			 max_columns));
			ratiosDefender.Add (new ObstacleRatio("tree5",			 max_columns));
			ratiosDefender.Add (new ObstacleRatio("watchtower",		lvl));

			foreach (ObstacleRatio or in ratiosDefender) {
				totalRatioDefender += or.ratio;
			}

			// attacker information ---------
			ratiosAttacker.Add (new ObstacleRatio("grass1",			400));
			ratiosAttacker.Add (new ObstacleRatio("rock1",			200));
			ratiosAttacker.Add (new ObstacleRatio("rock2",			30));
			ratiosAttacker.Add (new ObstacleRatio("tree4",			 max_columns));
			ratiosAttacker.Add (new ObstacleRatio("tree5",			5));
			ratiosAttacker.Add (new ObstacleRatio("water2",			5));

			foreach (ObstacleRatio or in ratiosAttacker) {
				totalRatioAttacker += or.ratio;
			}
		}
		#endregion initial

		#region construct
		/// <summary>
		/// Rolls 0 to totalRatio-1 and returns the first type whose running weight sum reaches the
		/// roll; with attacker weights a roll of 450 passes grass1 (400) and lands on rock1 (600).
		/// </summary>
		private string PickObstacleType(bool isResource, bool forDefender) {
			if (isResource) {
				return "box";
			}
			int totalRatio						= forDefender ? totalRatioDefender : totalRatioAttacker;
			List<ObstacleRatio> ratios			= forDefender ? ratiosDefender     : ratiosAttacker;

			int random							= UnityEngine.Random.Range(0, totalRatio);
			int accumulateRatio					= 0;
			foreach (ObstacleRatio or in ratios) {
				accumulateRatio					+= or.ratio;
				if (random <= accumulateRatio) {
					return or.obstacle_type;
				}
			}
			return String.Empty;
		}

		public JsonCombatObstacleInstance CreateObstacle(bool isResource, int x, int y, bool forDefender)
		{
			string obstacle_type = PickObstacleType(isResource, forDefender);
			return CreateObstacle (obstacle_type, x, y);
		}

		/// <summary>
		/// Returns null when the type is not in Mode.meta.combatObstacleTypes; otherwise hp comes
		/// from that type.
		/// </summary>
		public static JsonCombatObstacleInstance CreateObstacle(string obstacle_type, int x, int y) {
			JsonCombatObstacleInstance jci = null;
			JsonCombatObstacleType jcit;
			if (Mode.meta.combatObstacleTypes.TryGetValue (obstacle_type, out jcit)) {
				jci = new JsonCombatObstacleInstance();
				jci.obstacle_type = obstacle_type;
				jci.x = x;
				jci.y = y;
				jci.hp = jcit.hp;
			}
			return jci;
		}
		#endregion construct

		#region private member
		private class ObstacleRatio {
			public string obstacle_type;
			public int ratio;

			public ObstacleRatio(string ot, int r) {
				obstacle_type		= ot;
				ratio				= r;
			}
		}
		#endregion private member
	}
}
