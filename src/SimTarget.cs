/*
 * Models a grid unit or object whose combat stats, buffs and footprint are supplied by subclasses,
 * while the base keeps shared geometry and buff-building logic. Nearly every stat property returns
 * a fixed default here and ignores writes, so only overrides give real values. The isFury flag
 * switches the buff and targeting getters between the normal and fury variants. Positions drive
 * everything spatial: Move rebuilds them from Size, distances take the closest cell pair, and hit
 * and damage patterns are read relative to an attack pivot or a target cell and looked up in
 * GameConfig tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class SimTarget
{
    /// <summary>
    /// The list starts empty, and X, Y, GetDist and the other helpers index into it, so Move or the
    /// caller must fill it before any of them is used.
    /// </summary>
    protected SimTarget()
    {
        positions = new List<JsonPosition>();
    }
    /// <summary>
    /// Cells occupied by this target. Move adds the anchor cell first, so X and Y report the anchor
    /// corner passed to Move.
    /// </summary>
    public List<JsonPosition> positions;
    public virtual int X
    {
        get { return positions[0].x; }
    }
    public virtual int Y
    {
        get { return positions[0].y; }
    }

    /// <summary>
    /// These per-action result fields are the ones Reset clears; positions and isFury keep their
    /// values across Reset.
    /// </summary>
    public string action;
    public string hit;
    public int exp_taken;
    public int damage_taken;
    public float exp_boost;
    public float delay;

    /// <summary>
    /// Selects whether the buff and targeting getters below read the fury variants instead of the
    /// normal ones.
    /// </summary>
    public bool isFury;

    public virtual void Reset()
    {
        action = string.Empty;
        hit = string.Empty;
        exp_taken = 0;
        damage_taken = 0;
        exp_boost = 0;
        delay = 0;
    }

    /// <summary>
    /// The stat properties from here on return fixed placeholders and discard writes; a subclass
    /// must override any value it actually uses.
    /// </summary>
    public virtual string Key
    {
        get { return "???"; }
        set { }
    }
    public virtual int ID
    {
        get { return 0; }
        set { }
    }
    public virtual string Stance
    {
        get { return "disable"; }
        set { }
    }
    public virtual string Name
    {
        get { return "???"; }
        set { }
    }
    public virtual int Level
    {
        get { return 0; }
        set { }
    }
    public virtual int Hp
    {
        get { return 0; }
        set { }
    }
    public virtual int HpMax
    {
        get { return 0; }
        set { }
    }
    public virtual int Attack
    {
        get { return 0; }
        set { }
    }
    public virtual int AttackMax
    {
        get { return 0; }
        set { }
    }
    public virtual int Armor
    {
        get { return 0; }
        set { }
    }
    public virtual int ArmorMax
    {
        get { return 0; }
        set { }
    }
    public virtual int Accuracy
    {
        get { return 0; }
        set { }
    }
    public virtual int AccuracyMax
    {
        get { return 0; }
        set { }
    }
    public virtual int Evade
    {
        get { return 0; }
        set { }
    }
    public virtual int EvadeMax
    {
        get { return 0; }
        set { }
    }
    public virtual int Range
    {
        get { return 0; }
        set { }
    }
    public virtual int RangeMax
    {
        get { return 0; }
        set { }
    }
    public virtual int Critical
    {
        get { return 0; }
        set { }
    }
    public virtual int CriticalMax
    {
        get { return 0; }
        set { }
    }
    public virtual int Counter
    {
        get { return 0; }
        set { }
    }
    public virtual int CounterMax
    {
        get { return 0; }
        set { }
    }
    public virtual bool HasFury
    {
        get { return false; }
    }
    public virtual int Fury
    {
        get { return 0; }
        set { }
    }
    public virtual int FuryMax
    {
        get { return 0; }
        set { }
    }
    public virtual int Leadership
    {
        get { return 0; }
        set { }
    }

    public virtual int Cost
    {
        get { return 0; }
        set { }
    }
    public virtual string Power
    {
        get { return string.Empty; }
        set { }
    }
    public virtual string Category
    {
        get { return string.Empty; }
        set { }
    }
    public virtual string[] SubCategory
    {
        get { return new string[0]; }
        set { }
    }

    /// <summary>
    /// Uses exact, case-sensitive equality. With the base empty SubCategory it always returns
    /// false.
    /// </summary>
    public virtual bool IsSubCategory(string sub_category)
    {
        foreach (var c in this.SubCategory)
        {
            if (sub_category == c)
                return true;
        }
        return false;
    }

    public virtual string DamageType
    {
        get { return string.Empty; }
        set { }
    }

    /// <summary>
    /// This is a substring test, so any DamageType containing "howitzer" anywhere counts.
    /// </summary>
    public virtual bool IsHowitzerDamageType()
    {
        return DamageType.IndexOf("howitzer") >= 0;
    }

    public virtual string[] TargetFilters
    {
        get { return new string[0]; }
        set { }
    }

    public virtual bool HasNonDamageWeapon
    {
        get { return false; }
        set { }
    }

    public virtual string BuffCategory
    {
        get { return string.Empty; }
    }
    public virtual int BuffDuration
    {
        get { return 0; }
    }
    public virtual string BuffEffect
    {
        get { return string.Empty; }
    }

    public virtual string Size
    {
        get { return string.Empty; }
    }
    /// <summary>
    /// Size must look like "WxH", for example "2x3", which gives x = 2 columns and y = 3 rows. The
    /// base Size is empty, so int.Parse throws unless a subclass overrides Size.
    /// </summary>
    public JsonPosition GetSize()
    {
        var s = Size.Split('x');
        return new JsonPosition(int.Parse(s[0]), int.Parse(s[1]));
    }
    public static JsonPosition GetSize(string _size)
    {
        var s = _size.Split('x');
        return new JsonPosition(int.Parse(s[0]), int.Parse(s[1]));
    }

    public virtual string TargetWeight
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Unlike the other array properties, this default is null rather than empty, so callers must
    /// check for null before iterating.
    /// </summary>
    public virtual string[] Abilities
    {
        get { return null; }
    }
    public virtual string[] FuryTargetFilters
    {
        get { return new string[0]; }
        set { }
    }

    public virtual string FuryBuffCategory
    {
        get { return string.Empty; }
    }
    public virtual string FuryBuffEffect
    {
        get { return string.Empty; }
    }
    public virtual int FuryBuffDuration
    {
        get { return 0; }
    }
    public virtual string FuryTargetWeight
    {
        get { return string.Empty; }
    }

    
    public virtual bool IsActive
    {
        get { return false; }
    }
    public virtual bool IsAlive
    {
        // Alive while accumulated damage_taken is still below Hp. With the base Hp of 0, a target
        // that does not override Hp is never alive.
        get { return Hp > this.damage_taken; }
    }

    /// <summary>
    /// The buff hooks below do nothing in the base; storing and querying buffs is left to
    /// overrides.
    /// </summary>
    public virtual void AddBuff(JsonBuff new_buff)
    {
        // implement subclass
    }
    public virtual void RemoveBuff(string category)
    {
        // implement subclass
    }
    public virtual JsonBuff GetBuff(string category)
    {
        // implement subclass
        return null;
    }
    public virtual bool HasBuff(string category)
    {
        // implement subclass
        return false;
    }

    public virtual int[,] HitPattern
    {
        get { return null; }
        set { }
    }
    public virtual int[,] DamagePattern
    {
        get { return null; }
        set { }
    }
    public virtual int GetAbilityBonus(string category, string[] targets)
    {
        // implement subclass
        return 0;
    }
	public virtual JsonRewardType KillReward
    {
        get { return null; }
        set { }
    }

    public virtual void AddFury(int point)
    {

    }
    public JsonBuff CreateBuff()
    {
        return CreateBuff(0);
    }
    /// <summary>
    /// Builds a buff from the normal or fury stats according to isFury. The damage argument is not
    /// read in this body. The later confusion check runs after the duration branch, so it only
    /// overrides active_turn.
    /// </summary>
    public JsonBuff CreateBuff(int damage)
    {
        JsonBuff buff = new JsonBuff();
        buff.category = !isFury ? BuffCategory : FuryBuffCategory;

        // Fury repair scales with current Fury instead of using a fixed effect. The product is
        // truncated toward zero by the int cast.
        if (isFury && buff.category == "repair")
        {
            buff.effect = ((int)(Fury * GameConfig.FuryPointToRepairRatio)).ToString();
        }
        else
        {
            buff.effect = !isFury ? BuffEffect : FuryBuffEffect;
        }
        if (isFury && buff.category == "invincible")
        {
            // Below full fury the effect is blanked. Duration still grows with Fury by integer
            // division: if FuryPointForInvicibleTurn were 10, Fury 25 would give 1 + 2 = 3 turns.
            if (Fury < GameConfig.FURY_MAX)
                buff.effect = string.Empty;
            buff.duration = (1 + Fury / GameConfig.FuryPointForInvicibleTurn);
            buff.remain_point = Fury;
        }
        else if (buff.category == "fire")
        {
            var atk = this.Attack;
            buff.effect = buff.compute_effect(-atk).ToString();
            buff.duration = 0;
            buff.active_turn = Mathf.Max(1, GetBuffDuration() / 10);
        }
        else
        {
            buff.duration = GetBuffDuration();
        }
        if (isFury && buff.category == "confusion")
        {
            buff.active_turn = 1;
        }
        return buff;
    }

    public virtual bool isWall
    {
        get { return false; }
    }

    /// <summary>
    /// These four getters are the isFury-aware accessors. The Fury-prefixed properties below read
    /// the fury variant regardless of the flag.
    /// </summary>
    public int GetBuffDuration()
    {
        return !this.isFury ? BuffDuration : FuryBuffDuration;
    }
    public string GetBuffCategory()
    {
        return !this.isFury ? BuffCategory : FuryBuffCategory;
    }
    public string[] GetTargetFilters()
    {
        return !this.isFury ? TargetFilters : FuryTargetFilters;
    }
    public string GetTargetWeight()
    {
        return !this.isFury ? TargetWeight : FuryTargetWeight;
    }
    /// <summary>
    /// Follows isFury, so the same target can report a healing weapon only while in fury.
    /// </summary>
    public bool HasHealingWeapon
    {
        get
        {
            var c = GetBuffCategory();
            return c == "heal" || c == "repair";
        }
    }
    public bool HasBuffWeapon
    {
        get
        {
            return !string.IsNullOrEmpty(GetBuffCategory());
        }
    }
    public bool HasFuryHealingWeapon
    {
        get
        {
            return FuryBuffCategory == "heal" || FuryBuffCategory == "repair";
        }
    }
    public bool HasFuryBuffWeapon
    {
        get
        {
            return !string.IsNullOrEmpty(FuryBuffCategory);
        }
    }
    public int GetAbilityBonus(string category, string target)
    {
        return GetAbilityBonus(category, new string[] { target });
    }
    /// <summary>
    /// Manhattan distance between the closest pair of cells. For cells (0,0) and (1,0) against
    /// (3,2), the pair distances are 5 and 4, so it returns 4. Both position lists must be
    /// non-empty, or l[0] throws.
    /// </summary>
    public virtual int GetDist(SimTarget t)
    {
        List<int> l = new List<int>();
        foreach (var p1 in positions)
        {
            foreach (var p2 in t.positions)
            {
                var dist = Mathf.Abs(p1.x - p2.x) + Mathf.Abs(p1.y - p2.y);
                l.Add(dist);
            }
        }
        l.Sort();
        return l[0];
    }
    public virtual int GetDist(JsonPosition t)
    {
        List<int> l = new List<int>();
        foreach (var p1 in positions)
        {
            var dist = Mathf.Abs(p1.x - t.x) + Mathf.Abs(p1.y - t.y);
            l.Add(dist);
        }
        l.Sort();
        return l[0];
    }
    /// <summary>
    /// The column and row differences are minimised separately, so they may come from different
    /// cell pairs and need not add up to GetDist.
    /// </summary>
    public int GetColumnDiff(SimTarget t)
    {
        List<int> l = new List<int>();
        foreach (var p1 in positions)
        {
            foreach (var p2 in t.positions)
            {
                var dist = Mathf.Abs(p1.x - p2.x);
                l.Add(dist);
            }
        }
        l.Sort();
        return l[0];
    }
    public int GetColumnDiff(JsonPosition t)
    {
        List<int> l = new List<int>();
        foreach (var p1 in positions)
        {
            var dist = Mathf.Abs(p1.x - t.x);
            l.Add(dist);
        }
        l.Sort();
        return l[0];
    }
    public int GetRowDiff(SimTarget t)
    {
        List<int> l = new List<int>();
        foreach (var p1 in positions)
        {
            foreach (var p2 in t.positions)
            {
                var dist = Mathf.Abs(p1.y - p2.y);
                l.Add(dist);
            }
        }
        l.Sort();
        return l[0];
    }
    public int GetRowDiff(JsonPosition t)
    {
        List<int> l = new List<int>();
        foreach (var p1 in positions)
        {
            var dist = Mathf.Abs(p1.y - t.y);
            l.Add(dist);
        }
        l.Sort();
        return l[0];
    }

    public void Move(JsonPosition pos)
    {
        Move(pos.x, pos.y);
    }
    /// <summary>
    /// Rebuilds the footprint from the anchor, iterating columns first. Size 2x2 at (3,1) gives
    /// (3,1), (3,2), (4,1), (4,2), so the anchor stays at positions[0].
    /// </summary>
    public void Move(int x, int y)
    {
        positions.Clear();
        var size = GetSize();
        for (int inc_x = 0; inc_x < size.x; inc_x++)
        {
            for (int inc_y = 0; inc_y < size.y; inc_y++)
            {
                positions.Add(new JsonPosition(x + inc_x, y + inc_y));
            }
        }
    }

    /// <summary>
    /// Lists the cells lying between the target and column xBound in every row the target covers. A
    /// target left of xBound fills from xBound - 1 down to its furthest right cell; otherwise it
    /// fills from xBound up to its furthest left cell. Every cell counts toward the extent.
    /// </summary>
    public List<JsonPosition> GetBlockObstaclePositions(List<JsonPosition> targetPositions, int xBound)
    {
        // The -1 sentinel means "unset", so this assumes cell x values are never negative.
        var xVal = -1;
        var yVals = new List<int>();
        DebugHelper.Assert(targetPositions.Count > 0, "empty positions");
        // The side is decided from the first cell alone. xVal then becomes the largest x when the
        // target is on the left and the smallest x when it is on the right.
        var right = targetPositions[0].x < xBound;
        foreach (var p in targetPositions)
        {
            if (!yVals.Contains(p.y))
            {
                yVals.Add(p.y);
            }
            if (xVal < 0)
            {
                xVal = p.x;
            }
            else
            {
                xVal = !right ? Mathf.Min(xVal, p.x) : Mathf.Max(xVal, p.x);
            }
        }

        var res = new List<JsonPosition>();
        foreach (var y in yVals)
        {
            if (right)
            {
                // For example, cells at x 1..2 in row 4 with xBound 5 add (4,4), (3,4) and (2,4).
                // The target's own facing column is included.
                for (var i = xBound - 1; i >= xVal; i--)
                {
                    res.Add(new JsonPosition(i, y));
                }
            }
            else
            {
                // For example, cells at x 7..8 with xBound 5 add x = 5, 6 and 7 in each covered
                // row.
                for (var i = xBound; i <= xVal; i++)
                {
                    res.Add(new JsonPosition(i, y));
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Chooses which of this target's cells an attack is measured from. The facing side comes from
    /// positions[0] compared with target.x.
    /// </summary>
    public JsonPosition GetAttackPivot(JsonPosition target)
    {
        if (positions.Count == 1)
        {
            return positions[0];
        }
        var right = this.X < target.x;
        JsonPosition res = null;
        foreach (var p in positions)
        {
            if (res == null)
            {
                res = p;
            }
            else if (right)
            {
                // The OR comparison depends on iteration order. For a 2x2 footprint at (3,1)
                // facing right, the trace goes (3,1), then (3,2), then (4,1), then (4,2). Facing
                // left, the same cells end at (3,2).
                if (res.x < p.x || res.y < p.y)
                {
                    res = p;
                }
            }
            else
            {
                if (res.x > p.x || res.y < p.y)
                {
                    res = p;
                }
            }
        }
        return res;
    }

    public bool Contains(JsonPosition target)
    {
        return Contains(target.x, target.y);
    }
    public bool Contains(int x, int y)
    {
        foreach (var p in positions)
        {
            if (p.x == x && p.y == y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Without a pattern the boost is a neutral 1. Otherwise the pattern column is the absolute x
    /// gap minus 1, and the row is centred on the pivot.
    /// </summary>
    private float GetHitBoost(JsonPosition target)
    {
        if (HitPattern == null || HitPattern.Length == 0)
        {
            return 1;
        }
        var p0 = GetAttackPivot(target);
        var col = HitPattern.GetLength(0);
        var row = HitPattern.GetLength(1);

        var x_dist = target.x - p0.x;
        var y_dist = target.y - p0.y;

        // A gap of 3 in either direction maps to column 2. A gap of 0 maps to -1, which falls
        // outside the pattern and uses HIT_TABLE[0]. With 5 rows, a y gap of -1 maps to row 1.
        var col_idx = x_dist <= 0 ? (-x_dist - 1) : (x_dist - 1);
        var row_idx = row / 2 + y_dist;
        if (col_idx >= 0 && col_idx < col && row_idx >= 0 && row_idx < row)
        {
            var hit_idx = HitPattern[col_idx, row_idx];
            return GameConfig.HIT_TABLE[hit_idx];
        }
        return GameConfig.HIT_TABLE[0];
    }
    /// <summary>
    /// An aimed cell on the defender is scored directly. Otherwise the best boost over all defender
    /// cells is used: after an ascending sort, the last element is the maximum, and an empty
    /// defender would throw.
    /// </summary>
    public float GetHitBoost(SimTarget defender, JsonPosition target)
    {
        if (defender.Contains(target))
        {
            return GetHitBoost(target);
        }
        var l = new List<float>();
        foreach (var p in defender.positions)
        {
            l.Add(GetHitBoost(p));
        }
        l.Sort();
        return l[l.Count - 1];
    }

    /// <summary>
    /// DamagePattern must be non-null here. It is centred on the target cell, columns are mirrored
    /// when target.x is below 5, and the result is the largest DAMAGE_TABLE value over the defender
    /// cells covered, or 0 if none are covered.
    /// </summary>
    public float GetDamageBoost(SimTarget defender, JsonPosition target)
    {
        var col = DamagePattern.GetLength(0);
        var row = DamagePattern.GetLength(1);
        var center_col = col / 2;
        var center_row = row / 2;
        var right = target.x < 5;
        var boost = 0.0f;
        for (int col_idx = 0; col_idx < col; col_idx++)
        {
            for (int row_idx = 0; row_idx < row; row_idx++)
            {
                var x = target.x + col_idx - center_col;
                var y = target.y + row_idx - center_row;
                if (defender.Contains(x, y))
                {
                    var dmg_idx = !right ? DamagePattern[col_idx, row_idx] : DamagePattern[col - 1 - col_idx, row_idx];
                    boost = Mathf.Max(boost, GameConfig.DAMAGE_TABLE[dmg_idx]);
                }
            }
        }
        return boost;
    }
    public List<JsonPosition> GetDamageArea(JsonPosition attacker, JsonPosition target)
    {
        var res = new List<JsonPosition>();
        var col = DamagePattern.GetLength(0);
        var row = DamagePattern.GetLength(1);
        for (int col_idx = 0; col_idx < col; col_idx++)
        {
            for (int row_idx = 0; row_idx < row; row_idx++)
            {
                var dmg_idx = DamagePattern[col_idx, row_idx];
                if (dmg_idx == 0) // no damage
                    continue;
                // The mirroring keeps pattern column 0 on the attacker's side. With 3 columns and
                // the attacker to the right, column 0 lands at target.x + 1 and column 2 at
                // target.x - 1.
                var x = target.x + (attacker.x > target.x ? col / 2 - col_idx : col_idx - col / 2);
                var y = target.y - row / 2 + row_idx;
                // Cells on the other side of x = 5 from the target are dropped, so the area never
                // spans both sides of that line.
                if ((target.x < 5 && x >= 5) || (target.x >= 5 && x < 5))  // don't fire, don't knockback
                    continue;
                var pt = new JsonPosition(x, y);
                res.Add(pt);
            }
        }
        return res;
    }

    /// <summary>
    /// Critical and experience boosts depend only on whether the aimed cell belongs to the
    /// defender; a miss still earns 0.1 experience.
    /// </summary>
    public float GetCriticalBoost(SimTarget defender, JsonPosition target)
    {
        if (defender.Contains(target))
        {
            return 1.0f;
        }
        return 0f;
    }
    public float GetExpBoost(SimTarget defender, JsonPosition target)
    {
        if (defender.Contains(target))
        {
            return 1.0f;
        }
        return 0.1f;
    }

    /// <summary>
    /// The delay is 0.01 per column of distance from the centre, measured from defender.X. For
    /// centerX 5, x = 4 or 5 gives 0, and x = 2 or 7 gives 0.02.
    /// </summary>
    public float GetHitDelay(SimTarget defender, JsonPosition target, int centerX)
    {
        var x = defender.X;
        if (x < centerX)
        {
            var delay = centerX - 1 - x;
            return Mathf.Max(0f, delay * 0.01f);
        }
        else
        {
            var delay = x - centerX;
            return Mathf.Max(0f, delay * 0.01f);
        }
    }
}
