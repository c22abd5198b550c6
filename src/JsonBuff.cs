using ProtoBuf;

// A buff on a unit. effect is a fixed amount such as "10" or "-5", or a share such as "20%".
[ProtoContract]
public class JsonBuff
{
	[ProtoMember(1)]
	public string category;

	[ProtoMember(2)]
	public int duration;

	[ProtoMember(3)]
	public string effect;

	[ProtoMember(4)]
	public int effect_value;

	[ProtoMember(5)]
	public int active_turn;

	[ProtoMember(6)]
	public int remain_point;

	/// <summary>
	/// A percent effect gives that share of value, truncated toward zero: "20%" of 55 gives 11. A
	/// plain number is returned as it is. An empty effect leaves value unchanged.
	/// </summary>
	public int compute_effect(int value)
	{
		if (string.IsNullOrEmpty(effect))
			return value;

		string text = effect.Trim();
		if (text.EndsWith("%")) {
			float ratio = float.Parse(text.Substring(0, text.Length - 1), System.Globalization.CultureInfo.InvariantCulture);
			return (int)(value * ratio / 100f);
		}
		return int.Parse(text);
	}

	/// <summary>
	/// Takes damage off the points left; when none are left the buff ends.
	/// </summary>
	public void UsePoint(int point)
	{
		remain_point -= point;
		if (remain_point <= 0) {
			remain_point = 0;
			duration = 0;
		}
	}

	/// <summary>
	/// A buff runs while it has duration or active turns left.
	/// </summary>
	public bool is_over
	{
		get {
			return duration <= 0 && active_turn <= 0;
		}
	}
}
