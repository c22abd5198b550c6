/*
 * Grows a panel vertically as columns are added. Each column's height adds to a running total, and
 * ApplyExpand moves upper and lower panels from their recorded start positions, stretches the
 * scale panels' y scale, and stacks the columns downward from a pivot-dependent start. Start must
 * record original positions and scales first, because the apply steps only touch panels found in
 * those dictionaries. AddColumn, ClearColumns and SetAdditionalScale reapply at once, and Update
 * reapplies when expandCount differs from its last applied value.
 */
using UnityEngine;
using System.Collections.Generic;

// 확장 패널을 구성하는 컬럼을 꽁지에다 적재하는 확장 패널상속.
public class UIExpandPanel : UI.ScriptBase
{
	public enum ExpandPivot
	{
		Top,
		Center,
		Bottom,
	}

	private int expandCount = 0;
	/// <summary>
	/// Sum of heights passed to AddColumn, reset to zero by ClearColumns; every offset and stretch
	/// is derived from it.
	/// </summary>
	private float totalColumnHeight = 0f;

	public ExpandPivot expandPivot = ExpandPivot.Center;

	public GameObject columnPanel= null;

	public GameObject[] upperPanels= null;
	public GameObject[] lowerPanels= null;
	public GameObject[] scalePanels= null;

	private int prevExpandCount = 0;

	/// <summary>
	/// Offsets are added to these recorded values, not to current positions, so repeated
	/// ApplyExpand calls never accumulate.
	/// </summary>
	private Dictionary<GameObject, Vector3> orgPositions = new Dictionary<GameObject, Vector3>();
	private Dictionary<GameObject, Vector3> orgScales = new Dictionary<GameObject, Vector3>();

	// column인스턴스와 그 높이를 매핑.
	private Dictionary<GameObject, float> columnHeights = new Dictionary<GameObject, float>();

	/// <summary>
	/// Added to the scale panels on every axis; its y also pushes the lower panels down, fully for
	/// Top, by half for Center and not at all for Bottom.
	/// </summary>
	private Vector3 additionalScale = Vector3.zero; // 스케일 조정을 위한 값.

	void Start()
	{
		if (columnPanel == null) {
			// Without an assigned columnPanel, columns are added under this object.
			columnPanel = gameObject;
		}

		for (int i = 0; i < upperPanels.GetLength(0); ++i)
		{
			Vector3 orgLocalPos = upperPanels[i].transform.localPosition;
			orgPositions.Add(upperPanels[i], orgLocalPos);
		}

		for (int i = 0; i < lowerPanels.GetLength(0); ++i)
		{
			Vector3 orgLocalPos = lowerPanels[i].transform.localPosition;
			orgPositions.Add(lowerPanels[i], orgLocalPos);
		}

		for (int i = 0; i < scalePanels.GetLength(0); ++i)
		{
			Vector3 orgLocalScale = scalePanels[i].transform.localScale;
			orgScales.Add(scalePanels[i], orgLocalScale);
		}

		ApplyExpand();
	}
	
	void Update()
	{
		if (prevExpandCount != expandCount) {
			ApplyExpand();
			prevExpandCount = expandCount;
		}
	}

	// 추가분을 더해주는 스케일을 설정.
	public void SetAdditionalScale(Vector3 scl)
	{
		additionalScale = scl;
		ApplyExpand();
	}

	// 컬럼을 추가한다.
	public GameObject AddColumn(GameObject prefab, float columnHeight)
	{
		GameObject parent = this.columnPanel;
		// The prefix is the child count before adding, so a parent with two children names the new
		// column "2_expand_column".
		string name = parent.transform.childCount.ToString() + "_expand_column";
		GameObject column = AddPrefab(parent, prefab, name);
		totalColumnHeight += columnHeight;
		++expandCount;
		// Columns without an entry here are skipped by ApplyExpandColumnPositions.
		columnHeights.Add(column, columnHeight);
		ApplyExpand();

		return column;
	}

	// 모든 컬럼을 지운다.
	public void ClearColumns()
	{
		ClearPrefabs();
		expandCount = 0;
		totalColumnHeight = 0f;
		columnHeights.Clear();
		ApplyExpand();

	}

