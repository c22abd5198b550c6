/*
 * A dialog asking whether to collect resources from one building or from all of them. SetContent
 * adds up coin, supply and fuel across the gather infos and shows each total with the percent
 * bonus from the player's aides. It also stores the two callbacks. OnCollectOne and OnCollectAll
 * share the answered flag, so at most one callback runs for each dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class modal_bulk_collect_resource : UI.GameObjectTooltipBase
{
	// Internal Class
	#region DataTable

	[Serializable]
	public class ResourceInfo
	{
		public UISprite Sprite_Resource;
		public UILabel Label_Resource;
		public UILabel Label_Add;

		public void SetResource(CostValue cv, int v, int add)
		{
			Sprite_Resource.spriteName = UI.TooltipUtil.GetCostIcon (cv);

			Label_Resource.text = v.ToString();

			// Shows the bonus as a percentage of the base value, rounded down. Example: a value of
			// 200 with 30 added gives 15%. A zero value shows 0% so there is no division by zero.
			if (v > 0)
				Label_Add.text = Mathf.FloorToInt(100f * add / v).ToString() + '%';
			else
				Label_Add.text = "0%";
		}
	}
	#endregion

	#region Delegate
	public delegate void ActionHandler();
	#endregion

	#region Field
	private ActionHandler mOneHandler;
	private ActionHandler mAllHandler;

	public UILabel labelComments;
	public UILabel labelDesc;

	public UILabel labelOne;
	public UILabel labelAll;

	public GameObject Panel_ActionButton;

	public UISprite spriteAide;

	public ResourceInfo[] resources;

	private bool mInit;
	private bool answered;
	#endregion

	#region Property
	#endregion

	#region MonoBehaviour
	void Start() {
		Init();
	}

	void Init()
	{
		if (!mInit)
		{
			mInit = false;

			// Any nationality other than "us" gets the ger-aide sprite.
			if ("us" == Mode.abs_me.force.nationality) spriteAide.spriteName = "us-aide";
			else spriteAide.spriteName = "ger-aide";
		}
	}
	#endregion

	#region Function
	public void SetContent(List<BuildingControl.BulkGatherInfo> infos,
		ActionHandler oneHandler, ActionHandler allHandler)
	{
		labelComments.text = LangConf.GetText ("bulk_collecting_ask");
		labelDesc.text = LangConf.GetText ("bulk_collecting_desc");

		labelOne.text = LangConf.GetText ("text_button_collect_one");
		labelAll.text = LangConf.GetText ("text_button_collect_all");

		mOneHandler = oneHandler;
		mAllHandler = allHandler;

		int coin = 0;
		int supply = 0;
		int fuel = 0;
		
		foreach (BuildingControl.BulkGatherInfo i in infos)
		{
			coin += i.coin;
			supply += i.supply;
			fuel += i.fuel;
		}

		// With fewer than three resource slots nothing is filled. Slots 0, 1 and 2 are coin,
		// supply and fuel.
		if (resources.Length >= 3)
		{
			resources [0].SetResource(CostValue.Coin, coin, GetAideSupport(coin, "coin"));
			resources [1].SetResource(CostValue.Supply, supply, GetAideSupport(supply, "supply"));
			resources [2].SetResource(CostValue.Fuel, fuel, GetAideSupport(fuel, "fuel"));
		}
    }

    public void CloseDialog()
    {
        if(this.gameObject.active)
        {
            this.gameObject.active = false;
            GameObject.Destroy(this.gameObject);
        }
    }

	void OnCollectOne()
	{
		// The flag is set before the handler runs, so a second click on either button does
		// nothing.
		if (!answered && mOneHandler != null)
		{
			answered = true;
			mOneHandler();
		}
	}

	void OnCollectAll()
	{
		if (!answered && mAllHandler != null)
		{
			answered = true;
			mAllHandler();
		}
	}

	/// <summary>
	/// Splits each medal of each aide on '-' and adds the number that follows type in each part
	/// that starts with type. Example: two aides with "coin5" give 10, and a value of 200 gives 20.
	/// A non-numeric remainder makes int.Parse throw.
	/// </summary>
	int GetAideSupport(int value, string type)
	{
		int def = 0;

		foreach(JsonAide i in Mode.abs_me.aides.Values)
		{
			foreach(string medal in i.medals)
			{
				string[] consist = medal.Split('-');
				foreach(string item in consist)
				{
					if(item.StartsWith(type))
					{
						string point = item.Substring(type.Length);
						def += int.Parse(point);
					}
				}
			}
		}
		return Mathf.RoundToInt((value * (float)def) / 100);    
	}


	#endregion
}
