/*
 * Builds open, clear and new flags for each operation, combat group and combat from meta data and
 * the player's combat records, keeping them in static dictionaries for an easy set and a hard set.
 * The first getter call creates the easy dictionaries through CheckInitialize, which fills them
 * with RefreshOperation for the player's nationality; RefreshOperation ends by copying the result
 * into the hard set. With is_easy true, getters search the easy set first and fall back to the
 * hard set. RefreshOperationHard_For_EasyHardMode rebuilds the hard set from the easy one with
 * order-based opening rules.
 */
using UnityEngine;
using System.Collections.Generic;

public class OperationInfo
{
	public JsonOperationType jot;
	
	public bool isNew;
	public bool isClear;
	public bool isOpen;
}

public class CombatGroupInfo
{
	public JsonCombatGroupType jcgt;
	
	public bool isNew;
	public bool isClear;
	public bool isOpen;
}

/// <summary>
/// isClearHard records an elite win; the hard set uses it as its clear flag.
/// </summary>
public class CombatInfo
{
	public JsonCombatType jct;
	
	public bool isNew;
	public bool isClear;
	public bool isOpen;
	public bool isPlaying;
	public bool isClearHard;
}

public class OperationHelper
{
	/// <summary>
	/// Easy-mode state, null until CheckInitialize runs; mCombatInfos alone serves as the
	/// initialized marker.
	/// </summary>
	private static Dictionary<string, OperationInfo> mOperationInfos;
	private static Dictionary<string, CombatGroupInfo> mCombatGroupInfos;
	private static Dictionary<string, CombatInfo> mCombatInfos;

	/// <summary>
	/// Hard-mode state, created up front but empty until one of the hard refresh methods fills it.
	/// </summary>
	private static Dictionary<string, OperationInfo> mHardOperationInfos = new Dictionary<string, OperationInfo>();
	private static Dictionary<string, CombatGroupInfo> mHardCombatGroupInfos = new Dictionary<string, CombatGroupInfo>();
	private static Dictionary<string, CombatInfo> mHardCombatInfos = new Dictionary<string, CombatInfo>();

	public static void CheckInitialize()
	{
		// Initializes only once, so a later nationality change needs an explicit RefreshOperation
		// call.
		if(null == mCombatInfos) {
			
			mOperationInfos = new Dictionary<string, OperationInfo>();
			mCombatGroupInfos = new Dictionary<string, CombatGroupInfo>();
			mCombatInfos = new Dictionary<string, CombatInfo>();
			
			RefreshOperation( Mode.abs_me.force.nationality );
		}
	}
	
	/// <summary>
	/// With is_easy true, an id missing from the easy set is still looked up in the hard set; with
	/// false only the hard set is searched. Null when neither holds it.
	/// </summary>
	public static OperationInfo GetOperationInfo(string operationType, bool is_easy = true)
	{
		CheckInitialize();
		
		OperationInfo operationInfo;
		if (is_easy && mOperationInfos.TryGetValue(operationType, out operationInfo))
		{
			return operationInfo;
		}
		else if (mHardOperationInfos.TryGetValue(operationType, out operationInfo))
		{
			return operationInfo;
		}
		return null;
	}

	/// <summary>
	/// Same lookup order as GetOperationInfo.
	/// </summary>
	public static CombatGroupInfo GetCombatGroupInfo(string combatGroupType, bool is_easy = true)
	{
		CheckInitialize();

		CombatGroupInfo combatGroupInfo;
		if (is_easy && mCombatGroupInfos.TryGetValue(combatGroupType, out combatGroupInfo))
		{
			return combatGroupInfo;
		}
		else if (mHardCombatGroupInfos.TryGetValue(combatGroupType, out combatGroupInfo))
		{
		    return combatGroupInfo;
		}
		return null;
	}

	/// <summary>
	/// Same lookup order as GetOperationInfo.
	/// </summary>
	public static CombatInfo GetCombatInfo(string combatType, bool is_easy = true)
	{
		CheckInitialize();

		CombatInfo combatInfo;
		
		if (is_easy && mCombatInfos.TryGetValue(combatType, out combatInfo))
		{
		    return combatInfo;
		}
		else if (mHardCombatInfos.TryGetValue(combatType, out combatInfo))
		{
		    return combatInfo;
		}
		return null;
	}

