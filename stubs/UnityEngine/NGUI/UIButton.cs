// Stands in for the NGUI toolkit: a button that can be switched off.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>
	/// Kept in the collider, which takes the clicks; without a collider it reads false.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			Collider col = collider;
			return col && col.enabled;
		}
		set
		{
			Collider col = collider;
			if (col) col.enabled = value;
		}
	}
}
