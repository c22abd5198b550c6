/*
 * Plain data for one game item type; the constructor gives BuildReqs an empty JsonBuildCost, so it
 * is not null at creation.
 */
using UnityEngine;

public class GameItemType
{
    public string id_;
    public JsonGameItemType jvalue_ = null;
    public string name_;
    public string image_;
    public string kind_;
    public string category_;
    public string filter_;
    public string arg_;
    public JsonBuildCost BuildReqs = null;

    public GameItemType()
    {
        BuildReqs = new JsonBuildCost();
    }
}
