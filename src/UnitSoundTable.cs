/// <summary>
/// The voices of units for each occasion, one set for men and one for women.
/// </summary>
public class UnitSoundTable
{
	/// <summary>
	/// Each occasion holds two players, index 0 with the male voices and index 1 with the female
	/// ones; the last number is how many voices each side has, so idle uses five of each.
	/// </summary>
	static SoundPlayRandom[] sIdle		= Voices(SFX.UNIT_IDLE_1, SFX.UNIT_IDLE_1_F, 5);
	static SoundPlayRandom[] sCombat	= Voices(SFX.UNIT_COMBAT_1, SFX.UNIT_COMBAT_1_F, 5);
	static SoundPlayRandom[] sAttacked	= Voices(SFX.UNIT_ATTACKED_1, SFX.UNIT_ATTACKED_1_F, 3);
	static SoundPlayRandom[] sKilled	= Voices(SFX.UNIT_KILLED_1, SFX.UNIT_KILLED_1_F, 3);
	static SoundPlayRandom[] sHappy		= Voices(SFX.UNIT_HAPPY_1, SFX.UNIT_HAPPY_1_F, 5);
	static SoundPlayRandom[] sGreeting	= Voices(SFX.UNIT_GREETING_1, SFX.UNIT_GREETING_1_F, 5);
	static SoundPlayRandom[] sSorry		= Voices(SFX.UNIT_SORRY_1, SFX.UNIT_SORRY_1_F, 4);

	/// <summary>
	/// count sounds in a row from male, and as many from female.
	/// </summary>
	static SoundPlayRandom[] Voices(SFX male, SFX female, int count)
	{
		SFX[] men = new SFX[count];
		SFX[] women = new SFX[count];
		for (int i = 0; i < count; i++)
		{
			// SFX plus i steps through the enum's values, so with count 3 from UNIT_ATTACKED_1 the
			// men get that value and the next two; each occasion's voices must be consecutive enum
			// members.
			men[i] = male + i;
			women[i] = female + i;
		}
		// This order is what the getters below rely on: men first, women second.
		return new SoundPlayRandom[] { new SoundPlayRandom(men), new SoundPlayRandom(women) };
	}

	/// <summary>
	/// isFemale selects index 1 and otherwise index 0, so every getter returns the same shared
	/// player each call.
	/// </summary>
	public static SoundPlayRandom GetIdleSound(bool isFemale)		{ return sIdle[isFemale ? 1 : 0]; }
	public static SoundPlayRandom GetCombatSound(bool isFemale)		{ return sCombat[isFemale ? 1 : 0]; }
	public static SoundPlayRandom GetAttackedSound(bool isFemale)	{ return sAttacked[isFemale ? 1 : 0]; }
	public static SoundPlayRandom GetKilledSound(bool isFemale)		{ return sKilled[isFemale ? 1 : 0]; }
	public static SoundPlayRandom GetHappySound(bool isFemale)		{ return sHappy[isFemale ? 1 : 0]; }
	public static SoundPlayRandom GetGreetingSound(bool isFemale)	{ return sGreeting[isFemale ? 1 : 0]; }
	public static SoundPlayRandom GetSorrySound(bool isFemale)		{ return sSorry[isFemale ? 1 : 0]; }
}
