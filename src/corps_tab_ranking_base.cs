/*
 * Shows a long ranking list with a fixed pool of at most 24 column objects, and reuses those
 * objects while the list is dragged. GetRankingItems turns the top and nearby ranking arrays into
 * one display sequence, with empty placeholder items marking gaps. mColumns maps list indices to
 * the column objects now on the grid. ShiftColumns is run by a subclass and again when the drag
 * panel's spring stops. It moves a column that has scrolled far off screen to the other end of the
 * pool and refills it through the subclass's ResetRankingItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class corps_tab_ranking_base : MonoBehaviour
{
    /// <summary>
    /// shiftCount sets how many iterations one recycling step makes. totalColumnCount is the pool
    /// size, and recycling does nothing until RankingItems holds more entries than that.
    /// </summary>
    protected const int shiftCount = 2;
    protected const int totalColumnCount = 24;

    public GameObject ColumnPrefab;
    public UI.GridObject Grid;


    public GameObject dragPanel;

    /// <summary>
    /// Fills a column object from one entry. It is used both for newly created columns and for
    /// recycled ones that switch to another entry.
    /// </summary>
    protected abstract void ResetRankingItem(JsonCorpsRanking item, GameObject go);

    /// <summary>
    /// Each key is the index into RankingItems of the entry that column shows. The smallest and
    /// largest keys mark the two ends of the pool.
    /// </summary>
    protected Dictionary<int, GameObject> mColumns = new Dictionary<int, GameObject>();

    protected List<JsonCorpsRanking> RankingItems;

    /// <summary>
    /// Empty RankingItems act as gap markers. Example: top ranks 1 to 10 with around starting at 25
    /// gives 1..10, empty, 25 onward, empty. If around started at 11, no gap would appear. A
    /// leading empty item appears when top does not start at rank 1, and one trailing empty item is
    /// always yielded.
    /// </summary>
    public IEnumerable GetRankingItems(JsonCorpsRanking[] top, JsonCorpsRanking[] around)
    {
        int last_ranking = -1;
        if (top != null && top.Length > 0)
        {
            if (top[0].ranking > 1)
            {
                yield return new ranking_dialog.RankingItem();
            }

            foreach (var item in top)
            {
                last_ranking = Mathf.Max(item.ranking, last_ranking);
                yield return new ranking_dialog.RankingItem(item);
            }
        }
        if (around != null && around.Length > 0)
        {
            // With no top entries, last_ranking stays -1, so an around list starting at rank 1 or
            // higher gets a leading gap.
            if (around[0].ranking > last_ranking + 1)
            {
                yield return new ranking_dialog.RankingItem();
            }

            foreach (var item in around)
            {
                yield return new ranking_dialog.RankingItem(item);
            }
        }

        yield return new ranking_dialog.RankingItem();
    }

    protected void ShiftColumns()
    {
        if (null == this.RankingItems || RankingItems.Count <= totalColumnCount)
            return;

        int min_idx = -1;
        int max_idx = -1;
        // Finds the lowest and highest index now shown; -1 means no key has been seen yet.
        foreach (var kvp in mColumns)
        {
            var idx = kvp.Key;
            min_idx = min_idx >= 0 ? Mathf.Min(min_idx, idx) : idx;
            max_idx = max_idx >= 0 ? Mathf.Max(max_idx, idx) : idx;
        }

        Camera camera = WarcloudApp.UICam.mainObject.camera;

        GameObject go_min = null;
        GameObject go_max = null;
        mColumns.TryGetValue(min_idx, out go_min);
        mColumns.TryGetValue(max_idx, out go_max);

        if (go_min != null && go_max != null)
        {
            Vector3 pos_min = go_min.transform.position;
            Vector3 screen_min = camera.WorldToScreenPoint(pos_min);

            Vector3 pos_max = go_max.transform.position;
            Vector3 screen_max = camera.WorldToScreenPoint(pos_max);

            // Off-screen margin in pixels, scaled with screen density: a DPI size of 3.66 gives
            // exactly 50.
            float d = 50.0f * (Util.GetDPISize() / 3.66f);

            // If the lowest-index column is far above the screen, a column from that end is reused
            // below the highest one for the next index. If the highest-index column is far below
            // the screen, the reverse happens.
            if (screen_min.y >= Screen.height + Screen.height + d)
            {
                this.ShiftColumns(min_idx, max_idx + 1, shiftCount, false, go_max);
            }
            else if (screen_max.y < -Screen.height - d)
            {
                this.ShiftColumns(max_idx, min_idx - 1, shiftCount, true, go_min);
            }
        }
    }

    /// <summary>
    /// Moves pooled columns from index current toward target, stepping both indices by sign after
    /// each iteration. Each moved object is placed a further cell height beyond basisObject, gets
    /// the new entry and is re-keyed in mColumns. Pairs whose from-index is not in mColumns, or
    /// that fall outside RankingItems, are skipped.
    /// </summary>
    private void ShiftColumns(int current, int target, int count, bool moveUp, GameObject basisObject)
    {
        Vector3 pos = basisObject.transform.localPosition;
        float interval = Grid.grid_.cellHeight;
        float offset = 0;

        int sign = (moveUp ? 1 : -1);
        int j = 0;

        for (int i = 0; i < count; i++)
        {
            int idx_from = (current + (j));
            int idx_to = (target + (j));
            j += sign;

            if (null == RankingItems ||
                idx_from < 0 || idx_from >= RankingItems.Count ||
                idx_to < 0 || idx_to >= RankingItems.Count)
                continue;

            GameObject go;
            if(mColumns.TryGetValue(idx_from, out go))
            {
                mColumns.Remove(idx_from);
                if (moveUp)
                {
                    pos.y += interval;
                    offset += interval;
                }
                else
                {
                    pos.y -= interval;
                    offset -= interval;
                }

                go.transform.localPosition = pos;
                this.ResetRankingItem(RankingItems[idx_to], go);
                mColumns.Add(idx_to, go);
            }
        }

        // Hooking the spring's finish runs another check once the drag settles, in case columns
        // are still off screen after this step.
        var panel = dragPanel.GetComponent<SpringPanel>();
        if (null != panel)
        {
            panel.onFinished = OnSpringFinished;
        }
    }

    private void OnSpringFinished()
    {
        this.ShiftColumns();
    }
}
