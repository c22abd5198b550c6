using System.Collections.Generic;

/// <summary>
/// One action of the battle history, ready to be shown: who attacks, who is hit, the events it
/// raised and the order of the coming turns.
/// </summary>
public class FightInfo
{
	/// <summary>
	/// The fighters of one side of the action.
	/// </summary>
	public class FighterGroup
	{
		public bool mIsMine;
		public List<Fighter> mFighters = new List<Fighter>();
	}

	/// <summary>
	/// The history's events sorted by kind.
	/// </summary>
	public class Events
	{
		public List<JsonEventUnitLevelUp> unitlevelup_events_ = new List<JsonEventUnitLevelUp>();
		public List<JsonEventApplyBuff> applybuff_events_ = new List<JsonEventApplyBuff>();
		public List<JsonEventApplyBuff> updatebuff_events_ = new List<JsonEventApplyBuff>();
		public List<JsonEventApplyBuff> removebuff_events_ = new List<JsonEventApplyBuff>();
		public List<JsonEventKillReward> killreward_events_ = new List<JsonEventKillReward>();
		public List<JsonEventDropWeapon> dropweapon_events_ = new List<JsonEventDropWeapon>();
	}

	public JsonCombatStatus combat_;
	public JsonCombatHistory history_;
	public JsonCombatForce[] mForces;
	public string[] border_;

	public FighterGroup mAttackers = new FighterGroup();
	public FighterGroup mDefenders = new FighterGroup();
	public Events events_ = new Events();

	// The player's side acts in this history.
	public bool MyUnitFirst_;
	// The history starts a new turn.
	public bool TurnChange_;
	// The last history of a run of the simulator.
	public bool EndOfMultiHistory_;
}