	/// <summary>
	/// Plain meta lookup; unlike the getters above it does not initialize anything.
	/// </summary>
	public static JsonCombatType GetCombatType(string combatType)
	{
		JsonCombatType combatTypeJd;
		
		if (Mode.meta.combatTypes.TryGetValue(combatType, out combatTypeJd))
		{
		    return combatTypeJd;
		}
		return null;
	}

	public static void RefreshOperation(string nationality)
	{
		// Only the easy dictionaries are cleared here, and they must already exist, so calling
		// this before CheckInitialize throws.
		mOperationInfos.Clear();
		mCombatGroupInfos.Clear();
		mCombatInfos.Clear();
		
		OperationInfo beginCombatInfo = null;

		foreach(JsonOperationType jd in Mode.meta.operationTypes.Values)
		{
			// Operations of other nationalities are left out of the easy set entirely.
			if (jd.nationality != nationality) continue;
			
			OperationInfo operationInfo = new OperationInfo();
			operationInfo.jot = jd;
			
			bool isClear = false;
			bool isNew = false;
			bool isOpen = false;

			// An operation with no previous starts the chain and opens at once; if several
			// qualify, the last one seen starts the walk below. Clear flags come from the
			// combat-group pass.
			if(string.IsNullOrEmpty(jd.previous))
			{
				beginCombatInfo = operationInfo;
				isOpen = true;
			}

			operationInfo.isNew = isNew;
			operationInfo.isClear = isClear;
			operationInfo.isOpen = isOpen;

			mOperationInfos.Add(jd.id, operationInfo);
		}

		// Every combat group is built here whatever its nationality. GetOperationInfo does not
		// recurse into initialization because mCombatInfos was assigned before this method ran.
		foreach (JsonCombatGroupType jd in Mode.meta.combatGroupTypes.Values)
		{
			OperationInfo belongingOperationInfo = GetOperationInfo(jd.operation_type);
			CombatGroupInfo combatGroupInfo = RefreshCombatGroup(jd, belongingOperationInfo);

			// An operation counts as cleared once any of its groups flagged clear_operation is
			// cleared.
			if(jd.clear_operation == true && combatGroupInfo.isClear == true && belongingOperationInfo != null)
			{
				belongingOperationInfo.isClear = true;
			}
		}

		// Walks the chain while the current operation is cleared, opening the first operation
		// naming it as previous. Example: A cleared and B.previous = A, with B not cleared, so B
		// opens and the walk stops.
		OperationInfo targetOperationInfo = beginCombatInfo;
		while (targetOperationInfo != null && targetOperationInfo.isClear == true)
		{
			bool isFoundNextBeginCampaignInfo = false;
			foreach (KeyValuePair<string, OperationInfo> next in mOperationInfos)
			{
				if (next.Value.jot.previous == targetOperationInfo.jot.id)
				{
					next.Value.isOpen = true;
					targetOperationInfo = next.Value;
					
					isFoundNextBeginCampaignInfo = true;
					break;
				}
			}
			
			if(isFoundNextBeginCampaignInfo == false) break;
		}

		// Second pass for groups still closed: a first group opens if its operation opened in the
		// walk; a later one opens when the group named in previous is cleared. The indexer throws
		// if previous names an unknown group.
		foreach(CombatGroupInfo combatGroupInfo in mCombatGroupInfos.Values)
		{
			if(combatGroupInfo.isOpen == false)
			{
				if(string.IsNullOrEmpty(combatGroupInfo.jcgt.previous))
				{
					OperationInfo groupOperationInfo;
					mOperationInfos.TryGetValue(combatGroupInfo.jcgt.operation_type, out groupOperationInfo);
					combatGroupInfo.isOpen = (groupOperationInfo != null && groupOperationInfo.isOpen);
				}
				else
				{
					CombatGroupInfo prevGroupInfo = mCombatGroupInfos[combatGroupInfo.jcgt.previous];
					if(prevGroupInfo.isClear == true)
					{
						combatGroupInfo.isOpen = true;
					}
				}
			}
		}

		// Recomputes every combat's open flag now that group flags are final, overwriting what
		// RefreshCombatGroup set: open needs an open group and either no previous or a cleared
		// record for it.
		foreach(JsonCombatType jd in Mode.meta.combatTypes.Values)
		{
			JsonCombat jcPrevCombat;
			Mode.abs_me.combats.TryGetValue(jd.previous, out jcPrevCombat);
			mCombatGroupInfos.TryGetValue(jd.combat_group_type, out CombatGroupInfo combatGroupInfo);
			mCombatInfos.TryGetValue(jd.id, out CombatInfo combatInfo);

			if(combatInfo != null && combatGroupInfo != null)
			{
				combatInfo.isOpen = (combatGroupInfo.isOpen == true && (string.IsNullOrEmpty(jd.previous) || (jcPrevCombat != null && jcPrevCombat.clear)));
			}
		}

		RefreshOperationHard();
	}

