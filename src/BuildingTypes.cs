/*
 * Builds a dictionary of BuildingType objects from the metadata's building types the first time
 * Instance is read, skipping types whose version is not available. For each type it turns the
 * metadata item list into BuildType entries, resolving each item to a unit, game item, tactic or
 * ammo type, and then sorts the entries by required player level. Unit and game item types come
 * from their own singletons, so those must be able to load when this runs.
 */
using UnityEngine;

public class BuildingTypes
{
    private static BuildingTypes instance_ = null;                      // インスタンス

    public ListedDictionary<string, BuildingType> LDict;                // 建物種類辞書クラス

    /// <summary>
    /// 基本コンストラクタ
    /// </summary>
    public BuildingTypes()
    {
        LDict = new ListedDictionary<string, BuildingType>();

        // Loading runs inside the constructor, so the dictionary is already filled when Instance
        // returns it.
        this.LoadJson();
    }

    /// <summary>
    /// 建物種類情報インスタンス呼び出し
    /// </summary>
    public static BuildingTypes Instance {
        get {
            if (instance_ == null) {
                instance_ = new BuildingTypes();
                if (instance_ == null && DebugHelper.enableLog) {
                    Debug.LogError("Fail to get Building Type Manager Instance");
                }
            }

            return (instance_);
        }
    }

    /// <summary>
    /// JSONで建物タイプを呼出す
    /// </summary>
    public void LoadJson()
    {
        foreach (JsonBuildingType jbt_ in Mode.meta.buildingTypes.Values) {
            if (!Metadata.isAvailableVersion(jbt_.version)) {
                continue;
            }

            BuildingType bdgt = new BuildingType();
            bdgt.jvalue_ = jbt_;
            bdgt.id_ = jbt_.id;
            bdgt.category_ = jbt_.category;
            bdgt.description_ = jbt_.description;
            bdgt.image_ = jbt_.sprite;
            bdgt.size_ = Util._ParseSize(jbt_.size);
            bdgt.nationality_ = jbt_.nationality;
            bdgt.reward_ = jbt_.construct_reward;
            bdgt.BuildReqs = jbt_.construct_cost;
            // The type is stored before its build list is filled. The dictionary holds the same
            // object, so entries added later still show through it.
            this.LDict.Add(bdgt.id_, bdgt);

            // 建設編成
            bdgt.BuildTypes.Clear();

            // アンロック可能か?
            bool _un = ("research" == jbt_.category);

            // 作成可能BuildTypeを追加
            if (jbt_.items != null) {
                foreach (JsonGenericItem _gi in jbt_.items) {
                    BuildType _bt = new BuildType();
                    _bt.kind_ = _gi.kind;
                    // The item's count is stored as the required building level, not as a
                    // quantity. count_ is set to 0 further down.
                    _bt.req_building_level_ = _gi.count;

                    if ("UnitType" == _gi.kind) {
                        _bt.UnitType = UnitTypes.Instance.LDict.Get(_gi.id);
                        if (_bt.UnitType == null) {
                            if (DebugHelper.enableLog) {
                                Debug.LogError("missing unit type: " + _gi.id);
                            }
                            // A missing type ends the whole item loop with break. This item and
                            // every item after it are left out for this building, while entries
                            // already added stay.
                            break;
                        }
                        _bt.id_ = _bt.UnitType.id_;
                        _bt.name_ = _bt.UnitType.name_;
                        _bt.kind_ = _gi.kind;
                        _bt.req_level_ = _bt.UnitType.BuildReqs.level;
                    }
                    else if ("GameItemType" == _gi.kind) {
                        _bt.GameItemType = GameItemTypes.Instance.GetById(_gi.id);
                        if (_bt.GameItemType == null) {
                            if (DebugHelper.enableLog) {
                                Debug.LogError("missing game item type: " + _gi.id);
                            }
                            break;
                        }
                        if (DebugHelper.enableLog) {
                            Debug.Log(_gi.kind + " : " + _gi.id + " / " + _bt.GameItemType);
                        }
                        _bt.id_ = _bt.GameItemType.id_;
                        _bt.name_ = _bt.GameItemType.name_;
                        _bt.kind_ = _gi.kind;
                        _bt.req_level_ = _bt.GameItemType.BuildReqs.level;
                    }
                    else if ("TacticType" == _gi.kind) {
                        _bt.TacticType = Mode.meta.tacticTypes[_gi.id];
                        if (_bt.TacticType == null) {
                            if (DebugHelper.enableLog) {
                                Debug.LogError("missing tactic type: " + _gi.id);
                            }
                            break;
                        }
                        _bt.id_ = _bt.TacticType.id;
                        _bt.name_ = _bt.TacticType.name;
                        _bt.kind_ = _gi.kind;
                        _bt.req_level_ = _bt.TacticType.unlock_cost.level;
                    }
                    else if ("AmmoType" == _gi.kind) {
                        _bt.AmmoType = Mode.meta.ammoTypes[_gi.id];
                        if (_bt.AmmoType == null) {
                            if (DebugHelper.enableLog) {
                                Debug.LogError("missing ammo type: " + _gi.id);
                            }
                            break;
                        }
                        // Ammo entries get no required level, so req_level_ stays 0 and they sort
                        // ahead of levelled entries.
                        _bt.id_ = _bt.AmmoType.id;
                        _bt.name_ = _bt.AmmoType.name;
                        _bt.kind_ = _gi.kind;
                    }
                    else if (DebugHelper.enableLog) {
                        // An unknown kind is only logged, and only when logging is on. The entry
                        // is still added below with no type reference, a null id and name, and
                        // req_level_ 0.
                        Debug.LogError(string.Format("[{0}] items has invalid kind={1} id={2}", jbt_.id, _gi.kind, _gi.id));
                    }

                    // Every entry of a research building is marked as unlockable, and entries of
                    // every other category are marked false.
                    _bt.unlock_ = _un;
                    _bt.count_ = 0;

                    bdgt.BuildTypes.Add(_bt);
                }
            }

            // レベル順でソート
            bdgt.BuildTypes.Sort(delegate(BuildType bt1, BuildType bt2) {
                // Sorts by req_level_, ascending. List.Sort is not stable, so entries with equal
                // levels may end up in a different order.
                return (bt1.req_level_.CompareTo(bt2.req_level_));
            });
        }
    }
}
