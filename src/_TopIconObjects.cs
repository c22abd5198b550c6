using System;
using UnityEngine;
using UI;

/// <summary>
/// An icon with a value at the top of a column, such as a unit's leadership.
/// </summary>
[Serializable]
public class _TopIconObjects
{
	public GameObject Group;

	public SpriteObject Icon;
	public LabelObject Label;

	public void Sync()
	{
		Icon.Sync();
		Label.Sync();
	}

	public void SetIcon(string _image, string _label)
	{
		UIHelper.SetActive(Group, true);
		Icon.SetValue(_image);
		Label.SetValue(_label);
	}
}
