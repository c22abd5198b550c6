/*
 * Builds the purchase-reward event panel. On Start it fetches that event and adds one condition
 * column per condition under Panel_Condition, selecting the first claimable column or else the
 * first column. Columns report checkbox changes back through SelectCondition and
 * DeselectCondition, which keep one column checked and rebuild the reward list for it. The reward
 * list is rebuilt in a coroutine guarded by the refreshing flag, so overlapping rebuilds wait
 * their turn, and mLastSelect records the chosen column.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class cash_event_dialog : MonoBehaviour
{
    public UILabel Label_Title;
    public UILabel Label_Current;
    public GameObject Panel_Condition;
    public GameObject Panel_Reward;
    public UIGrid Grid_Reward;
    public GameObject Prefab_CondColumn;
    public GameObject Prefab_ItemColumn;
    public GameObject Prefab_ResourceColumn;

    /// <summary>
    /// The currently selected column; null means nothing is chosen yet, which is the condition
    /// AddCondition and RefreshCashEvent test before picking a default.
    /// </summary>
    [HideInInspector]
    public column_charge_event_condition mLastSelect = null;

    JsonGameEvent mEvent = null;

    void Start()
    {
        var ev = Mode.GetGameEvent("purchase-reward");
        if (ev != null)
            RefreshCashEvent(ev);
    }

    void Update()
    {
    
    }

    void RefreshCashEvent(JsonGameEvent ge)
    {
        this.mEvent = ge;

        this.Label_Title.text = ge.title;
        this.Label_Current.text = ge.current.ToString();

        column_charge_event_condition first = null;
        int index = 0;
        // index numbers the columns in condition order, giving names such as Column_03.
        foreach (var gc in ge.conditions)
        {
            var column = AddCondition(ge, gc, index++);
            if (first == null)
                first = column;
        }

        // No claimable column was found during the loop, so the first column added becomes the
        // selection.
        if (mLastSelect == null)
            SelectAtFirst(first);
    }

    column_charge_event_condition AddCondition(JsonGameEvent ge, JsonGameEventCondition gc, int index)
    {
        GameObject ccObj = NGUITools.AddChild(Panel_Condition, Prefab_CondColumn);
        ccObj.name = string.Format("Column_{0:d2}", index);
        column_charge_event_condition column = ccObj.GetComponent<column_charge_event_condition>();
        if (column != null)
        {
            column.event_target = this.gameObject;
            column.RefreshInfo(ge, gc);

            // first
            if (mLastSelect == null && column.can_recv)
                SelectAtFirst(column);
        }

        return column;
    }

    /// <summary>
    /// Checks the column and starts its reward rebuild without unchecking any other column, so it
    /// suits the initial selection only.
    /// </summary>
    void SelectAtFirst(column_charge_event_condition cc)
    {
        cc.Check_Select.isChecked = true;
        StartCoroutine(CO_RefreshReward(cc));
        this.mLastSelect = cc;
    }

    void SelectCondition(column_charge_event_condition selectCC)
    {
        // Choosing the column that is already selected does nothing, so the reward list is not
        // rebuilt.
        if (mLastSelect != selectCC)
        {
            column_charge_event_condition[] clist = this.gameObject.GetComponentsInChildren<column_charge_event_condition>();
            foreach (var cc in clist)
            {
                bool isChecked = cc.Check_Select.isChecked;
                if (isChecked && cc != selectCC)
                {
                    cc.Check_Select.isChecked = false;
                }
            }
                
            StartCoroutine(CO_RefreshReward(selectCC));
            this.mLastSelect = selectCC;
        }
    }

    void DeselectCondition(column_charge_event_condition selectCC)
    {
        // prevent deselect
        int selected_cnt = 0;
        column_charge_event_condition[] clist = this.gameObject.GetComponentsInChildren<column_charge_event_condition>();
        foreach (var cc in clist)
        {
            bool isChecked = cc.Check_Select.isChecked;
            if (isChecked)
                selected_cnt++;
        }
        // The uncheck left no column checked, so the same column is checked again and a selection
        // always remains.
        if (selected_cnt == 0)
            selectCC.Check_Select.isChecked = true;
    }

    bool refreshing = false;

    System.Collections.IEnumerator CO_RefreshReward(column_charge_event_condition cc)
    {
        // A rebuild already running makes this one wait one frame at a time, so two rebuilds never
        // interleave their destroying and adding of rows.
        if (refreshing)
        {
            while (refreshing)
                yield return null;
        }
        refreshing = true;

        for (int i = 0; i < Grid_Reward.transform.childCount; ++i)
        {
            Transform t = Grid_Reward.transform.GetChild(i);
            // Destroy takes effect at the end of the frame, so the yield that follows lets the old
            // rows go before new ones are added.
            GameObject.Destroy(t.gameObject);
        }
        yield return null;

        var r = cc.gc.reward;
        if (r.items != null && r.items.Length > 0)
        {
            foreach (var item in r.items)
            {
                AddRewardItem(item);
            }
        }

        // Resource rewards get one column each, with the count taken from
        // CommonRewardDialog.GetRewardPanelCount; a prefab without common_item_column leaves its
        // slot in panels null.
        int panelCount = CommonRewardDialog.GetRewardPanelCount(r);
        if (panelCount > 0)
        {
            CommonRewardDialog.RewardPanel[] panels = new CommonRewardDialog.RewardPanel[panelCount];
            for (int i = 0; i < panelCount; ++i)
            {
                GameObject go = NGUITools.AddChild(Panel_Reward, Prefab_ResourceColumn);

                common_item_column column = go.GetComponent<common_item_column>();
                if (column != null)
                {
                    var panel = new CommonRewardDialog.RewardPanel(column);
                    panels[i] = panel;
                }
            }
            // show
            CommonRewardDialog.ShowRewardPanel(panels, r);
        }

        Grid_Reward.Reposition();

        refreshing = false;
    }

    void AddRewardItem(JsonGenericItem item)
    {
        GameObject go = NGUITools.AddChild(Panel_Reward, Prefab_ItemColumn);
        common_item_column column = go.GetComponent<common_item_column>();
        if (column != null)
        {
            CommonRewardDialog.RewardPanel panel = new CommonRewardDialog.RewardPanel(column);
            CommonRewardDialog.ShowItemPanel(panel, item);
        }
    }

    void Close()
    {
        GameObject.Destroy(this.gameObject);
    }

    void OnClickChargeNow()
    {
        Close();
        // The event dialog is destroyed before the cash dialog opens.
        Helper.View.PopupCashDialog();
    }

    void OnClickHelp()
    {
        // mEvent is set only by RefreshCashEvent, which runs from Start when the event exists.
        Util.AddHelpPanel(string.Empty, mEvent.description, null);
    }
}
