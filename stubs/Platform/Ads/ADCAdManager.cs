// Stands in for AdColony's ad manager: no video zone is set up, so no ad is ever available or shown.
using System;
using UnityEngine;

public class ADCAdManager : MonoBehaviour
{
	static ADCAdManager sInstance;
	static Action<bool, string> sOnAdAvailabilityChange;
	static Action sOnVideoStarted;
	static Action<bool> sOnVideoFinished;

	// The manager's own object, made on first use and kept across scenes.
	public static ADCAdManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("ADCAdManager");
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<ADCAdManager>();
			}
			return sInstance;
		}
	}

	public static void AddOnAdAvailabilityChangeMethod(Action<bool, string> method)
	{
		sOnAdAvailabilityChange += method;
	}

	public static void RemoveOnAdAvailabilityChangeMethod(Action<bool, string> method)
	{
		sOnAdAvailabilityChange -= method;
	}

	public static void AddOnVideoStartedMethod(Action method)
	{
		sOnVideoStarted += method;
	}

	public static void RemoveOnVideoStartedMethod(Action method)
	{
		sOnVideoStarted -= method;
	}

	public static void AddOnVideoFinishedMethod(Action<bool> method)
	{
		sOnVideoFinished += method;
	}

	public static void RemoveOnVideoFinishedMethod(Action<bool> method)
	{
		sOnVideoFinished -= method;
	}

	public static bool IsVideoAvailableByZoneKey(string zoneIdKey)
	{
		return false;
	}

	// No zone is set up for any key.
	public static string GetZoneIdByKey(string zoneIdKey)
	{
		return string.Empty;
	}

	// Nothing plays: the finished methods hear at once that no ad was shown.
	public static void ShowVideoAdByZoneKey(string zoneIdKey, bool offerV4VCBeforePlay, bool showPopUpAfter)
	{
		if (sOnVideoFinished != null)
			sOnVideoFinished(false);
	}
}
