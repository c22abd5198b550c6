/*
 * Keeps a client cache of Unit objects built from JSON unit records, indexed by id and by key,
 * along with unit-type metadata. Units.Refresh(Me) syncs the cache to a snapshot by updating or
 * adding each record, then drops cached units whose ids are missing from Mode.me.units. Lookups
 * also check Mode.me.units, so a unit is returned only while both the cache and the current player
 * data hold it. UnitTypes lazily builds a singleton from Mode.meta.unitTypes and works out a
 * sprite resource path for each type. UnitHelper copies JSON stats into UnitAbility, mapping
 * accuracy to Hits and armor to Defense.
 */
using System.Collections.Generic;
using UnityEngine;

public class Units
{
    /// <summary>
    /// units_ maps id to Unit and keyids_ maps key to id. Add and both removal paths keep the two
    /// in step.
    /// </summary>
    Dictionary<int, Unit> units_;
    Dictionary<string, int> keyids_;

    public Units()
    {
        units_ = new Dictionary<int, Unit>();
        keyids_ = new Dictionary<string, int>();
    }

    public int Count
    { get { return units_.Count; } }

    public void ClearAll()
    {
        units_.Clear();
        keyids_.Clear();
        // Forces a full garbage collection so the dropped units are released right away.
        System.GC.Collect();
    }


    /// <summary>
    /// Dictionary.Add throws if the id or key is already present, so both Refresh overloads check
    /// units_ before calling this.
    /// </summary>
    void Add(JsonUnit _ju)
    {
        UnitType ut = UnitTypes.Instance.LDict.Get(_ju.unit_type);
        Unit u = new Unit(new LinkIS(_ju.id, _ju.key), ut);
        u.Update(_ju);

        units_.Add(_ju.id, u);
        keyids_.Add(_ju.key, _ju.id);
    }

