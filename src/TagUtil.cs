/*
 * Keeps a static table of pending tag actions keyed by ObjectTag.GetKey and applies them to tagged
 * scene objects. PushAction records or updates an entry, then runs it at once if the tag is a
 * condition tag or its target already exists. DoAction runs a stored entry and drops it when its
 * style is OneTime, so a pushed action can wait in the table for a later DoAction call.
 * RemoveAction drops the entry and undoes its visible effect. The Find helpers turn unit, building
 * and invasion records into tag names and return the tagged GameObject or null.
 */
using UnityEngine;
using System.Collections.Generic;

public class TagUtil
{
    /// <summary>
    /// Shared by every caller and never cleared except by Clear; at most one entry per key, so a
    /// second push for the same tag replaces the first.
    /// </summary>
    static Dictionary<string, TagActionInfo> mActions = new Dictionary<string, TagActionInfo>();

    public static void Clear()
    {
        mActions.Clear();
    }

    public static void RemoveAction(string _tagKey)
    {
        // The string key is split at the first '@': for "Building@gate", the type part is
        // "Building" and the tag is "gate". A key with no '@' or one starting with '@' is ignored
        // silently. Enum.Parse throws if the type part is not an ObjectType name.
        int atIndex = _tagKey.IndexOf('@');
        if (atIndex > 0)
        {
            string typeName = _tagKey.Substring(0, atIndex);
            ObjectType type = (ObjectType)System.Enum.Parse(ObjectType.Building.GetType(), typeName);
            string tagName = _tagKey.Substring(atIndex + 1);
            RemoveAction(type, tagName);
        }
    }

    public static void RemoveAction(ObjectType _type, string _tagName)
    {
        string tagKey = ObjectTag.GetKey(_type, _tagName);
        if (mActions.ContainsKey(tagKey))
        {
            mActions.Remove(tagKey);
        }

        // Runs even when no entry was stored, so the twinkle is removed whatever the table held.
        TagActionInfo.Revert(_type, _tagName);
    }

    public static void PushTwinkle(string _tagKey)
    {
        PushAction(_tagKey, TagAction.Twinkle, TagActionStyle.OneTime);
    }

    public static void PushTwinkle(ObjectType _type, string _tagName)
    {
        PushAction(_type, _tagName, TagAction.Twinkle, TagActionStyle.OneTime);
    }

    public static void PushAction(string _tagKey, TagAction _action, TagActionStyle _style)
    {
        int atIndex = _tagKey.IndexOf('@');
        if (atIndex > 0)
        {
            string typeName = _tagKey.Substring(0, atIndex);
            ObjectType type = (ObjectType)System.Enum.Parse(ObjectType.Building.GetType(), typeName);
            string tagName = _tagKey.Substring(atIndex + 1);
            PushAction(type, tagName, _action, _style);
        }
    }

    public static void PushAction(ObjectType _type, string _tagName, TagAction _action, TagActionStyle _style)
    {
        string tagKey = ObjectTag.GetKey(_type, _tagName);
        TagActionInfo info;
        // An existing entry is updated in place rather than replaced; its type and tag name
        // already match because the key is built from them.
        if (mActions.TryGetValue(tagKey, out info))
        {
            info.action = _action;
            info.style = _style;
        }
        else
        {
            mActions.Add(tagKey, new TagActionInfo(_type, _tagName, _action, _style));
        }

        // Condition tags skip the existence check below, but DoAction still does nothing when no
        // entry is stored.
        if (TagName.IsConditionTag(_tagName))
        {
            // do this action anyway
            DoAction(_type, _tagName);
            return;
        }

        string tname;
        // A tag that names a tag type only fires if some object of that type exists; a plain tag
        // fires only if that exact tag is found. Otherwise the entry stays stored for later.
        if (TagName.GetTagTypeName(_tagName, out tname))
        {
            // check HasTagType
            if (ObjectTag.HasTagType(_type, tname))
            {
                DoAction(_type, _tagName);
            }
        }
        else
        {
            if (ObjectTag.Find(_type, _tagName) != null)
            {
                DoAction(_type, _tagName);
            }
        }
    }

