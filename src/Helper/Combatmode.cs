/*
 * Tracks and announces combat modes as the player's force level reaches each mode's required
 * level. Per-user PlayerPrefs entries named "<user_id>_combatmode_<mode>" move from absent ("not
 * initialized") to "not viewed" to "viewed". ModeOpenDisplayer announces modes unlocked at an
 * exact level and marks them unseen, and CheckMissGuide marks any already-unlocked mode that has
 * no entry yet. ModeDescDisplayer later highlights the buttons of unseen modes on the operation
 * dialog and can show their help text and mark them viewed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Helper
{
	public static class Combatmode
	{
		/// <summary>
		/// Maps each mode to the localization key of its display name; this is shared static state,
		/// cleared and rebuilt on every ModeOpenDisplayer run.
		/// </summary>
		static Dictionary<string, string> keys = new Dictionary<string, string>();
		/// <summary>
		/// Maps each mode to its guide-panel icon; its five keys are the mode names used in every
		/// PlayerPrefs key and drive the ModeDescDisplayer loop.
		/// </summary>
		static Dictionary<string, string> icons = new Dictionary<string, string>();

		static void ResetIcons()
		{
			// The table is filled only while empty, so repeated calls never re-add keys, which Add
			// would reject.
			if (icons.Count == 0)
			{
				icons.Add("raid", "main_button_pvp");
				icons.Add("secretmission", "main_button_secret");
				icons.Add("coalition", "corps");
				icons.Add("siege", "main_button_totalwar");
				icons.Add("pvp", "icon_ladder");
			}
		}

		static void CheckKeyExist(string key)
		{
			// The "not initialized" default marks a key never written; an existing "not viewed" or
			// "viewed" value is left alone.
			if (PlayerPrefs.GetString(key, "not initialized") == "not initialized")
			{
				PlayerPrefs.SetString(key, "not viewed");
			}
		}

		public static void CheckMissGuide()
		{
			int raid_required_level = Util_ServerValue.PVP.EnableLevel;
			// int.Parse throws if a config value is not an integer string.
			int secretmission_required_level = int.Parse(Mode.meta.GetConfig("secretweapon_required_level"));
			int coalition_required_level = int.Parse(Mode.meta.GetConfig("corps_required_level"));
			int siege_required_level = int.Parse(Mode.meta.GetConfig("totalwar_required_level"));
			int pvp_required_level = ContentsConfig.required_level_for_ladder;

			int force_level = Mode.abs_me.force.level;

			// The test uses <=, so every mode already reachable gets an entry: at level 12, a
			// siege requirement of 10 marks siege.
			if (raid_required_level <= force_level)
			{
				CheckKeyExist(Mode.abs_me.account.user_id + "_combatmode_" + "raid");
			}
			if (secretmission_required_level <= force_level)
			{
				CheckKeyExist(Mode.abs_me.account.user_id + "_combatmode_" + "secretmission");
			}
			if (coalition_required_level <= force_level)
			{
				CheckKeyExist(Mode.abs_me.account.user_id + "_combatmode_" + "coalition");
			}
			if (siege_required_level <= force_level)
			{
				CheckKeyExist(Mode.abs_me.account.user_id + "_combatmode_" + "siege");
			}
			if (pvp_required_level <= force_level)
			{
				CheckKeyExist(Mode.abs_me.account.user_id + "_combatmode_" + "pvp");
			}
		}

		public static IEnumerator ModeOpenDisplayer(int disp_level)
		{
			if (DebugHelper.enableLog)
			{
				Debug.Log("======================== LevelUpDisplayer ======================");
			}

			ResetIcons();

			int raid_required_level = Util_ServerValue.PVP.EnableLevel;
			int secretmission_required_level = int.Parse(Mode.meta.GetConfig("secretweapon_required_level"));
			int coalition_required_level = int.Parse(Mode.meta.GetConfig("corps_required_level"));
			int siege_required_level = int.Parse(Mode.meta.GetConfig("totalwar_required_level"));
			int pvp_required_level = ContentsConfig.required_level_for_ladder;

			keys.Clear();

			// The test uses ==, so only modes unlocked exactly at disp_level are announced: with
			// disp_level 10, a mode needing 10 is listed and one needing 8 is not.
			if (raid_required_level == disp_level)
			{
				keys.Add("raid", "ButtonPVP");
			}
			if (secretmission_required_level == disp_level)
			{
				keys.Add("secretmission", "operation_map_btn_boss");
			}
			if (coalition_required_level == disp_level)
			{
				keys.Add("coalition", "corps_dialog_title");
			}
			if (siege_required_level == disp_level)
			{
				keys.Add("siege", "ButtonDefenseMode");
			}
			if (pvp_required_level == disp_level)
			{
				keys.Add("pvp", "ladder_ui_title");
			}


			yield return null;

			foreach (KeyValuePair<string, string> pair in keys)
			{
				// This forces "not viewed" even over an earlier "viewed", so the mode's button is
				// highlighted again later.
				PlayerPrefs.SetString(Mode.abs_me.account.user_id + "_combatmode_" + pair.Key, "not viewed");
				// OpenCombatMode is used as a format string taking the nickname as {0} and the
				// localized mode name as {1}.
				string opening_ment = string.Format(LangConf.GetText("OpenCombatMode"), Mode.abs_me.force.nickname, LangConf.GetText(pair.Value));

				yield return null;

				guide_panel guidePanel = Util.AddGuidePanel(opening_ment, icons[pair.Key]);
				guidePanel.SetNPCType(guide_panel.NPCType.Adjutant);
				// The do-while yields at least one frame before checking the guide dialog, and the
				// next mode is not announced until this panel closes.
				do
				{
					yield return null;
				}
				while (ObjectTag.IsActive(ObjectType.Dialog, "guide"));
			}
		}

		public static IEnumerator ModeDescDisplayer(string mode, bool open_desc = true)
		{
			ResetIcons();

			// Waits ten frames before looking for the operation dialog; if that dialog or its
			// anchor component is absent, nothing happens.
			for(int i = 0; i < 10; i++)
			{
				yield return null;
			}

			ObjectTag operTag = ObjectTag.Find(ObjectType.Dialog, "operation");
			if(null == operTag)
			{
				yield break;
			}

			_dialog_operation_map_Anchor op_comp = operTag.GetComponent<_dialog_operation_map_Anchor>();
			if(null == op_comp)
			{
				yield break;
			}


			foreach (KeyValuePair<string, string> pair in icons)
			{
				// A null or empty mode handles every mode; otherwise only the named one is
				// handled.
				if (!string.IsNullOrEmpty(mode) && mode != pair.Key)
				{
					continue;
				}

				// Each check_* call with false decides whether that mode is usable on the
				// operation map; modes that fail are skipped.
				if (pair.Key == "raid" && !op_comp.check_raid(false))
				{
					continue;
				}
				if (pair.Key == "secretmission" && !op_comp.check_secretmission(false))
				{
					continue;
				}
				if (pair.Key == "coalition" && !op_comp.check_coalition(false))
				{
					continue;
				}
				if (pair.Key == "siege" && !op_comp.check_siege(false))
				{
					continue;
				}
				if (pair.Key == "pvp" && !op_comp.check_pvp(false))
				{
					continue;
				}

				
				string status = PlayerPrefs.GetString(Mode.abs_me.account.user_id + "_combatmode_" + pair.Key, "not initialized");
				// Only "not viewed" leads to action; modes never initialized or already viewed are
				// left untouched.
				if (status == "not viewed")
				{
                    ObjectTag objTag =  ObjectTag.Find(ObjectType.Button, "combat_button_" + pair.Key);
                    if( objTag )
                    {
                        // Removing first keeps a single twinkle panel on the button.
                        Util.RemoveTwinklePanel( objTag.gameObject );
                        Util.AddTwinklePanel( objTag.gameObject, true, _twinkle_panel.ArrowDir.Up);
                    }

					// With open_desc false the button keeps its twinkle and the status stays "not
					// viewed". Otherwise the twinkle is removed, the help_<mode>_desc text is
					// shown, and once it closes the mode is marked viewed.
					if (open_desc)
					{
						if (objTag)
						{
							Util.RemoveTwinklePanel(objTag.gameObject);
						}

						yield return null;

						string opening_ment = LangConf.GetText("help_" + pair.Key + "_desc");

						guide_panel guidePanel = Util.AddGuidePanel(opening_ment, icons[pair.Key]);
						guidePanel.SetNPCType(guide_panel.NPCType.Adjutant);
						do
						{
							yield return null;
						}
						while (ObjectTag.IsActive(ObjectType.Dialog, "guide"));

						PlayerPrefs.SetString(Mode.abs_me.account.user_id + "_combatmode_" + pair.Key, "viewed");
					}
				}
			}
		}
	}
}
