/*
 * One tactic type record with an unlocked flag that Reset clears.
 */
using UnityEngine;

public class TacticType
{
	public JsonTacticType		jvalue_;
	public string				id_;
	public bool					unlocked;

	public TacticType()
	{
	}

	public void Reset()
	{
		unlocked = false;
	}
}