    /// <summary>
    /// Returns true only when an entry was stored and executed; Repeat-style entries stay in the
    /// table and run again on the next call.
    /// </summary>
    public static bool DoAction(ObjectType _type, string _tagName)
    {
        string tagKey = ObjectTag.GetKey(_type, _tagName);
        TagActionInfo info;
        if (mActions.TryGetValue(tagKey, out info))
        {
            info.Execute();

            if (info.style == TagActionStyle.OneTime)
            {
                mActions.Remove(tagKey);
            }
            return true;
        }
        return false;
    }

    public class TagActionInfo
    {
        public ObjectType type;
        public string tagName;
        public TagAction action;
        public TagActionStyle style;
        public TagActionInfo(ObjectType _type, string _tagName, TagAction _action, TagActionStyle _style)
        {
            type = _type;
            tagName = _tagName;
            action = _action;
            style = _style;
        }

        public void Execute()
        {
            string tname;
            // A tag-type name fans out to every tag of that type; otherwise only the one tag is
            // affected.
            if (TagName.GetTagTypeName(tagName, out tname))
            {
                // for each
                foreach (var ot in ObjectTag.GetTagTypeList(type, tname))
                {
                    ExecuteAction(ot.type, ot.tagName);
                }
            }
            else
            {
                ExecuteAction(type, tagName);
            }
        }

        void ExecuteAction(ObjectType _type, string _tagName)
        {
            // Only Twinkle has an effect; any other action value does nothing.
            switch (action)
            {
                case TagAction.Twinkle:
                    Util.Twinkle(_type, _tagName);
                    break;
            }
        }

        /// <summary>
        /// Undoes effects without looking at a stored action, always by removing the twinkle from
        /// each matching tag.
        /// </summary>
        public static void Revert(ObjectType _type, string _tagName)
        {
            string tname;
            if (TagName.GetTagTypeName(_tagName, out tname))
            {
                // for each
                foreach (var ot in ObjectTag.GetTagTypeList(_type, tname))
                {
                    RevertAction(ot.type, ot.tagName);
                }
            }
            else
            {
                RevertAction(_type, _tagName);
            }
        }

        static void RevertAction(ObjectType _type, string _tagName)
        {
            Util.RemoveTwinkle(_type, _tagName);
        }
    }

    public static GameObject FindUnit(JsonUnit ju)
    {
        return FindUnit(ju.unit_type, ju.id);
    }

    /// <summary>
    /// The unit type is needed to build the tag name, so an ID missing from Mode.me.units yields
    /// null without searching tags.
    /// </summary>
    public static GameObject FindUnit(int unitID)
    {
        JsonUnit ju;
        if (Mode.me.units.TryGetValue(unitID, out ju))
        {
            return FindUnit(ju.unit_type, unitID);
        }
        return null;
    }

    public static GameObject FindUnit(string unitType, int unitID)
    {
        // The tag name is built from the unit type and the ID as text, for example type and 12
        // become TagName.UnitName(type, "12").
        ObjectTag tag = ObjectTag.Find(ObjectType.Unit, TagName.UnitName(unitType, unitID.ToString()));
        if (tag != null)
        {
            return tag.gameObject;
        }
        return null;
    }

    public static GameObject FindBuilding(JsonBuilding jb)
    {
        return FindBuilding(jb.building_type, jb.id);
    }

    /// <summary>
    /// Same lookup pattern as FindUnit, using Mode.me.buildings for the building type.
    /// </summary>
    public static GameObject FindBuilding(int buildingID)
    {
        JsonBuilding jb;
        if (Mode.me.buildings.TryGetValue(buildingID, out jb))
        {
            return FindBuilding(jb.building_type, buildingID);
        }
        return null;
    }

    public static GameObject FindBuilding(string buildingType, int buildingID)
    {
        ObjectTag tag = ObjectTag.Find(ObjectType.Building, TagName.BuildingName(buildingType, buildingID.ToString()));
        if (tag != null)
        {
            return tag.gameObject;
        }
        return null;
    }

    public static GameObject FindPVPObject(JsonInvasion ji)
    {
        return FindPVPObject(ji.id.ToString());
    }

    public static GameObject FindPVPObject(string invasionID)
    {
        // PVP objects are tagged by the bare invasion ID string, with no type prefix.
        ObjectTag tag = ObjectTag.Find(ObjectType.PVP, invasionID.ToString());
        if (tag != null)
        {
            return tag.gameObject;
        }
        return null;
    }
}
