/*
 * Building holds a building's server data, its type and its scene object. Buildings keeps Building
 * objects in a list-backed dictionary keyed by the data's id. Update swaps in new data, looks up
 * the type again when the type id changed, and makes sure the object has a BuildingControl. It
 * then starts or stops the production display and mirrors the object to match its direction.
 * TooltipUpdate runs Update again with the current copy from Mode.me.buildings.
 */
using System.Collections;
using UnityEngine;

public class Building
{
    public enum STATE
    {
        IDLE,
        BUILD_START,
        INSTANT_FINISH,
        BUILD_FINISH,
        BUILD_CANCEL
    }

    private STATE state_ = STATE.IDLE;
    public JsonBuilding jvalue_ = null;
    private BuildingType type_;
    private GameObject go_;
    public Vector3 Position;

    /// <summary>
    /// 基本コンストラクタ
    /// </summary>
    /// <param name="_jb"></param>
    /// <param name="_type"></param>
    /// <param name="_go"></param>
    public Building(JsonBuilding _jb, BuildingType _type, GameObject _go)
    {
        jvalue_ = _jb;
        type_ = _type;
        go_ = _go;
    }

    public STATE State
    {
        get {
            return state_;
        }
    }

    public void SetState(STATE _s)
    {
        state_ = _s;
    }

    public void TooltipUpdate()
    {
        JsonBuilding _jb;
        if (jvalue_ != null && Mode.me.buildings.TryGetValue(jvalue_.id, out _jb)) {
            this.Update(_jb);
        }
    }

    public BuildingType Type
    {
        get {
            return type_;
        }
    }

    public GameObject gameObject
    {
        get {
            return go_;
        }
    }

    public void Update(JsonBuilding _jb)
    {
        jvalue_ = _jb;
        jvalue_.OnUpdate(Time.realtimeSinceStartup);

        // The comparison reads the current type's id, so type_ must be set before Update runs.
        if (_jb.building_type != type_.id_) {
            // 建物レベルが変わったので、建物タイプを再取得
            BuildingType _bt = BuildingTypes.Instance.LDict.Get(_jb.building_type);
            type_ = _bt;
        }

        if (go_ != null) {
            BuildingControl _comp = Util.GetBuildingControl(go_);
            if (_comp == null) {
                _comp = Util.AddComponent_BuildingControl(this, go_);
            }

            if (_jb.current_item != null) {
                Util.StartCoroutine(StartProductionCoroutine(_comp, _jb.current_item));
            } else {
                if (_comp.buildStat != null) {
                    _comp.buildStat.inProgress_ = false;
                }
                _comp.HideTooltipComplete();
            }

            Vector3 s = go_.transform.localScale;
            // The x scale flips only when its sign disagrees with the direction: "R" needs a
            // positive x and "L" a negative one. For example, x = -1 with "R" becomes 1. Any other
            // direction leaves the scale unchanged.
            if ((("R" == jvalue_.direction) && (s.x < 0)) ||
                (("L" == jvalue_.direction) && (s.x > 0))) {
                go_.transform.localScale = new Vector3(-s.x, s.y, s.z);
            }
        }
    }

    private static IEnumerator StartProductionCoroutine(BuildingControl _comp, JsonBuildingItem _jci)
    {
        // The yield delays StartProduction by one frame.
        yield return null;
        _comp.StartProduction(_jci);
    }
}

/// <summary>
/// 拠点リストを管理するクラス
/// </summary>
public class Buildings
{
    public ListedDictionary<int, Building> LDict;

    public Buildings()
    {
        LDict = new ListedDictionary<int, Building>();
    }

    public Building Add(JsonBuilding _jb, BuildingType type, GameObject go)
    {
        Building _b = new Building(_jb, type, go);
        LDict.Add(_jb.id, _b);
        return _b;
    }
};
