/*
 * Fills the building info panel with a name label scaled down for long text, a description, and
 * detail rows in expandPanel. There are three entry points: a building type, ground removal and a
 * base-camp style. Each first makes sure the label objects are synced, then clears the columns
 * before adding its own rows.
 */
using UnityEngine;

public class _tooltip_building_info : MonoBehaviour
{
    public UI.LabelObject mName;
    public UI.LabelObject mComment;

    /// <summary>
    /// Makes Sync run its body once, whether Start or an Update method calls it first.
    /// </summary>
    bool mSync = false;

    public UIExpandPanel    expandPanel;

    // Use this for initialization
    void Start()
    {
        Sync();
    }

    public void Sync()
    {
        if(mSync == false)
        {
            mName.Sync();
            mComment.Sync();
            mSync = true;
        }
    }

    // Update is called once per frame
    void Update()
    {


    }

    public void UpdateInfo(JsonBuildingType _jbt)
    {
        Sync();

        expandPanel.ClearColumns();

        mName.label_.text = _jbt.name;
        // Thresholds are checked longest first: 30+ characters scale to 13, 27-29 to 14, 24-26 to
        // 15, 22-23 to 16, 19-21 to 17, 17-18 to 18, and exactly 16 to 20. At 15 or fewer the
        // label keeps whatever scale it already has, which is not reset here.
        if (mName.label_.text.Length > 29)
            mName.label_.transform.localScale = new Vector3(13f, 13f, 1);
        else if (mName.label_.text.Length > 26)
            mName.label_.transform.localScale = new Vector3(14f, 14f, 1);
        else if (mName.label_.text.Length > 23)
            mName.label_.transform.localScale = new Vector3(15f, 15f, 1);
        else if (mName.label_.text.Length > 21)
            mName.label_.transform.localScale = new Vector3(16f, 16f, 1);
        else if (mName.label_.text.Length > 18)
            mName.label_.transform.localScale = new Vector3(17f, 17f, 1);
        else if (mName.label_.text.Length > 16)
            mName.label_.transform.localScale = new Vector3(18f, 18f, 1);
        else if (mName.label_.text.Length > 15)
            mName.label_.transform.localScale = new Vector3(20f, 20f, 1);

        mComment.label_.text = _jbt.description;

        // Rows appear in this order: construct reward, the landmark bonus for the landmark
        // category, the cost label with the first build cost, and a limit note when
        // IsEnableBuildCount returns false.
        UI.TooltipUtil.AddColumn_ConstructReward(expandPanel, _jbt.construct_reward);

        if(_jbt.category == "landmark")
            UI.TooltipUtil.AddColumn_LandmarkBonus(expandPanel);

        UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_cost"));
        UI.TooltipUtil.AddColumn_BuildCost(expandPanel, _jbt.build_costs[0]);

        if (!UI.BuildingTypeList.IsEnableBuildCount(_jbt))
            UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_build_count_limit"));
    }

    public void UpdateInfoRemoveGround(BuildingType _bt)
    {
        Sync();

        expandPanel.ClearColumns();

        mName.label_.text = _bt.name_;
        // Same name scaling as UpdateInfo.
        if (mName.label_.text.Length > 29)
            mName.label_.transform.localScale = new Vector3(13f, 13f, 1);
        else if (mName.label_.text.Length > 26)
            mName.label_.transform.localScale = new Vector3(14f, 14f, 1);
        else if (mName.label_.text.Length > 23)
            mName.label_.transform.localScale = new Vector3(15f, 15f, 1);
        else if (mName.label_.text.Length > 21)
            mName.label_.transform.localScale = new Vector3(16f, 16f, 1);
        else if (mName.label_.text.Length > 18)
            mName.label_.transform.localScale = new Vector3(17f, 17f, 1);
        else if (mName.label_.text.Length > 16)
            mName.label_.transform.localScale = new Vector3(18f, 18f, 1);
        else if (mName.label_.text.Length > 15)
            mName.label_.transform.localScale = new Vector3(20f, 20f, 1);

        mComment.label_.text = _bt.description_;

        // Ground removal shows a single free-cost row.
        UI.TooltipUtil.AddColumn_Label(expandPanel, LangConf.GetText("text_tooltip_column_cost_free"));
    }

    public void UpdateBasecampStyle(BasecampStyleType style)
    {
        Sync();

        expandPanel.ClearColumns();

        mName.label_.text = style.name;

        // Same name scaling; the description row is added through AddColumn_DetailLabel with 44.0f
        // as its last argument.
        if (mName.label_.text.Length > 29)
            mName.label_.transform.localScale = new Vector3(13f, 13f, 1);
        else if (mName.label_.text.Length > 26)
            mName.label_.transform.localScale = new Vector3(14f, 14f, 1);
        else if (mName.label_.text.Length > 23)
            mName.label_.transform.localScale = new Vector3(15f, 15f, 1);
        else if (mName.label_.text.Length > 21)
            mName.label_.transform.localScale = new Vector3(16f, 16f, 1);
        else if (mName.label_.text.Length > 18)
            mName.label_.transform.localScale = new Vector3(17f, 17f, 1);
        else if (mName.label_.text.Length > 16)
            mName.label_.transform.localScale = new Vector3(18f, 18f, 1);
        else if (mName.label_.text.Length > 15)
            mName.label_.transform.localScale = new Vector3(20f, 20f, 1);

        mComment.label_.text = style.description;

        UI.TooltipUtil.AddColumn_DetailLabel(expandPanel, LangConf.GetText("text_tooltip_column_basecamp_style_desc"), 44.0f);
    }
}
