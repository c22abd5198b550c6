/*
 * Describes one thing a building can produce. kind_ selects which of the four type references is
 * meant, and the name and BuildTypeID properties read the display name and id from that reference.
 * For any kind other than UnitType, GameItemType, TacticType or AmmoType, both properties return
 * null.
 */
using UnityEngine;

/// <summary>
/// 建設できるもののタイプ
/// </summary>
public class BuildType
{
    public string id_;
    public string kind_;
    public string name_;
    public int req_level_;                              // ビルド必要プレイヤーレベル
    public int req_fame_level_;                         // ビルド必要知名度レベル
    public int req_building_level_;                     // ビルド必要建物レベル
    /// <summary>
    /// The loader sets only the reference that matches kind_ and leaves the other three null.
    /// </summary>
    public UnitType UnitType;                           // 兵器タイプ
    public GameItemType GameItemType;                   // 装備タイプ
    public JsonTacticType TacticType;                   // 戦術タイプ
    public JsonAmmoType AmmoType;                       // 弾薬の種類
    public bool unlock_;                                // アンロック可能か?
    public int count_;                                  // 作る数

    public string name {
        get {
            // The reference for the chosen kind is dereferenced without a null check, so it must
            // be set whenever kind_ names it.
            if ("UnitType" == kind_) {
                return (UnitType.jvalue_.name);
            }
            else if ("GameItemType" == kind_) {
                return (GameItemType.jvalue_.name);
            }
            else if ("TacticType" == kind_) {
                return (TacticType.name);
            }
            else if ("AmmoType" == kind_) {
                return (AmmoType.name);
            }

            return (null);
        }
    }

    public string BuildTypeID {
        get {
            if ("UnitType" == kind_) {
                return (this.UnitType.id_);
            }
            else if ("GameItemType" == kind_) {
                return (this.GameItemType.id_);
            }
            else if ("TacticType" == kind_) {
                return (this.TacticType.id);
            }
            else if ("AmmoType" == kind_) {
                return (AmmoType.id);
            }

            return (null);
        }
    }
}