    public void Refresh(Me _me)
    {
        foreach (JsonUnit ju in _me.units.Values)
        {
            Unit u;
            if (units_.TryGetValue(ju.id, out u))
            {
                u.Update(ju);
            }
            else
            {
                Add(ju);
            }
        }

        // remove destroyed
        List<int> keys = new List<int>();
        // Ids are gathered first because removing from units_ while enumerating it would throw.
        // This pass compares against Mode.me.units, not the _me argument.
        foreach (Unit u in units_.Values)
        {
            JsonUnit ju;
            if (Mode.me.units.TryGetValue(u.jlink_.id_, out ju))
            {

            }
            else
            {
                keys.Add(u.jlink_.id_);
            }
        }

        foreach (int id in keys)
        {
            units_.Remove(id);
            // keyids_ has no reverse index, so the key is found by a linear scan. The loop breaks
            // right after Remove, because continuing to enumerate a modified dictionary would
            // throw.
            foreach (KeyValuePair<string, int> kvp in keyids_)
            {
                if (id == kvp.Value)
                {
                    keyids_.Remove(kvp.Key);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Updates or adds a single unit; it never removes units.
    /// </summary>
    public void Refresh(JsonUnit _ju)
    {
        Unit u;
        if (units_.TryGetValue(_ju.id, out u))
        {
            u.Update(_ju);
        }
        else
        {
            Add(_ju);
        }
    }

    /// <summary>
    /// Unknown ids are ignored.
    /// </summary>
    public void Remove(int id)
    {
        Unit u;
        if (units_.TryGetValue(id, out u))
        {
            units_.Remove(id);
            foreach (KeyValuePair<string, int> kvp in keyids_)
            {
                if (id == kvp.Value)
                {
                    keyids_.Remove(kvp.Key);
                    break;
                }
            }
        }
    }

    public Unit GetByID(int _id)
    {
        JsonUnit ju;
        Unit u;
        // A unit still cached but gone from Mode.me.units yields null.
        if (Mode.me.units.TryGetValue(_id, out ju) && units_.TryGetValue(_id, out u))
        {
            return u;
        }
        else
        {
            return null;
        }
    }

    public Unit GetByKey(string _key)
    {
        int id;
        if (keyids_.TryGetValue(_key, out id))
        {
            return GetByID(id);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Checks only the player data, not the cache, so this can return true while GetByID returns
    /// null.
    /// </summary>
    public bool ExistByID(int _id)
    {
        JsonUnit ju;
        if (Mode.me.units.TryGetValue(_id, out ju))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True only when the key is cached and its id is still present in Mode.me.units.
    /// </summary>
    public bool ExistByKey(string _key)
    {
        int id;
        if (keyids_.TryGetValue(_key, out id))
        {
            if (ExistByID(id))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// These are live views of units_, so changing Units while enumerating them throws.
    /// </summary>
    public Dictionary<int, Unit>.KeyCollection KCollection
    { get { return units_.Keys; } }

    public Dictionary<int, Unit>.ValueCollection VCollection
    { get { return units_.Values; } }

}

public class UnitAttribute
{
    public int Attack;
    public int Armor;
    public int Accuracy;
    public int Evade;
}

public class UnitAbility
{
    public int Attack;
    public int Hits;
    public int Defense;
    public int Speed;

    /// <summary>
    /// Adds the category bonus of the unit type to the current values: accuracy goes to Hits and
    /// armor goes to Defense. An unknown type changes nothing, and calling this twice adds the
    /// bonus twice.
    /// </summary>
    public void ApplyAideBonus(string unit_type)
    {
        JsonUnitType jut;
        if (Mode.meta.unitTypes.TryGetValue(unit_type, out jut))
        {
            AideBonus bonus = Mode.GetMyAideCategoryBonus(jut.category);
            Attack += bonus.attack;
            Hits += bonus.accuracy;
            Defense += bonus.armor;
            Speed += bonus.speed;
        }
    }
}

public class UnitHelper
{
    public static UnitAbility GetDefaultAbility(UnitType _type)
    {
        // The indexer throws KeyNotFoundException if the type id is not in the metadata.
        JsonUnitType jut = Mode.meta.unitTypes[_type.id_];
        UnitAbility ua = new UnitAbility();
        ua.Attack = jut.attack;
        ua.Hits = jut.accuracy;
        ua.Defense = jut.armor;
        ua.Speed = jut.speed;
        return ua;
    }

    public static UnitAbility GetDefaultAbility(JsonUnitType _jut)
    {
        UnitAbility ua = new UnitAbility();
        ua.Attack = _jut.attack;
        ua.Hits = _jut.accuracy;
        ua.Defense = _jut.armor;
        ua.Speed = _jut.speed;
        return ua;
    }

    public static UnitAbility GetAbility(JsonUnit _ju)
    {
        UnitAbility ua = new UnitAbility();
        ua.Attack = _ju.attack;
        ua.Hits = _ju.accuracy;
        ua.Defense = _ju.armor;
        ua.Speed = _ju.speed;
        return ua;
    }

    public static UnitAbility GetAbility(JsonCombatUnit _jcu)
    {
        UnitAbility ua = new UnitAbility();
        ua.Attack = _jcu.attack;
        ua.Hits = _jcu.accuracy;
        ua.Defense = _jcu.armor;
        ua.Speed = _jcu.speed;
        return ua;
    }
}

public class UnitType
{
    public string id_;
    public JsonUnitType jvalue_;

    public string name_;            // like "汉莫尔",for menu
    public string image_;           // use image instead animation for some unittypes
    public string description_;
    public string category_;	        // The unit category (e.g. "tank_light") to support combat bonus "vs" calculation
    public Vector2 size_;            // dimension for each unittype
    public string nationality_;
    public string resource_path;       // resource path for getting spritecollection for FrontAction/Combat

    // refer from Json related
    public JsonBuildCost BuildReqs;
    public JsonBuildCost UnlockReqs;
    /// <summary>
    /// These empty costs are placeholders that LoadJson replaces with the JSON values.
    /// </summary>
    public UnitType()
    {
        BuildReqs = new JsonBuildCost();
        UnlockReqs = new JsonBuildCost();
    }

    public string Name
    { get { return name_; } }

    public bool unlocked;

    /// <summary>
    /// Clears only the unlock flag; the data loaded from JSON stays.
    /// </summary>
    public void Reset() {
        unlocked = false;
    }
}

public class UnitTypes
{
    private static UnitTypes instance_;
    int count_;
    public ListedDictionary<string, UnitType> LDict;

    public UnitTypes()
    {
        LDict = new ListedDictionary<string, UnitType>();
        LoadJson();
    }

    /// <summary>
    /// The first access builds the instance and runs LoadJson, so Mode.meta must already be loaded.
    /// count_ counts every access.
    /// </summary>
    public static UnitTypes Instance
    {
        get
        {
            if (instance_ == null)
            {
                instance_ = new UnitTypes();
                if (instance_ == null && DebugHelper.enableLog)
                    UnityEngine.Debug.Log("Fail to get Unit Types Instance");
            }
            instance_.count_++;
            return instance_;
        }
    }

    /// <summary>
    /// Clears unlock flags on existing types and does nothing if the instance was never created.
    /// </summary>
    public static void Reset() {
        if (instance_ != null) {
            foreach (UnitType ut in instance_.LDict.ValueCollection) {
                ut.Reset();
            }
        }
    }

    public void LoadJson()
    {
        foreach (JsonUnitType jut in Mode.meta.unitTypes.Values)
        {
            // Types whose version is not supported are left out of LDict entirely.
            if(!jut.IsVersionSupported())
            {
                continue;
            }
            UnitType ut = new UnitType();

            ut.jvalue_ = jut;
            ut.id_ = jut.id;
            ut.name_ = jut.name;
            ut.size_ = Util._ParseSize(jut.size);
            ut.description_ = jut.description;
            ut.nationality_ = jut.nationality;
            ut.category_ = jut.category;
            ut.BuildReqs = jut.build_cost;
            ut.UnlockReqs = jut.unlock_cost;
            ut.image_ = jut.sprite;
            // These ids drop their "us-" and "ger-" parts before conversion, e.g. "us-abc" becomes
            // "abc" and the path becomes "SpriteAnimation_SU_" plus the converted id.
            if(TypeUtil.isSovietUnionUnit(ut.id_))
            {
                string unitID = jut.id;
                unitID = unitID.Replace("us-",string.Empty);
                unitID = unitID.Replace("ger-",string.Empty);
                ut.resource_path = "SpriteAnimation_SU_"+ Util.ConvTutorialUnitID(unitID);
                UnityEngine.Debug.Log(jut.id + " = " + ut.resource_path);
            }
            else
            {
                // Only nationality "germany" selects the Germany folder; any other value,
                // including null, falls back to US.
                string nationalityStr = "US";
                if(jut.nationality == "germany")
                {
                    nationalityStr = "Germany";
                }
                ut.resource_path = "SpriteAnimation_"+nationalityStr+"_" + Util.ConvTutorialUnitID(jut.id);
            }
            LDict.Add(ut.id_, ut);
        }
    }

}
public class ZDepth
{
    public const int Ground = 200;
    public const int Road = -190;
    public const int Tile = 1;
    public const int SelectTile = 2;
    public const int MapCover = 10;			//hide the horisontal scroll edge
    public const int Shadow = 30;			// to set a thin layer shadow
    public const int Object = 100;
    public const int MoveObject = 400;
    public const int Balloon = 350;
}

public class NeighborAttack
{
    public string friendID;
    public List<int> idList = new List<int>();
    public List<Vector2> posList = new List<Vector2>();

    public Vector3 centerPos
    {
        get
        {
            // Averages posList with z set to 0, e.g. (0,0) and (2,4) give (1,2,0). An empty list
            // gives the origin.
            float x = 0, y = 0;
            int total = posList.Count;
            if (total > 0)
            {
                foreach (Vector2 pos in posList)
                {
                    x += pos.x;
                    y += pos.y;
                }
                x /= total;
                y /= total;
            }
            return new Vector3(x, y, 0);
        }
    }
}


internal class PendingNotification
{
    public string title;
    public string desc;
    public bool needConfirm;

    public PendingNotification(string _title, string _desc, bool _needConfirm)
    {
        title = _title;
        desc = _desc;
        needConfirm = _needConfirm;
    }
}
