using UnityEngine;
using System.Collections.Generic;

namespace UT
{
	/// <summary>
	/// The VIP auto deploy: the player's last battle lineup, kept on the device for each player.
	/// </summary>
	public static class VIPHelper
	{
		const string DeployKey = "WARSTORY-VIP-DEPLOY-";

		static string GetKey()
		{
			return DeployKey + Mode.abs_me.account.user_id;
		}

		/// <summary>
		/// Kept as "id x y" for each unit, the units apart by ';'.
		/// </summary>
		public static void Save(JsonDefenseField jdf)
		{
			var parts = new List<string>();
			if (jdf.units != null)
			{
				foreach (JsonDefenseUnit du in jdf.units)
				{
					parts.Add(du.id + " " + du.x + " " + du.y);
				}
			}
			PlayerPrefs.SetString(GetKey(), string.Join(";", parts.ToArray()));
			PlayerPrefs.Save();
		}

		/// <summary>
		/// The lineup last saved, or null when none is.
		/// </summary>
		public static JsonDefenseField Load()
		{
			string saved = PlayerPrefs.GetString(GetKey(), string.Empty);
			if (string.IsNullOrEmpty(saved))
			{
				return null;
			}

			var units = new List<JsonDefenseUnit>();
			foreach (string part in saved.Split(';'))
			{
				string[] v = part.Split(' ');
				JsonDefenseUnit du = new JsonDefenseUnit();
				du.id = int.Parse(v[0]);
				du.x = int.Parse(v[1]);
				du.y = int.Parse(v[2]);
				units.Add(du);
			}

			JsonDefenseField jdf = new JsonDefenseField();
			jdf.units = units.ToArray();
			return jdf;
		}
	}
}