	/// <summary>
	/// Registers one group and all its combats. The group opens only if its operation is open and
	/// it has no previous; each combat takes its flags from the player's record for it and for its
	/// previous combat.
	/// </summary>
	private static CombatGroupInfo RefreshCombatGroup(JsonCombatGroupType jcgt, OperationInfo opInfo)
	{
		bool isOpenableOperation = ((opInfo != null) && opInfo.isOpen);
		
		CombatGroupInfo combatsBeginInfo = new CombatGroupInfo();
		combatsBeginInfo.jcgt = jcgt;
		
		combatsBeginInfo.isOpen = (isOpenableOperation == true && string.IsNullOrEmpty(jcgt.previous));
		
		mCombatGroupInfos.Add(jcgt.id, combatsBeginInfo);

		CombatInfo combatBeginInfo = null;

		// Combats come from the listed dictionary keyed by the group id rather than from meta
		// combatTypes.
		WCombatGroupType wcgt = SingletonListedDictionary<WCombatGroupType>.Instance.Get(jcgt.id);
		foreach(WCombatType wct in wcgt.Combats)
		{
			JsonCombatType jd = wct.jvalue_;
			string combatTypeId = jd.id;
			
			JsonCombat jcCurrentCombat, jcPrevCombat;
			Mode.abs_me.combats.TryGetValue(combatTypeId, out jcCurrentCombat);
			Mode.abs_me.combats.TryGetValue(jd.previous, out jcPrevCombat);

			CombatInfo combatInfo = new CombatInfo();
			combatInfo.jct = jd;
			// isOpen needs an open group plus no previous or a cleared previous record; isNew
			// means the player has no record, in which case a null record goes to
			// IsCombatProgress.
			combatInfo.isOpen = (combatsBeginInfo.isOpen == true && (string.IsNullOrEmpty(jd.previous) || (jcPrevCombat != null && jcPrevCombat.clear)));
			combatInfo.isClear = jcCurrentCombat != null && jcCurrentCombat.clear;
			combatInfo.isClearHard = jcCurrentCombat != null && jcCurrentCombat.win_elite > 0;
			combatInfo.isPlaying = UT.CombatHelper.IsCombatProgress(jcCurrentCombat);
			combatInfo.isNew = (jcCurrentCombat == null);
			
			// The last open combat in list order becomes the start of the walk below.
			if (combatInfo.isOpen == true)
			{
				combatBeginInfo = combatInfo;
			}

			// The group is cleared when any of its combats flagged clear_group has a cleared
			// record.
			if(jd.clear_group == true && jcCurrentCombat != null && jcCurrentCombat.clear == true)
			{
				combatsBeginInfo.isClear = true;
			}

			mCombatInfos.Add(combatTypeId, combatInfo);
		}
		
		CombatInfo nextCombatBeginInfo = combatBeginInfo;
		// Opens successors while the current combat is cleared; mCombatInfos holds combats of
		// every group built so far, so the search covers all of them.
		while (nextCombatBeginInfo != null && nextCombatBeginInfo.isClear == true)
		{
			bool isFoundNextBeginCampaignInfo = false;
			foreach (KeyValuePair<string, CombatInfo> next in mCombatInfos)
			{
				if (next.Value.jct.previous == nextCombatBeginInfo.jct.id)
				{
					next.Value.isOpen = true;
					nextCombatBeginInfo = next.Value;
					
					isFoundNextBeginCampaignInfo = true;
					break;
				}
			}
			
			if(isFoundNextBeginCampaignInfo == false) break;
		}

		return combatsBeginInfo;
	}

