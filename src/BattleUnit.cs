/*
 * Wraps a Unit for display. Selection, type and combat data are read and written through to the
 * wrapped Unit. UpdateFieldUnits fills the lattices list from a basis cell across the unit type's
 * size and enables the cells' colliders. ClearFieldUnits detaches the cells, disables their
 * colliders and sets the list to null. UpdateHistory and UpdateCombatUnit refresh the combat
 * values that the Is... checks read, and each check returns false when the data it reads is null.
 */
using System.Collections.Generic;

/// <summary>
/// 表示用ユニット情報
/// </summary>
public class BattleUnit
{
    public string category_;                    // 兵科(Pane)
    private Unit unit_;                         // 表示Unit

    public List<FieldUnit> lattices;            // ユニット位置(縦Y / 横X)

    /// <summary>
    /// 基本コンストラクタ
    /// </summary>
    /// <param name="_unit"></param>
    /// <param name="_category"></param>
    public BattleUnit(Unit _unit, string _category)
    {
        unit_ = _unit;
        category_ = _category;
    }

    /// <summary>
    /// Unit の呼び出し
    /// </summary>
    /// <returns></returns>
    public Unit GetUnit()
    {
        return (unit_);
    }

    /// <summary>
    /// 選択状態取得
    /// </summary>
    public bool Selected {
        get {
            return (unit_.Selected);
        }
        set {
            unit_.Selected = value;
        }
    }

    /// <summary>
    /// ユニット情報
    /// </summary>
    public UnitType Type {
        get {
            return (unit_.Type);
        }
    }

    /// <summary>
    /// 部隊状態
    /// </summary>
    public LinkIS jlink_ {
        get {
            return (unit_.jlink_);
        }
    }

    /// <summary>
    /// 交戦ユニット
    /// </summary>
    public JsonCombatUnit jcvalue_ {
        get {
            return (unit_.jcvalue_);
        }
    }

    /// <summary>
    /// 表示する部隊の更新
    /// </summary>
    /// <param name="basisFU">基準となる位置</param>
    public void UpdateFieldUnits(FieldUnit basisFU)
    {
        // 部隊ユニットの位置(唯一の情報)
        lattices = new List<FieldUnit>();
        // The basis cell goes in first. The loop skips any cell equal to it, so it is listed once
        // and keeps its own data. Every other cell copies its category and unit object and points
        // back to this BattleUnit.
        lattices.Add(basisFU);

        // 部隊を登録する場所を作る
        for (int dx = 0; dx < Type.size_.x; ++dx) {
            for (int dy = 0; dy < Type.size_.y; ++dy) {
                // ベース登録
                FieldUnit cfu = basisFU.area_.At(basisFU.x + dx, basisFU.y + dy);
                if (cfu != basisFU) {
                    cfu.category = basisFU.category;
                    cfu.unitObject = basisFU.unitObject;
                    cfu.SetBattleUnit(this);
                    lattices.Add(cfu);
                }
                
                //Re-enable the hit/touch collider
                cfu.latticeObject.collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// 表示する部隊の位置情報削除
    /// </summary>
    public void ClearFieldUnits()
    {
        foreach (FieldUnit fu in lattices) {
            fu.RemoveBattleUnit();

            // Disable the hit/touch collider
            fu.latticeObject.collider.enabled = false;
        }
        // The list is null after this, so ClearFieldUnits needs a fresh UpdateFieldUnits before it
        // runs again, because the foreach reads the list.
        lattices = null;
    }

    /// <summary>
    /// 交戦歴から表示値を上書きする
    /// </summary>
    /// <param name="_jhu"></param>
    public void UpdateHistory(JsonCombatUnit _jhu)
    {
        // Only level, experience and the stat values with their maximums are copied into the
        // existing combat object. Its other fields, such as id and key, stay as they were.
        unit_.jcvalue_.level = _jhu.level;
        unit_.jcvalue_.exp = _jhu.exp;
        unit_.jcvalue_.exp_max = _jhu.exp_max;
        unit_.jcvalue_.hp = _jhu.hp;
        unit_.jcvalue_.hp_max = _jhu.hp_max;
        unit_.jcvalue_.accuracy = _jhu.accuracy;
        unit_.jcvalue_.accuracy_max = _jhu.accuracy_max;
        unit_.jcvalue_.armor = _jhu.armor;
        unit_.jcvalue_.armor_max = _jhu.armor_max;
        unit_.jcvalue_.evade = _jhu.evade;
        unit_.jcvalue_.evade_max = _jhu.evade_max;
        unit_.jcvalue_.attack = _jhu.attack;
        unit_.jcvalue_.attack_max = _jhu.attack_max;
        unit_.jcvalue_.fury = _jhu.fury;
        unit_.jcvalue_.fury_max = _jhu.fury_max;
    }

    /// <summary>
    /// 交戦ユニットの更新
    /// </summary>
    /// <param name="_jcu"></param>
    public void UpdateCombatUnit(JsonCombatUnit _jcu)
    {
        // The new combat object replaces the old one by reference. A link is built from its id and
        // key only when none exists yet, so an existing link is kept. Selection is always cleared.
        unit_.jcvalue_ = _jcu;
        if (jlink_ == null) {
            unit_.jlink_ = new LinkIS(_jcu.id, _jcu.key);
        }

        unit_.Selected = false;
    }

    /// <summary>
    /// 生存しているか?
    /// </summary>
    /// <returns></returns>
    public bool IsAlive()
    {
        // A unit with no combat data counts as not alive, and so does one with hp of 0 or less.
        return (jcvalue_ != null ? 0 < jcvalue_.hp : false);
    }

    /// <summary>
    /// Hpが全開か?
    /// </summary>
    /// <returns></returns>
    public bool IsFullHp()
    {
        return (jcvalue_ != null ? jcvalue_.hp_max <= jcvalue_.hp : false);
    }

    /// <summary>
    /// Hpが減っているか?
    /// </summary>
    /// <returns></returns>
    public bool IsShortHp()
    {
        // This is true only when hp is strictly between 0 and hp_max. For example, 3 of 10 gives
        // true, while 10 of 10 or 0 of 10 gives false.
        return (jcvalue_ != null ? 0 < jcvalue_.hp && jcvalue_.hp < jcvalue_.hp_max : false);
    }

    /// <summary>
    /// 歩兵かどうか
    /// </summary>
    /// <returns></returns>
    public bool IsInfantry()
    {
        return ((Type != null) ? Type.category_ == "infantry" : false);
    }
    public bool IsArtillery()
    {
        return (Type != null ? Type.category_ == "artillery" : false);
    }
    public bool IsArmor()
    {
        return (Type != null ? Type.category_ == "armor" : false);
    }
    public bool IsFemale()
    {
        if (Type == null || Type.jvalue_ == null) {
            return false;
        }
        return Type.jvalue_.is_female;
    }
    public bool Compare(BattleUnit _u)
    {
        // Units match by the key in their links. A null argument gives false.
        return (_u != null && this.jlink_.key_ == _u.jlink_.key_);
    }
}
