/// <summary>
/// Times named update sections in the editor. Init gives each TARGET a ProfileData slot and swaps
/// Begin and End from empty methods to ones that count calls and sum the real time between them.
/// Print logs each total.
/// </summary>
public class Util_Profiler
{
	public enum TARGET
	{
		ControlBasecamp_Update,
		MouseMoveOfBuilding_Update,
		WarcloudBasecamp_Update,
	}
	
	public delegate void ProfileFunc(TARGET _t);
	
		static ProfileData[]		profiles;
	
		public class ProfileData
		{
			public string		key;
			public int			count;
			public float		time_begin;
			public float		time_sum;
		
			public ProfileData(string _key)
			{
				key = _key;
			}
		}
	
		public static ProfileFunc	Begin = new ProfileFunc(Begin_Null);
		public static ProfileFunc	End = new ProfileFunc(End_Null);


		public static void Init()
		{
			if ( UnityEngine.Application.isEditor == true )
			{
				// The slot order must match TARGET, since Begin_Body and End_Body index the array
				// by the enum value.
				profiles = new ProfileData[3];
				profiles[0] = new ProfileData("ControlBasecamp_Update");
				profiles[1] = new ProfileData("MouseMoveOfBuilding_Update");
				profiles[2] = new ProfileData("WarcloudBasecamp_Update");
				
				Begin = new ProfileFunc(Begin_Body);
				End = new ProfileFunc(End_Body);
			}
		}
		
		static void Begin_Null(TARGET _t)
		{
			
		}
		static void End_Null(TARGET _t)
		{
			
		}
		
	
		static void Begin_Body(TARGET _t)
		{
			profiles[(int)_t].count++;
			profiles[(int)_t].time_begin = UnityEngine.Time.realtimeSinceStartup;
		}
	
		static void End_Body(TARGET _t)
		{
			// Adds the time since the last Begin for this target, so a second Begin before End
			// restarts the span.
			profiles[(int)_t].time_sum += UnityEngine.Time.realtimeSinceStartup - profiles[(int)_t].time_begin;
		}
	
		public static void Print()
		{
			foreach(ProfileData data in profiles) 
			{
				if ( DebugHelper.enableLog == true )
					UnityEngine.Debug.Log("---------------- : " + data.key + " : " + data.count + " : " + data.time_sum);
			}
		}
}
