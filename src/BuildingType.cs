/*
 * Holds one building type's metadata and the list of things it can build. BuildCashSaleReqs
 * returns the normal construction cost, or a clone carrying the cash sale price when that price
 * differs, so BuildReqs itself never changes. Name and name_ prefer a custom name and fall back to
 * the metadata name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 建物種別クラス
/// </summary>
public class BuildingType
{
    public string id_;                                          // 建物タイプID
    public JsonBuildingType jvalue_;                            // 建物情報レスポンス(JSON)
    public string image_;                                       // 建物イメージ
    public string custom_name_;                                 // 画面に表示される建物名(初期値はネイティブの名前になる)
    public string description_;                                 // 画面に表示される建物の説明文
    public string category_;                                    // 建物のカテゴリ
    public Vector2 size_;                                       // 建物サイズ
    public string nationality_;                                 // 国籍
    public JsonRewardType reward_;                              // 建物建設時の報酬
    public JsonBuildCost BuildReqs;                             // 建物建設コスト
    public List<BuildType> BuildTypes;                          // 建築できるもの

    /// <summary>
    /// 基本コンストラクタ
    /// </summary>
    public BuildingType()
    {
        BuildTypes = new List<BuildType>();
        BuildReqs = new JsonBuildCost();
    }

    /// <summary>
    /// 現金販売価格を反映した建設コスト
    /// </summary>
    public JsonBuildCost BuildCashSaleReqs {
        get {
            JsonBuildCost _bc = BuildReqs;

            if (jvalue_ != null) {
                int _ca = jvalue_.construct_sale_cash;
                if (_ca != _bc.cash) {
                    // Example: a cost of 100 cash with a sale price of 80 gives a new cost with
                    // cash 80. A sale price of 100 returns BuildReqs itself.
                    _bc = _bc.Clone();
                    _bc.cash = _ca;
                }
            }

            return _bc;
        }
    }

    /// <summary>
    /// アクセサ 建物の名前取得
    /// </summary>
    public string Name {
        get {
            return (name_);
        }
    }

    /// <summary>
    /// アクセサ カスタムの名前取得
    /// </summary>
    public string name_ {
        get {
            // A null or empty custom name falls back to jvalue_.name, which requires jvalue_ to be
            // set.
            if (!string.IsNullOrEmpty(custom_name_)) {
                return (custom_name_);
            }
            else {
                return (jvalue_.name);
            }
        }
        set {
            custom_name_ = value;
        }
    }

    /// <summary>
    /// ID を元にした建設種別呼びだし
    /// </summary>
    /// <param name="_id">ID</param>
    /// <returns>建設種別</returns>
    public BuildType GetBuildType(string _id)
    {
        // A linear search that returns the first entry whose id_ matches, or null when none
        // matches.
        foreach (BuildType _bt in BuildTypes) {
            if (_bt.id_ == _id) {
                return (_bt);
            }
        }

        return (null);
    }
};
