using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Names a GameObject by type and tag name, so that other code can find, message, show, hide or
/// destroy it without holding a reference. A tag set in a prefab registers itself when the object
/// wakes; Tagging tags an object from code. One object is kept per type and tag name, the latest.
/// </summary>
public class ObjectTag : MonoBehaviour
{
    public ObjectType type;
    public string tagName;

    static Dictionary<string, ObjectTag>[] mTags = new Dictionary<string, ObjectTag>[(int)ObjectType.Max];

    // The type and name this tag is registered under; mName is null while it is not registered.
    ObjectType mType;
    string mName;

    void Awake()
    {
        Init();
    }

    void OnDestroy()
    {
        SetDestroy();
    }

    /// <summary>
    /// Registers the tag under its current type and name, in place of any other object there; a
    /// tag without a name stays unregistered.
    /// </summary>
    public void Init()
    {
        SetDestroy();
        if (type == ObjectType.None || string.IsNullOrEmpty(tagName))
        {
            return;
        }

        GetTagTypeList(type)[tagName] = this;
        mType = type;
        mName = tagName;
    }

    /// <summary>
    /// Takes the tag off the register, as its object is about to go; Find no longer returns it.
    /// </summary>
    public void SetDestroy()
    {
        if (mName == null)
        {
            return;
        }

        // Another object may have taken the name since; its entry stays.
        Dictionary<string, ObjectTag> list = GetTagTypeList(mType);
        ObjectTag current;
        if (list.TryGetValue(mName, out current) && ReferenceEquals(current, this))
        {
            list.Remove(mName);
        }
        mName = null;
    }

    public static string GetKey(ObjectType _type, string _tagName)
    {
        return _type.ToString() + "@" + _tagName;
    }

    public static void Tagging(GameObject _go, ObjectType _type, string _tagName)
    {
        ObjectTag tag = _go.GetComponent<ObjectTag>();
        if (tag == null)
        {
            tag = _go.AddComponent<ObjectTag>();
        }
        tag.type = _type;
        tag.tagName = _tagName;
        tag.Init();
    }

    /// <summary>
    /// Unregisters and removes the tag of the object; the object itself stays.
    /// </summary>
    public static void RemoveTag(GameObject _go)
    {
        ObjectTag tag = _go.GetComponent<ObjectTag>();
        if (tag != null)
        {
            tag.SetDestroy();
            Destroy(tag);
        }
    }

    /// <summary>
    /// The tags of one type, by tag name.
    /// </summary>
    public static Dictionary<string, ObjectTag> GetTagTypeList(ObjectType _type)
    {
        Dictionary<string, ObjectTag> list = mTags[(int)_type];
        if (list == null)
        {
            list = new Dictionary<string, ObjectTag>();
            mTags[(int)_type] = list;
        }
        return list;
    }

    /// <summary>
    /// The tags of one type whose name is of the given tag type, the part before '#' (see TagName).
    /// </summary>
    public static List<ObjectTag> GetTagTypeList(ObjectType _type, string _tagTypeName)
    {
        List<ObjectTag> found = new List<ObjectTag>();
        string prefix = _tagTypeName + "#";
        foreach (ObjectTag tag in GetTagTypeList(_type).Values)
        {
            if (tag != null && tag.mName.StartsWith(prefix))
            {
                found.Add(tag);
            }
        }
        return found;
    }

    public static bool HasTagType(ObjectType _type, string _tagTypeName)
    {
        return GetTagTypeList(_type, _tagTypeName).Count > 0;
    }

    /// <summary>
    /// Null when nothing carries the name, or when its object has been destroyed.
    /// </summary>
    public static ObjectTag Find(ObjectType _type, string _tagName)
    {
        ObjectTag tag;
        if (_tagName != null && GetTagTypeList(_type).TryGetValue(_tagName, out tag) && tag != null)
        {
            return tag;
        }
        return null;
    }

    public static bool IsActive(ObjectType _type, string _tagName)
    {
        ObjectTag tag = Find(_type, _tagName);
        return tag != null && tag.gameObject.activeInHierarchy;
    }

    public static void SetActive(ObjectType _type, string _tagName, bool _active)
    {
        ObjectTag tag = Find(_type, _tagName);
        if (tag != null)
        {
            NGUITools.SetActive(tag.gameObject, _active);
        }
    }

    // Sends the message to every tagged object of the type.
    public static void SendMessage(ObjectType _type, string _methodName)
    {
        foreach (ObjectTag tag in new List<ObjectTag>(GetTagTypeList(_type).Values))
        {
            if (tag != null)
            {
                tag.gameObject.SendMessage(_methodName, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public static void SendMessage(ObjectType _type, string _tagName, string _methodName)
    {
        SendMessage(_type, _tagName, _methodName, null);
    }

    public static void SendMessage(ObjectType _type, string _tagName, string _methodName, object _value)
    {
        ObjectTag tag = Find(_type, _tagName);
        if (tag != null)
        {
            tag.gameObject.SendMessage(_methodName, _value, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static void BroadcastMessage(ObjectType _type, string _tagName, string _methodName)
    {
        ObjectTag tag = Find(_type, _tagName);
        if (tag != null)
        {
            tag.gameObject.BroadcastMessage(_methodName, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Destroys the tagged object; its name is free at once, before the object is gone.
    /// </summary>
    public static void DestroyGameObject(ObjectType _type, string _tagName)
    {
        ObjectTag tag = Find(_type, _tagName);
        if (tag != null)
        {
            tag.SetDestroy();
            Destroy(tag.gameObject);
        }
    }

    public static void DestroyObject(ObjectType _type, string _tagName)
    {
        DestroyGameObject(_type, _tagName);
    }

    /// <summary>
    /// Destroys every object tagged with the type.
    /// </summary>
    public static void Destroy(ObjectType _type)
    {
        foreach (ObjectTag tag in new List<ObjectTag>(GetTagTypeList(_type).Values))
        {
            if (tag != null)
            {
                tag.SetDestroy();
                Destroy(tag.gameObject);
            }
        }
        GetTagTypeList(_type).Clear();
    }
}
