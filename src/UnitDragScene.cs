using UnityEngine;

/// <summary>
/// Placing units before a battle. The unit list puts units onto cells through SetBattleUnit and
/// SetUnitToBorder; on the field a placed unit can be dragged to another cell of its side or off
/// the field back into the list, and a tap on a cell arms dynamite or the mine detector there.
/// </summary>
public class UnitDragScene : MonoBehaviour
{
	BattleUnit mUnit;
	FieldUnit mPressedFU;
	FieldUnit mTargetFU;
	bool mDragging;
	Vector3 mPressPos;

	// A press that moves farther than this, in pixels scaled by DPI, is a drag.
	const float dragThreshold = 20f;

	public bool isDragUnit
	{
		get { return mDragging; }
	}

	/// <summary>
	/// The unit the next SetUnitToBorder places; null for an obstacle placed by the list itself.
	/// </summary>
	public void SetBattleUnit(BattleUnit bu)
	{
		mUnit = bu;
	}

	/// <summary>
	/// Puts the unit set by SetBattleUnit on the cell; canRemove lets the player drag it off again.
	/// With no unit set the cell already holds a new obstacle and only the markings are renewed.
	/// </summary>
	public void SetUnitToBorder(FieldUnit borderFU, bool canRemove = false)
	{
		if (borderFU == null)
		{
			return;
		}
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		if (mUnit != null)
		{
			borderFU.category = borderFU.isLeftArea ? "cat-myunit" : "enemy";
			wbf.AddUnit(mUnit, borderFU, true);
			if (borderFU.isLeftArea)
			{
				wbf.AddMyFieldUnit(borderFU);
			}
			if (canRemove)
			{
				borderFU.isEditable = true;
			}
		}
		borderFU.area_.CheckLatticeDeploy();
	}

	/// <summary>
	/// Drops a drag in progress; the unit stays where it was.
	/// </summary>
	public void ForceReleaseUnit()
	{
		EndDrag();
	}

	void Update()
	{
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		// Units are placed only while the deploy list is up; it goes when the battle starts.
		if (wbf == null || wbf.BFArea1_ == null || Camera.main == null || WarcloudApp.BF.UI.BattleUnits == null)
		{
			EndDrag();
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			// A press on a UI widget, whose collider name has no ':', is not for the field.
			RaycastHit hit = UICamera.lastHit;
			if (hit.collider != null && hit.collider.name.IndexOf(':') < 0 && hit.collider.name != "ZeroGround")
			{
				mPressedFU = null;
				return;
			}
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			mPressedFU = wbf.HitBorder(ray);
			mTargetFU = null;
			mPressPos = Input.mousePosition;
		}
		else if (Input.GetMouseButton(0) && mPressedFU != null)
		{
			if (!mDragging && CanDrag(mPressedFU)
				&& (Input.mousePosition - mPressPos).magnitude > dragThreshold * Util.GetDPISize())
			{
				mDragging = true;
				MouseControl_Battle.isDraggingUnit = true;
			}
			if (mDragging)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				mTargetFU = wbf.HitBorder(ray);
				if (mTargetFU != null && mTargetFU.area_ == mPressedFU.area_)
				{
					wbf.fieldMgr.ShowUnitMove(mPressedFU.basisFU, mTargetFU, CanPlace(mPressedFU, mTargetFU));
				}
				else
				{
					wbf.fieldMgr.HideUnitMoveTile();
				}
			}
		}
		else if (Input.GetMouseButtonUp(0) && mPressedFU != null)
		{
			if (mDragging)
			{
				Drop(wbf);
			}
			else
			{
				Tap(wbf, mPressedFU);
			}
			EndDrag();
		}
	}

	bool CanDrag(FieldUnit fu)
	{
		return fu.bunit != null && fu.isEditable && !fu.isEnemy;
	}

	bool CanPlace(FieldUnit fromFU, FieldUnit toFU)
	{
		BattleUnit bu = fromFU.bunit;
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		return toFU.area_ == fromFU.area_
			&& wbf.IsEmptyBorder(toFU.area_.FieldUnits, toFU.x, toFU.y, bu.Type.size_, bu);
	}

	/// <summary>
	/// A unit dropped on a free cell of its side moves there; dropped off the field it goes back
	/// into the list.
	/// </summary>
	void Drop(WarcloudBattlefield wbf)
	{
		BattleUnit bu = mPressedFU.bunit;
		if (mTargetFU == null)
		{
			wbf.RemoveMyFieldUnit(mPressedFU);
			RefreshUnitList();
			return;
		}
		if (mTargetFU.Contains(mPressedFU) || !CanPlace(mPressedFU, mTargetFU))
		{
			return;
		}
		wbf.RemoveMyFieldUnit(mPressedFU);
		mUnit = bu;
		SetUnitToBorder(mTargetFU, true);
		mUnit = null;
		wbf.UpdateLatticeForDeploy(bu);
		RefreshUnitList();
	}

	/// <summary>
	/// With dynamite or the mine detector armed, the tapped cell is where it is used; otherwise the
	/// unit's information is shown.
	/// </summary>
	void Tap(WarcloudBattlefield wbf, FieldUnit fu)
	{
		if (wbf.isDynamiteSelectMode)
		{
			wbf.UseDynamite(fu, GetItemPattern("dynamite"));
		}
		else if (wbf.isMineDetectMode)
		{
			wbf.UseMineDetector(fu, GetItemPattern("mine-detector"));
		}
		else if (fu.bunit != null)
		{
			Helper.View.Combat.ShowUnitInfo(fu);
		}
	}

	/// <summary>
	/// The cells an item works on, from the obstacle type of the same id; one cell when it has none.
	/// </summary>
	static int[,] GetItemPattern(string itemID)
	{
		JsonCombatObstacleType type;
		if (Mode.meta.combatObstacleTypes.TryGetValue(itemID, out type) && type.damage_pattern != null && type.damage_pattern.Length > 0)
		{
			return type.damage_pattern;
		}
		return new int[,] { { 1 } };
	}

	void RefreshUnitList()
	{
		if (WarcloudApp.BF.UI.BattleUnits == null)
		{
			return;
		}
		UI.BattleUnitHandler handler = WarcloudApp.BF.UI.BattleUnits.GetComponent<UI.BattleUnitHandler>();
		if (handler != null)
		{
			handler.RestoreUnit();
		}
	}

	void EndDrag()
	{
		if (mDragging)
		{
			MouseControl_Battle.isDraggingUnit = false;
			if (WarcloudApp.BF.CoreScript != null)
			{
				WarcloudApp.BF.CoreScript.fieldMgr.HideUnitMoveTile();
			}
		}
		mDragging = false;
		mPressedFU = null;
		mTargetFU = null;
	}
}
