using System;
using UnityEngine;
using UI;

/// <summary>
/// A column's lock cover, with the reason it is locked: a level to reach or a research to finish.
/// </summary>
[Serializable]
public class _LockObjects
{
	public GameObject Group;

	public LabelObject NeedLevel;
	public LabelObject NeedResearch;

	public void Sync()
	{
		NeedLevel.Sync();
		NeedResearch.Sync();
	}

	public void SetActive(bool state)
	{
		UIHelper.SetActive(Group, state);
		NeedLevel.SetActive(state);
		NeedResearch.SetActive(state);
	}

	/// <summary>
	/// Like SetActive, but of the reasons only the one given is shown.
	/// </summary>
	public void SetActiveEx(bool state, LabelObject reason)
	{
		UIHelper.SetActive(Group, state);
		NeedLevel.SetActive(state && reason == NeedLevel);
		NeedResearch.SetActive(state && reason == NeedResearch);
	}
}
