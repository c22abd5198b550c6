/*
 * Friend holds JSON-shaped arrays plus a Units collection, and WPlayer holds levels, Units,
 * Buildings and an item inventory. Each class creates its containers in the constructor through
 * Initialize, so they exist before any caller reads them. WPlayer's containers are private with
 * get-only properties, so they stay the objects made in Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

public class Friend
{
    public string userid_;
    public Units units_;

    public Friend()
    {
        Initialize();
    }

	public JsonNeighbor neighbor { get; set; }
    public JsonForce force { get; set; }
    public JsonBuilding [] buildings { get; set; }
    public JsonUnit [] units { get; set; }
    public JsonGameItem [] items { get; set; }
    public JsonOperation[] operations { get; set; }
    public JsonCombatGroup[] combat_groups { get; set; }
    public JsonCombat[] combats { get; set; }

    public Units Units
    {
        get
        {
            return units_;
        }
    }

    void Initialize()
    {
        units_ = new Units();
    }
}


public class WPlayer
{
    /// <summary>
    /// Both levels start at 1, not 0.
    /// </summary>
    public int HQLevel = 1;
    public int BombBuildingLevel = 1;
    
    private Units				units_;
    private Buildings			buildings_;

    /// <summary>
    /// Starts empty and is keyed by string.
    /// </summary>
    public Dictionary< string, JsonGameItem>	inventoryItems; 

    public WPlayer()
    {
        Initialize();
    }

    public Units Units
    {
        get 
        { return units_; }
    }

    public Buildings Buildings
    {
        get
        {
            return buildings_;
        }
    }

	void Initialize()
	{
		units_ = new Units();
        buildings_ = new Buildings();

        inventoryItems = new Dictionary<string, JsonGameItem>();
    }
}
