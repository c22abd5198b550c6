/*
 * A Unity component that runs one building on the base map. The building_ setter turns the type's
 * category string into boolean flags. Init, called from Start or from StartConstruct, builds the
 * tk2d sprite, its layered parts and the status objects. Each frame, Update handles edge dragging,
 * the move arrow and the focus timer, then UpdateEvents reads ConstructStatus and BuildStatus to
 * swap construction sprites and tooltips. Player actions (place, move, upgrade, mix, produce,
 * collect, help, destroy) send RPCs bracketed by StartRequest and EndRequest, and most request
 * methods return early while isRequested is set. Several statics are shared by all instances: the
 * building being placed, the continue-construct positions, one move arrow, and the heal and
 * invasion-clear pending flags that let only one such collect run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Helper;
using UI;
using UnityEngine;
using UT;
public class BuildingControl : ScriptBase
{
	/// <summary>
	/// Category flags, recomputed by SetupFlags each time building_ is assigned. Each compares the
	/// same category string with a different literal, so at most one flag is true at a time.
	/// </summary>
	public bool isHeadquarter;

	public bool isBarrack;

	public bool isRefinery;

	public bool isFactory;

	public bool isHospital;

	public bool isRepair;

	public bool isResearch;

	public bool isDefense;

	public bool isTower;

	public bool isGoldMine;

	public bool isAideHouse;

	public bool isGenerator;

	public bool isLandmark;

	public bool isLadder;

	public bool isCorps;

	public bool isTraining;

	public bool isSupply;

	public bool isBombingItem;

	public bool isBomb;

	/// <summary>
	/// Set in Init for factory, research and barrack buildings. OnDisable then hands the object to
	/// the tile panel's building event updater instead of leaving it idle.
	/// </summary>
	private bool isNeededUpdateInDeactivated;

	/// <summary>
	/// Long-lived effects keyed by name. AddInfinityFX creates the dictionary on first use and
	/// returns the existing object for a name already present. RemoveInfinityFX deletes the entry
	/// and destroys the object.
	/// </summary>
	private Dictionary<string, GameObject> FXDict;

	/// <summary>
	/// Loop condition of CO_Emphasize. OnEndConstruct clears it, which ends the colour pulse and
	/// restores the sprite's original colour.
	/// </summary>
	private bool mEmphasize;

	/// <summary>
	/// Real time of the previous click. OnClick treats a second click within 0.25 s as a double
	/// click.
	/// </summary>
	private float clickTime;

	/// <summary>
	/// Key of the cached type lookup in GetCollectResourceAmount. The dictionary lookup is repeated
	/// only when the building's type string changes or no type was cached yet.
	/// </summary>
	private string _cached_building_type_key;

	private JsonBuildingType _cached_building_type;

	/// <summary>
	/// Set while the building is being removed by a destroy, mix or PVP visual. Select and
	/// OnTooltipCommand ignore input while it is true.
	/// </summary>
	public bool showDestroyVisual;

	/// <summary>
	/// World position when the building was selected. Drag offsets are added to it, and CancelMove
	/// puts the building back here.
	/// </summary>
	private Vector3 startPos = Vector3.zero;

	/// <summary>
	/// Screen-space drag accumulated since selection. OnDrag adds each delta, and UpdateEdgeDrag
	/// recomputes it from the mouse while the camera edge-scrolls.
	/// </summary>
	private Vector2 totalDelta = Vector2.zero;

	/// <summary>
	/// Tile coordinates at selection time. MoveComplete compares them with curTilePos to decide
	/// whether a move request is needed.
	/// </summary>
	private Vector3 orgTilePos = Vector2.zero;

	private Vector3 curTilePos = Vector2.zero;

	private static Material _groundMaterial;

	/// <summary>
	/// One arrow object shared by all buildings. It is parented under whichever building shows it
	/// and parked under the tile panel's parent when hidden.
	/// </summary>
	private static GameObject moveArrowObject;

	/// <summary>
	/// Completion state from the previous UpdateEvents pass. It makes the notification sound and
	/// tooltip refresh happen once, when production turns complete.
	/// </summary>
	private bool productComplete = true;

	/// <summary>
	/// Gates every scale and position tween. It starts true and nothing in this class changes it.
	/// </summary>
	private bool tween_effect = true;

	private Building _building_;

	/// <summary>
	/// Countdown read by UpdateMoveArrow. A positive value hides the arrow when it reaches zero,
	/// and -1 (set on press) keeps the arrow shown.
	/// </summary>
	private float hideArrowTime;

	private bool isSelect;

	/// <summary>
	/// Destination that CO_DestroyByMix tweens toward. SetBuildingForMixDisappear fills it together
	/// with mMixDisappear.
	/// </summary>
	private Vector3? mMixTargetPos = Vector3.zero;

	/// <summary>
	/// Move mode. StartConstruct turns it on, OnTooltipMove toggles it for placed buildings, and
	/// OnDeselect clears it.
	/// </summary>
	public bool mMoving;

	/// <summary>
	/// Facing being edited, "L" or "R". It is compared with the saved direction in jvalue_ to
	/// detect a change that needs a move request.
	/// </summary>
	public string direction_;

	private DragCamera dragCam_;

	private tk2dSprite mSprite;

	/// <summary>
	/// Finished sprite captured in Init. UpdateConstructStep restores it at step 0, after
	/// construction sprites from the common atlas have replaced it.
	/// </summary>
	private tk2dSpriteCollectionData orgSpriteCollection;

	private int orgSpriteId;

	private BuildStatus buildStat_;

	private ConstructStatus constructStat_;

	/// <summary>
	/// Completion state of construction on the previous frame. It gives the notification sound and
	/// tooltip refresh a single firing.
	/// </summary>
	private bool prevConstructStepComplete;

	/// <summary>
	/// Set by the finish-construction, finish-upgrade and decoration paths. UpdateEvents consumes
	/// it on its next pass to run the completion sprite, effects and pop visual.
	/// </summary>
	private bool constructComplete;

	/// <summary>
	/// True between StartRequest and EndRequest. Most request methods refuse to start another
	/// request while it is set.
	/// </summary>
	public bool isRequested;

	/// <summary>
	/// Makes the body of Init run only once per component.
	/// </summary>
	private bool mInit;

	/// <summary>
	/// True while a new, not-yet-requested building is being placed. Request_ConstructBuilding and
	/// Editor_ConstructBuilding clear it as soon as the request is sent or applied.
	/// </summary>
	private bool mConstruct;

	/// <summary>
	/// Guards against destroying twice. It is reset to false if the destroy RPC fails.
	/// </summary>
	private bool mDestroyed;

	/// <summary>
	/// The instance currently being placed. It is cleared once the construct request is sent or the
	/// object is destroyed.
	/// </summary>
	public static BuildingControl sConstructBuilding = null;

	/// <summary>
	/// Set only during OnTooltipContinueConstruct's call to CreateConstructBuilding, so the new
	/// instance's StartConstruct places itself one footprint further along the last step.
	/// </summary>
	private static bool sContinueConstruct = false;

	private static Vector3 sContinueConstructPreviousPos = Vector3.zero;

	private static Vector3 sContinueConstructPos = Vector3.zero;

	/// <summary>
	/// Fallback step of half a tile on each axis, used when the last two continued placements gave
	/// no usable direction.
	/// </summary>
	private static Vector3 sContinueConstructDefaultDir = new Vector3(1f * WarcloudApp.TileWidthHalf, 1f * WarcloudApp.TileHeightHalf, 0f);

	private GameObject mBuildDialog;

	private bool mMixDisappear;

	/// <summary>
	/// Set once the accumulated press movement on a non-draggable building exceeds 40 units. From
	/// then on, the press and release go to the camera and the click is not treated as a selection.
	/// </summary>
	private bool cameraDragging;

	private Vector2 totalCameraDragDelta = Vector2.zero;

	/// <summary>
	/// Set by Init so that the next Update reapplies UpdateCollider.
	/// </summary>
	private bool needUpdateCollider;

	/// <summary>
	/// Countdown started on selection and set to 0.01 by several request handlers. When it runs out
	/// while the building is selected and no new camera press has happened, the camera focuses on
	/// the building.
	/// </summary>
	private float focusTime;

	/// <summary>
	/// Value of DragCamera.pressCount at selection. The focus only happens if the count has not
	/// changed since.
	/// </summary>
	private int groundDragCount;

	/// <summary>
	/// Tooltip handles are allocated on first show and set back to null when their Hide method
	/// frees them.
	/// </summary>
	private UI.TooltipHelper.BuildProgress tooltipProgress_;

	private UI.TooltipHelper.BuildComplete tooltipComplete_;

	private UI.TooltipHelper.BuildState tooltipWait_;

	private UI.TooltipHelper.BuildRefinery tooltipRefinery_;

	private GameObject mInvadeTooltip;

	private UI.TooltipHelper.HelpBuild tooltipHelp_;

	/// <summary>
	/// Cleared by a drag on a selected building, so releasing after dragging does not also deselect
	/// it.
	/// </summary>
	private bool enableDeselectClick = true;

	/// <summary>
	/// Percent of the total amount at which the simple resource tooltip shows. Init reloads it from
	/// the server value.
	/// </summary>
	private float resourceTooltipRatio = 30f;

	/// <summary>
	/// Static flags shared by every instance. They serialize heal collects and invasion-clear
	/// collects across buildings, and ResetStatic clears both.
	/// </summary>
	private static bool healPending = false;

	private static bool clearInvasionPending = false;

	[HideInInspector]
	public string originalLayerName = "object";

	/// <summary>
	/// Time left before the next random construction spark. GenerateConstructFX resets it to
	/// between 3 and 6 seconds.
	/// </summary>
	private float constructFXDelay = 1f;

	private string nameSkyLayer = "sky";

	/// <summary>
	/// Tile the building occupied at the last neighbour refresh. OnUpdatePos refreshes around it
	/// and then moves it to the current tile.
	/// </summary>
	private Vector3 prevUpdateTilePos = Vector3.zero;

	/// <summary>
	/// Parser states for an upgradeSprite spec: characters before '[' are back parts, characters
	/// inside the brackets pick the base sprite, and characters after ']' are front parts.
	/// </summary>
	private enum PartLayer
	{
		Back,
		Base,
		Front
	}

	/// <summary>
	/// Snapshot filled by GetCollectResourceAmount from the regen table and production progress.
	/// </summary>
	public class ResourceGatherInfo
	{
		public int curAmount;

		public int totalAmount;

		public int remainSec;

		public bool canGather;

		public bool showSimple;

		/// <summary>
		/// Seconds until the next whole unit of resource. It is filled only while a build item with
		/// a completion time is still running.
		/// </summary>
		public int remainSecForOne;

		public bool isFull
		{
			get
			{
				return curAmount >= totalAmount;
			}
		}
	}

	public class UnitHealData
	{
		public ObjectTag ot;

		public UnitControl uc;

		public int dist;

		public int hp;

		public bool isInfantry = true;

		/// <summary>
		/// Orders by ascending dist, nearest first, for List.Sort in GetUnitsToHeal. Equal
		/// distances compare as 0.
		/// </summary>
		public static int Compare(UnitHealData a, UnitHealData b)
		{
			if (a.dist == b.dist)
			{
				return 0;
			}
			if (a.dist < b.dist)
			{
				return -1;
			}
			return 1;
		}
	}

	public class BulkGatherInfo
	{
		public JsonBuilding jb;

		public int coin;

		public int supply;

		public int fuel;

		/// <summary>
		/// Puts amount into one field according to category: coin for headquarter or goldmine, fuel
		/// for refinery, supply for factory. Any other category leaves all three at zero.
		/// </summary>
		public BulkGatherInfo(JsonBuilding _jb, string building_category, int amount)
		{
			jb = _jb;
			if (building_category == "headquarter" || building_category == "goldmine")
			{
				coin = amount;
			}
			else if (building_category == "refinery")
			{
				fuel = amount;
			}
			else if (building_category == "factory")
			{
				supply = amount;
			}
		}
	}

	public class MoveObjectData
	{
		public Building building_;

		public GameObject gameObject_;

		public MoveObjectData(Building _b, GameObject _go)
		{
			building_ = _b;
			gameObject_ = _go;
		}
	}

	/// <summary>
	/// Every assignment recomputes all category flags from the new building's type.
	/// </summary>
	public Building building_
	{
		get
		{
			return _building_;
		}
		set
		{
			_building_ = value;
			SetupFlags();
		}
	}

	public bool isMoving
	{
		get
		{
			return mMoving;
		}
	}

	/// <summary>
	/// Looked up from the building's data on every access, not cached.
	/// </summary>
	private MapHelper mapHelper
	{
		get
		{
			return Util.GetMapHelper(building_.jvalue_);
		}
	}

	public BuildStatus buildStat
	{
		get
		{
			return buildStat_;
		}
	}

	public ConstructStatus constructStat
	{
		get
		{
			return constructStat_;
		}
	}

	/// <summary>
	/// True for camp ground, cemetery and road pieces. On release, OnPress uses it to refresh
	/// neighbouring tiles so that connected edges redraw.
	/// </summary>
	public bool isConnectTile
	{
		get
		{
			return Util.IsCampGround(building_.jvalue_) || Util.IsCemetery(building_.jvalue_) || Util.IsRoad(building_.jvalue_);
		}
	}

	/// <summary>
	/// Building kinds that hold a regenerating amount to collect. Hospital, repair and tower are
	/// included, though their collect heals units or clears invasions instead of adding stock.
	/// </summary>
	public bool isResourceGenerator
	{
		get
		{
			return isRefinery || isFactory || isHeadquarter || isHospital || isRepair || isTower || isGoldMine;
		}
	}

	public bool isHealResourceGenerator
	{
		get
		{
			return isHospital || isRepair;
		}
	}

	/// <summary>
	/// The four categories whose collect adds coin, supply or fuel. Only these take part in bulk
	/// collection.
	/// </summary>
	public bool isPureResourceGenerator
	{
		get
		{
			return isRefinery || isFactory || isHeadquarter || isGoldMine;
		}
	}

	private void SetupFlags()
	{
		isHeadquarter = building_.Type.category_ == "headquarter";
		isBarrack = building_.Type.category_ == "barrack";
		isRefinery = building_.Type.category_ == "refinery";
		isFactory = building_.Type.category_ == "factory";
		isHospital = building_.Type.category_ == "hospital";
		isRepair = building_.Type.category_ == "repair";
		isResearch = building_.Type.category_ == "research";
		isDefense = building_.Type.category_ == "defense";
		isTower = building_.Type.category_ == "tower";
		isGoldMine = building_.Type.category_ == "goldmine";
		isAideHouse = building_.Type.category_ == "aidehouse";
		isGenerator = building_.Type.category_ == "generator";
		isLandmark = building_.Type.category_ == "landmark";
		isLadder = building_.Type.category_ == "ladder";
		isCorps = building_.Type.category_ == "corps";
		isTraining = building_.Type.category_ == "training";
		isSupply = building_.Type.category_ == "supply";
		isBombingItem = building_.Type.category_ == "bomb-factory";
		isBomb = building_.Type.category_ == "bomb";
	}

	public static bool IsPureResourceCategory(string building_category)
	{
		if (building_category == "headquarter" || building_category == "refinery" || building_category == "factory" || building_category == "goldmine")
		{
			return true;
		}
		return false;
	}

	private Material spriteMaterial
	{
		get
		{
			if (mSprite == null)
			{
				return null;
			}
			return GetComponent<Renderer>().sharedMaterial;
		}
	}

	private Material groundMaterial
	{
		get
		{
			if (_groundMaterial == null)
			{
				_groundMaterial = Resources.Load("Materials/GroundMaterial") as Material;
			}
			return _groundMaterial;
		}
	}

	/// <summary>
	/// Picks the cost icon for the collected resource. Any category not listed, repair included,
	/// falls back to the repair icon.
	/// </summary>
	public string building_icon
	{
		get
		{
			string result = string.Empty;
			if (isRefinery)
			{
				result = UI.TooltipUtil.GetCostIcon(CostValue.Fuel);
			}
			else if (isFactory)
			{
				result = UI.TooltipUtil.GetCostIcon(CostValue.Supply);
			}
			else if (isHeadquarter || isGoldMine)
			{
				result = UI.TooltipUtil.GetCostIcon(CostValue.Coin);
			}
			else if (isHospital)
			{
				result = UI.TooltipUtil.GetCostIcon(CostValue.Heal);
			}
			else if (isTower)
			{
				result = UI.TooltipUtil.GetCostIcon(CostValue.Defense);
			}
			else
			{
				result = UI.TooltipUtil.GetCostIcon(CostValue.Repair);
			}
			return result;
		}
	}

	/// <summary>
	/// Continuous placement is offered only for ground, road or decoration types that have no cash
	/// cost, an id not starting with "text-", and no construct limits.
	/// </summary>
	public bool isEnableContinueConstruct
	{
		get
		{
			if (Util.IsGround(building_.jvalue_) || Util.IsRoad(building_.jvalue_) || building_.Type.category_ == "decoration")
			{
				JsonBuildingType jvalue_ = building_.Type.jvalue_;
				JsonBuildCost construct_cost = jvalue_.construct_cost;
				if (construct_cost != null && construct_cost.cash > 0)
				{
					return false;
				}
				if (jvalue_.id.StartsWith("text-"))
				{
					return false;
				}
				if (jvalue_.construct_limits != null && jvalue_.construct_limits.Length > 0)
				{
					return false;
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Example: with max_upgrade_level 5, level 4 is upgradable, and level 5 is upgradable only
	/// when building mix is enabled and the type is mixable. Level 0 (under construction) and an
	/// upgrade in progress always give false.
	/// </summary>
	public bool isUpgradable
	{
		get
		{
			int maxLevel = building_.Type.jvalue_.max_upgrade_level;
			return building_.jvalue_.level > 0 && !isUpgradeProgress && (building_.jvalue_.level < maxLevel || (ContentsConfig.enable_building_mix && building_.jvalue_.level == maxLevel && building_.Type.jvalue_.isMixable));
		}
	}

	/// <summary>
	/// Cancel is refused for any type that has build_options; such types get no cancel.
	/// </summary>
	public bool isEnableCancelUpgrade
	{
		get
		{
			JsonBuildingType jvalue_ = building_.Type.jvalue_;
			if (jvalue_.build_options != null && jvalue_.build_options.Length > 0)
			{
				return false;
			}
			return true;
		}
	}

	public bool isEnableCancelConstruct
	{
		get
		{
			JsonBuildingType jvalue_ = building_.Type.jvalue_;
			if (jvalue_.build_options != null && jvalue_.build_options.Length > 0)
			{
				return false;
			}
			return true;
		}
	}

	/// <summary>
	/// Indexes build_costs by the current level: level 2 returns build_costs[2]. If the array is
	/// not long enough and mixing applies, it returns the mix cost up_cost. Otherwise it returns
	/// null.
	/// </summary>
	public JsonBuildCost upgradeCost
	{
		get
		{
			if (isUpgradable)
			{
				JsonBuildingType jvalue_ = building_.Type.jvalue_;
				if (building_.jvalue_.level < jvalue_.build_costs.Length)
				{
					return jvalue_.build_costs[building_.jvalue_.level];
				}
				if (jvalue_.isMixable && ContentsConfig.enable_building_mix)
				{
					return jvalue_.up_cost;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// These type ids are rendered with a tk2dAnimatedSprite clip instead of a static sprite.
	/// </summary>
	private bool isAnimationObject
	{
		get
		{
			string id_ = building_.Type.id_;
			if (id_ == "us-flag" || id_ == "ger-flag" || id_ == "antenna" || id_ == "radar" || id_ == "us-bomb" || id_ == "ger-bomb" || id_ == "us-signal-soldier" || id_ == "ger-signal-soldier")
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Unity start-up hook. StartConstruct also calls it directly, and Init's guard keeps the
	/// second call harmless.
	/// </summary>
	private void Start()
	{
		Init();
	}

	/// <summary>
	/// Only the first call does the setup; later calls just reload the tooltip ratio and request a
	/// collider update. A building being placed skips tagging, collider and effects here, because
	/// the construct request adds them.
	/// </summary>
	public void Init()
	{
		if (!mInit)
		{
			mSprite = GetComponent<tk2dSprite>();
			ChangeBuildingSprite();
			ApplyBuildingParts();
			// Captured after parts are applied, so this is the finished base sprite that
			// UpdateConstructStep restores later.
			orgSpriteCollection = mSprite.collection;
			orgSpriteId = mSprite.spriteId;
			if (!mConstruct)
			{
				Tagging();
				UpdateCollider();
				AttachBuildingFX();
			}
			buildStat_ = new BuildStatus(this);
			// A building that arrives with a remaining construct time gets a ConstructStatus,
			// which makes UpdateEvents show construction sprites.
			int? construct_remain_time = building_.jvalue_.construct_remain_time;
			if (construct_remain_time.HasValue)
			{
				constructStat_ = new ConstructStatus(this);
			}
			UpdateDepth();
			prevUpdateTilePos = mapHelper.GetTilePos(base.transform.localPosition);
			mInit = true;
			isNeededUpdateInDeactivated = isFactory || isResearch || isBarrack;
		}
		resourceTooltipRatio = Util_ServerValue.GetResourceTooltipRatio();
		needUpdateCollider = true;
	}

	/// <summary>
	/// Replaces the sprite component when needed. Animation objects get a new tk2dAnimatedSprite
	/// copied from a prefab, and other objects get a static tk2dSprite again if an animated one is
	/// present. The shader and layer are then chosen from the type.
	/// </summary>
	public void ChangeBuildingSprite()
	{
		if (isAnimationObject)
		{
			UnityEngine.Object.Destroy(mSprite);
			// A sprite named "dora" takes its clip from the asset-bundle animation prefab. Every
			// other animation object uses the built-in prefab.
			GameObject animationPrefab = (!(building_.Type.jvalue_.sprite == "dora")) ? WarcloudApp.BC.BuildingAnimationPrefab : WarcloudApp.BC.BuildingAnimationInAssetbundlePrefab;
			tk2dAnimatedSprite prefabAnimatedSprite = animationPrefab.GetComponent<tk2dAnimatedSprite>();
			tk2dAnimatedSprite animatedSprite = base.gameObject.AddComponent<tk2dAnimatedSprite>();
			animatedSprite.collection = prefabAnimatedSprite.collection;
			animatedSprite.spriteId = prefabAnimatedSprite.spriteId;
			animatedSprite.clipId = prefabAnimatedSprite.GetClipIdByName(building_.Type.jvalue_.sprite);
			animatedSprite.anim = prefabAnimatedSprite.anim;
			animatedSprite.scale = prefabAnimatedSprite.scale;
			animatedSprite.playAutomatically = true;
			mSprite = animatedSprite;
		}
		else if (mSprite != null)
		{
			// Going back from an animated to a static sprite needs a fresh tk2dSprite from the
			// building sprite prefab, because the animated component is removed.
			if (GetComponent<tk2dAnimatedSprite>() != null)
			{
				UnityEngine.Object.Destroy(mSprite);
				GameObject spritePrefab = WarcloudApp.BC.BuildingSpritePrefab;
				tk2dSprite prefabSprite = spritePrefab.GetComponent<tk2dSprite>();
				mSprite = base.gameObject.AddComponent<tk2dSprite>();
				mSprite.collection = prefabSprite.collection;
				mSprite.scale = prefabSprite.scale;
			}
			mSprite.spriteId = mSprite.GetSpriteIdByName(building_.Type.jvalue_.sprite);
		}
		// Ground, road and tile types get the ground shader, with the ground flag passed on.
		// Everything else gets the building shader.
		bool isGround = Util.IsGround(building_.Type.jvalue_);
		if (isGround || Util.IsRoad(building_.Type.jvalue_) || Util.IsTile(building_.Type.jvalue_))
		{
			Util.SetGroundShader(base.gameObject, isGround);
		}
		else
		{
			Util.SetBuildingShader(base.gameObject);
		}
		if (isGround)
		{
			originalLayerName = "ground";
		}
	}

	public void ApplyBuildingParts()
	{
		ApplyBuildingParts(mSprite, building_.jvalue_.level, building_.Type.jvalue_);
		Util.SetBuildingShader(base.gameObject);
		MarkChildrenDirty();
	}

	/// <summary>
	/// Builds child "BuildingPart" sprites from the spec for the given level. Example: with sprite
	/// "x" and spec "ab[c]d", part "x-a" is placed at z 0.9, "x-b" at 0.8, the base becomes "x-c",
	/// and "x-d" is placed at -0.1. Spaces are ignored. Existing part children are reused in order,
	/// and any left over are destroyed.
	/// </summary>
	public static void ApplyBuildingParts(tk2dSprite parentSprite, int buildingLevel, JsonBuildingType jbt)
	{
		GameObject gameObject = parentSprite.gameObject;
		string[] upgradeSprite = jbt.upgradeSprite;
		if (upgradeSprite == null || upgradeSprite.Length == 0)
		{
			return;
		}
		// Level 1 uses entry 0. Level 0 is clamped to entry 0, and levels beyond the array use the
		// last entry.
		int levelIndex = Mathf.Clamp(buildingLevel - 1, 0, upgradeSprite.Length - 1);
		string partSpec = upgradeSprite[levelIndex];
		string baseSprite = jbt.sprite;
		string partPrefix = baseSprite + "-";
		List<Transform> existingParts = new List<Transform>();
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			Transform child = gameObject.transform.GetChild(i);
			string name = child.name;
			if (name == "BuildingPart")
			{
				existingParts.Add(child);
			}
		}
		int partIndex = 0;
		PartLayer partLayer = PartLayer.Back;
		float partZ = 0.9f;
		// An empty spec or "[]" resets the base to the type's plain sprite. A spec without bracket
		// characters keeps whatever base sprite is current.
		if (string.IsNullOrEmpty(partSpec) || partSpec == "[]")
		{
			parentSprite.spriteId = parentSprite.GetSpriteIdByName(baseSprite);
		}
		char[] specChars = (partSpec ?? string.Empty).ToCharArray();
		foreach (char c in specChars)
		{
			if (c == ' ')
			{
				continue;
			}
			bool isPart = false;
			switch (partLayer)
			{
			// Before '[' every character is a back part, so a spec with no brackets is drawn
			// entirely behind the base.
			case PartLayer.Back:
				if (c == '[')
				{
					partLayer = PartLayer.Base;
					continue;
				}
				isPart = true;
				break;
			// Inside the brackets each character sets the base sprite, so with several characters
			// the last one wins.
			case PartLayer.Base:
				if (c == ']')
				{
					partLayer = PartLayer.Front;
					// Front parts restart at -0.1 and then keep stepping by -0.1, so they sit in
					// front of the base at z 0.
					partZ = -0.1f;
				}
				else
				{
					parentSprite.spriteId = parentSprite.GetSpriteIdByName(partPrefix + c);
				}
				continue;
			case PartLayer.Front:
				isPart = true;
				break;
			}
			if (!isPart)
			{
				continue;
			}
			Transform part = null;
			// Reuses existing part children before creating new ones, to avoid reallocating on
			// every level change.
			if (partIndex < existingParts.Count)
			{
				part = existingParts[partIndex++];
			}
			else
			{
				GameObject newPart = NGUITools.AddChild(gameObject, WarcloudApp.BC.BuildingPartPrefab);
				newPart.name = "BuildingPart";
				part = newPart.transform;
			}
			string spriteName = partPrefix + c;
			tk2dSprite partSprite = part.GetComponent<tk2dSprite>();
			partSprite.SwitchCollectionAndSprite(parentSprite.collection, parentSprite.GetSpriteIdByName(spriteName));
			part.localPosition = new Vector3(0f, 0f, partZ);
			partSprite.scale = parentSprite.scale;
			partZ -= 0.1f;
		}
		// Part children beyond those used by this spec are destroyed, for example when a new level
		// has fewer parts.
		for (int k = partIndex; k < existingParts.Count; k++)
		{
			UnityEngine.Object.Destroy(existingParts[k].gameObject);
		}
	}

	/// <summary>
	/// Asks the parent to mark its children dirty, so it can rebuild whatever depends on them.
	/// </summary>
	public void MarkChildrenDirty()
	{
		// Unity's overloaded comparison makes this true once the component has been destroyed,
		// which can happen when a coroutine or callback calls in late.
		if (this == null)
		{
			return;
		}
		if (base.gameObject != null && base.gameObject.transform.parent != null)
		{
			base.gameObject.transform.parent.SendMessage("MakeChildrenDirty", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Copies the parent's scale onto every child named "BuildingPart" after the parent has been
	/// rescaled.
	/// </summary>
	public static void ResizeBuildingParts(tk2dSprite parentSprite)
	{
		for (int i = 0; i < parentSprite.gameObject.transform.childCount; i++)
		{
			Transform child = parentSprite.gameObject.transform.GetChild(i);
			string name = child.name;
			if (name == "BuildingPart")
			{
				tk2dSprite partSprite = child.GetComponent<tk2dSprite>();
				if (partSprite != null)
				{
					partSprite.scale = parentSprite.scale;
				}
			}
		}
	}

	/// <summary>
	/// Used while construction sprites are shown: it removes part children and the attached
	/// building effect, which AttachBuildingFX puts back on completion.
	/// </summary>
	private void ClearBuildingParts()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Transform child = base.transform.GetChild(i);
			string name = child.name;
			if (name == "BuildingPart")
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}
		}
		HideBuildingFX();
		MarkChildrenDirty();
	}

	/// <summary>
	/// Ground and PVP objects get no building tag, so tag-based lookups such as BroadcastBuildings
	/// and TagUtil.FindBuilding do not reach them.
	/// </summary>
	private void Tagging()
	{
		if (!Util.IsGround(building_.jvalue_) && !Util.IsPVPObject(building_))
		{
			ObjectTag.Tagging(base.gameObject, ObjectType.Building, TagName.BuildingName(building_.Type.id_, building_.jvalue_.id.ToString()));
		}
	}

	/// <summary>
	/// Placed ground pieces have their collider turned off, so clicks pass through to buildings.
	/// OnGroundCheck turns it on again during ground editing.
	/// </summary>
	private void UpdateCollider()
	{
		if (Util.IsGround(building_.jvalue_) && !mConstruct)
		{
			MeshCollider meshCollider = GetComponent<MeshCollider>();
			if (meshCollider != null)
			{
				meshCollider.enabled = false;
			}
		}
	}

	/// <summary>
	/// When the object is deactivated, this deselects it and hides the shared common tooltip if
	/// that tooltip is anchored to this building. Exceptions are logged only when debug logging is
	/// on.
	/// </summary>
	private void OnDisable()
	{
		if (isNeededUpdateInDeactivated && WarcloudApp.TilePanel != null)
		{
			TilePanel tilePanel = WarcloudApp.TilePanel.GetComponent<TilePanel>();
			tilePanel.AddToBuildingEventUpdater(base.gameObject, this);
		}
		try
		{
			_tooltip_common_anchor tooltip = UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Tooltip;
			if (tooltip != null && tooltip.Parent != null)
			{
				BuildingControl buildingControl = Util.GetBuildingControl(tooltip.Parent);
				if (buildingControl != null && buildingControl == this)
				{
					if (isSelect)
					{
						OnDeselect();
					}
					UI.TooltipHelper.StaticBase<_tooltip_common_anchor>.Hide();
				}
			}
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(ex);
			}
		}
	}

	/// <summary>
	/// In ground-check mode (true), ground pieces become clickable and other buildings do not.
	/// False reverses this. Turning it on also hides the arsenal and refinery tooltips.
	/// </summary>
	private void OnGroundCheck(bool check)
	{
		if (check)
		{
			HideTooltipArsenal();
			HideTooltipRefinery();
		}
		if (Util.IsGround(building_.jvalue_))
		{
			GetComponent<MeshCollider>().enabled = check;
		}
		else
		{
			GetComponent<MeshCollider>().enabled = !check;
		}
	}

	/// <summary>
	/// Clears the static placement reference, ends any oil-spot highlighting started by a
	/// placement, and frees every tooltip this building owns.
	/// </summary>
	private void OnDestroy()
	{
		if (sConstructBuilding == this)
		{
			sConstructBuilding = null;
		}
		// OnEndConstruct must go out here too, otherwise oil spots highlighted for a refinery
		// being placed would stay emphasized and unclickable after a cancel.
		if (mConstruct)
		{
			BroadcastBuildings("OnEndConstruct");
		}
		if (isSelect && !mDestroyed)
		{
			OnDeselect();
		}
		HideTooltipWait();
		HideTooltipComplete();
		HideTooltipProgress();
		HideTooltipRefinery();
		HideTooltipHelp();
		HideTooltipInvade();
	}

	/// <summary>
	/// While the camera edge-scrolls, the selected building follows the pointer every frame.
	/// totalDelta is rebuilt as the pointer's screen offset from startPos, so the next OnDrag
	/// continues from the same base.
	/// </summary>
	private void UpdateEdgeDrag()
	{
		if (isSelect && dragCam_ != null && dragCam_.edgeDrag)
		{
			Camera mainCamera = WarcloudApp.BC.Cameras.mainCamera;
			Vector3 mousePos = Input.mousePosition;
			Vector3 mouseWorldPos = mainCamera.ScreenToWorldPoint(mousePos);
			base.gameObject.transform.position = mouseWorldPos;
			Vector3 startScreenPos = mainCamera.WorldToScreenPoint(startPos);
			totalDelta.x = mousePos.x - startScreenPos.x;
			totalDelta.y = mousePos.y - startScreenPos.y;
			UpdateBuildingPos();
		}
	}

	/// <summary>
	/// Per-frame order: edge drag, arrow timer, focus timer, map-editor keys, pending collider
	/// update, then construction and production events.
	/// </summary>
	private void Update()
	{
		UpdateEdgeDrag();
		UpdateMoveArrow();
		if (focusTime > 0f)
		{
			focusTime -= Time.deltaTime;
			// The focus is skipped if the player pressed on the ground to drag the camera after
			// selecting, which changes pressCount.
			if (isSelect && focusTime <= 0f && groundDragCount == DragCamera.pressCount)
			{
				Util.FocusBasecampObject(base.gameObject);
			}
		}
		// Map-editor shortcuts: X deletes the selected building, Space confirms or cancels the
		// placement depending on CanSettle, and Escape or C cancels the placement.
		if (DebugConfig.isMapEditor)
		{
			if (isSelect && Input.GetKeyDown(KeyCode.X))
			{
				Editor_DestroyBuilding();
				return;
			}
			if (isSelect && mConstruct && Input.GetKeyDown(KeyCode.Space))
			{
				if (CanSettle())
				{
					OnTooltipOK();
				}
				else
				{
					OnTooltipCancel();
				}
				return;
			}
			if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.C))
			{
				if (mConstruct)
				{
					OnTooltipCancel();
				}
			}
		}
		if (needUpdateCollider)
		{
			needUpdateCollider = false;
			UpdateCollider();
		}
		UpdateEvents();
	}

	/// <summary>
	/// Called every frame from Update. A pending completion is handled first, then construction
	/// progress, then production progress, and bombs get periodic sparks only when neither status
	/// applies.
	/// </summary>
	public void UpdateEvents()
	{
		if (constructComplete)
		{
			// Level is read after the server update, so a level above 1 means an upgrade finished
			// and level 1 means a first construction finished.
			bool isUpgrade = building_.jvalue_.level > 1;
			if (!isUpgrade && isBarrack)
			{
				Tutorial.SendEvent(Tutorial.Event.BarrackConstructCompleteDone, base.gameObject);
			}
			else if (isTraining)
			{
				Tutorial.SendEvent(Tutorial.Event.TrainingConstructCompleteDone, base.gameObject);
			}
			else if (isSupply)
			{
				Tutorial.SendEvent(Tutorial.Event.SupplyConstructCompleteDone, base.gameObject);
			}
			// Clearing constructStat_ before UpdateConstructStep(100) makes it choose step 0,
			// which restores the finished sprite, parts and depth.
			constructStat_ = null;
			constructComplete = false;
			UpdateConstructStep(100);
			AttachBuildingFX();
			if (isUpgrade)
			{
				Util.StartCoroutine(PopupUpgradeComplete_Visual());
			}
			else
			{
				Util.StartCoroutine(PopupConstructComplete_Visual());
			}
			BaseExternalAPICaller.CallPopAlarm(building_.jvalue_.id);
		}
		if (constructStat_ != null)
		{
			if (!constructStat_.Completed())
			{
				AttachConstructFX();
				// During an upgrade the percent is forced to 100, which shows the last
				// construction sprite (step 5) for the whole upgrade. A first construction walks
				// through steps 1 to 4.
				int percent = (!isUpgradeProgress) ? constructStat_.GetPercent() : 100;
				UpdateConstructStep(percent);
				prevConstructStepComplete = false;
			}
			else
			{
				UpdateConstructStep(100);
				// Only the first frame after construction finishes plays the notification and
				// refreshes the common tooltip.
				bool constructJustCompleted = !prevConstructStepComplete;
				if (constructJustCompleted)
				{
					SFXTable.Play(SFX.NOTIFICATION);
					Util.RefreshCommonTooltip();
				}
				prevConstructStepComplete = true;
			}
		}
		else if (buildStat_ != null && buildStat_.inProgress_)
		{
			if (!buildStat_.Completed())
			{
				if (isResourceGenerator)
				{
					if (Mode.AtHome)
					{
						ShowTooltipRefinery();
					}
					else if (Mode.AtNeighbor)
					{
						ShowTooltipHelp();
					}
				}
				else if (Mode.AtHome)
				{
					ShowTooltipProgress();
					HideTooltipComplete();
				}
				else if (Mode.AtNeighbor)
				{
					ShowTooltipHelp();
				}
				// Reset so that the next completed frame counts as newly completed.
				productComplete = false;
			}
			else
			{
				if (isResourceGenerator)
				{
					if (Mode.AtHome)
					{
						ShowTooltipRefinery();
					}
					else if (Mode.AtNeighbor)
					{
						HideTooltipHelp();
					}
				}
				else if (Mode.AtHome)
				{
					HideTooltipProgress();
					ShowTooltipComplete();
				}
				else if (Mode.AtNeighbor)
				{
					HideTooltipHelp();
				}
				// The sound and the tooltip refresh fire once, on the frame the product turns
				// complete. The refresh happens only for a selected building.
				bool productJustCompleted = !productComplete;
				if (isSelect)
				{
					if (productJustCompleted)
					{
						Util.RefreshCommonTooltip();
					}
				}
				if (productJustCompleted)
				{
					SFXTable.Play(SFX.NOTIFICATION);
				}
				productComplete = true;
			}
		}
		else if (isBomb)
		{
			// A bomb with no construction or production running keeps producing sparks as if 10
			// seconds remained.
			GenerateConstructFX(10f);
		}
	}

	private void AttachConstructFX()
	{
		if (constructStat_ != null)
		{
			GenerateConstructFX(constructStat_.RemainTime());
		}
		MarkChildrenDirty();
	}

	/// <summary>
	/// Counts down constructFXDelay. When it runs out, a spark is spawned unless 3 seconds or less
	/// remain, and the next spark is scheduled 3 to 6 seconds later. Example: size 2 gives x within
	/// ±0.6 tile widths and y between one tile height and 2×(tile height + 1).
	/// </summary>
	private void GenerateConstructFX(float remainTime)
	{
		constructFXDelay -= Time.deltaTime;
		if (constructFXDelay <= 0f)
		{
			if (remainTime > 3f)
			{
				int size = buildingSize;
				float x = UnityEngine.Random.Range(-WarcloudApp.TileWidth, WarcloudApp.TileWidth) * 0.3f * size;
				float y = UnityEngine.Random.Range(WarcloudApp.TileHeight, (WarcloudApp.TileHeight + 1) * size);
				Vector3 pos = new Vector3(x, y, base.gameObject.transform.localPosition.z);
				Util.StartCoroutine(AddInstantFX(WarcloudApp.BC.FX.ConstructPrefab, "FX_Construct", pos, 4f));
				if (!Util.IsPopupOperationMap())
				{
					SFXTable.Play(SFX.SPARK);
				}
			}
			constructFXDelay = UnityEngine.Random.Range(3f, 6f);
		}
	}

	/// <summary>
	/// Spawns two one-second drop effects: one at 0.75 of size tile heights, and one at 0.25 that
	/// is pushed 5 units further back in z.
	/// </summary>
	private void AttachDropFX()
	{
		int size = buildingSize;
		float fgY = WarcloudApp.TileHeight * 0.75f * size;
		float bgY = WarcloudApp.TileHeight * 0.25f * size;
		Vector3 fgPos = new Vector3(0f, fgY, base.gameObject.transform.localPosition.z);
		Util.StartCoroutine(AddInstantFX(WarcloudApp.BC.FX.DropEffectPrefab, "FX_DropEffectFG", fgPos, 1f));
		Vector3 bgPos = new Vector3(0f, bgY, base.gameObject.transform.localPosition.z + 5f);
		Util.StartCoroutine(AddInstantFX(WarcloudApp.BC.FX.DropEffectPrefab, "FX_DropEffectBG", bgPos, 1f));
	}

	public void AttachSupportFX()
	{
		int size = buildingSize;
		float x = UnityEngine.Random.Range(-WarcloudApp.TileWidth, WarcloudApp.TileWidth) * 0.3f * size;
		float y = UnityEngine.Random.Range(WarcloudApp.TileHeight, (WarcloudApp.TileHeight + 1) * size);
		Vector3 pos = new Vector3(x, y, base.gameObject.transform.localPosition.z);
		Util.StartCoroutine(AddInstantFX(WarcloudApp.BC.FX.ConstructPrefab, "FX_Construct", pos, 2.5f));
	}

	/// <summary>
	/// Shows or hides every named long-lived effect together with the building's visibility.
	/// </summary>
	public void CullingActivation(bool visible)
	{
		if (FXDict != null)
		{
			foreach (GameObject fx in FXDict.Values)
			{
				UIHelper.SetActive(fx, visible);
			}
		}
	}

	/// <summary>
	/// Loads the level's effect name from the "fx" asset bundle. An empty name or "none" means no
	/// effect. Because AddInfinityFX ignores a name already attached, a repeated call keeps the
	/// first effect object.
	/// </summary>
	public void AttachBuildingFX()
	{
		try
		{
			string buildingFX = building_.Type.jvalue_.get_attach_effect(building_.jvalue_.level);
			if (!string.IsNullOrEmpty(buildingFX) && buildingFX != "none")
			{
				// Load failures are caught, logged and reported as an error event, so a missing
				// bundle does not stop construction completion.
				AssetBundle asset = _Main.GetAsset("fx");
				GameObject fxPrefab = asset.Load(buildingFX) as GameObject;
				if (fxPrefab != null)
				{
					AddInfinityFX(fxPrefab, "FX_BuildingFX", fxPrefab.transform.localPosition, 0f);
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.ToString());
			BaseExternalAPICaller.CallFlurryError("AttachBuildingFX", ex.ToString(), "EXCEPTION");
		}
	}

	public void HideBuildingFX()
	{
		RemoveInfinityFX("FX_BuildingFX");
	}

	public void AttachFireFX(float showTime)
	{
		int size = buildingSize;
		GameObject fxPrefab = (size < 3) ? WarcloudApp.BC.FX.FireCloudsSmallPrefab : WarcloudApp.BC.FX.FireCloudsBigPrefab;
		AddInfinityFX(fxPrefab, "FX_FireClouds", Vector3.zero, showTime);
	}

	public void HideFireFX()
	{
		RemoveInfinityFX("FX_FireClouds");
	}

	public void RemoveInfinityFX(string fxName)
	{
		// Unity's null check: coroutines can call this after the building has been destroyed.
		if (this == null)
		{
			return;
		}
		if (FXDict != null)
		{
			GameObject fx;
			if (FXDict.TryGetValue(fxName, out fx))
			{
				FXDict.Remove(fxName);
				// Detaching first takes the effect out of the hierarchy at once, because Destroy
				// only happens at the end of the frame.
				fx.transform.parent = null;
				UnityEngine.Object.Destroy(fx);
			}
		}
	}

	/// <summary>
	/// Spawns an effect child and removes it after delayTime seconds. It runs on Util's coroutine
	/// host, so the Destroy still happens on schedule if this component is disabled.
	/// </summary>
	private IEnumerator AddInstantFX(GameObject fxPrefab, string fxName, Vector3 pos, float delayTime)
	{
		GameObject fx = AddPrefab(base.gameObject, fxPrefab, fxName);
		Vector3 ps = base.gameObject.transform.lossyScale;
		// Dividing by lossyScale keeps pos in world-sized units whatever the building's scale. A
		// flipped building (negative x scale) mirrors x.
		fx.transform.localPosition = new Vector3(pos.x / ps.x, pos.y / ps.y, pos.z);
		yield return new WaitForSeconds(delayTime);
		UnityEngine.Object.Destroy(fx);
	}

	/// <summary>
	/// Adds a named long-lived effect, or returns the existing one. Example: prefab x -5, pos.x 10
	/// and lossyScale.x 2 give local x -5, since the prefab's sign is kept and pos supplies the
	/// magnitude. A positive showTime schedules removal.
	/// </summary>
	private GameObject AddInfinityFX(GameObject fxPrefab, string fxName, Vector3 pos, float showTime)
	{
		if (FXDict == null)
		{
			FXDict = new Dictionary<string, GameObject>();
		}
		if (FXDict.ContainsKey(fxName))
		{
			return FXDict[fxName];
		}
		GameObject fx = AddPrefab(base.gameObject, fxPrefab, fxName);
		Vector3 lossyScale = base.gameObject.transform.lossyScale;
		float x = Mathf.Sign(fxPrefab.transform.localPosition.x) * Mathf.Abs(pos.x / lossyScale.x);
		fx.transform.localPosition = new Vector3(x, pos.y / lossyScale.y, pos.z);
		fx.transform.localRotation = fxPrefab.transform.localRotation;
		fx.layer = fxPrefab.layer;
		FXDict.Add(fxName, fx);
		if (showTime > 0f)
		{
			Util.StartCoroutine(CO_RemoveInfinityEffect(fxName, showTime));
		}
		return fx;
	}

	private IEnumerator CO_RemoveInfinityEffect(string fxName, float showTime)
	{
		yield return new WaitForSeconds(showTime);
		RemoveInfinityFX(fxName);
	}

	/// <summary>
	/// Example: a size-3 building at step 2 uses sprite "construct-3-2" from the common atlas. An
	/// animated sprite is swapped for a static one first, because the atlas sprite is not an
	/// animation clip.
	/// </summary>
	private void SetConstructSprite(int progressIndex)
	{
		string name = "construct-" + buildingSize + "-" + progressIndex;
		tk2dSpriteCollectionData atlasBuildingCommon = WarcloudApp.Main.Script.atlasBuildingCommon;
		int spriteIdByName = atlasBuildingCommon.GetSpriteIdByName(name);
		if (isAnimationObject && GetComponent<tk2dAnimatedSprite>() != null)
		{
			UnityEngine.Object.Destroy(mSprite);
			GameObject spritePrefab = WarcloudApp.BC.BuildingSpritePrefab;
			tk2dSprite prefabSprite = spritePrefab.GetComponent<tk2dSprite>();
			mSprite = base.gameObject.AddComponent<tk2dSprite>();
			mSprite.collection = prefabSprite.collection;
			mSprite.scale = prefabSprite.scale;
		}
		mSprite.SwitchCollectionAndSprite(atlasBuildingCommon, spriteIdByName);
	}

	/// <summary>
	/// Maps percent to a construction sprite: 0–24 gives step 1, 25–49 step 2, 50–74 step 3, 75–99
	/// step 4. 100 or more gives step 5 while constructStat_ exists, otherwise step 0, which
	/// restores the finished look. -1 falls under the first range and gives step 1.
	/// </summary>
	private void UpdateConstructStep(int percent)
	{
		int step = 0;
		if (percent <= 99)
		{
			step = 1 + percent / 25;
		}
		else if (constructStat_ != null)
		{
			step = 5;
		}
		else
		{
			step = 0;
		}
		// Step 0 restores the finished building: the sprite (or animation), its parts, its depth,
		// and no progress tooltips.
		if (step == 0)
		{
			if (isAnimationObject)
			{
				ChangeBuildingSprite();
			}
			else
			{
				mSprite.SwitchCollectionAndSprite(orgSpriteCollection, orgSpriteId);
			}
			ApplyBuildingParts();
			UpdateDepth();
			HideTooltipProgress();
			HideTooltipComplete();
		}
		else
		{
			// A negative percent is sent by the construct request paths. It puts the building at
			// the common depth and, further down, skips the progress tooltip.
			if (percent < 0)
			{
				UpdateCommonDepth();
			}
			SetConstructSprite(step);
			ClearBuildingParts();
			// Finished but not yet claimed: the owner sees the complete tooltip, a visitor's help
			// tooltip is removed.
			if (constructStat_ != null && constructStat_.Completed())
			{
				if (Mode.IsState(Mode.STATE.BASECAMP_MINE))
				{
					HideTooltipProgress();
					ShowTooltipComplete();
				}
				else
				{
					HideTooltipHelp();
				}
			}
			else
			{
				if (percent >= 0)
				{
					if (Mode.AtHome)
					{
						ShowTooltipProgress();
					}
					else if (Mode.AtNeighbor)
					{
						ShowTooltipHelp();
					}
				}
				HideTooltipComplete();
			}
		}
	}

	/// <summary>
	/// Finds the DragCamera on the camera group on first use and caches it. Enabling and disabling
	/// it decides whether pointer drags pan the map.
	/// </summary>
	private void EnableDragCam(bool enable)
	{
		if (dragCam_ == null && WarcloudApp.BC != null && WarcloudApp.BC.Cameras != null && WarcloudApp.BC.Cameras.groupObject != null)
		{
			dragCam_ = WarcloudApp.BC.Cameras.groupObject.GetComponent<DragCamera>();
		}
		if (dragCam_ != null)
		{
			if (enable)
			{
				dragCam_.enable();
			}
			else
			{
				dragCam_.disable();
			}
		}
	}

	/// <summary>
	/// A drag only starts camera panning after 40 units of accumulated movement. Until then,
	/// presses still count as clicks.
	/// </summary>
	private void DragCam(bool drag, Vector2 delta)
	{
		if (dragCam_ == null && WarcloudApp.BC != null && WarcloudApp.BC.Cameras != null && WarcloudApp.BC.Cameras.groupObject != null)
		{
			dragCam_ = WarcloudApp.BC.Cameras.groupObject.GetComponent<DragCamera>();
		}
		if (drag)
		{
			totalCameraDragDelta += delta;
			if (totalCameraDragDelta.magnitude < 40f)
			{
				return;
			}
			cameraDragging = true;
		}
		// A release is sent on only if a camera drag actually started. In that case the release
		// reaches the camera as OnPress(false).
		if (drag || (!drag && cameraDragging))
		{
			bool onPress = drag;
			if (dragCam_ != null)
			{
				dragCam_.SendMessage("OnPress", onPress, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Requires the UI state to allow moving. A building being placed passes even when
	/// Util.IsEnableMove refuses it.
	/// </summary>
	public bool IsEnableMove()
	{
		if (!WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.MoveBuilding))
		{
			return false;
		}
		if (!Util.IsEnableMove(building_) && !mConstruct)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Rotation is allowed only while placing a new building or in move mode, not during
	/// construction or upgrade, and only if the type allows it.
	/// </summary>
	public bool IsEnableRotation()
	{
		if (!isConstruct && !mMoving)
		{
			return false;
		}
		if (isConstructProgress || isUpgradeProgress)
		{
			return false;
		}
		if (!Util.IsEnableRotation(building_))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Non-generators cannot be sold while production runs. Resource generators always have a
	/// running regen, so this check skips them.
	/// </summary>
	public bool IsEnableSell()
	{
		if (!isResourceGenerator && buildStat != null && buildStat.inProgress_)
		{
			return false;
		}
		if (!Util.IsEnableSell(building_))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Reuses the single arrow object, parents it to this building and places it at the negated
	/// common building depth so it draws in front.
	/// </summary>
	private void AttachMoveArrow()
	{
		if (!IsEnableMove())
		{
			return;
		}
		if (moveArrowObject == null)
		{
			moveArrowObject = AddPrefab(base.gameObject, WarcloudApp.BC.MoveArrowPrefab, "Arrow");
		}
		else
		{
			moveArrowObject.transform.parent = base.gameObject.transform;
		}
		moveArrowObject.SetActive(true);
		Vector3 position = base.gameObject.transform.position;
		int commonBuildingDepth = Util.GetCommonBuildingDepth(base.gameObject);
		float z = -commonBuildingDepth;
		moveArrowObject.transform.position = new Vector3(position.x, position.y, z);
		MoveArrow moveArrow = moveArrowObject.GetComponent<MoveArrow>();
		if (moveArrow != null)
		{
			moveArrow.unitSize = buildingSize;
		}
	}

	private void HideMoveArrow()
	{
		if (moveArrowObject != null)
		{
			moveArrowObject.SetActive(false);
			// Parked under the tile panel's parent so the shared arrow survives when the building
			// it was attached to is destroyed.
			moveArrowObject.transform.parent = WarcloudApp.TilePanel.transform.parent;
		}
	}

	private void UpdateMoveArrow()
	{
		if (hideArrowTime > 0f)
		{
			hideArrowTime -= Time.deltaTime;
			// The arrow is hidden only if it still belongs to this building, because another
			// building may have taken the shared arrow in the meantime.
			if (hideArrowTime <= 0f && moveArrowObject != null && moveArrowObject.transform.parent == base.gameObject.transform)
			{
				HideMoveArrow();
			}
		}
	}

	/// <summary>
	/// Footprint edge in tiles, from the x of the type size. Square footprints are assumed
	/// throughout, as in GetDist and the tile helpers.
	/// </summary>
	public int buildingSize
	{
		get
		{
			return (int)building_.Type.size_.x;
		}
	}

	/// <summary>
	/// Level 0 means never finished. These properties tell a first construction apart from an
	/// upgrade by level alone.
	/// </summary>
	public bool isConstruct
	{
		get
		{
			return mConstruct && building_.jvalue_.level == 0;
		}
	}

	public bool isConstructProgress
	{
		get
		{
			return constructStat_ != null && building_.jvalue_.level == 0;
		}
	}

	public bool isUpgradeProgress
	{
		get
		{
			return constructStat_ != null && building_.jvalue_.level > 0;
		}
	}

	public bool isProductProgress
	{
		get
		{
			return building_.jvalue_.current_item != null;
		}
	}

	public bool isProductComplete
	{
		get
		{
			return buildStat_ != null && buildStat_.inProgress_ && buildStat_.Completed();
		}
	}

	/// <summary>
	/// Ping-pongs the sprite colour between its original value and the emphasis colour, 0.5 s each
	/// way, until mEmphasize is cleared. It then restores the original colour.
	/// </summary>
	private IEnumerator CO_Emphasize()
	{
		mEmphasize = true;
		Color c = mSprite.color;
		Color e = Util.ColorEmphasize;
		Color n = c;
		float ratio = 0f;
		float delay = 0.5f;
		// ratio moves by deltaTime × 2 each frame and reverses direction when it passes 1 or 0.
		float amount = 1f / delay;
		do
		{
			ratio += Time.deltaTime * amount;
			if (amount > 0f && ratio > 1f)
			{
				ratio = 1f;
				amount = 0f - amount;
			}
			else if (amount < 0f && ratio < 0f)
			{
				ratio = 0f;
				amount = 0f - amount;
			}
			n.r = Mathf.Lerp(c.r, e.r, ratio);
			n.g = Mathf.Lerp(c.g, e.g, ratio);
			n.b = Mathf.Lerp(c.b, e.b, ratio);
			n.a = Mathf.Lerp(c.a, e.a, ratio);
			mSprite.color = n;
			yield return null;
		}
		while (mEmphasize);
		mSprite.color = c;
	}

	/// <summary>
	/// While a refinery is being placed, every oil building becomes non-clickable and pulses,
	/// showing where the refinery can go.
	/// </summary>
	private void OnStartConstruct(Building _constructBuilding)
	{
		if (_constructBuilding != building_ && _constructBuilding.Type.category_ == "refinery" && building_.Type.category_ == "oil")
		{
			GetComponent<MeshCollider>().enabled = false;
			Util.StartCoroutine(CO_Emphasize());
		}
	}

	private void OnEndConstruct(Building _constructBuilding)
	{
		if (_constructBuilding != building_ && _constructBuilding.Type.category_ == "refinery" && building_.Type.category_ == "oil")
		{
			GetComponent<MeshCollider>().enabled = true;
			mEmphasize = false;
		}
	}

	/// <summary>
	/// The oil building at the same map coordinates as a newly built refinery removes itself from
	/// the data and fades out.
	/// </summary>
	private void OnConstructOilRefinery(Building _constructBuilding)
	{
		if (_constructBuilding != building_ && building_.Type.category_ == "oil" && building_.jvalue_.x == _constructBuilding.jvalue_.x && building_.jvalue_.y == _constructBuilding.jvalue_.y)
		{
			RemoveBuilding();
			DestroyBuilding();
		}
	}

	/// <summary>
	/// Begins placement of a new building. It calls Start (which runs Init once), then places the
	/// building: next to the previous one when continuing, on the oil spot nearest the camera for a
	/// refinery, or at screen centre. Finally it selects it, updates its validity colour, shows the
	/// arrow and announces the placement to the other buildings.
	/// </summary>
	public void StartConstruct(GameObject buildDialog)
	{
		mConstruct = true;
		mMoving = true;
		sConstructBuilding = this;
		Start();
		mBuildDialog = buildDialog;
		if (sContinueConstruct)
		{
			Vector3 nextPos = sContinueConstructPos;
			Vector3 direction = sContinueConstructPos - sContinueConstructPreviousPos;
			// Example: a last step of (3·half width, -1·half height) gives half-tile counts (3,
			// -1), so the next step is (+half width, -half height) × size. Unity's Mathf.Sign
			// returns 1 for 0, so an axis with zero movement steps positive.
			int halfTilesX = (int)(direction.x / WarcloudApp.TileWidthHalf);
			int halfTilesY = (int)(direction.y / WarcloudApp.TileHeightHalf);
			// Two placements at the same spot give no direction, so the default diagonal step is
			// used.
			if (halfTilesX == 0 && halfTilesY == 0)
			{
				direction = sContinueConstructDefaultDir;
			}
			else
			{
				direction.x = Mathf.Sign(halfTilesX) * WarcloudApp.TileWidthHalf;
				direction.y = Mathf.Sign(halfTilesY) * WarcloudApp.TileHeightHalf;
			}
			nextPos += direction * buildingSize;
			base.gameObject.transform.localPosition = nextPos;
		}
		else
		{
			GameObject targetGround = null;
			// Looks for the open "oil3"-tagged building whose xy position is closest to the
			// camera, using squared distance.
			if (isRefinery)
			{
				Vector3 cameraPos = WarcloudApp.BC.Cameras.groupObject.camera.transform.position;
				float nearestDistSq = -1f;
				List<ObjectTag> tagTypeList = ObjectTag.GetTagTypeList(ObjectType.Building, "oil3");
				foreach (ObjectTag oilSpot in tagTypeList)
				{
					Vector3 tilePos = mapHelper.GetTilePos(oilSpot.gameObject.transform.position);
					if (!Util.IsOpenMapPos((int)tilePos.x, (int)tilePos.y))
					{
						continue;
					}
					Vector3 offset = oilSpot.gameObject.transform.position - cameraPos;
					float distSq = offset.x * offset.x + offset.y * offset.y;
					if (nearestDistSq < 0f || distSq < nearestDistSq)
					{
						targetGround = oilSpot.gameObject;
						nearestDistSq = distSq;
					}
				}
			}
			if (targetGround != null)
			{
				base.gameObject.transform.position = Util.GetConstructStartPos(building_, targetGround.transform.position, buildingSize);
			}
			else
			{
				Vector3 screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
				Vector3 worldCenter = Camera.main.ScreenToWorldPoint(screenCenter);
				base.gameObject.transform.position = Util.GetConstructStartPos(building_, worldCenter, buildingSize);
			}
		}
		UpdateBuildingPos();
		Select();
		UpdateSettleState();
		AttachMoveArrow();
		BroadcastBuildings("OnStartConstruct");
		if (Util.IsGround(building_.jvalue_))
		{
			Util.SetTilePanelGroundCheck(true);
		}
		if (isRefinery)
		{
			UI.TooltipHelper.BCCenterHelp.Show("RefineryConstructStart", 5f);
		}
		// The UI state switches to construct mode after selection, so the selection steps above
		// run under the previous state.
		WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Construct);
	}

	/// <summary>
	/// Clicks after a camera drag are ignored. A second click within 0.25 s also sends a
	/// double-click message to the environment's "zeroGround" object. A click toggles the selection
	/// when the UI allows selecting.
	/// </summary>
	private void OnClick()
	{
		if (DebugHelper.enableLog)
		{
			UnityEngine.Debug.Log("Click: " + base.gameObject.name);
		}
		if (!cameraDragging)
		{
			float realtimeSinceStartup = Time.realtimeSinceStartup;
			if (clickTime + 0.25f > realtimeSinceStartup)
			{
				ObjectTag.SendMessage(ObjectType.Environment, "zeroGround", "__OnDoubleClick");
			}
			clickTime = realtimeSinceStartup;
			if (WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.SelectBuilding))
			{
				if (isSelect)
				{
					if (enableDeselectClick)
					{
						OnDeselect();
					}
				}
				else
				{
					Select();
				}
			}
		}
	}

	/// <summary>
	/// Refused during a pending request or a destroy visual. Other buildings are always deselected
	/// first, even when this one turns out to be unselectable.
	/// </summary>
	private void Select()
	{
		if (isRequested)
		{
			return;
		}
		if (showDestroyVisual)
		{
			return;
		}
		Util.DeselectAll(base.gameObject);
		if (!mConstruct && !ContentsConfig.groundRemoveMode)
		{
			Util.CloseAllDialog();
		}
		// Non-selectable types drop out here, after the deselect-all, so clicking one still clears
		// the current selection.
		if (!isConstruct && !Util.IsEnableSelect(building_))
		{
			return;
		}
		SFXTable.Play(SFXTable.ToSFX(building_.Type.jvalue_.click_sfx));
		Vector3 buildingTilePos = Util.GetBuildingTilePos(base.transform.position);
		// A placed building clears its tiles' occupancy while selected, so it does not block its
		// own drag. MoveComplete or CancelMove marks the tiles again.
		if (!mConstruct)
		{
			Util.UpdateBuildingPosStatus(building_, buildingTilePos, 0);
		}
		if (isBarrack)
		{
			Tutorial.SendEvent(Tutorial.Event.SelectBarrack, base.gameObject);
		}
		Vector3 tilePos = mapHelper.GetTilePos(buildingTilePos);
		curTilePos.x = (orgTilePos.x = tilePos.x);
		curTilePos.y = (orgTilePos.y = tilePos.y);
		isSelect = true;
		startPos = base.transform.position;
		totalDelta = Vector2.zero;
		// Starts from the default facing, and MoveComplete treats any difference from the saved
		// direction as a change.
		direction_ = Util.GetDefaultDirection(building_, mConstruct);
		Util.ResizeFloorTile(buildingSize);
		Util.ShowSelectTile();
		Util.AdjustSelectTile(base.gameObject, buildingSize, -WarcloudApp.TileHeightHalf);
		ShowSelectTooltip();
		UI.TooltipHelper.CommonTooltip.Show(this);
		PopupScale();
		// Starts the 5-second timer after which Update recentres the camera on the selection.
		focusTime = 5f;
		groundDragCount = DragCamera.pressCount;
		ShowPVPObjectTooltip(true);
		if (DebugConfig.isMapEditor)
		{
			MapEditorUtil.sLastConstructBuildingType = building_.Type;
			MapEditorUtil.sLastConstructBuildingDir = direction_;
			OnTooltipMove();
		}
	}

	private void OnDeselectAll(GameObject go)
	{
		if (isSelect)
		{
			OnDeselect();
		}
	}

	/// <summary>
	/// Ignored when the UI state forbids deselecting. Otherwise it leaves move mode, re-enables
	/// camera dragging, commits or rolls back a move of a placed building, restores colour and
	/// layer, and hides tooltips.
	/// </summary>
	private void OnDeselect()
	{
		if (!WarcloudApp.Main.Script.uiState.IsEnable(UIProperty.DeselectBuilding))
		{
			return;
		}
		if (isSelect)
		{
			isSelect = false;
			mMoving = false;
			EnableDragCam(true);
			if (dragCam_ != null)
			{
				dragCam_.edgeDrag = false;
			}
			HideMoveArrow();
			Util.HideFloorTile();
			Util.HideSelectTile();
			// A building being placed is not committed here; OnTooltipOK or the construct request
			// handles it instead.
			if (!mConstruct && !mDestroyed)
			{
				MoveComplete();
			}
			mSprite.color = Util.Opaque;
			NGUITools.SetLayer(base.gameObject, LayerMask.NameToLayer(originalLayerName));
			HideAllTooltips(true);
			focusTime = 0f;
			ShowPVPObjectTooltip(false);
			if (!ContentsConfig.groundRemoveMode && Util.IsGround(building_.jvalue_))
			{
				Util.SetTilePanelGroundCheck(false);
			}
		}
	}

	/// <summary>
	/// With hidePVPLoseTooltip on, the invader tooltip of a lost defense on an open cemetery tile
	/// shows only while the PVP object is selected.
	/// </summary>
	private void ShowPVPObjectTooltip(bool show)
	{
		if (ContentsConfig.hidePVPLoseTooltip && Util.IsPVPObject(building_))
		{
			Vector2 buildingBaseTilePos = Util.GetBuildingBaseTilePos(building_);
			if (WarcloudApp.BC.cemetery.isOpen((int)buildingBaseTilePos.x, (int)buildingBaseTilePos.y))
			{
				string key = "tooltip_invader#" + building_.jvalue_.id;
				ObjectTag objectTag = ObjectTag.Find(ObjectType.Button, key);
				if (objectTag != null)
				{
					if (show && !objectTag.gameObject.activeInHierarchy)
					{
						tooltip_invade invadeTooltip = objectTag.gameObject.GetComponent<tooltip_invade>();
						if (invadeTooltip != null && invadeTooltip.ji.isDefense && invadeTooltip.ji.status == "lose")
						{
							UIHelper.SetActive(objectTag.gameObject, true);
							invadeTooltip.SetAttacker(invadeTooltip.ji);
						}
					}
					else if (!show && objectTag.gameObject.activeInHierarchy)
					{
						tooltip_invade invadeTooltip = objectTag.gameObject.GetComponent<tooltip_invade>();
						if (invadeTooltip != null && invadeTooltip.ji.isDefense && invadeTooltip.ji.status == "lose")
						{
							UIHelper.SetActive(objectTag.gameObject, false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Recomputes depth from the current position. Failures only log, so a building with incomplete
	/// data does not stop the frame.
	/// </summary>
	public void UpdateDepth()
	{
		try
		{
			float buildingDepth = Util.GetBuildingDepth(base.gameObject);
			Util.ApplyBuildingDepth(base.gameObject, buildingDepth);
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(ex);
			}
		}
	}

	public void UpdateCommonDepth()
	{
		int commonBuildingDepth = Util.GetCommonBuildingDepth(base.gameObject);
		Util.ApplyBuildingDepth(base.gameObject, commonBuildingDepth);
	}

	private void HideAllTooltips(bool hideAll)
	{
		UI.TooltipUtil.HideAllTooltips(hideAll);
	}

	private void ShowTooltipProgress()
	{
		if (tooltipProgress_ == null)
		{
			tooltipProgress_ = UI.TooltipHelper.BuildProgress.Alloc();
		}
		tooltipProgress_.Show(this);
	}

	private void ShowTooltipComplete()
	{
		// A bomb-factory with no construction status has no complete tooltip, so production
		// completion on it shows nothing here.
		if (isBombingItem && constructStat == null)
		{
			return;
		}
		if (tooltipComplete_ == null)
		{
			tooltipComplete_ = UI.TooltipHelper.BuildComplete.Alloc();
		}
		tooltipComplete_.Show(this);
	}

	/// <summary>
	/// Skipped in ground-remove mode. The detailed view is used while the building is selected, the
	/// simple view otherwise.
	/// </summary>
	private void ShowTooltipRefinery()
	{
		if (!ContentsConfig.groundRemoveMode)
		{
			if (tooltipRefinery_ == null)
			{
				tooltipRefinery_ = UI.TooltipHelper.BuildRefinery.Alloc();
			}
			tooltipRefinery_.Show(this);
			if (tooltipRefinery_.Tooltip != null)
			{
				if (isSelect)
				{
					tooltipRefinery_.Tooltip.ShowDetail();
				}
				else
				{
					tooltipRefinery_.Tooltip.ShowSimple();
				}
			}
		}
	}

	/// <summary>
	/// Each Hide method frees its handle and nulls it, so the next Show allocates a new one.
	/// Exceptions from an already-gone tooltip are swallowed.
	/// </summary>
	private void HideTooltipWait()
	{
		try
		{
			if (tooltipWait_ != null)
			{
				tooltipWait_.Free();
				tooltipWait_ = null;
			}
		}
		catch (Exception)
		{
		}
	}

	public void HideTooltipComplete()
	{
		try
		{
			if (tooltipComplete_ != null)
			{
				tooltipComplete_.Free();
				tooltipComplete_ = null;
			}
		}
		catch (Exception)
		{
		}
	}

	public void HideTooltipProgress()
	{
		try
		{
			if (tooltipProgress_ != null)
			{
				tooltipProgress_.Free();
				tooltipProgress_ = null;
			}
		}
		catch (Exception)
		{
		}
	}

	private void HideTooltipRefinery()
	{
		try
		{
			if (tooltipRefinery_ != null)
			{
				tooltipRefinery_.Free();
				tooltipRefinery_ = null;
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Hides the shared arsenal tooltip only if this selected building owns it.
	/// </summary>
	private void HideTooltipArsenal()
	{
		try
		{
			if (isSelect && UI.TooltipHelper.Arsenal.IsOwner(this))
			{
				UI.TooltipHelper.StaticBase<_tooltip_build_arsenal>.Hide();
			}
		}
		catch (Exception)
		{
		}
	}

	public void HideTooltipInvade()
	{
		try
		{
			if (mInvadeTooltip != null)
			{
				UnityEngine.Object.Destroy(mInvadeTooltip);
				mInvadeTooltip = null;
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// No help offer if this building was already supported, support is disabled, or the neighbour
	/// is an enemy.
	/// </summary>
	private void ShowTooltipHelp()
	{
		if (Support.AlreadySupported(this) || !Mode.IsEnableSupport() || Mode.IsEnemyNeighbor())
		{
			HideTooltipHelp();
			return;
		}
		if (tooltipHelp_ == null)
		{
			tooltipHelp_ = UI.TooltipHelper.HelpBuild.Alloc();
		}
		tooltipHelp_.Show(this);
	}

	private void HideTooltipHelp()
	{
		if (tooltipHelp_ != null)
		{
			tooltipHelp_.Free();
			tooltipHelp_ = null;
		}
	}

	/// <summary>
	/// True while a help tooltip is allocated, which ShowTooltipHelp allows only for supportable
	/// buildings.
	/// </summary>
	public bool CanHelp
	{
		get
		{
			return tooltipHelp_ != null;
		}
	}

	/// <summary>
	/// On someone else's base, forwards the click to the help tooltip, then refreshes the common
	/// tooltip.
	/// </summary>
	private void OnTooltipHelp()
	{
		if (!Mode.IsMine() && tooltipHelp_ != null)
		{
			tooltipHelp_.Tooltip.SendMessage("OnClick");
		}
		UI.TooltipHelper.CommonTooltip.Refresh();
	}

	private void ShowSelectTooltip()
	{
	}

	/// <summary>
	/// On press, a draggable selected building shows its tile and takes over dragging from the
	/// camera. On release, it settles: depth, colour, camera, arrow timer and connected-tile
	/// refresh.
	/// </summary>
	private void OnPress(bool press)
	{
		if (press)
		{
			if (isSelect)
			{
				if (CanDrag())
				{
					Util.ShowSelectTile();
					EnableDragCam(false);
					// A zero-delta drag snaps the building to the lattice and applies drag visuals
					// at once, before the pointer moves.
					OnDrag(Vector2.zero);
				}
				if (isMoving)
				{
					AttachMoveArrow();
					// -1 keeps the arrow up while the pointer is held. The release sets a
					// one-second hide timer for placed buildings.
					hideArrowTime = -1f;
				}
			}
			// Every press resets click and camera-drag tracking, so a later drag or click is
			// judged on its own.
			enableDeselectClick = true;
			cameraDragging = false;
			totalCameraDragDelta = Vector2.zero;
		}
		else
		{
			Util.HideFloorTile();
			UpdateDepth();
			EnableDragCam(true);
			if (isSelect)
			{
				UpdateSettleState();
				ShowSelectTooltip();
				if (!mConstruct)
				{
					hideArrowTime = 1f;
				}
				// Connect tiles redraw their neighbours during the drag. The id is written to the
				// tiles, neighbours are refreshed, and the tiles are cleared again because the
				// building is still selected and may move further.
				if (!mConstruct && isConnectTile && CanSettle())
				{
					Vector3 buildingTilePos = Util.GetBuildingTilePos(base.transform.position);
					Util.UpdateBuildingPosStatus(building_, buildingTilePos, building_.jvalue_.id);
					OnUpdatePos(true);
					Util.UpdateBuildingPosStatus(building_, buildingTilePos, 0);
				}
			}
			// Ends a camera drag that started from this press, if there was one.
			DragCam(false, Vector2.zero);
		}
	}

	private void UpdateSettleState()
	{
		if (isSelect)
		{
			Util.ShowSelectTile();
			Util.AdjustSelectTile(base.gameObject, buildingSize, -WarcloudApp.TileHeightHalf);
			if (CanSettle())
			{
				mSprite.color = Util.Opaque;
				NGUITools.SetLayer(base.gameObject, LayerMask.NameToLayer(originalLayerName));
			}
			else
			{
				// An invalid spot is drawn in the unable colour at depth 400 on the sky layer,
				// above other buildings.
				mSprite.color = Util.ColorUnable;
				Util.ApplyBuildingDepth(base.gameObject, 400f);
				NGUITools.SetLayer(base.gameObject, LayerMask.NameToLayer("sky"));
			}
			if (mConstruct)
			{
				AttachMoveArrow();
			}
		}
	}

	/// <summary>
	/// Dragging needs move permission, no construction or upgrade in progress, and a selected
	/// building.
	/// </summary>
	private bool CanDrag()
	{
		return IsEnableMove() && !isConstructProgress && !isUpgradeProgress && isSelect;
	}

	/// <summary>
	/// Moves a draggable building by the drag, or passes the drag on to the camera. At the screen
	/// edge, the camera is also panned and edge-drag mode is switched on. Any drag cancels the
	/// pending focus.
	/// </summary>
	private void OnDrag(Vector2 delta)
	{
		if (CanDrag())
		{
			if (!isRequested && !mDestroyed)
			{
				totalDelta += delta;
				// Converting the screen offset to world space uses the difference between two
				// ScreenToWorldPoint calls, which removes the camera's own position.
				Vector3 dragScreenPos = new Vector3(totalDelta.x, totalDelta.y, 0f);
				Camera mainCamera = WarcloudApp.BC.Cameras.mainCamera;
				Vector3 originWorldPos = mainCamera.ScreenToWorldPoint(Vector3.zero);
				Vector3 dragWorldPos = mainCamera.ScreenToWorldPoint(dragScreenPos);
				Vector3 worldDelta = dragWorldPos - originWorldPos;
				base.gameObject.transform.position = startPos + worldDelta;
				UpdateBuildingPos();
				HideAllTooltips(false);
				if (Util.IsScreenEdge())
				{
					EnableDragCam(true);
					if (dragCam_ != null)
					{
						dragCam_.edgeDrag = true;
					}
					DragCam(true, delta);
				}
				else if (dragCam_ != null && dragCam_.edgeDrag)
				{
					// Back from the edge: the camera stops panning and the building keeps
					// following the pointer.
					EnableDragCam(false);
					dragCam_.edgeDrag = false;
				}
			}
			// Dragging a selected building stops the release click from deselecting it.
			enableDeselectClick = false;
		}
		else
		{
			DragCam(true, delta);
		}
		focusTime = 0f;
	}

	/// <summary>
	/// Snaps the building to the tile lattice, reads the snapped position back, moves the floor
	/// tile, records the current tile, and lifts the building to depth 400 on the sky layer while
	/// dragging.
	/// </summary>
	private void UpdateBuildingPos()
	{
		Vector3 position = base.gameObject.transform.position;
		position = Util.GetBuildingTilePos(position);
		// LatticeAdjust moves the object itself, so the position is read again from the transform
		// afterwards.
		Util.LatticeAdjust(this, position);
		position = base.gameObject.transform.position;
		Util.ShowFloorTile();
		Util.AdjustBuildingFloorTile(building_, position, buildingSize);
		Util.HideSelectTile();
		Vector3 buildingTilePos = Util.GetBuildingTilePos(base.gameObject.transform.position);
		curTilePos = mapHelper.GetTilePos(buildingTilePos);
		mSprite.color = Util.ColorDrag;
		if (DebugHelper.enableLog)
		{
			UnityEngine.Debug.Log(string.Concat("pixelPos=(", buildingTilePos.x, ", ", buildingTilePos.y, "), CurTilePos = (", curTilePos.x, ", ", curTilePos.y, ")"));
		}
		Util.ApplyBuildingDepth(base.gameObject, 400f);
		NGUITools.SetLayer(base.gameObject, LayerMask.NameToLayer(nameSkyLayer));
		OnUpdatePos();
	}

	private void OnUpdatePos()
	{
		OnUpdatePos(false);
	}

	/// <summary>
	/// Refreshes neighbours only when the tile changes, unless forced. The refresh runs around the
	/// previous tile, then on this object, then around the new position. Each step has its own try
	/// so that one failure does not skip the rest.
	/// </summary>
	private void OnUpdatePos(bool forceUpdate)
	{
		Vector3 tilePos = mapHelper.GetTilePos(base.transform.localPosition);
		if (forceUpdate || prevUpdateTilePos != tilePos)
		{
			List<GameObject> nearTiles = new List<GameObject>();
			nearTiles.Add(base.gameObject);
			try
			{
				// The list starts with this object, so the refresh around the old tile includes it
				// and passes the combined list to the final refresh.
				nearTiles = Util.RefreshNearTiles(prevUpdateTilePos, buildingSize, nearTiles);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			try
			{
				base.SendMessage("RefreshTile", SendMessageOptions.DontRequireReceiver);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			try
			{
				Util.RefreshNearTiles(base.gameObject, nearTiles);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			prevUpdateTilePos = tilePos;
		}
	}

	private void OnTooltipClose()
	{
		OnDeselect();
	}

	/// <summary>
	/// Cancels a placement in progress once the build requirements are no longer met, except in the
	/// map editor.
	/// </summary>
	public void Refresh()
	{
		if (!DebugConfig.isMapEditor && mConstruct && !Util.CheckReq(building_.Type.BuildReqs))
		{
			OnTooltipCancel();
		}
	}

	/// <summary>
	/// Loads a battlefield built from a new combat type as an editable defense field. This works
	/// only for defense buildings and only when the PVP map editor is enabled.
	/// </summary>
	private void OnTooltipPVPEdit()
	{
		if (!ContentsConfig.enablePVPMapEditor)
		{
			return;
		}
		if (isDefense)
		{
			JsonCombatType combat_type = PVPEdit.CreateCombatType();
			CombatIssue combatIssue = new CombatIssue();
			combatIssue.Reset(combat_type);
			combatIssue.SetDefenseField();
			ContentsConfig.pvpMapEditor = true;
			Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(combatIssue));
		}
	}

	private void OnTooltipCorpsEdit()
	{
		if (isCorps)
		{
			if (!string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()))
			{
				CorpsHelper.EditCorpsField();
			}
			else
			{
				Util.ShowMessageBox(LangConf.GetText("text_cannot_edit_corps_field_due_to_empty_corps"));
			}
		}
	}

	private void OnTooltipCorpsMine()
	{
		if (isCorps)
		{
			if (!string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()))
			{
				Helper.View.PopupInfoCorpsDialog(CorpsHelper.GetMyCorpsId());
			}
			else
			{
				Util.ShowMessageBox(LangConf.GetText("text_no_corps_belonged"));
			}
		}
	}

	private void OnTooltipBuildBombingItem()
	{
		GameObject popup = BuildingCommand.Popup_BuildBombingItem(building_);
		if (popup != null)
		{
			WarcloudApp.Main.Script.uiState.SetState(UIState.State.Popup_CommonBuildingMenu);
			UI.TooltipHelper.CommonTooltip.SlideDownBy(popup);
		}
	}

	/// <summary>
	/// Order matters: the positions are recorded before CreateConstructBuilding so the new
	/// instance's StartConstruct can read them, and the flag is cleared right after so later
	/// placements start fresh.
	/// </summary>
	private void OnTooltipContinueConstruct()
	{
		if (mConstruct && CanSettle())
		{
			WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);
			OnDeselect();
			sContinueConstruct = true;
			// Shifting current to previous gives StartConstruct the direction of the last step to
			// repeat.
			sContinueConstructPreviousPos = sContinueConstructPos;
			sContinueConstructPos = base.transform.localPosition;
			Util.StartCoroutine(RequestOrEditor_ConstructBuilding());
			Util.CreateConstructBuilding(building_.Type, mBuildDialog);
			sContinueConstruct = false;
			mBuildDialog = null;
		}
	}

	/// <summary>
	/// Toggles move mode for a placed, selected building. The arrow hides after one second when
	/// turned on and almost at once (0.01 s) when turned off.
	/// </summary>
	private void OnTooltipMove()
	{
		if (isSelect && !mConstruct)
		{
			mMoving = !mMoving;
			UI.TooltipHelper.CommonTooltip.Show(this);
			if (mMoving)
			{
				AttachMoveArrow();
				if (!mConstruct)
				{
					hideArrowTime = 1f;
				}
			}
			else
			{
				hideArrowTime = 0.01f;
			}
		}
	}

	private void OnTooltipInfo()
	{
		if (isLandmark)
		{
			string title = string.Format(LangConf.GetText("help_landmark_title_format"), building_.Type.Name);
			Util.AddHelpPanel(title, "help_landmark_desc");
		}
	}

	private void SendStartConstruct()
	{
		Util.StartCoroutine(RequestOrEditor_ConstructBuilding());
		if (mBuildDialog != null)
		{
			mBuildDialog.SendMessage("CloseDialog", SendMessageOptions.DontRequireReceiver);
			mBuildDialog = null;
		}
		Tutorial.SendEvent(Tutorial.Event.BarrackConstructStartOK, base.gameObject);
	}

	/// <summary>
	/// For a placement: if the spot is valid, it deselects, then starts construction or handles
	/// missing requirements. For a placed building it just deselects.
	/// </summary>
	private void OnTooltipOK()
	{
		if (mConstruct)
		{
			if (CanSettle())
			{
				if (!ContentsConfig.groundRemoveMode)
				{
					WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);
				}
				OnDeselect();
				// When requirements fail, CheckResMaxExceed picks the path: "supply" or "fuel"
				// show a message and discard the placement; "true" offers an exchange purchase
				// that starts construction on confirm or cancels it. Any other value does nothing.
				if (Util.CheckReq(building_.Type.BuildReqs))
				{
					SendStartConstruct();
				}
				else
				{
					string resMaxExceed = Util.CheckResMaxExceed(building_.Type.BuildReqs);
					switch (resMaxExceed)
					{
					case "supply":
						Util.ShowMessageBox(Localization.instance.Get("text_lack_supply_max"));
						if (mBuildDialog != null)
						{
							OnDeselect();
							UnityEngine.Object.Destroy(base.gameObject);
							mBuildDialog.SendMessage("CloseDialog", SendMessageOptions.DontRequireReceiver);
							mBuildDialog = null;
						}
						break;
					case "fuel":
						Util.ShowMessageBox(Localization.instance.Get("text_lack_fuel_max"));
						if (mBuildDialog != null)
						{
							OnDeselect();
							UnityEngine.Object.Destroy(base.gameObject);
							mBuildDialog.SendMessage("CloseDialog", SendMessageOptions.DontRequireReceiver);
							mBuildDialog = null;
						}
						break;
					case "true":
						ExchangePurchase.Show(building_.Type.BuildReqs, SendStartConstruct, OnTooltipCancel);
						break;
					}
				}
			}
		}
		else
		{
			OnDeselect();
		}
	}

	/// <summary>
	/// Only a building still being placed can be cancelled. Its object is destroyed and the build
	/// dialog's layer reset to "Default".
	/// </summary>
	private void OnTooltipCancel()
	{
		if (mConstruct)
		{
			WarcloudApp.Main.Script.uiState.SetState(UIState.State.Normal);
			OnDeselect();
			UnityEngine.Object.Destroy(base.gameObject);
			if (mBuildDialog != null)
			{
				UI.ControlCenter.SetLayerRecursively(mBuildDialog.transform, LayerMask.NameToLayer("Default"));
				mBuildDialog = null;
			}
		}
	}

	/// <summary>
	/// A ground piece first waits for any ground already under its footprint to be destroyed
	/// through the server, then the construct request goes out (or the editor path runs).
	/// </summary>
	private IEnumerator RequestOrEditor_ConstructBuilding()
	{
		if (Util.IsGround(building_.jvalue_))
		{
			BuildingControl existGround = Util.GetExistGround(base.transform.position, buildingSize);
			if (existGround != null)
			{
				yield return Util.StartCoroutine(existGround.CO_Request_DestroyBuilding(0));
			}
		}
		if (DebugConfig.isMapEditor)
		{
			Editor_ConstructBuilding();
		}
		else
		{
			Request_ConstructBuilding();
		}
	}

	public void PopupInstantConstruct()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("PopupInstantConstruct");
		}
		if (Mode.AtHome)
		{
			UI.TooltipHelper.BuildInstant.ShowConstruct(this);
			WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
		}
	}

	public void PopupInstantUpgrade()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("PopupInstantUpgrade");
		}
		if (Mode.AtHome)
		{
			UI.TooltipHelper.BuildInstant.ShowUpgrade(this);
			WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
		}
	}

	/// <summary>
	/// Research buildings open the research popup here, as PopupInstantResearch does.
	/// </summary>
	public void PopupInstantProduct()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("PopupInstantProduct");
		}
		if (Mode.AtHome)
		{
			if (isResearch)
			{
				UI.TooltipHelper.BuildInstant.ShowResearch(this);
			}
			else
			{
				UI.TooltipHelper.BuildInstant.ShowProduct(this);
			}
			WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
		}
	}

	public void PopupInstantResearch()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("PopupInstantResearch");
		}
		if (Mode.AtHome)
		{
			UI.TooltipHelper.BuildInstant.ShowResearch(this);
			WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
		}
	}

	private void OnTooltipProductCancel()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("OnTooltipProductCancel");
		}
		UI.TooltipHelper.ProductCancel.Show(this);
		WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
	}

	private void OnTooltipConstructCancel()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("OnTooltipConstructCancel");
		}
		UI.TooltipHelper.ConstructCancel.Show(this);
		WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
	}

	private void OnTooltipSell()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("OnTooltipSell");
		}
		if (DebugConfig.isMapEditor)
		{
			Editor_DestroyBuilding();
		}
		else
		{
			UI.TooltipHelper.BuildSell.Show(this);
			WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
		}
	}

	private void OnTooltipRotation()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("OnTooltipRotation");
		}
		ChangeDirection();
	}

	/// <summary>
	/// Routes the main action by category. Headquarter and other resource generators collect,
	/// several types open their own popups, oil opens the refinery construct dialog, and PVP
	/// objects forward the click to their invader tooltip, which works only at home.
	/// </summary>
	private void OnTooltipCommand()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("OnTooltipCommand");
		}
		if (!showDestroyVisual)
		{
			focusTime = 0f;
			GameObject popup = null;
			string category_ = building_.Type.category_;
			if (isHeadquarter)
			{
				Request_Collect();
			}
			else if (isBarrack)
			{
				popup = BuildingCommand.Popup_Barrack(building_);
			}
			else if ("oil" == category_)
			{
				popup = Util.PopupConstructDialog("refinery", 0);
			}
			else if (isAideHouse)
			{
				popup = BuildingCommand.Popup_Adjutant(building_);
			}
			else if (isLadder)
			{
				if (Util_ServerValue.IsEnableConfig("ladder_enabled", false))
				{
					popup = BuildingCommand.Popup_Ladder();
				}
			}
			else if (isCorps)
			{
				popup = BuildingCommand.Popup_Corps();
			}
			else if (isResourceGenerator)
			{
				Request_Collect();
			}
			else if (isResearch)
			{
				popup = BuildingCommand.Popup_Research(building_);
			}
			else if (Util.IsPVPObject(building_))
			{
				if (!Mode.AtHome)
				{
					return;
				}
				string key = "tooltip_invader#" + building_.jvalue_.id;
				ObjectTag.SendMessage(ObjectType.Button, key, "OnTooltipClick");
			}
			if (popup != null)
			{
				WarcloudApp.Main.Script.uiState.SetState(UIState.State.Popup_CommonBuildingMenu);
				UI.TooltipHelper.CommonTooltip.SlideDownBy(popup);
			}
		}
	}

	public void OnTooltipUpgrade()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("OnTooltipUpgrade");
		}
		if (DebugConfig.isMapEditor)
		{
			Editor_UpgradeBuilding();
		}
		else
		{
			UI.TooltipHelper.BuildUpgrade.Show(this);
			WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
		}
	}

	public void OnTooltipUpgradeCancel()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("OnTooltipUpgradeCancel");
		}
		UI.TooltipHelper.ConstructCancel.Show(this);
		WarcloudApp.Main.Script.uiState.SetState(UIState.State.Building_Popup);
	}

	public void ChangeDirection()
	{
		// "L" becomes "R". Anything else, including null, becomes "L".
		direction_ = ((!("L" == direction_)) ? "L" : "R");
		SetBuildingDirection(direction_);
	}

	public void SetBuildingDirection(string direction)
	{
		// The flip is applied to the building's own game object, as held by building_.
		GameObject buildingObject = building_.gameObject;
		Vector3 localScale = buildingObject.transform.localScale;
		// Facing is stored as the sign of the x scale. Positive means "R", so it is flipped only
		// when it disagrees.
		if (("R" == direction && localScale.x < 0f) || ("L" == direction && localScale.x > 0f))
		{
			buildingObject.transform.localScale = new Vector3(0f - localScale.x, localScale.y, localScale.z);
		}
	}

	/// <summary>
	/// Ends a move of a placed building. A valid spot with a changed tile or facing is sent to the
	/// server (or the editor). A valid spot with nothing changed only marks the tiles again. An
	/// invalid spot rolls back.
	/// </summary>
	private void MoveComplete()
	{
		string savedDirection = building_.jvalue_.direction;
		// Facing alone counts as a change: rotating in place still sends a move request.
		bool changed = orgTilePos.x != curTilePos.x || orgTilePos.y != curTilePos.y || direction_ != savedDirection;
		if (CanSettle())
		{
			if (changed)
			{
				PopupScale();
				if (DebugConfig.isMapEditor)
				{
					Editor_MoveBuilding();
				}
				else
				{
					Request_MoveBuilding();
				}
				SFXTable.Play(SFXTable.ToSFX(building_.Type.jvalue_.click_sfx));
			}
			else
			{
				Vector3 buildingTilePos = Util.GetBuildingTilePos(base.transform.position);
				Util.UpdateBuildingPosStatus(building_, buildingTilePos, building_.jvalue_.id);
				OnUpdatePos(true);
			}
		}
		else
		{
			// Rolling back restores position and facing only if something changed. The tiles are
			// marked again in both cases.
			CancelMove(changed);
			SFXTable.Play(SFXTable.ToSFX(building_.Type.jvalue_.click_sfx));
		}
	}

	private void CancelMove(bool changed)
	{
		string direction = building_.jvalue_.direction;
		if (changed)
		{
			base.transform.position = startPos;
			UpdateDepth();
			SetBuildingDirection(direction);
			direction_ = direction;
			PopupScale();
		}
		else
		{
			UpdateDepth();
		}
		Vector3 buildingTilePos = Util.GetBuildingTilePos(base.transform.position);
		Util.UpdateBuildingPosStatus(building_, buildingTilePos, building_.jvalue_.id);
		OnUpdatePos();
	}

	/// <summary>
	/// The map editor accepts any spot.
	/// </summary>
	private bool CanSettle()
	{
		if (DebugConfig.isMapEditor)
		{
			return true;
		}
		return Util.CanBuildingSettle(building_, base.transform.position, buildingSize);
	}

	/// <summary>
	/// Settles any running scale tween at its target before enlarging by 1.1, so repeated pops do
	/// not compound, then tweens back over 0.2 s.
	/// </summary>
	private void PopupScale()
	{
		TweenScale runningTween = GetComponent<TweenScale>();
		if (runningTween != null)
		{
			base.transform.localScale = runningTween.to;
		}
		SetBuildingDirection(direction_);
		Vector3 localScale = base.gameObject.transform.localScale;
		base.gameObject.transform.localScale *= 1.1f;
		if (tween_effect)
		{
			TweenScale tweenScale = TweenScale.Begin(base.gameObject, 0.2f, localScale);
			tweenScale.method = UITweener.Method.EaseInOut;
		}
	}

	/// <summary>
	/// Completion visual for a first construction: drops from 200 units above with a bounce, then
	/// restores depth, arrow and facing, marks camp-ground and cemetery tiles again, plays the drop
	/// effect, pops the scale by 1.2, and 0.3 s later shows the capacity gain tooltips.
	/// </summary>
	private IEnumerator PopupConstructComplete_Visual()
	{
		UpdateCommonDepth();
		float fallTime = 0.2f;
		Vector3 pos = base.transform.localPosition;
		if (tween_effect)
		{
			TweenPosition tweenPosition = TweenPosition.Begin(base.gameObject, fallTime, pos);
			pos.y += 200f;
			tweenPosition.from = pos;
			tweenPosition.method = UITweener.Method.BounceOut;
		}
		yield return new WaitForSeconds(fallTime + 0.05f);
		UpdateDepth();
		if (isSelect)
		{
			AttachMoveArrow();
		}
		TweenScale old = GetComponent<TweenScale>();
		if (old != null)
		{
			base.transform.localScale = old.to;
		}
		SetBuildingDirection(direction_);
		// For these types the tile status is cleared without a status update and then written
		// again with the building id.
		if (Util.IsCampGround(building_.jvalue_) || Util.IsCemetery(building_.jvalue_))
		{
			Vector3 buildingTilePos = Util.GetBuildingTilePos(base.transform.position);
			Util.UpdateBuildingPosStatus(building_, buildingTilePos, 0, false);
			Util.UpdateBuildingPosStatus(building_, buildingTilePos, building_.jvalue_.id);
		}
		AttachDropFX();
		SFXTable.Play(SFXTable.ToSFX(building_.Type.jvalue_.drop_sfx));
		float scaleDuration = 0.2f;
		Vector3 orgScale = base.gameObject.transform.localScale;
		base.gameObject.transform.localScale *= 1.2f;
		if (tween_effect)
		{
			TweenScale tweenScale = TweenScale.Begin(base.gameObject, scaleDuration, orgScale);
			tweenScale.method = UITweener.Method.BounceIn;
		}
		Util.RefreshCommonTooltip();
		yield return new WaitForSeconds(0.3f);
		ShowSelectTooltip();
		Util.StartCoroutine(CO_ShowTooltipGather(true));
		OnUpdatePos(true);
	}

	/// <summary>
	/// Completion visual for an upgrade: drop effect and a 1.5 scale pop over 0.3 s, then after 0.4
	/// s the capacity gain tooltips for the new level.
	/// </summary>
	private IEnumerator PopupUpgradeComplete_Visual()
	{
		TweenScale old = GetComponent<TweenScale>();
		if (old != null)
		{
			base.transform.localScale = old.to;
		}
		AttachDropFX();
		SFXTable.Play(SFXTable.ToSFX(building_.Type.jvalue_.drop_sfx));
		Vector3 orgScale = base.gameObject.transform.localScale;
		base.gameObject.transform.localScale *= 1.5f;
		if (tween_effect)
		{
			TweenScale tweenScale = TweenScale.Begin(base.gameObject, 0.3f, orgScale);
			tweenScale.method = UITweener.Method.BounceIn;
		}
		Util.RefreshCommonTooltip();
		yield return new WaitForSeconds(0.4f);
		ShowSelectTooltip();
		Util.StartCoroutine(CO_ShowTooltipGather(false));
		yield return null;
	}

	/// <summary>
	/// Finishes whatever is currently running: upgrade first, then construction, then production.
	/// </summary>
	public void SendComplete()
	{
		if (isUpgradeProgress)
		{
			SendEndUpgrade(false);
		}
		else if (constructStat != null)
		{
			SendEndConstruction(false);
		}
		else if (buildStat_ != null)
		{
			SendEndProduction(false);
		}
	}

	private void StartRequest()
	{
		StartRequest("RequestDefault");
	}

	/// <summary>
	/// Marks the building busy and shows the wait tooltip with the given localization key. Callers
	/// must pair this with EndRequest in both the success and failure handlers.
	/// </summary>
	public void StartRequest(string localKey)
	{
		isRequested = true;
		if (tooltipWait_ == null)
		{
			tooltipWait_ = UI.TooltipHelper.BuildState.Alloc();
		}
		tooltipWait_.Show(this);
		tooltipWait_.Tooltip.SetLocalizeKey(localKey);
	}

	public void EndRequest()
	{
		isRequested = false;
		HideTooltipWait();
	}

	public void SendEndUpgrade(bool instant)
	{
		if (!isRequested)
		{
			StartRequest("RequestEndUpgrade");
			FinishUpgradeBuilding finishUpgradeBuilding = new FinishUpgradeBuilding(building_.jvalue_.id, instant);
			// The cash held before the request is stored on the request object.
			finishUpgradeBuilding.prevCash = Mode.abs_me.force.cash;
			FinishUpgradeBuilding snd = finishUpgradeBuilding;
			Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
			{
				FinishUpgradeBuilding sent = (FinishUpgradeBuilding)req;
				try
				{
					Net.update_force(sent.response.force);
					Net.update_reward(sent.response.reward, base.gameObject);
					Net.update_building(sent.response.building);
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
				}
				// constructComplete is set after the response is applied, so the next UpdateEvents
				// sees the new level and plays the upgrade visual.
				EndRequest();
				constructComplete = true;
				// The player's headquarter level and bomb building level follow these buildings'
				// new levels.
				if (isHeadquarter)
				{
					Mode.Player.HQLevel = building_.jvalue_.level;
				}
				else if (building_.Type.jvalue_.category == "bomb")
				{
					Mode.Player.BombBuildingLevel = building_.jvalue_.level;
				}
			}, delegate
			{
				EndRequest();
			}));
		}
	}

	/// <summary>
	/// Asks the server to finish construction, optionally instantly. A synchronous failure while
	/// building or sending the request is logged, reported, and shown in a confirm dialog with the
	/// exception text.
	/// </summary>
	public void SendEndConstruction(bool instant)
	{
		if (!isRequested)
		{
			StartRequest("RequestEndConstruct");
			try
			{
				FinishConstructBuilding finishConstructBuilding = new FinishConstructBuilding(building_.jvalue_.id, instant);
				finishConstructBuilding.prevCash = Mode.abs_me.force.cash;
				FinishConstructBuilding snd = finishConstructBuilding;
				Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
				{
					FinishConstructBuilding sent = (FinishConstructBuilding)req;
					try
					{
						// Focus on the next frame, and completion handling on the next
						// UpdateEvents pass.
						focusTime = 0.01f;
						constructComplete = true;
						Net.update_force(sent.response.force);
						Net.update_reward(sent.response.reward, base.gameObject);
						Net.update_building(sent.response.building);
						Util.AddBuildingComponent(base.gameObject, sent.response.building);
					}
					catch (Exception ex)
					{
						if (DebugHelper.enableLog)
						{
							Debug.LogWarning(ex);
						}
					}
					EndRequest();
				}, delegate
				{
					EndRequest();
				}));
			}
			catch (Exception ex)
			{
				DebugHelper.SetForceSendDump();
				if (DebugHelper.enableDump)
				{
					DebugHelper.AppendDump(ex.ToString());
				}
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
				EndRequest();
				BaseExternalAPICaller.CallFlurryError("BUILDINGCONTROL", ex.ToString(), "EXCEPTION");
				Helper.View.Modal.ShowSimpleConfirm(ex.ToString());
			}
		}
	}

	/// <summary>
	/// Starts local production timing. Example: build_time 60 with current_time 20 ends 40 seconds
	/// of real time from now. If the item id is not one of the type's build types, only inProgress_
	/// is set.
	/// </summary>
	public void StartProduction(JsonBuildingItem _jci)
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("------ " + _jci.id + " : " + _jci.kind);
		}
		buildStat_.inProgress_ = true;
		buildStat_.prodType_ = building_.Type.GetBuildType(_jci.id);
		if (buildStat_.prodType_ != null)
		{
			if (DebugHelper.enableLog)
			{
				Debug.Log("------ " + buildStat_.prodType_.name_);
			}
			buildStat_.startTime_ = Time.realtimeSinceStartup;
			buildStat_.endTime_ = Time.realtimeSinceStartup + (_jci.build_time - _jci.current_time);
		}
	}

	/// <summary>
	/// Refuses to finish a unit when leadership is full. Otherwise it requests completion; a unit
	/// gets a reserved random empty camp spot when one exists, and a request without position is
	/// sent if not.
	/// </summary>
	public void SendEndProduction(bool instant)
	{
		if (isRequested)
		{
			return;
		}
		JsonBuildingType jsonBuildingType = Mode.meta.buildingTypes[building_.jvalue_.building_type];
		if ("research" != jsonBuildingType.category && buildStat.inProgress_)
		{
			BuildType prodType_ = buildStat.prodType_;
			// Research is skipped for the leadership check, since it produces no unit.
			if (prodType_ != null && prodType_.kind_ == "UnitType" && !Util.IsEnableAddLeadership(prodType_.UnitType.jvalue_))
			{
				SFXTable.Play(SFX.TOO_BAD_2);
				Helper.View.Modal.ShowSimpleAsk("text_dont_have_enough_leadership_max", UI.TooltipUtil.GetCostIcon(CostValue.Leadership), "leadership", delegate
				{
				}, delegate
				{
				});
				return;
			}
		}
		if (isResearch)
		{
			StartRequest("RequestEndResearch");
		}
		else
		{
			StartRequest("RequestEndProduction");
		}
		JsonBuildingItem curItem = building_.jvalue_.current_item;
		bool isUnit = curItem.kind == "UnitType";
		FinishBuildItem finishBuildItem = null;
		if (isUnit && Mode.meta.unitTypes.TryGetValue(curItem.id, out var unitType))
		{
			int unitSize = Util.GetUnitSize(unitType);
			// Reserving the spot before the request keeps other arrivals from taking it while the
			// response is pending.
			if (WarcloudApp.BC.camp.GetRandomEmptyPos(unitSize, out var pos))
			{
				WarcloudApp.BC.camp.ReserveUnit("*", (int)pos.x, (int)pos.y, unitSize);
				pos = Util.GetJsonBuildingPos(pos, unitSize);
				finishBuildItem = new FinishBuildItem(building_.jvalue_.id, instant, (int)pos.x, (int)pos.y, "L");
			}
		}
		if (finishBuildItem == null)
		{
			finishBuildItem = new FinishBuildItem(building_.jvalue_.id, instant);
		}
		finishBuildItem.prevCash = Mode.abs_me.force.cash;
		Util.RPC_Send(finishBuildItem, new RPCHandlers(delegate(object req, RPCClient client)
		{
			FinishBuildItem sent = (FinishBuildItem)req;
			// Must run before inProgress_ is cleared below, because it reads the progress
			// tooltip's sprite only while production is still marked in progress.
			ShowCompleteTooltipGather();
			buildStat_.inProgress_ = false;
			try
			{
				Net.update_builditem(sent.response.building, Building.STATE.BUILD_FINISH);
				Net.update_force(sent.response.force);
				Net.update_reward(sent.response.reward, base.gameObject);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			HideTooltipProgress();
			HideTooltipComplete();
			try
			{
				ObjectTag.BroadcastMessage(ObjectType.Dialog, "commonTooltip", "Refresh");
				if (instant)
				{
					Dictionary<string, string> eventParams = new Dictionary<string, string>();
					eventParams["builditem"] = curItem.id;
					eventParams["cash"] = (sent.prevCash - sent.response.force.cash).ToString();
					BaseExternalAPICaller.CallFlurryEvent("InstantBuildItem", eventParams, false);
				}
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			EndRequest();
			// Units get a tutorial event two seconds later and no camera focus. Other items focus
			// the camera on the next frame.
			if (isUnit)
			{
				focusTime = 0f;
				Util.StartCoroutine(CO_TutorialEventProductDone());
			}
			else
			{
				focusTime = 0.01f;
			}
		}, delegate
		{
			EndRequest();
		}));
	}

	private IEnumerator CO_TutorialEventProductDone()
	{
		yield return new WaitForSeconds(2f);
		if (isBarrack)
		{
			try
			{
				Tutorial.SendEvent(Tutorial.Event.BarrackProductCompleteDone, base.gameObject);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogError(ex);
				}
			}
		}
	}

	/// <summary>
	/// Shows the capacity gains of the current level in turn. Example: supply_max 500 at level 3
	/// after 400 at level 2 shows "+100"; at level 1 the full value is shown. A first construction
	/// takes the leadership gain from construct_reward instead.
	/// </summary>
	private IEnumerator CO_ShowTooltipGather(bool forConstruct)
	{
		JsonBuilding jb = building_.jvalue_;
		JsonBuildingType jbt = building_.Type.jvalue_;
		JsonRewardType jrt = Util.GetBuildingReward(jbt, jb.level);
		JsonRewardType jrtPrev = Util.GetBuildingReward(jbt, jb.level - 1);
		int supply_max = (jrt != null) ? jrt.supply_max : 0;
		int fuel_max = (jrt != null) ? jrt.fuel_max : 0;
		int leadership_max = (jrt != null) ? jrt.leadership_max : 0;
		if (forConstruct)
		{
			leadership_max = ((jbt.construct_reward != null) ? jbt.construct_reward.leadership_max : 0);
		}
		// Each shown tooltip waits until the previous one has finished before the next appears.
		float delay = _tooltip_gather.StartWaitingTime + 0.3f;
		if (supply_max > 0)
		{
			int upValue = (jb.level > 1 && jrtPrev != null) ? (supply_max - jrtPrev.supply_max) : supply_max;
			if (upValue > 0)
			{
				ShowGatherTooltip(CostValue.SupplyMax, "+" + upValue);
				yield return new WaitForSeconds(delay);
			}
		}
		if (fuel_max > 0)
		{
			int upValue = (jb.level > 1 && jrtPrev != null) ? (fuel_max - jrtPrev.fuel_max) : fuel_max;
			if (upValue > 0)
			{
				ShowGatherTooltip(CostValue.FuelMax, "+" + upValue);
				yield return new WaitForSeconds(delay);
			}
		}
		if (leadership_max > 0)
		{
			int upValue = (jb.level > 1 && jrtPrev != null) ? (leadership_max - jrtPrev.leadership_max) : leadership_max;
			if (upValue > 0)
			{
				ShowGatherTooltip(CostValue.LeadershipMax, "+" + upValue);
				yield return new WaitForSeconds(delay);
			}
		}
	}

	private void ShowGatherTooltip(CostValue _costValue, string _costText)
	{
		try
		{
			GameObject tooltipObject = WarcloudApp.Main.Script.Create_tooltip_build_gather(WarcloudApp.Main.Object);
			_tooltip_gather gatherTooltip = tooltipObject.GetComponent<_tooltip_gather>();
			gatherTooltip.ShowGather(UI.TooltipUtil.GetCostIcon(_costValue), _costText);
			gatherTooltip.Parent = base.gameObject;
			gatherTooltip.AdjustPositionSpriteTop(WarcloudApp.BC.Cameras.mainCamera);
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(ex);
			}
		}
	}

	/// <summary>
	/// Pops a floating tooltip with the finished item's icon and name. It uses the complete tooltip
	/// if present, otherwise the progress tooltip while production is marked running. With neither,
	/// it shows nothing.
	/// </summary>
	private void ShowCompleteTooltipGather()
	{
		UI.MixedSprite mixedSprite = null;
		string itemName = string.Empty;
		if (tooltipComplete_ != null)
		{
			_tooltip_build_complete tooltip = tooltipComplete_.Tooltip;
			mixedSprite = tooltip.Sprite;
			itemName = tooltip.itemName;
		}
		else if (tooltipProgress_ != null && buildStat_.inProgress_)
		{
			_tooltip_build_progress tooltip = tooltipProgress_.Tooltip;
			mixedSprite = tooltip.Sprite_Icon;
			BuildType prodType_ = buildStat.prodType_;
			if (prodType_ != null)
			{
				itemName = prodType_.name;
			}
		}
		if (mixedSprite != null)
		{
			GameObject tooltipObject = WarcloudApp.Main.Script.Create_tooltip_build_gather(WarcloudApp.Main.Object);
			_tooltip_gather gatherTooltip = tooltipObject.GetComponent<_tooltip_gather>();
			gatherTooltip.ShowGather(mixedSprite, itemName);
			gatherTooltip.Parent = base.gameObject;
			gatherTooltip.AdjustPositionSpriteTop(WarcloudApp.BC.Cameras.mainCamera);
		}
	}

	/// <summary>
	/// On a neighbour's base, the tooltip is hidden when no help is needed or help was already
	/// given. Otherwise it reuses the active tooltip tagged for this building or creates one, then
	/// hides it for a lost defense on an open cemetery tile.
	/// </summary>
	public void ShowInvadeTooltip(JsonInvasion ji)
	{
		if (Mode.AtNeighbor && (!Util.IsNeedNeighborHelp(ji) || Support.AlreadySupported(ji)))
		{
			HideTooltipInvade();
			return;
		}
		string key = "tooltip_invader#" + building_.jvalue_.id;
		GameObject tooltipObject = null;
		tooltip_invade invadeTooltip = null;
		if (ObjectTag.IsActive(ObjectType.Button, key))
		{
			ObjectTag objectTag = ObjectTag.Find(ObjectType.Button, key);
			if (objectTag != null)
			{
				tooltipObject = objectTag.gameObject;
			}
		}
		else
		{
			tooltipObject = WarcloudApp.Main.Script.Create_tooltip_invade(WarcloudApp.Main.ToolTipObject);
		}
		if (tooltipObject != null)
		{
			invadeTooltip = tooltipObject.GetComponent<tooltip_invade>();
			invadeTooltip.SetActive(true);
			invadeTooltip.SetAttacker(ji);
			invadeTooltip.Parent = base.gameObject;
			invadeTooltip.AdjustPositionSpriteTopEx(WarcloudApp.BC.Cameras.mainCamera, 45f);
			ObjectTag.Tagging(tooltipObject, ObjectType.Button, key);
			mInvadeTooltip = tooltipObject;
			if (ContentsConfig.hidePVPLoseTooltip && ji.isDefense && ji.status == "lose")
			{
				Vector2 buildingBaseTilePos = Util.GetBuildingBaseTilePos(building_);
				if (WarcloudApp.BC.cemetery.isOpen((int)buildingBaseTilePos.x, (int)buildingBaseTilePos.y))
				{
					invadeTooltip.SetActive(false);
				}
			}
		}
	}

	public void EndProduction()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("---- EndProduction");
		}
		HideTooltipProgress();
	}

	public void InstantProduction()
	{
		buildStat_.endTime_ = Time.realtimeSinceStartup;
	}

	public void CancelProduction()
	{
		buildStat_.inProgress_ = false;
		if (DebugHelper.enableLog)
		{
			Debug.Log("---- CancelProduction");
		}
		HideTooltipProgress();
	}

	/// <summary>
	/// Returns false for level 0 or without a regen entry. Example: amount 200 at 37.5% gives
	/// curAmount 75; 75×100/200 = 37.5 ≥ 30 sets showSimple; cooltime 3600 gives remainSec 2250.
	/// </summary>
	public bool GetCollectResourceAmount(out ResourceGatherInfo info)
	{
		info = null;
		if (building_.jvalue_.building_type != _cached_building_type_key || _cached_building_type == null)
		{
			if (Mode.meta.buildingTypes.TryGetValue(building_.jvalue_.building_type, out _cached_building_type))
			{
				_cached_building_type_key = building_.jvalue_.building_type;
			}
		}
		if (building_.jvalue_.level > 0 && _cached_building_type != null)
		{
			JsonRegenType jsonRegenType = _cached_building_type.get_regen(building_.jvalue_.level);
			if (jsonRegenType != null)
			{
				float percentNew = buildStat.GetPercentNew();
				info = new ResourceGatherInfo();
				info.totalAmount = jsonRegenType.amount;
				info.curAmount = (int)(percentNew * info.totalAmount / 100f);
				// A defense-category regen can only be collected when full. Other regens can be
				// collected from the first whole unit.
				if (jsonRegenType.category == "defense")
				{
					info.canGather = info.curAmount >= info.totalAmount;
				}
				else
				{
					info.canGather = info.curAmount >= 1;
				}
				info.showSimple = info.curAmount * 100f / info.totalAmount >= resourceTooltipRatio;
				info.remainSec = (int)(jsonRegenType.cooltime * (100f - percentNew) / 100f);
				float? buildItemCompleteTime = building_.jvalue_.BuildItemCompleteTime;
				if (buildItemCompleteTime.HasValue && Time.realtimeSinceStartup < building_.jvalue_.BuildItemCompleteTime.Value)
				{
					float remainTime = building_.jvalue_.BuildItemCompleteTime.Value - Time.realtimeSinceStartup;
					float buildTime = building_.jvalue_.current_item.build_time;
					float elapsed = buildTime - remainTime;
					// Example: build_time 100 with amount 10 gives 10 s per unit. With 33 s
					// remaining, elapsed is 67, the last tick was at 60 and the next at 70, so
					// remainSecForOne is 3 + 1 = 4.
					float secPerUnit = buildTime / info.totalAmount;
					float unitsDone = elapsed / secPerUnit;
					float lastTickTime = (int)unitsDone * secPerUnit;
					float nextTickTime = lastTickTime + secPerUnit;
					float untilNextTick = nextTickTime - elapsed;
					info.remainSecForOne = (int)(untilNextTick + 1f);
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Only resource generators with a readable regen entry and a collectable amount qualify.
	/// </summary>
	public bool CanGatherResource()
	{
		if (isResourceGenerator && GetCollectResourceAmount(out var info) && info.canGather)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Among PVP-tagged objects that have a building control and a defense invasion with status
	/// "win", picks the one nearest to this building by GetDist. It returns null with an empty id
	/// when none exist.
	/// </summary>
	private ObjectTag FindInvasionFlagToClear(out string outInvasionID)
	{
		float nearestDist = 0f;
		ObjectTag objectTag = null;
		string invasionID = string.Empty;
		foreach (KeyValuePair<string, ObjectTag> tagType in ObjectTag.GetTagTypeList(ObjectType.PVP))
		{
			ObjectTag flagTag = tagType.Value;
			string tagName = flagTag.tagName;
			JsonInvasion invasion;
			if (Mode.abs_me.invasions.TryGetValue(tagName, out invasion) && invasion.isDefense && invasion.status == "win")
			{
				GameObject flagObject = flagTag.gameObject;
				BuildingControl buildingControl = Util.GetBuildingControl(flagObject);
				if (buildingControl != null)
				{
					Vector3 buildingTilePos = Util.GetBuildingTilePos(flagObject.transform.position);
					float dist = GetDist((int)buildingTilePos.x, (int)buildingTilePos.y);
					if (objectTag == null || dist < nearestDist)
					{
						nearestDist = dist;
						objectTag = flagTag;
						invasionID = invasion.id;
					}
				}
			}
		}
		outInvasionID = invasionID;
		return objectTag;
	}

	/// <summary>
	/// Lists living units that are not in combat and below max hp, keeps infantry for a hospital
	/// and every other category for repair, and sorts them nearest first.
	/// </summary>
	private List<UnitHealData> GetUnitsToHeal(int totalAmount)
	{
		List<UnitHealData> units = new List<UnitHealData>();
		foreach (KeyValuePair<string, ObjectTag> tagType in ObjectTag.GetTagTypeList(ObjectType.Unit))
		{
			ObjectTag unitTag = tagType.Value;
			GameObject unitObject = unitTag.gameObject;
			UnitControl unitControl = Util.GetUnitControl(unitObject);
			if (unitControl == null)
			{
				continue;
			}
			JsonUnit ju_ = unitControl.unit.ju_;
			if (string.IsNullOrEmpty(ju_.combat) && ju_.hp > 0 && ju_.hp < ju_.hp_max && Mode.meta.unitTypes.TryGetValue(ju_.unit_type, out var unitType) && ((unitType.category == "infantry" && isHospital) || (unitType.category != "infantry" && isRepair)))
			{
				UnitHealData unitHealData = new UnitHealData();
				unitHealData.ot = unitTag;
				unitHealData.uc = unitControl;
				unitHealData.dist = GetDist((int)ju_.x, (int)ju_.y);
				unitHealData.hp = ju_.hp;
				unitHealData.isInfantry = unitType.category == "infantry";
				units.Add(unitHealData);
			}
		}
		units.Sort(UnitHealData.Compare);
		return units;
	}

	/// <summary>
	/// Example: a size-2 building at (10, 10) covers tiles 10–11 on each axis. For target (14, 9),
	/// the nearest cell is (11, 10), giving max(3, 1) = 3.
	/// </summary>
	public int GetDist(int tx, int ty)
	{
		int x = building_.jvalue_.x;
		int y = building_.jvalue_.y;
		int size = buildingSize;
		int minDist = -1;
		for (int i = 0; i < size; i++)
		{
			for (int j = 0; j < size; j++)
			{
				int a = x + i;
				int b = y + j;
				// The distance uses the larger of the two axis gaps, measured to the nearest
				// footprint cell. It returns -1 only when the size is 0.
				int cellDist = Mathf.Max(Mathf.Abs(a - tx), Mathf.Abs(b - ty));
				if (minDist < 0 || cellDist < minDist)
				{
					minDist = cellDist;
				}
			}
		}
		return minDist;
	}

	/// <summary>
	/// Clears the shared pending flags, for example after a scene reset has dropped a coroutine
	/// that held one.
	/// </summary>
	public static void ResetStatic()
	{
		healPending = false;
		clearInvasionPending = false;
	}

	/// <summary>
	/// Orders by amount only when both entries hold the same resource. Pairs of different resources
	/// compare as 0, so their relative order after sorting is not fixed.
	/// </summary>
	public static int CompareBulkGatherInfo(BulkGatherInfo a, BulkGatherInfo b)
	{
		if (a.coin > 0 && b.coin > 0)
		{
			if (a.coin < b.coin)
			{
				return -1;
			}
			if (a.coin > b.coin)
			{
				return 1;
			}
			return 0;
		}
		if (a.supply > 0 && b.supply > 0)
		{
			if (a.supply < b.supply)
			{
				return -1;
			}
			if (a.supply > b.supply)
			{
				return 1;
			}
			return 0;
		}
		if (a.fuel > 0 && b.fuel > 0)
		{
			if (a.fuel < b.fuel)
			{
				return -1;
			}
			if (a.fuel > b.fuel)
			{
				return 1;
			}
			return 0;
		}
		return 0;
	}

	/// <summary>
	/// Collects every building of the four resource categories that can be collected and is either
	/// above the simple-tooltip ratio or selected. It returns all of them through gatherInfos and
	/// the ids of those that fit under the current caps.
	/// </summary>
	private static List<int> GetPureResourceBuildings(out List<BulkGatherInfo> gatherInfos)
	{
		gatherInfos = new List<BulkGatherInfo>();
		foreach (JsonBuilding jb in Mode.me.buildings.Values)
		{
			if (!Mode.meta.buildingTypes.TryGetValue(jb.building_type, out var jbt) || !IsPureResourceCategory(jbt.category))
			{
				continue;
			}
			GameObject buildingObject = TagUtil.FindBuilding(jb.id);
			if (buildingObject == null)
			{
				continue;
			}
			BuildingControl buildingControl = Util.GetBuildingControl(buildingObject);
			// Buildings with a pending request are left out, so they are not collected twice.
			if (buildingControl != null && !buildingControl.isRequested && buildingControl.GetCollectResourceAmount(out var info) && info.canGather && (info.showSimple || buildingControl.isSelect))
			{
				gatherInfos.Add(new BulkGatherInfo(jb, jbt.category, info.curAmount));
			}
		}
		JsonForce jsonForce = Mode.abs_me.force;
		int coinStock = jsonForce.coin;
		int supplyStock = jsonForce.supply;
		int fuelStock = jsonForce.fuel;
		int coinMax = Util_ServerValue.GetCoinMax();
		int supplyMax = jsonForce.supply_max;
		int fuelMax = jsonForce.fuel_max;
		List<int> gatherBuildings = new List<int>();
		gatherInfos.Sort(CompareBulkGatherInfo);
		// Smaller amounts go first, and a building is picked only if its amount fits under the
		// cap together with the amounts already picked.
		foreach (BulkGatherInfo gatherInfo in gatherInfos)
		{
			// Example: coin 900 of max 1000 with amounts 50, 60, 80 takes 50 (stock 950). 60 would
			// reach 1010 and 80 would reach 1030, so both are skipped.
			if (gatherInfo.coin > 0 && coinStock + gatherInfo.coin <= coinMax)
			{
				gatherBuildings.Add(gatherInfo.jb.id);
				coinStock += gatherInfo.coin;
			}
			else if (gatherInfo.supply > 0 && supplyStock + gatherInfo.supply <= supplyMax)
			{
				gatherBuildings.Add(gatherInfo.jb.id);
				supplyStock += gatherInfo.supply;
			}
			else if (gatherInfo.fuel > 0 && fuelStock + gatherInfo.fuel <= fuelMax)
			{
				gatherBuildings.Add(gatherInfo.jb.id);
				fuelStock += gatherInfo.fuel;
			}
		}
		return gatherBuildings;
	}

	/// <summary>
	/// For the four resource categories with bulk collection enabled, more than one fitting
	/// building opens a dialog: one choice collects only this building, the other collects all of
	/// the listed ones. Otherwise this building is collected directly.
	/// </summary>
	public void Request_Collect()
	{
		bool showBulkDialog = false;
		if (ContentsConfig.enableBulkCollectResource && isPureResourceGenerator)
		{
			List<BulkGatherInfo> gatherInfos;
			List<int> gatherBuildings = GetPureResourceBuildings(out gatherInfos);
			showBulkDialog = (gatherBuildings != null && gatherBuildings.Count > 1);
			if (showBulkDialog)
			{
				Helper.View.Modal.ShowBulkCollectResource(gatherInfos, delegate
				{
					StartCoroutine(CO_Request_Collect());
				}, delegate
				{
					StartCoroutine(CO_Request_MultiCollect(gatherBuildings));
				});
			}
		}
		if (!showBulkDialog)
		{
			StartCoroutine(CO_Request_Collect());
		}
	}

	/// <summary>
	/// Shows the wait tooltip on each listed building that is not already busy. EndBulkRequest
	/// clears all of them regardless.
	/// </summary>
	private static void StartBulkRequest(List<int> gatherBuildings, string requestKey)
	{
		foreach (int gatherBuilding in gatherBuildings)
		{
			GameObject buildingObject = TagUtil.FindBuilding(gatherBuilding);
			if (buildingObject != null)
			{
				BuildingControl buildingControl = Util.GetBuildingControl(buildingObject);
				if (buildingControl != null && !buildingControl.isRequested)
				{
					buildingControl.StartRequest(requestKey);
				}
			}
		}
	}

	private static void EndBulkRequest(List<int> gatherBuildings)
	{
		foreach (int gatherBuilding in gatherBuildings)
		{
			GameObject buildingObject = TagUtil.FindBuilding(gatherBuilding);
			if (buildingObject != null)
			{
				BuildingControl buildingControl = Util.GetBuildingControl(buildingObject);
				if (buildingControl != null)
				{
					buildingControl.EndRequest();
				}
			}
		}
	}

	/// <summary>
	/// Closes the bulk dialog, marks the buildings busy, and sends one bulk request. The response's
	/// rewards are matched to its buildings by position in the array.
	/// </summary>
	private IEnumerator CO_Request_MultiCollect(List<int> gatherBuildings)
	{
		ObjectTag.SendMessage(ObjectType.Dialog, "bulk_collect", "CloseDialog");
		StartBulkRequest(gatherBuildings, "RequestCollect");
		BulkCollectBuilding bulkCollectBuilding = new BulkCollectBuilding(gatherBuildings.ToArray());
		Util.RPC_Send(bulkCollectBuilding, new RPCHandlers(delegate(object req, RPCClient client)
		{
			BulkCollectBuilding sent = (BulkCollectBuilding)req;
			int rewardIndex = 0;
			foreach (JsonBuilding building in sent.response.buildings)
			{
				try
				{
					Net.update_force(sent.response.force);
					GameObject buildingObject = TagUtil.FindBuilding(building.id);
					if (buildingObject != null)
					{
						Net.update_reward(sent.response.rewards[rewardIndex], buildingObject);
						BuildingControl buildingControl = Util.GetBuildingControl(buildingObject);
						if (buildingControl != null)
						{
							buildingControl.CollectResourceComplete();
						}
					}
					Net.update_building(building);
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
				}
				rewardIndex++;
			}
			EndBulkRequest(gatherBuildings);
		}, delegate
		{
			EndBulkRequest(gatherBuildings);
		}));
		yield return null;
	}

	/// <summary>
	/// Single collect. It exits if busy or nothing can be collected. Heal and tower collects wait
	/// for the shared pending flag, then pick the units to heal or the flag to clear. Every exit
	/// after the flag is taken releases it again.
	/// </summary>
	private IEnumerator CO_Request_Collect()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("---- Request_Collect");
		}
		if (isRequested)
		{
			yield break;
		}
		ObjectTag.SendMessage(ObjectType.Dialog, "bulk_collect", "CloseDialog");
		bool isHeal = isHealResourceGenerator;
		ResourceGatherInfo gatherInfo;
		if (GetCollectResourceAmount(out gatherInfo))
		{
			if (!gatherInfo.canGather)
			{
				if (DebugHelper.enableLog)
				{
					Debug.Log("Cannot Gather!");
				}
				yield break;
			}
		}
		else
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning("GetCollectResourceAmount Error");
			}
			yield break;
		}
		if (isHeal)
		{
			while (healPending)
			{
				yield return null;
			}
			healPending = true;
		}
		else if (isTower)
		{
			while (clearInvasionPending)
			{
				yield return null;
			}
			clearInvasionPending = true;
		}
		CollectBuilding snd = null;
		Dictionary<int, int> prevUnitHPs = null;
		List<int> damagedUnitIDs = null;
		GameObject invasionFlag = null;
		string invasionID = null;
		if (isHeal)
		{
			// Heals at most as many units as the building's level, nearest first: level 3 heals
			// the three closest damaged units.
			int maxHealUnit = building_.jvalue_.level;
			int count = 0;
			damagedUnitIDs = new List<int>();
			prevUnitHPs = new Dictionary<int, int>();
			foreach (UnitHealData ud in GetUnitsToHeal(gatherInfo.totalAmount))
			{
				count++;
				if (count > maxHealUnit)
				{
					break;
				}
				int amount = 1;
				Util.AddUnitHealPanel(base.gameObject, ud.ot, amount, ud.isInfantry);
				int id = ud.uc.unit.ju_.id;
				damagedUnitIDs.Add(id);
				prevUnitHPs.Add(id, ud.hp);
			}
			// No matching unit: a message is shown and the pending flag released, so other heal
			// buildings are not blocked.
			if (damagedUnitIDs.Count == 0)
			{
				SFXTable.Play(SFX.TOO_BAD_2);
				if (isHospital)
				{
					Helper.View.Modal.ShowSimpleConfirm("text_not_exist_infantry_to_heal");
				}
				else if (isRepair)
				{
					Helper.View.Modal.ShowSimpleConfirm("text_not_exist_mech_to_heal");
				}
				healPending = false;
				yield break;
			}
			snd = new CollectBuilding(building_.jvalue_.id, damagedUnitIDs.ToArray());
		}
		else if (isTower)
		{
			ObjectTag ot = FindInvasionFlagToClear(out invasionID);
			if (ot != null)
			{
				invasionFlag = ot.gameObject;
				int amount = 1;
				// The fire effect on the cleared flag runs from the panel's callback, and the
				// invasion state is updated from local data.
				Util.AddDefenseClearPanel(base.gameObject, ot, amount, delegate
				{
					try
					{
						BuildingControl buildingControl = Util.GetBuildingControl(invasionFlag);
						if (buildingControl != null)
						{
							float showTime = 5f;
							buildingControl.AttachFireFX(showTime);
							JsonInvasion invasion;
							if (Mode.abs_me.invasions.TryGetValue(invasionID, out invasion))
							{
								Support.__UpdateInvasion(invasion);
							}
						}
					}
					catch (Exception ex)
					{
						if (DebugHelper.enableLog)
						{
							Debug.LogWarning(ex);
						}
					}
				});
				snd = new CollectBuilding(building_.jvalue_.id, invasionID);
			}
			else
			{
				Helper.View.Modal.ShowSimpleConfirm("text_not_exist_invasion_to_clear");
				clearInvasionPending = false;
				yield break;
			}
		}
		else
		{
			snd = new CollectBuilding(building_.jvalue_.id);
		}
		if (snd == null)
		{
			yield break;
		}
		// Busy starts only once the request is built, so the early exits above leave isRequested
		// untouched.
		StartRequest("RequestCollect");
		Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
		{
			CollectBuilding collectBuilding = (CollectBuilding)req;
			if (isHeal)
			{
				healPending = false;
			}
			else if (isTower)
			{
				if (invasionFlag != null)
				{
					BuildingControl buildingControl = Util.GetBuildingControl(invasionFlag);
					if (buildingControl != null)
					{
						string key = "tooltip_invader#" + buildingControl.building_.jvalue_.id;
						if (ObjectTag.IsActive(ObjectType.Button, key))
						{
							ObjectTag objectTag = ObjectTag.Find(ObjectType.Button, key);
							if (objectTag != null)
							{
								Mode.abs_me.invasions.TryGetValue(invasionID, out var invasion);
								tooltip_invade invadeTooltip = objectTag.gameObject.GetComponent<tooltip_invade>();
								if (invasion != null && invadeTooltip != null)
								{
									invadeTooltip.SetAttacker(invasion);
								}
							}
						}
					}
				}
				clearInvasionPending = false;
				// Asks the camera group to update invasions after 0.3 s.
				WarcloudApp.Cam.groupObject.SendMessage("DO_UpdateInvasions", 0.3f, SendMessageOptions.DontRequireReceiver);
			}
			try
			{
				if (tooltipRefinery_ != null && tooltipRefinery_.Tooltip != null && isHeal && damagedUnitIDs != null && damagedUnitIDs.Count > 0 && prevUnitHPs != null)
				{
					tooltipRefinery_.Tooltip.ShowUnitHeal(damagedUnitIDs, prevUnitHPs);
				}
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			try
			{
				Net.update_force(collectBuilding.response.force);
				Net.update_reward(collectBuilding.response.reward, base.gameObject);
				Net.update_building(collectBuilding.response.building);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			CollectResourceComplete();
			EndRequest();
		}, delegate
		{
			if (isHeal)
			{
				healPending = false;
			}
			else if (isTower)
			{
				clearInvasionPending = false;
			}
			EndRequest();
		}));
	}

	/// <summary>
	/// Forces the refinery tooltip to recompute and refreshes the common tooltip after a collect.
	/// </summary>
	public void CollectResourceComplete()
	{
		try
		{
			if (tooltipRefinery_ != null && tooltipRefinery_.Tooltip != null)
			{
				tooltipRefinery_.Tooltip.SetForceUpdate();
			}
			ObjectTag.BroadcastMessage(ObjectType.Dialog, "commonTooltip", "Refresh");
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(ex);
			}
		}
	}

	/// <summary>
	/// The BuildStatus rides on the request as _target, so the handler clears progress on that same
	/// status object.
	/// </summary>
	public void Request_CancelProduct()
	{
		CancelBuildItem cancelBuildItem = new CancelBuildItem(building_.jvalue_.id);
		cancelBuildItem._target = buildStat;
		CancelBuildItem snd = cancelBuildItem;
		Delegate.MyOKHandler complete = delegate(object req, RPCClient client)
		{
			CancelBuildItem sent = (CancelBuildItem)req;
			Net.update_force(sent.response.force);
			Net.update_reward(sent.response.reward, base.gameObject);
			Net.update_building(sent.response.building);
			Net.update_builditem(sent.response.building, Building.STATE.BUILD_CANCEL);
			BuildStatus buildStatus = (BuildStatus)sent._target;
			buildStatus.inProgress_ = false;
			HideTooltipComplete();
			SFXTable.Play(SFX.TOO_BAD_2);
			Util.RefreshCommonTooltip();
		};
		Util.RPC_Send(snd, new RPCHandlers(complete, delegate
		{
		}));
	}

	/// <summary>
	/// Sends the new position and facing. The new tiles are marked before the response. On success
	/// they are marked again with a neighbour refresh; on failure they are cleared and the move
	/// rolled back.
	/// </summary>
	public void Request_MoveBuilding()
	{
		if (building_ == null || building_.jvalue_ == null || building_.jvalue_.id == 0)
		{
			return;
		}
		string name = base.gameObject.name;
		Vector2 jsonBuildingPos = Util.GetJsonBuildingPos(this, name);
		int x = (int)jsonBuildingPos.x;
		int y = (int)jsonBuildingPos.y;
		MoveObjectData mod = new MoveObjectData(building_, base.gameObject);
		StartRequest("RequestMove");
		Vector3 buildingTilePos = Util.GetBuildingTilePos(building_.gameObject.transform.position);
		// update_status is false here, so this only reserves the destination while the request is
		// pending.
		Util.UpdateBuildingPosStatus(building_, buildingTilePos, building_.jvalue_.id, update_status: false);
		MoveBuilding snd = new MoveBuilding(building_.jvalue_.id, x, y, direction_);
		Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
		{
			MoveBuilding moveBuilding = (MoveBuilding)req;
			try
			{
				mod.building_.Update(moveBuilding.response.target);
				Net.update_reward(moveBuilding.response.reward, base.gameObject);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			try
			{
				Util.UpdateBuildingPosStatus(building_, buildingTilePos, 0);
				Util.UpdateBuildingPosStatus(building_, buildingTilePos, building_.jvalue_.id);
				OnUpdatePos(true);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			EndRequest();
		}, delegate
		{
			Util.UpdateBuildingPosStatus(building_, buildingTilePos, 0);
			try
			{
				CancelMove(true);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			try
			{
				EndRequest();
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
		}));
	}

	/// <summary>
	/// Map-editor move: the new position and facing are written straight into the building data,
	/// then the tiles are marked and neighbours refreshed.
	/// </summary>
	public void Editor_MoveBuilding()
	{
		string name = base.gameObject.name;
		Vector2 jsonBuildingPos = Util.GetJsonBuildingPos(this, name);
		int x = (int)jsonBuildingPos.x;
		int y = (int)jsonBuildingPos.y;
		MoveObjectData moveObjectData = new MoveObjectData(building_, base.gameObject);
		JsonBuilding jvalue_ = building_.jvalue_;
		jvalue_.x = x;
		jvalue_.y = y;
		jvalue_.direction = direction_;
		moveObjectData.building_.Update(jvalue_);
		Vector3 buildingTilePos = Util.GetBuildingTilePos(building_.gameObject.transform.position);
		Util.UpdateBuildingPosStatus(building_, buildingTilePos, building_.jvalue_.id);
		OnUpdatePos(true);
	}

	/// <summary>
	/// Sends the new building to the server. The footprint is marked with a temporary nonzero id
	/// until the response arrives. On success, the object becomes a registered building under
	/// construction, or a finished decoration. On failure, the object is destroyed and the tiles
	/// cleared.
	/// </summary>
	public void Request_ConstructBuilding()
	{
		if (isRequested)
		{
			return;
		}
		bool isDecoration = "decoration" == building_.Type.category_;
		if (!isDecoration)
		{
			// Shows the first construction sprite at common depth while waiting. Decorations keep
			// their own sprite.
			UpdateConstructStep(-1);
		}
		string name = base.gameObject.name;
		Vector3 jsonBuildingPos = Util.GetJsonBuildingPos(this, buildingSize);
		int x = (int)jsonBuildingPos.x;
		int y = (int)jsonBuildingPos.y;
		Vector3 curBuildingTilePos = Util.GetBuildingTilePos(base.transform.position);
		Util.UpdateBuildingPosStatus(building_, curBuildingTilePos, -12345, update_status: false);
		if (direction_ == null)
		{
			direction_ = Util.GetDefaultDirection(building_, false);
		}
		int ex_cash = ExchangePurchase.CalCash(building_.Type.BuildReqs);
		StartConstructBuilding startConstructBuilding = new StartConstructBuilding(name, x, y, direction_, ex_cash);
		startConstructBuilding._target = building_.gameObject;
		StartRequest("RequestConstruct");
		Util.RPC_Send(startConstructBuilding, new RPCHandlers(delegate(object req, RPCClient client)
		{
			StartConstructBuilding sent = (StartConstructBuilding)req;
			if (Mode.AtHome)
			{
				try
				{
					Net.update_force(sent.response.force);
					Net.update_reward(sent.response.reward, base.gameObject);
					GameObject targetObject = (GameObject)sent._target;
					BuildingType type = BuildingTypes.Instance.LDict.Get(sent.buildingType);
					// The server's building replaces the placeholder building_, and the setter
					// recomputes the category flags.
					Building building = (building_ = Mode.Player.Buildings.Add(sent.response.building, type, targetObject));
					Vector3 targetTilePos = Util.GetBuildingTilePos(targetObject.transform.position);
					Tagging();
					UpdateCollider();
					if (building.Type.category_ == "refinery")
					{
						BroadcastBuildings("OnConstructOilRefinery");
					}
					if (isDecoration)
					{
						UpdateDepth();
						Util.AddBuildingComponent(base.gameObject, sent.response.building);
						constructComplete = true;
					}
					else
					{
						constructStat_ = new ConstructStatus(this);
					}
					Util.UpdateBuildingPosStatus(building, targetTilePos, building.jvalue_.id, update_status: false);
					OnUpdatePos();
					building_.jvalue_ = sent.response.building;
					Net.update_building(sent.response.building);
					try
					{
						ObjectTag.BroadcastMessage(ObjectType.Dialog, "construct", "RefreshAll");
					}
					catch (Exception ex)
					{
						if (DebugHelper.enableLog)
						{
							Debug.LogWarning(ex);
						}
					}
					SFXTable.Play(SFX.BUILDING_CONSTRUCT);
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
				}
			}
			EndRequest();
			// Schedules a push alarm for the completion time when the account allows pushes and a
			// construct time was returned.
			if (!isDecoration && Mode.meta.buildingTypes.ContainsKey(sent.response.building.building_type) && Mode.abs_me.account.allow_push && sent.response.building.construct_remain_time.HasValue && sent.response.building.construct_remain_time.HasValue)
			{
				JsonBuildingType jsonBuildingType = Mode.meta.buildingTypes[sent.response.building.building_type];
				int id = sent.response.building.id;
				int? construct_remain_time = sent.response.building.construct_remain_time;
				BaseExternalAPICaller.CallPushAlarm(id, construct_remain_time.Value, jsonBuildingType.name + " " + LangConf.GetText("text_build_completed"));
			}
		}, delegate(object req, RPCClient client)
		{
			Util.UpdateBuildingPosStatus(building_, curBuildingTilePos, 0);
			StartConstructBuilding sent = (StartConstructBuilding)req;
			GameObject targetObject = (GameObject)sent._target;
			UnityEngine.Object.Destroy(targetObject);
			EndRequest();
		}));
		// Runs right after sending, without waiting for the reply, so the placement state and
		// oil-spot highlights end at once.
		mConstruct = false;
		if (sConstructBuilding == this)
		{
			sConstructBuilding = null;
		}
		BroadcastBuildings("OnEndConstruct");
	}

	/// <summary>
	/// Map-editor construct: it takes the first free id from 1000 upward, sets level 1, registers
	/// the building and completes it at once through constructComplete.
	/// </summary>
	public void Editor_ConstructBuilding()
	{
		bool isDecoration = "decoration" == building_.Type.category_;
		if (!isDecoration)
		{
			UpdateConstructStep(-1);
		}
		string name = base.gameObject.name;
		Vector3 jsonBuildingPos = Util.GetJsonBuildingPos(this, buildingSize);
		int x = (int)jsonBuildingPos.x;
		int y = (int)jsonBuildingPos.y;
		if (direction_ == null)
		{
			direction_ = Util.GetDefaultDirection(building_, false);
		}
		MapEditorUtil.sLastConstructBuildingDir = direction_;
		JsonBuilding jsonBuilding = building_.jvalue_;
		jsonBuilding.x = x;
		jsonBuilding.y = y;
		jsonBuilding.direction = direction_;
		jsonBuilding.level = 1;
		int newId = 1000;
		while (Mode.me.buildings.ContainsKey(newId))
		{
			newId++;
		}
		jsonBuilding.id = newId;
		jsonBuilding.category = building_.Type.id_;
		Mode.me.buildings.update(jsonBuilding.id, jsonBuilding);
		BuildingType type = BuildingTypes.Instance.LDict.Get(name);
		Building building = (building_ = Mode.Player.Buildings.Add(jsonBuilding, type, base.gameObject));
		Vector3 curBuildingTilePos = Util.GetBuildingTilePos(base.transform.position);
		Tagging();
		UpdateCollider();
		if (building.Type.category_ == "refinery")
		{
			BroadcastBuildings("OnConstructOilRefinery");
		}
		if (isDecoration)
		{
			UpdateDepth();
		}
		else
		{
			constructStat_ = new ConstructStatus(this);
		}
		Util.UpdateBuildingPosStatus(building, curBuildingTilePos, building.jvalue_.id, update_status: false);
		OnUpdatePos();
		building_.jvalue_ = jsonBuilding;
		Net.update_building(jsonBuilding);
		try
		{
			ObjectTag.BroadcastMessage(ObjectType.Dialog, "construct", "RefreshAll");
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(ex);
			}
		}
		SFXTable.Play(SFX.BUILDING_CONSTRUCT);
		mConstruct = false;
		if (sConstructBuilding == this)
		{
			sConstructBuilding = null;
		}
		BroadcastBuildings("OnEndConstruct");
		Util.AddBuildingComponent(base.gameObject, building_.jvalue_);
		constructComplete = true;
	}

	/// <summary>
	/// Sends msg with this building as argument to every tagged building, including this one.
	/// Receivers compare the argument with their own building.
	/// </summary>
	private void BroadcastBuildings(string msg)
	{
		Dictionary<string, ObjectTag> tagTypeList = ObjectTag.GetTagTypeList(ObjectType.Building);
		foreach (ObjectTag buildingTag in tagTypeList.Values)
		{
			BuildingControl buildingControl = Util.GetBuildingControl(buildingTag.gameObject);
			if (buildingControl != null)
			{
				buildingControl.SendMessage(msg, building_, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Refuses when the total building count has reached the server maximum, or when the number
	/// under construction has reached the concurrent limit, showing a message in each case.
	/// </summary>
	public static bool CheckPopupConstructionBuildingCount()
	{
		if (Mode.abs_me.buildings.Count >= Util_ServerValue.max_building_count)
		{
			SFXTable.Play(SFX.TOO_BAD_2);
			Helper.View.Modal.ShowSimpleConfirm("text_cannot_construct_by_max_count");
			return false;
		}
		int constructingBuildingCount = Util.GetConstructingBuildingCount();
		int concurrentlyConstructLimit = Util_ServerValue.concurrentlyConstructLimit;
		if (constructingBuildingCount >= concurrentlyConstructLimit)
		{
			SFXTable.Play(SFX.TOO_BAD_2);
			string message = string.Format(LangConf.GetText("text_cannot_construct_more"), concurrentlyConstructLimit);
			Helper.View.Modal.ShowSimpleConfirm(message);
			return false;
		}
		return true;
	}

	/// <summary>
	/// Starts an upgrade after the count limits pass. On success, the new ConstructStatus with
	/// level &gt; 0 makes the building show the final construction sprite until it is finished.
	/// </summary>
	public void Request_UpgradeBuilding(JsonBuildCost upgradeCost)
	{
		if (isRequested)
		{
			return;
		}
		if (!CheckPopupConstructionBuildingCount())
		{
			return;
		}
		int ex_cash = ExchangePurchase.CalCash(upgradeCost);
		StartUpgradeBuilding startUpgradeBuilding = new StartUpgradeBuilding(building_.jvalue_.id, ex_cash);
		StartRequest("RequestUpgrade");
		Util.RPC_Send(startUpgradeBuilding, new RPCHandlers(delegate(object req, RPCClient client)
		{
			StartUpgradeBuilding sent = (StartUpgradeBuilding)req;
			try
			{
				building_.jvalue_ = sent.response.building;
				Net.update_force(sent.response.force);
				Net.update_reward(sent.response.reward, base.gameObject);
				constructStat_ = new ConstructStatus(this);
				Net.update_building(sent.response.building);
				SFXTable.Play(SFX.BUILDING_CONSTRUCT);
				UpdateConstructStep(100);
				HideTooltipRefinery();
				HideTooltipArsenal();
				MarkChildrenDirty();
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			try
			{
				ObjectTag.BroadcastMessage(ObjectType.Dialog, "commonTooltip", "Refresh");
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			EndRequest();
		}, delegate
		{
			EndRequest();
		}));
	}

	/// <summary>
	/// Map-editor upgrade: example, level 4 of max 5 becomes 5, and level 5 stays 5 because of the
	/// clamp.
	/// </summary>
	public void Editor_UpgradeBuilding()
	{
		if (!isRequested)
		{
			int max_upgrade_level = building_.Type.jvalue_.max_upgrade_level;
			building_.jvalue_.level = Mathf.Clamp(building_.jvalue_.level + 1, 1, max_upgrade_level);
			Net.update_building(building_.jvalue_);
			SFXTable.Play(SFX.BUILDING_CONSTRUCT);
			UpdateConstructStep(100);
			HideTooltipRefinery();
			HideTooltipArsenal();
			Util.RefreshCommonTooltip();
		}
	}

	/// <summary>
	/// Returns the ids of the mixBuildingCount buildings of the same type at max level that are
	/// nearest to the target by tile distance, or null if there are too few. The target itself
	/// qualifies when it is at max level and has distance 0.
	/// </summary>
	private static int[] FindBuildingsForMix(JsonBuilding jbTarget, JsonBuildingType jbtTarget, int mixBuildingCount)
	{
		List<JsonBuilding> candidates = new List<JsonBuilding>();
		int max_upgrade_level = jbtTarget.max_upgrade_level;
		foreach (JsonBuilding jb in Mode.abs_me.buildings.Values)
		{
			if (jbTarget.building_type == jb.building_type && jb.level == max_upgrade_level)
			{
				candidates.Add(jb);
			}
		}
		if (candidates.Count < mixBuildingCount)
		{
			return null;
		}
		candidates.Sort((JsonBuilding a, JsonBuilding b) => GetBuildingDist(jbTarget, a).CompareTo(GetBuildingDist(jbTarget, b)));
		int[] mixBuildingIDs = new int[mixBuildingCount];
		int found = 0;
		foreach (JsonBuilding jb in candidates)
		{
			mixBuildingIDs[found] = jb.id;
			if (++found >= mixBuildingCount)
			{
				break;
			}
		}
		return mixBuildingIDs;
	}

	/// <summary>
	/// Manhattan distance between the two buildings' stored tile positions.
	/// </summary>
	private static int GetBuildingDist(JsonBuilding a, JsonBuilding b)
	{
		int dx = Mathf.Abs(a.x - b.x);
		int dy = Mathf.Abs(a.y - b.y);
		return dx + dy;
	}

	/// <summary>
	/// Mixing needs the upgraded type to exist with build_options. Its first option's count is how
	/// many max-level buildings of this type are needed.
	/// </summary>
	public static bool IsEnableMixUpgrade(JsonBuilding jb)
	{
		if (Mode.meta.buildingTypes.TryGetValue(jb.building_type, out var jbt))
		{
			string id_up = jbt.id_up;
			if (Mode.meta.buildingTypes.TryGetValue(id_up, out var jbtUp))
			{
				if (jbtUp.build_options == null || jbtUp.build_options.Length == 0)
				{
					return false;
				}
				int count = jbtUp.build_options[0].count;
				int[] mixBuildingIDs = FindBuildingsForMix(jb, jbt, count);
				if (mixBuildingIDs == null || mixBuildingIDs.Length < count)
				{
					return false;
				}
				return true;
			}
		}
		return false;
	}

	public bool isEnableMixUpgrade
	{
		get
		{
			return IsEnableMixUpgrade(building_.jvalue_);
		}
	}

	/// <summary>
	/// Marks each listed building to slide toward targetPos when CO_DestroyByMix removes it.
	/// </summary>
	public static void SetBuildingForMixDisappear(int[] buildingIDs, Vector3 targetPos)
	{
		foreach (int id in buildingIDs)
		{
			GameObject buildingObject = TagUtil.FindBuilding(id);
			if (buildingObject != null)
			{
				BuildingControl buildingControl = Util.GetBuildingControl(buildingObject);
				if (buildingControl != null)
				{
					buildingControl.mMixDisappear = true;
					buildingControl.mMixTargetPos = targetPos;
				}
			}
		}
	}

	/// <summary>
	/// Sends a mix into the upgraded type, choosing the same candidates as IsEnableMixUpgrade. The
	/// chosen buildings are marked to slide toward this one before the request goes out.
	/// </summary>
	public void Request_MixBuilding(JsonBuildCost upgradeCost)
	{
		if (isRequested)
		{
			return;
		}
		if (!CheckPopupConstructionBuildingCount())
		{
			return;
		}
		string id_up = building_.Type.jvalue_.id_up;
		if (Mode.meta.buildingTypes.TryGetValue(id_up, out var jbtUp))
		{
			if (jbtUp.build_options == null || jbtUp.build_options.Length == 0)
			{
				return;
			}
			int count = jbtUp.build_options[0].count;
			int[] mixBuildingIDs = FindBuildingsForMix(building_.jvalue_, building_.Type.jvalue_, count);
			if (mixBuildingIDs == null || mixBuildingIDs.Length < count)
			{
				return;
			}
			int ex_cash = ExchangePurchase.CalCash(upgradeCost);
			MixBuilding mixBuilding = new MixBuilding(id_up, mixBuildingIDs, ex_cash);
			StartRequest("RequestUpgrade");
			SetBuildingForMixDisappear(mixBuildingIDs, base.transform.localPosition);
			Util.RPC_Send(mixBuilding, new RPCHandlers(delegate(object req, RPCClient client)
			{
				MixBuilding sent = (MixBuilding)req;
				try
				{
					building_.jvalue_ = sent.response.building;
					Net.update_force(sent.response.force);
					constructStat_ = new ConstructStatus(this);
					Net.update_building(sent.response.building);
					SFXTable.Play(SFX.BUILDING_CONSTRUCT);
					// The construction sprite appears one second later, after the slide of the
					// mixed buildings.
					StartCoroutine(CO_DelayUpdateConstructStep(100, 1f));
					HideTooltipRefinery();
					HideTooltipArsenal();
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
				}
				try
				{
					ObjectTag.BroadcastMessage(ObjectType.Dialog, "commonTooltip", "Refresh");
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
				}
				EndRequest();
			}, delegate
			{
				EndRequest();
			}));
		}
	}

	private IEnumerator CO_DelayUpdateConstructStep(int percent, float delay)
	{
		yield return new WaitForSeconds(delay);
		UpdateConstructStep(percent);
	}

	public void Editor_MixBuilding()
	{
	}

	public void Request_UpgradeCancelBuilding()
	{
		Util.StartCoroutine(CO_Request_UpgradeCancelBuilding());
	}

	public void Request_DestroyBuilding(int ex_cash)
	{
		Util.StartCoroutine(CO_Request_DestroyBuilding(ex_cash));
	}

	/// <summary>
	/// Requests removal. The building stays marked destroyed while the request is pending, and the
	/// flag is cleared again if the server refuses. The map editor removes it locally instead.
	/// </summary>
	private IEnumerator CO_Request_DestroyBuilding(int ex_cash)
	{
		if (!mDestroyed)
		{
			if (DebugConfig.isMapEditor)
			{
				Editor_DestroyBuilding();
				yield break;
			}
			mDestroyed = true;
			StartRequest("RequestDestroy");
			DestroyBuilding snd = new DestroyBuilding(building_.jvalue_.id, ex_cash);
			Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
			{
				DestroyBuilding destroyBuilding = (DestroyBuilding)req;
				try
				{
					Net.update_force(destroyBuilding.response.force);
					Net.update_reward(destroyBuilding.response.reward, base.gameObject);
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
				}
				try
				{
					RemoveBuilding();
					this.DestroyBuilding();
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
				}
				EndRequest();
			}, delegate
			{
				mDestroyed = false;
				EndRequest();
			}));
		}
	}

	/// <summary>
	/// Map-editor removal: clears tile status and registries, fades out, and deletes the building
	/// data.
	/// </summary>
	public void Editor_DestroyBuilding()
	{
		if (!mDestroyed)
		{
			mDestroyed = true;
			RemoveBuilding();
			DestroyBuilding();
			Mode.me.buildings.remove(building_.jvalue_.id);
		}
	}

	/// <summary>
	/// Cancels an upgrade. On success, clearing constructStat_ before UpdateConstructStep(100)
	/// restores the finished sprite.
	/// </summary>
	private IEnumerator CO_Request_UpgradeCancelBuilding()
	{
		if (isRequested)
		{
			yield break;
		}
		StartRequest("RequestUpgradeCancel");
		CancelUpgradeBuilding snd = new CancelUpgradeBuilding(building_.jvalue_.id);
		Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
		{
			CancelUpgradeBuilding cancelUpgradeBuilding = (CancelUpgradeBuilding)req;
			Net.update_force(cancelUpgradeBuilding.response.force);
			Net.update_reward(cancelUpgradeBuilding.response.reward, base.gameObject);
			Net.update_building(cancelUpgradeBuilding.response.building);
			constructStat_ = null;
			UpdateConstructStep(100);
			SFXTable.Play(SFX.TOO_BAD_2);
			Util.RefreshCommonTooltip();
			EndRequest();
		}, delegate
		{
			EndRequest();
		}));
	}

	/// <summary>
	/// Removes the building from the data at once. A building marked by SetBuildingForMixDisappear
	/// first turns half transparent and slides to the mix target for one second before fading out.
	/// </summary>
	public void DestroyByMix()
	{
		showDestroyVisual = true;
		StartCoroutine(CO_DestroyByMix());
	}

	private IEnumerator CO_DestroyByMix()
	{
		RemoveBuilding();
		if (mMixDisappear)
		{
			float delayTime = 1f;
			foreach (tk2dSprite spr in base.gameObject.GetComponentsInChildren<tk2dSprite>())
			{
				Color color = spr.color;
				color.a = Mathf.Min(0.5f, color.a);
				spr.color = color;
			}
			TweenPosition tweenPosition = TweenPosition.Begin(base.gameObject, delayTime, mMixTargetPos.Value);
			tweenPosition.method = UITweener.Method.EaseInOut;
			yield return new WaitForSeconds(delayTime);
		}
		DestroyBuilding();
	}

	public void DestroyByPVP(JsonInvasion ji)
	{
		StartCoroutine(CO_ShowDestroyPVPVisual(ji));
	}

	/// <summary>
	/// After one second, removes the invader unit from the cemetery at the building's base tile,
	/// then removes the building.
	/// </summary>
	private IEnumerator CO_ShowDestroyPVPVisual(JsonInvasion ji)
	{
		showDestroyVisual = true;
		yield return new WaitForSeconds(1f);
		Vector2 baseTilePos = Util.GetBuildingBaseTilePos(building_);
		int unitSize = 1;
		WarcloudApp.BC.cemetery.RemoveUnit(ji.id, (int)baseTilePos.x, (int)baseTilePos.y, unitSize, false);
		RemoveBuilding();
		DestroyBuilding();
	}

	/// <summary>
	/// Removes the building from both registries, clears its tile occupancy and refreshes the
	/// neighbouring tiles.
	/// </summary>
	private void RemoveBuilding()
	{
		int id = building_.jvalue_.id;
		if (Mode.abs_me.buildings.ContainsKey(id))
		{
			Mode.abs_me.buildings.Remove(id);
		}
		Mode.Player.Buildings.LDict.Remove(id);
		Vector3 buildingTilePos = Util.GetBuildingTilePos(building_.gameObject.transform.position);
		Util.UpdateBuildingPosStatus(building_, buildingTilePos, 0);
		OnUpdatePos(true);
	}

	/// <summary>
	/// Marks the destroy visual so input is ignored, deselects, and fades the object out before
	/// destroying it.
	/// </summary>
	private void DestroyBuilding()
	{
		showDestroyVisual = true;
		OnDeselect();
		Util.StartCoroutine(Destroy_Visual());
	}

	/// <summary>
	/// Every child sprite fades over 0.5 s, the main sprite is faded here frame by frame, and the
	/// game object is destroyed when alpha reaches 0. Any exception ends the coroutine early,
	/// before the Destroy.
	/// </summary>
	private IEnumerator Destroy_Visual()
	{
		try
		{
			tk2dSprite[] gameObjectArr = base.gameObject.GetComponentsInChildren<tk2dSprite>();
			foreach (tk2dSprite spr in gameObjectArr)
			{
				TKTweenAlpha tKTweenAlpha = TKTweenAlpha.Begin(spr.gameObject, 0.5f, 0f);
				tKTweenAlpha.targetSprite = spr;
			}
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogError(ex.ToString());
			}
			yield break;
		}
		Color c = mSprite.color;
		float orgAlpha = c.a;
		float maxDuration = 0.5f;
		float remainDuration = maxDuration;
		bool done = false;
		while (true)
		{
			remainDuration -= Time.deltaTime;
			c.a = orgAlpha * remainDuration / maxDuration;
			if (c.a <= 0f)
			{
				c.a = 0f;
				done = true;
			}
			try
			{
				mSprite.color = c;
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogError(ex.ToString());
				}
				yield break;
			}
			if (done)
			{
				break;
			}
			yield return null;
		}
		try
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
		catch (Exception ex)
		{
			if (DebugHelper.enableLog)
			{
				Debug.LogError(ex.ToString());
			}
		}
	}

	/// <summary>
	/// Refused while busy, while an item is already in production, or during an upgrade. Research
	/// and production use different wait keys.
	/// </summary>
	public void Request_StartProduction(BuildType _type, int ex_cash)
	{
		if (isRequested || isProductProgress || isUpgradeProgress)
		{
			return;
		}
		if (isResearch)
		{
			StartRequest("RequestResearch");
		}
		else
		{
			StartRequest("RequestProduction");
		}
		if (DebugHelper.enableLog)
		{
			Debug.Log("BuildingControl : Request_StartProduction : " + building_.jvalue_.id);
		}
		try
		{
			StartBuildItem snd = new StartBuildItem(building_.jvalue_.id, _type.kind_, _type.BuildTypeID, ex_cash);
			Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
			{
				StartBuildItem startBuildItem = (StartBuildItem)req;
				try
				{
					Net.update_force(startBuildItem.response.force);
					Net.update_reward(startBuildItem.response.reward, base.gameObject);
					Net.update_builditem(startBuildItem.response.building, Building.STATE.BUILD_START);
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
				}
				try
				{
					ObjectTag.BroadcastMessage(ObjectType.Dialog, "commonTooltip", "Refresh");
				}
				catch (Exception ex)
				{
					if (DebugHelper.enableLog)
					{
						Debug.LogWarning(ex);
					}
				}
				SFXTable.Play(SFX.BUILDING_PRODUCE);
				if (isBarrack)
				{
					try
					{
						Tutorial.SendEvent(Tutorial.Event.StartProductUnit);
					}
					catch (Exception ex)
					{
						if (DebugHelper.enableLog)
						{
							Debug.LogWarning(ex);
						}
					}
				}
				focusTime = 0.01f;
				EndRequest();
			}, delegate
			{
				EndRequest();
			}));
		}
		catch (Exception ex)
		{
			DebugHelper.SetForceSendDump();
			if (DebugHelper.enableDump)
			{
				DebugHelper.AppendDump(ex.ToString());
			}
			if (DebugHelper.enableLog)
			{
				Debug.LogWarning(ex);
			}
			EndRequest();
			Helper.View.Modal.ShowSimpleConfirm(ex.ToString());
			BaseExternalAPICaller.CallFlurryError("BUILDINGCONTROL", ex.ToString(), "EXCEPTION");
		}
	}

	public void Request_UpgradeHelp()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("---- Request_UpgradeHelp");
		}
		if (Request_Help("help-building"))
		{
			Support.AddSupported(this);
			UI.TooltipHelper.CommonTooltip.Show(this);
			ShowTooltipHelp();
		}
	}

	public void Request_ConstructHelp()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("---- Request_ConstructHelp");
		}
		if (Request_Help("help-building"))
		{
			Support.AddSupported(this);
			UI.TooltipHelper.CommonTooltip.Show(this);
			ShowTooltipHelp();
		}
	}

	public void Request_ProductHelp()
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("---- Request_ProductHelp");
		}
		if (Request_Help("help-building"))
		{
			Support.AddSupported(this);
			UI.TooltipHelper.CommonTooltip.Show(this);
			ShowTooltipHelp();
		}
	}

	/// <summary>
	/// Sends a support of the given type to the current neighbour's building. It returns false on
	/// the player's own base, while busy, or when neighbour energy is 0. Callers record the support
	/// only when it returns true.
	/// </summary>
	private bool Request_Help(string supportType)
	{
		if (Mode.IsMine())
		{
			return false;
		}
		if (isRequested)
		{
			return false;
		}
		if (Mode.JNeighbor.energy <= 0)
		{
			return false;
		}
		StartRequest("RequestHelp");
		Mode.StartNeighborRequest();
		SendSupport snd = new SendSupport(Mode.JNeighbor.id, supportType, building_.jvalue_.id.ToString());
		Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client)
		{
			SendSupport sendSupport = (SendSupport)req;
			Mode.EndNeighborRequest();
			try
			{
				Net.update_force(sendSupport.response.force);
				Net.update_reward(sendSupport.response.reward, base.gameObject);
				Net.update_neighbor(sendSupport.response.neighbor);
			}
			catch (Exception ex)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(ex);
				}
			}
			EndRequest();
		}, delegate
		{
			Mode.EndNeighborRequest();
			EndRequest();
		}));
		return true;
	}

	/// <summary>
	/// The ground material is static and shared, so setting its texture here changes it for every
	/// renderer that uses that material.
	/// </summary>
	public void SetToGroundShader()
	{
		GetComponent<Renderer>().sharedMaterial = groundMaterial;
		groundMaterial.SetTexture("_MainTex", spriteMaterial.GetTexture("_MainTex"));
	}

	/// <summary>
	/// In alpha-test mode, the building and each child sprite switch to a shared alpha-test
	/// material matching their own texture.
	/// </summary>
	public void SetupShader()
	{
		if (ContentsConfig.buildingSpriteAlphaTest && ContentsConfig.enable_alpha_test_mode)
		{
			Material sharedMaterial = AlphaTestMaterialSet.Instance.GetSharedMaterial(spriteMaterial.GetTexture("_MainTex"));
			GetComponent<Renderer>().sharedMaterial = sharedMaterial;
			for (int i = 0; i < base.gameObject.transform.childCount; i++)
			{
				Transform child = base.gameObject.transform.GetChild(i);
				tk2dSprite partSprite = child.GetComponent<tk2dSprite>();
				if (partSprite != null)
				{
					Material partSharedMaterial = AlphaTestMaterialSet.Instance.GetSharedMaterial(partSprite.GetComponent<Renderer>().sharedMaterial.GetTexture("_MainTex"));
					partSprite.GetComponent<Renderer>().sharedMaterial = partSharedMaterial;
				}
			}
		}
	}
}
