using UnityEngine;

// The PvP shield.
public class JsonShield
{
	public string kind;
	public int cooltime;

	// When the record was read, the base for cooltime.
	float mReadTime = Time.realtimeSinceStartup;

	/// <summary>
	/// Seconds of shield left now. It goes below 0 once the shield has run out.
	/// </summary>
	public float shield_remain_time
	{
		get {
			return mReadTime + cooltime - Time.realtimeSinceStartup;
		}
	}

	// True when the server sent a running shield, so its end is worth telling.
	public bool is_valid_shield_remain_time { get { return cooltime > 0; } }
}