	/// <summary>
	/// Copies the easy state: operations and groups keep their flags, while each hard combat counts
	/// as cleared after an elite win and opens once its easy combat is cleared. isNew is false
	/// throughout.
	/// </summary>
	public static void RefreshOperationHard()
	{
		mHardOperationInfos.Clear();
		mHardCombatGroupInfos.Clear();
		mHardCombatInfos.Clear();

		foreach (OperationInfo operationInfo in mOperationInfos.Values)
		{
			OperationInfo newOperationInfo = new OperationInfo();
			newOperationInfo.jot = operationInfo.jot;
			newOperationInfo.isClear = operationInfo.isClear;
			newOperationInfo.isNew = false;
			newOperationInfo.isOpen = operationInfo.isOpen;
			mHardOperationInfos.Add(operationInfo.jot.id, newOperationInfo);
		}

		foreach (CombatGroupInfo combatGroupInfo in mCombatGroupInfos.Values)
		{
			CombatGroupInfo newCombatGroupInfo = new CombatGroupInfo();
			newCombatGroupInfo.jcgt = combatGroupInfo.jcgt;
			newCombatGroupInfo.isClear = combatGroupInfo.isClear;
			newCombatGroupInfo.isNew = false;
			newCombatGroupInfo.isOpen = combatGroupInfo.isOpen;
			mHardCombatGroupInfos.Add(combatGroupInfo.jcgt.id, newCombatGroupInfo);
		}

		foreach (CombatInfo combatInfo in mCombatInfos.Values)
		{
		    CombatInfo newCombatInfo = new CombatInfo();
		    newCombatInfo.jct = combatInfo.jct;
		    newCombatInfo.isClear = combatInfo.isClearHard;
		    newCombatInfo.isNew = false;
			newCombatInfo.isOpen = combatInfo.isClear;
			newCombatInfo.isPlaying = combatInfo.isPlaying;
		    mHardCombatInfos.Add(combatInfo.jct.id, newCombatInfo);
		}
	}

