/*
 * Holds which battle actions are allowed as one bit per BattleProperty, and each State preset
 * switches only DeployUnit and SelectUnit.
 */
using System.Collections;
using UnityEngine;

public class BattleState
{
	public enum State
	{
		New,
		Continue,
		LogView
	}

	/// <summary>
	/// Every bit starts false. SetState changes only two of them.
	/// </summary>
	private BitArray properties = new BitArray((int)BattleProperty.Max_Property, false);

	public BattleState()
	{
		this.SetState(State.New);
	}

	public void SetState(State state)
	{
		switch(state)
		{
		// A new battle allows deploying but not selecting. Continue and LogView set the same
		// opposite pair.
		case State.New:
			this.Enable(BattleProperty.DeployUnit);
			this.Disable(BattleProperty.SelectUnit);
			break;
		case State.Continue:
			this.Disable(BattleProperty.DeployUnit);
			this.Enable(BattleProperty.SelectUnit);
			break;
		case State.LogView:
			this.Disable(BattleProperty.DeployUnit);
			this.Enable(BattleProperty.SelectUnit);
			break;
		}
	}

	public bool IsEnable(BattleProperty property)
	{
		return this.properties.Get((int) property);
	}

	private void Enable(BattleProperty property)
	{
		this.properties.Set((int) property, true);
	}

	private void Disable(BattleProperty property)
	{
		this.properties.Set((int) property, false);
	}
}
