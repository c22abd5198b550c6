/*
 * Shared base for the ladder ranking tabs: GetRankingItems turns a leaderboard array into row
 * entries padded with empty columns, and ShiftColumns manages a pool of at most totalColumnCount
 * column objects. The pool lives in mColumns, keyed by each column's index into RankingItems. When
 * the top column has scrolled far above the screen it is moved below the bottom one, or the
 * reverse, and refilled through the subclass's ResetRankingItem. A subclass must fill RankingItems
 * and mColumns before ShiftColumns does anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class ladder_tab_ranking_base : MonoBehaviour
{
	protected const int shiftCount = 2;
	/// <summary>
	/// Pool size; a list with no more entries than this is never shifted.
	/// </summary>
	protected const int totalColumnCount = 24;

	public GameObject ColumnPrefab;
	public UI.GridObject Grid;
	public GameObject dragPanel;

	/// <summary>
	/// Example: items ranked 5, 6, 7 yield an empty entry, the three items and a trailing empty
	/// entry. Null or empty input yields a single empty entry.
	/// </summary>
	public IEnumerable GetRankingItems(GetLadderLeaderboard.LeaderboardItem[] items)
		{
		if (items != null && items.Length > 0) {
			// 1위가 아닌 경우, 빈 컬럼 만들기
			if (items[0].ranking > 1) {
				yield return new ranking_dialog.RankingItem();
			}
			
			foreach (GetLadderLeaderboard.LeaderboardItem item in items) {
				yield return new ranking_dialog.RankingItem(item);
			}
		}

		// 마지막은 빈 컬럼
		yield return new ranking_dialog.RankingItem();
	}

	protected abstract void ResetRankingItem(GetLadderLeaderboard.LeaderboardItem item, GameObject go);

	protected Dictionary<int, GameObject> mColumns = new Dictionary<int, GameObject>();
	protected List<GetLadderLeaderboard.LeaderboardItem> RankingItems;
	
	/// <summary>
	/// 보이지 않는 컬럼을 위치를 조작한다.
	/// </summary>
	protected void ShiftColumns()
		{
		if (this.RankingItems == null || (this.RankingItems.Count <= totalColumnCount)) {
			// 아이템이 너무 적으면 무시
			return;
		}

		// 오브젝트를 최초와 최후로 구분하기
		int min_index = -1;
		int max_index = -1;
		
		foreach (var item in this.mColumns) {
			var key = item.Key;
			
			min_index = (min_index >= 0) ? Mathf.Min(min_index, key) : key; 
			max_index = (max_index >= 0) ? Mathf.Max(max_index, key) : key; 
		}	
		
		Camera uiCamera = WarcloudApp.UICam.mainObject.camera;
				
		GameObject min_obj = null;
		GameObject max_obj = null;
		this.mColumns.TryGetValue(min_index, out min_obj);
		this.mColumns.TryGetValue(max_index, out max_obj);
		
		if (min_obj != null && max_obj != null) {
			
			Vector3 worldMin = min_obj.transform.position;
			Vector3 viewportMin = uiCamera.WorldToScreenPoint(worldMin);
			
			Vector3 worldMax = max_obj.transform.position;
			Vector3 viewportMax  = uiCamera.WorldToScreenPoint(worldMax);
			
			// The margin grows with the DPI value; if Util.GetDPISize returns 7.32, the margin is
			// 100.
			var adjustSize = 50.0f * (Util.GetDPISize() / 3.66f);

			// Screen y counts up from the bottom. A column moves only when the top column is
			// beyond twice the screen height plus the margin, or the bottom column is below minus
			// the screen height minus the margin.
			if (viewportMin.y >= Screen.height + Screen.height + adjustSize) {
				this.ShiftColumns( min_index, max_index + 1, shiftCount, false, max_obj );
			} else if (viewportMax.y < -Screen.height - adjustSize) {
				this.ShiftColumns( max_index, min_index - 1, shiftCount, true, min_obj );
			}
		}
	}
	
	/// <summary>
	/// count 만큼 이동
	/// </summary>
	private void ShiftColumns( int current, int target, int count, bool moveUp, GameObject basisObject )
		{		
		// Each pass moves the column at key current + offset to key target + offset, places it one
		// cell height past the previous position starting from the basis row, and refills it.
		Vector3 pos = basisObject.transform.localPosition;
		float cellHeight = Grid.grid_.cellHeight;
		
		float shiftCellHeight = 0.0f;
		
		// With moveUp, rows are placed above the basis row to show earlier entries.
		int step = (moveUp == true) ? 1 : -1;
		int offset = 0;
		
		for (int i = 0; i < count; i++) {
			int currIndex = current + offset;
			int targetIndex = target + offset;
			offset += step;
			
			// 참조 범위 체크
			if (this.RankingItems == null || currIndex < 0 || this.RankingItems.Count <= currIndex || targetIndex < 0 || this.RankingItems.Count <= targetIndex) {
				// Keys outside RankingItems are skipped, so nothing moves past either end of the
				// list.
				continue;
			}
			
			GameObject target_object;
			if (mColumns.TryGetValue(currIndex, out target_object)) {
				mColumns.Remove(currIndex);
				
				// 이동
				if (moveUp) {
					pos.y += cellHeight;
					shiftCellHeight += cellHeight; 
				} else {
					pos.y -= cellHeight;
					shiftCellHeight -= cellHeight; 
				}
				target_object.transform.localPosition = pos;
				
				// 아이템 설정
				this.ResetRankingItem(this.RankingItems[targetIndex], target_object);
		
				mColumns.Add(targetIndex, target_object);
			}
		}
		
		// 풀림 현상이 있을 수 있으므로, 강제 조정함.
		SpringPanel spring = dragPanel.GetComponent<SpringPanel>();
		// Assigning replaces any earlier callback, so the check runs once more when the spring
		// settles.
		if (spring != null) {
			spring.onFinished = new SpringPanel.OnFinished(this.OnSpringFinished);
		}
	}
	
	private void OnSpringFinished ()
		{
		// 재조정
		this.ShiftColumns();
	}
}