	/// <summary>
	/// Rebuilds the hard set from the easy one, deriving open flags from previous items and group
	/// order instead of copying them.
	/// </summary>
	public static void RefreshOperationHard_For_EasyHardMode()
	{
		// Visible groups keyed by order; two groups with the same order make Add throw.
		Dictionary<int, CombatGroupInfo> openCombatGroup = new Dictionary<int, CombatGroupInfo>(); 

		mHardOperationInfos.Clear();
		mHardCombatGroupInfos.Clear();
		mHardCombatInfos.Clear();
		openCombatGroup.Clear();

		//hard는 오픈여부가 무조건false로 옴.
		//그래서easy에서의 이전의 operation을 클리어 했는지 여부로 오픈여부를 판단하ㅗ고 생성.
		foreach (OperationInfo operationInfo in mOperationInfos.Values)
		{
			OperationInfo newOperationInfo = new OperationInfo();
			
			newOperationInfo.jot = operationInfo.jot;
			
			// A first operation opens; a later one opens when its easy predecessor is cleared. The
			// indexer throws if previous names an operation missing from the easy set.
			if (string.IsNullOrEmpty(operationInfo.jot.previous))
			{
				newOperationInfo.isClear = false;
				newOperationInfo.isNew = false;
				newOperationInfo.isOpen = true;
			}
			else
			{
				OperationInfo previousOpInfo =
					mOperationInfos [operationInfo.jot.previous];
				
				newOperationInfo.isClear = false;
				newOperationInfo.isNew = false;
				newOperationInfo.isOpen = previousOpInfo.isClear;
			}
			mHardOperationInfos.Add(operationInfo.jot.id, newOperationInfo);
		}
		
		//사실상 hard는 마지막combatgroup만 필요해서 고려하는데
		//operationtype이 easy에만 존재하기에 combatgroup도
		//없어버림. 그래서 operation검색
		foreach (CombatGroupInfo combatGroupInfo in mCombatGroupInfos.Values)
		{
			// Groups whose operation is not in the hard set are skipped, which drops groups of
			// other nationalities.
			if (!mHardOperationInfos.ContainsKey(combatGroupInfo.jcgt.operation_type))
				continue;
			
			CombatGroupInfo newCombatGroupInfo = new CombatGroupInfo();
			
			newCombatGroupInfo.jcgt = combatGroupInfo.jcgt;
			newCombatGroupInfo.isClear = false;
			newCombatGroupInfo.isNew = false;
			newCombatGroupInfo.isOpen = false;

			mHardCombatGroupInfos.Add(combatGroupInfo.jcgt.id,
			                          newCombatGroupInfo);

			// Hidden, totalwar and secretweapon groups stay in the hard set but are left out of
			// the order-based opening.
			if (combatGroupInfo.jcgt.hidden ||
			    "totalwar" == combatGroupInfo.jcgt.category ||
			    "secretweapon" == combatGroupInfo.jcgt.category)
				continue;

			openCombatGroup.Add(combatGroupInfo.jcgt.order, newCombatGroupInfo);
		}

		//combatgroup오픈은 이전것의 클리어여부로 판단.
		foreach (CombatGroupInfo combat_group_info in openCombatGroup.Values)
		{
			// Order 1 or lower opens outright; order n copies the cleared flag of the group with
			// order n-1, and the lookup throws if no visible group has that order. No group is
			// cleared yet at this point, and the combat pass below recomputes opening from
			// previous.
			if(1 < combat_group_info.jcgt.order)
			{
				CombatGroupInfo old_operation_info = 
					openCombatGroup[combat_group_info.jcgt.order - 1];
				//하나밖에 없는 APP1의 경우 order0->0임으로 앞에것에 접근하면 에러
				//그래서order를 조건으로 검색

				combat_group_info.isOpen = old_operation_info.isClear;
			}else
			{
				combat_group_info.isOpen = true;
			}
		}
		
		// Hard combats are made only for groups kept above; cleared means an elite win in the easy
		// data.
		foreach (CombatInfo jd in mCombatInfos.Values)
		{
			//easy인 mCombatInfos로부터 순회하고
			//hard인 mHardCombatGroupInfos와마찬가지로 hidden, attack카테고리들은 걸름
			if (!mHardCombatGroupInfos.ContainsKey(jd.jct.combat_group_type)) continue;

			//여기에서 collection 돌릴때 c#은 값을 바꾸려고 하는경우 에러가 나서
			//새로 생성해서 작업.
			CombatInfo newCombatInfo = new CombatInfo();
			newCombatInfo.jct = jd.jct;
			newCombatInfo.isClear = jd.isClearHard;
			newCombatInfo.isNew = false;
			newCombatInfo.isOpen = false;
			newCombatInfo.isPlaying = jd.isPlaying;

			//Hard모드의 전투가 1 이상인건 Hard로 클리어함을 의미. 그리고 전투그룹의 마지막것만 Hard로 클리어하면
			//된다.
			if (newCombatInfo.isClear && jd.jct.order == 4)
			{
				CombatGroupInfo gpInfo = mHardCombatGroupInfos[jd.jct.combat_group_type];
				gpInfo.isClear = true; //그룹도 클리어!
			}
			
			mHardCombatInfos.Add(jd.jct.id, newCombatInfo);
		}
		
		//전투도 전투그룹과 마찬가지로 첫번째 전투는 그룹오픈여부로, 전투그룹내 두번째 전투부터는 이전전투는 클리어유무로.
		//전투가 클할을 보면 전투그룹도 열리므로 그룹클리어는 끝부분에서 하였음.
		foreach (CombatInfo jd in mHardCombatInfos.Values)
		{
			if (string.IsNullOrEmpty(jd.jct.previous))
			{
				CombatGroupInfo gpInfo = mHardCombatGroupInfos [jd.jct.combat_group_type];

				if (mHardCombatGroupInfos.ContainsKey(gpInfo.jcgt.previous))
				{
					CombatGroupInfo preGpInfo =
						mHardCombatGroupInfos [gpInfo.jcgt.previous];
					gpInfo.isOpen = preGpInfo.isClear;
				}

				jd.isOpen = gpInfo.isOpen;
			}
			else
			{
				// The indexer throws if the previous combat is not in the hard set.
				CombatInfo preInfo = mHardCombatInfos [jd.jct.previous];

				jd.isOpen = preInfo.isClear;
				if (preInfo.isClear)
				{
					Debug.LogWarning("this open : " + jd.jct.id + " prev cleared : " + preInfo.jct.id);
				}
			}
		}
	}
}
