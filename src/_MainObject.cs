using UnityEngine;

/// <summary>
/// The object the first scene starts with, its _Main script and the panel the world tooltips
/// hang from.
/// </summary>
public class _MainObject
{
	public GameObject	Object;
	public _Main		Script;
	public GameObject	ToolTipObject;

	public _MainObject(GameObject _object, _Main _script, GameObject _tooltips)
	{
		Object = _object;
		Script = _script;
		ToolTipObject = _tooltips;
	}
}
