/*
 * Groups static UI hooks for refreshing buildings and tooltips and for attaching or detaching a
 * dark screen; every method and constructor here has an empty body.
 */
using UnityEngine;

public class UIControlCenter
{
	public class Absolute
	{
		public Absolute()
		{
		}
	}
	
	public class Relative
	{
		public Relative()
		{
		}
	}

	public class Objects
	{
		public Objects()
		{
		}
	}
	
	public static void RefreshBuilding()
	{
	}
	
	public static void RefreshBuildingTooltip(int _bid)
	{
	}
	
	public static void TooltipUpdate(string _category)
	{
	}
	
	public static void TooltipUpdateAll()
	{
	}
	
	public static void DarkScreen_Attach()
	{
	}
	
	public static void DarkScreen_Detach()
	{
	}
	
}
