/*
 * Builds and parses tag name strings: a leading "$" marks a condition tag, and names join a type
 * part to an id or item type with "#".
 */
using System;

public class TagName
{
    public static bool IsConditionTag(string _tagName)
    {
        return _tagName.StartsWith("$");
    }

    //	disposable list item 을 구분하기 위해서 만든, 이름 포맷
    public static string ListItemTypeName(string dialogName, string itemType)
    {
        return dialogName + "#" + itemType;
    }

    public static string BuildingName(string buildingTypeName, string buildingID)
    {
        return buildingTypeName + "#" + buildingID;
    }

    public static string UnitName(string unitTypeName, string unitID)
    {
        return unitTypeName + "#" + unitID;
    }

    public static bool GetTagTypeName(string tagTypeKey, out string tagTypeName)
    {
        int idx = tagTypeKey.IndexOf("#*");
        // The "#*" must appear after at least one character; for example "tank#*" yields "tank"
        // and true, while a key starting with "#*" yields false.
        if (0 < idx)
        {
            tagTypeName = tagTypeKey.Substring(0, idx);
            return true;
        }
        else
        {
            tagTypeName = string.Empty;
            return false;
        }
    }
}
