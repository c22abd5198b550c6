using UnityEngine;


/// <summary>
/// 建造中ステータスクラス
/// </summary>
public class BuildStatus
{
    private BuildingControl _bc_;               // 建物コントロール
    private BuildType _prodType_;               // 建造物種別
    private JsonUnitType _building_jut;         // 建物の種類情報
    private bool isResearchBuilding;            // 研究所かどうか
    private bool isUnitTypeProd;                // 研究種別が兵器の種類であるかどうか
    public float startTime_;                    // 建造開始時刻
    public float endTime_;                      // 建造終了時刻
    public bool inProgress_;                    // 建造中か?

    /// <summary>
    /// Assignments go through the properties, not the fields, so their setters also cache the
    /// research and unit-type flags.
    /// </summary>
    public BuildStatus(BuildingControl _bc, BuildType _bt = null)
    {
        bc_ = _bc;
        prodType_ = _bt;
        startTime_ = 0f;
        endTime_ = 0f;
        inProgress_ = false;
    }

    private Building building_ {
        get {
            return bc_.building_;
        }
    }

    public BuildingControl bc_ {
        get {
            return _bc_;
        }
        set {
            _bc_ = value;
            // The control must already have its building and type set, or this throws.
            isResearchBuilding = ("research" == _bc_.building_.Type.category_);
            _building_jut = null;
            // _building_jut stays null when no unit type entry matches this building's type id.
            Mode.meta.unitTypes.TryGetValue(_bc_.building_.Type.id_, out _building_jut);
        }
    }

    public BuildType prodType_ {
        get {
            return _prodType_;
        }
        set {
            _prodType_ = value;
            if (_prodType_ != null) {
                isUnitTypeProd = (_prodType_.kind_ == "UnitType");
            }
            else {
                isUnitTypeProd = false;
            }
        }
    }

    /// <summary>
    /// 進捗を取得する
    /// </summary>
    /// <returns>進捗(%)</returns>
    public int GetPercentX()
    {
        float _span = (endTime_ - startTime_);
        float _rt = endTime_ - Time.realtimeSinceStartup;
        // A zero or negative span counts as done, which also keeps the division below from
        // dividing by zero.
        if (_span <= 0f) {
            return 100;
        }
        if (_rt <= 0f) {
            return 100;
        }

        // Example: start 10, end 20 and now 15 gives 50. The cast truncates, so 99.9 reads as 99.
        return (int)(100f * (1f - _rt / _span));
    }

    /// <summary>
    /// Version of GetPercent() using new data fields
    /// </summary>
    public float GetPercentNew()
    {
        //If the complete time is NULL or less than current time
        //We know that 100% is returned
        if (building_.jvalue_.BuildItemCompleteTime != null
                && Time.realtimeSinceStartup < building_.jvalue_.BuildItemCompleteTime) {
            //This value changes every frame with the timer
            float remainingTimeForComplete = (float)building_.jvalue_.BuildItemCompleteTime - Time.realtimeSinceStartup;
            float totalBuildTime = building_.jvalue_.current_item.build_time;
            // For a unit type made in a research building, the span is the unlock_cost time of the
            // unit type entry for this building's type id, not the item's build time.
            if (isResearchBuilding && isUnitTypeProd && _building_jut != null) {
                totalBuildTime = _building_jut.unlock_cost.time;
            }
            // Example: 30 s left of a 120 s total gives 75.
            return (100.0f * (1.0f - remainingTimeForComplete / totalBuildTime));
        }
        
        return (100.0f);
    }

    /// <summary>
    /// 建設が完了しているか
    /// </summary>
    /// <returns>建設が完了しているときtrue</returns>
    public bool Completed()
    {
        // Done at 100 or more, which includes the case where no completion time is set.
        if (100.0f > GetPercentNew()) {
            return (false);
        }

        return (true);
    }

    public float RemainTime()
    {
        float _rt = 0f;

        //If the complete time is NULL
        //then there is no remaining time
        if (building_.jvalue_.BuildItemCompleteTime != null) {
            _rt = (float)building_.jvalue_.BuildItemCompleteTime - Time.realtimeSinceStartup;
            // Clamped so an overdue build reports 0 rather than a negative time.
            if (_rt < 0f) {
                _rt = 0f;
            } 
        }
        
        return _rt;
    }
}
