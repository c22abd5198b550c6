/// <summary>
/// A tactic used by a force: it strikes, heals or buffs the cells around its target. It has no
/// cells of its own, and strikes from its target. The tables give a tactic its area, damage type,
/// targets and buff; its weapon stats come from the unit type of the same id when there is one,
/// else from a numeric effect.
/// </summary>
public class SimTactic : SimTarget
{
	JsonTacticType type_;
	JsonUnitType weapon_;
	SimForce force_;
	public JsonPosition target;

	public SimTactic(JsonTacticType tacticType, SimForce force, JsonPosition target)
	{
		type_ = tacticType;
		force_ = force;
		this.target = target;
		Mode.meta.unitTypes.TryGetValue(tacticType.id, out weapon_);
	}

	int EffectValue
	{
		get
		{
			int value;
			return int.TryParse(type_.effect, out value) ? value : 0;
		}
	}

	/// <summary>
	/// The distance from the tactic's target to the nearest cell of t.
	/// </summary>
	public override int GetDist(SimTarget t)
	{
		return t.GetDist(target);
	}

	public override string Key
	{
		get { return type_.id; }
	}
	public override string Name
	{
		get { return type_.name; }
	}
	public override string Power
	{
		get { return force_.power; }
	}
	public override string Category
	{
		get { return type_.category; }
	}
	public override string DamageType
	{
		get { return type_.damage_type; }
	}
	public override int[,] DamagePattern
	{
		get { return type_.damage_pattern; }
	}
	public override int[,] HitPattern
	{
		get { return weapon_ != null ? weapon_.hit_pattern : null; }
	}
	public override string[] TargetFilters
	{
		get { return type_.targets ?? new string[0]; }
	}
	public override int Attack
	{
		get { return weapon_ != null ? weapon_.attack : EffectValue; }
	}
	public override int Accuracy
	{
		get { return weapon_ != null ? weapon_.accuracy : 0; }
	}
	public override int Critical
	{
		get { return weapon_ != null ? weapon_.critical : 0; }
	}
	public override string BuffCategory
	{
		get { return type_.buff_category; }
	}
	/// <summary>
	/// An effect that is not an amount ("medic") names the look of the tactic and adds nothing.
	/// </summary>
	public override string BuffEffect
	{
		get
		{
			if (weapon_ != null)
			{
				return weapon_.buff_effect;
			}
			string text = type_.effect == null ? string.Empty : type_.effect.Trim().TrimEnd('%');
			int value;
			if (int.TryParse(text, out value))
			{
				return type_.effect;
			}
			return string.Empty;
		}
	}
	public override int BuffDuration
	{
		get { return weapon_ != null ? weapon_.buff_duration : 0; }
	}
}
