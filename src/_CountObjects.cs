using System;
using UnityEngine;
using UI;

/// <summary>
/// A column's "have" count: a title and a count label.
/// </summary>
[Serializable]
public class _CountObjects
{
	public GameObject CountTitle;
	[HideInInspector] public UILabel CountTitleLabel;

	public LabelObject Count;

	public void Sync()
	{
		CountTitleLabel = CountTitle.GetComponent<UILabel>();
		Count.Sync();
	}

	public void SetActive(bool state)
	{
		UIHelper.SetActive(CountTitle, state);
		Count.SetActive(state);
	}

	/// <summary>
	/// A negative max shows the count alone, otherwise "count / max".
	/// </summary>
	public void SetCount(int count, int max)
	{
		Count.SetValue(max < 0 ? count.ToString() : TooltipUtil.GetMinMaxValueString(count, max));
	}
}
