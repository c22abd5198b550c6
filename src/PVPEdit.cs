/// <summary>
/// The player's own defense field opened in the battle editor.
/// </summary>
public class PVPEdit
{
	/// <summary>
	/// A stand-in combat type for editing the defense field, registered in meta under the defense
	/// prefix and the player's force id; an earlier one is replaced.
	/// </summary>
	public static JsonCombatType CreateCombatType()
	{
		JsonCombatType ret = new JsonCombatType();
		ret.id = "#" + Mode.abs_me.force.id;
		ret.name = Localization.instance.Get("PVPEditMapName");
		ret.category = "local";
		ret.mode = "kill-them-all";
		ret.mode_arg = string.Empty;
		ret.objective = Localization.instance.Get("PVPEditMapObjective");
		ret.difficulty = "normal";
		ret.terrain = "city";
		ret.combat_group_type = string.Empty;
		ret.max_unit = Util_ServerValue.PVP.GetDefenseLeadeship(Mode.abs_me.force.level);
		ret.clear_group = false;

		if (Mode.meta.combatTypes.ContainsKey(ret.id))
		{
			Mode.meta.combatTypes.Remove(ret.id);
		}
		Mode.meta.combatTypes.Add(ret.id, ret);
		return ret;
	}
}
