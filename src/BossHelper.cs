/*
 * Decides whether boss combat groups can be played, using the player's combat records and
 * metadata, and checks a combat's fuel and supply cost against the force before battle.
 * GetCombatGroupOpenState gates groups whose unlock contains "clear-all", or whose operation_type
 * contains "operation11". For these, every group of the same operation must have each of its
 * normal combats won. It reports PlayedToday when a boss combat in a boss group is no longer
 * available. HasBossOperation uses that state to find an open boss group in an operation.
 */
using System;

public class BossHelper
{
	public enum OpenState
	{
		Open = 0, /// 未クリア・開放済み
		Closed,	/// 前提クリアしていない
		PlayedToday, /// 今日はプレイ済・開放済み
		/// <summary>
		/// Opened has the same value as Open, so a comparison against either one matches.
		/// </summary>
		Opened = Open,
	}

	public static bool IsBossCombatGroup(JsonCombatGroupType jcgtBoss)
	{
		return jcgtBoss.id.Contains("boss");
	}

	public static bool IsClearAllNormalCombats(JsonCombatGroupType jcgt)
	{
		WCombatGroupType cgt = SingletonListedDictionary<WCombatGroupType>.Instance.Get(jcgt.id);
		if (cgt != null) {
			for (int j = 0; j < cgt.Combats.Count; ++j) {
				WCombatType cbt = cgt.Combats[j];
				JsonCombatType jct = cbt.jvalue_;
				// Boss, totalwar and secretweapon combats are left out; every other combat needs a
				// record with win_count above zero, and a missing record counts as not cleared.
				if (jct.category != "boss" && jct.category != "totalwar" && jct.category != "secretweapon") {
					JsonCombat jc;
					if (Mode.abs_me.combats.TryGetValue(jct.id, out jc) == false) {
						return false;
					}
					if (jc.win_count <= 0) {
						return false;
					}
				}
			}
			return true;
		}
		// When the group lookup returns null, the group counts as not cleared.
		return false;
	}

	public static OpenState GetCombatGroupOpenState(JsonCombatGroupType jcgtBoss)
	{
		if (jcgtBoss.unlock.IndexOf("clear-all") >= 0 || IsPicnekoBoss(jcgtBoss)) {
			//「前提クリア必須」のタイプはここに入ります。
			foreach (JsonCombatGroupType jcgt in Mode.meta.combatGroupTypes.Values) {
				// Every group of the same operation is checked, including the boss group itself,
				// so its own normal combats must be won too.
				if (jcgtBoss.operation_type == jcgt.operation_type) {
					bool IsBoss = IsBossCombatGroup(jcgt);
					
					//簡易の完全撃破条件です
					if (IsClearAllNormalCombats(jcgt) == false) {
						return OpenState.Closed;
					}
					
					if (IsBoss) {
						WCombatGroupType cgt = SingletonListedDictionary<WCombatGroupType>.Instance.Get(jcgt.id);
						if (cgt != null) {
							for (int j = 0; j < cgt.Combats.Count; ++j) {
								WCombatType cbt = cgt.Combats[j];
								JsonCombatType jct = cbt.jvalue_;
								if (jct.category == "boss") {
									JsonCombat jc;
									if (Mode.abs_me.combats.TryGetValue(jct.id, out jc)) {
										if (!jc.available) {
											return OpenState.PlayedToday;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		return OpenState.Open;
	}
    
    public static bool HasBossOperation(string operation_type)
    {
        foreach (JsonCombatGroupType jcgt in Mode.meta.combatGroupTypes.Values) {
            if (jcgt.operation_type == operation_type) {
                if (IsBossCombatGroup(jcgt) && GetCombatGroupOpenState(jcgt) == OpenState.Open) {
                    return true;
                }            
            }
        }
        
        return false;
    }

	public static bool IsBossCombat(JsonCombatType jct)
	{
		return jct.isBoss;
	}

	public static bool IsOpenCombat(JsonCombatType jct)
	{
		return true;
	}
	
	public static bool CheckCombatCost(JsonCombatType jct)
	{
		if(jct != null && jct.combat_cost != null)
		{
			int _fuel = jct.combat_cost.fuel;
			int _supply = jct.combat_cost.supply;
			// A cost with zero fuel and zero supply passes without looking at the force.
			if(_fuel > 0 || _supply > 0)
			{
				bool isFuelLow = Mode.abs_me.force.fuel < _fuel;
				bool isSupplyLow = Mode.abs_me.force.supply < _supply;
				if(isFuelLow || isSupplyLow)
				{
					SFXTable.Play(SFX.TOO_BAD_2);
					string _msg = string.Empty;
					if(isSupplyLow)
					{
						//補給が足らない
						_msg = string.Format(LangConf.GetText("text_supply_low_for_combat"), _supply);
					} else {
						//燃料が足らない
						_msg = string.Format(LangConf.GetText("text_fuel_low_for_combat"), _fuel);
					}
					Helper.View.Modal.ShowSimpleConfirm(_msg, null);
					return false;
				}
			}
			return true;
		}
		return false;
	}
	static public bool IsPicnekoBoss(JsonCombatGroupType jcgt)
	{
		if(jcgt.operation_type.Contains("operation11")) // ピクネコボスの判定
			return true;
		
		return false;
	}
	
}