	// 확장시키기.
	private void ApplyExpand()
	{
		float rollColumnHeight = totalColumnHeight;
		float expandPositionOfUpper = 0f;
		float expandPositionOfLower = 0f;

		// With total 100 and additionalScale.y 20: Top gives upper 0 and lower -120, Center gives
		// +50 and -60, Bottom gives +100 and 0.
		switch (expandPivot) {
		case ExpandPivot.Top:
			expandPositionOfUpper = 0f;
			expandPositionOfLower = -rollColumnHeight - additionalScale.y;
			break;
		case ExpandPivot.Center:
			expandPositionOfUpper = rollColumnHeight * 0.5f;
			expandPositionOfLower = -rollColumnHeight * 0.5f - additionalScale.y * 0.5f;
			break;
		case ExpandPivot.Bottom:
			expandPositionOfUpper = rollColumnHeight;
			expandPositionOfLower = 0f;
			break;
		}

		ApplyExpandPositions(upperPanels, expandPositionOfUpper);
		ApplyExpandPositions(lowerPanels, expandPositionOfLower);
		// A scale panel with y scale 40 becomes 140 plus additionalScale.y when the columns total
		// 100.
		ApplyExpandScales(scalePanels, totalColumnHeight);
		ApplyExpandColumnPositions();

		// Keeps Update from reapplying a layout that has just been applied.
		prevExpandCount = expandCount;
	}

	// 확장 분을 반영한 위치 적용 루틴.
	private void ApplyExpandPositions(GameObject[] changePanels, float totalExpandHeight)
	{
		if (changePanels == null) {
			return;
		}

		for (int i = 0; i < changePanels.GetLength(0); ++i)
		{
			GameObject applyPanel = changePanels[i];
			Vector3 orgLocalPos;
			if (orgPositions.TryGetValue(applyPanel, out orgLocalPos))
			{
				Vector3 applyLocalPos = orgLocalPos;
				applyLocalPos.y += totalExpandHeight;
				applyPanel.transform.localPosition = applyLocalPos;
			}
		}
	}

	// 확장 분을 반영한 스케일 적용 루틴.
	private void ApplyExpandScales(GameObject[] changePanels, float totalExpandHeight)
	{
		if (changePanels == null) {
			return;
		}

		for (int i = 0; i < changePanels.GetLength(0); ++i)
		{
			GameObject applyPanel = changePanels[i];
			Vector3 orgLocalScl;
			if (orgScales.TryGetValue(applyPanel, out orgLocalScl))
			{
				float additionalScaleX = additionalScale.x;
				float additionalScaleY = additionalScale.y;
				float additionalScaleZ = additionalScale.z;

				float newScaleX = orgLocalScl.x + additionalScaleX;
				float newScaleY = orgLocalScl.y + additionalScaleY + totalExpandHeight;
				float newScaleZ = orgLocalScl.z + additionalScaleZ;

				Vector3 applyLocalScl = new Vector3(newScaleX, newScaleY, newScaleZ);
				applyPanel.transform.localScale = applyLocalScl;
			}
		}
	}

	// 확장 분을 반영한 컬럼 포지션 적용 루틴.
	private void ApplyExpandColumnPositions()
	{
		if (Prefabs == null) {
			return;
		}
		
		// Top starts at 0 so the columns hang below the origin; Center starts half the total up so
		// the stack is centred on it.
		float initialYPos = 0f;
		switch (expandPivot) {
		case ExpandPivot.Center:
			initialYPos = totalColumnHeight * 0.5f;
			break;
		case ExpandPivot.Bottom:
			initialYPos = totalColumnHeight;
			break;
		}
		
		Vector3 applyLocalPos = Vector3.zero;
		applyLocalPos.y += initialYPos;
		
		foreach (GameObject column in Prefabs)
		{
			float columnHeight;
			if (columnHeights.TryGetValue(column, out columnHeight))
			{
				// Stepping half a height before and after places each column's centre: heights 30
				// and 50 under Center start at 40, put the first at 25 and the second at -15, and
				// end at -40.
				applyLocalPos.y -= columnHeight * 0.5f;
				column.transform.localPosition = applyLocalPos;
				applyLocalPos.y -= columnHeight * 0.5f;
			}
		}
	}
}
