/*
 * Fills one row of a battle history list from either a ladder force or a corps force. Both
 * SetValue overloads write the name, elapsed time, background tint and win/lose sprite; they
 * differ in the level, the rank and the last label. Start hides the ranking label and each
 * SetValue hides it again, so nothing in this component ever shows it.
 */
using UnityEngine;

public class ladder_battle_history_column : MonoBehaviour {
	public UISprite spriteWinLose;
	public UISprite spriteRank;
	public UISprite spriteNationality;

	public UISlicedSprite spriteBG;

	public UILabel labelName;
	public UILabel labelLevel;
	public UILabel labelRanking;
	public UILabel labelPastTime;
	public UILabel labelWinCount;

	public UISprite spriteResultFrame;

	public GameObject Panel_Button;
	public GameObject Panel_Rank;

	public UISprite spriteLevel;

	/// <summary>
	/// Background tints chosen by SetValue: attack or defense when the result is applied, the third
	/// when it is not.
	/// </summary>
	public Color PanelColor_Attack = new Color(0.8f, 0.8f, 1.0f);
	public Color PanelColor_Defense = new Color(1.0f, 0.8f, 0.8f);
	public Color PanelColor_Unknown = new Color(1.0f, 0.7f, 1.0f);

	void Start()
	{
		if(labelRanking != null)
		{
			UIHelper.SetActive(labelRanking.gameObject, false);
		}
	}

	void Update()
	{
	}

	public void SetValue(
			JsonLadderForce force, int pasttimeInMinute,
			bool bWin, bool bAttack, bool bApplied)
	{
		spriteNationality.spriteName = Util.GetUnitIcon(force.nationality);
		labelName.text = force.nickname;
		labelLevel.text = force.level.ToString();
		if(labelRanking != null)
		{
			UIHelper.SetActive(labelRanking.gameObject, false);
		}

		// Elapsed time is floored at one minute before it is converted to seconds, so 0 minutes
		// displays as 60 seconds.
		pasttimeInMinute = Mathf.Max(1, pasttimeInMinute);
		labelPastTime.text = string.Format(
				LangConf.GetText("ladder_history_past_time_format"), 
				Util.GetTimeStringFromIntSec(pasttimeInMinute * 60));

		spriteRank.spriteName = Util.GetRankIcon(force.rank);
		// An empty icon name from the rank lookup hides the whole rank panel instead of showing a
		// blank sprite.
		if(string.IsNullOrEmpty(spriteRank.spriteName))
		{
			UIHelper.SetActive(Panel_Rank, false);
		}
		else
		{
			spriteRank.MakePixelPerfect();
		}

		// An unapplied result ignores bWin and bAttack and shows the unknown sprite with the third
		// tint.
		if(bApplied)
		{
			if(bAttack)
			{
				spriteBG.color = PanelColor_Attack;
				spriteWinLose.spriteName = bWin ? "ladder_attack_win" : "ladder_attack_lose";
			}
			else
			{
				spriteBG.color = PanelColor_Defense;
				spriteWinLose.spriteName = bWin ? "ladder_defense_win" : "ladder_defense_lose";
			}
		}
		else
		{
			spriteBG.color = PanelColor_Unknown;
			spriteWinLose.spriteName = "ladder_defense_unknown";
		}
		spriteWinLose.MakePixelPerfect();

		// The frame follows bWin only once the result is applied.
		spriteResultFrame.spriteName = (bApplied && bWin) ? "gradient_box_yellow" : "frame_prize_Disable";

		string strCount = string.Empty;
		// The win-count label stays empty for zero wins instead of showing a count of 0.
		if(force.win > 0)
		{
			strCount = string.Format(LangConf.GetText("CombatWinCountFormat"), force.win);
		}
		labelWinCount.text = strCount;
	}

	public void SetValue(
			JsonCorpsForce force, string attacker, int pasttimeInMinute,
			bool bWin, bool bAttack, bool bApplied)
	{
		spriteNationality.spriteName = Util.GetUnitIcon(force.nationality);
		labelName.text = force.name;
		// Corps rows have no level, so the text is cleared and the level icon hidden.
		labelLevel.text = string.Empty;
		UIHelper.SetActive(spriteLevel.gameObject, false);
		if(labelRanking != null)
		{
			UIHelper.SetActive(labelRanking.gameObject, false);
		}

		pasttimeInMinute = Mathf.Max(1, pasttimeInMinute);
		labelPastTime.text = string.Format(
				LangConf.GetText("ladder_history_past_time_format"), 
				Util.GetTimeStringFromIntSec(pasttimeInMinute * 60));

		UIHelper.SetActive(Panel_Rank, false);

		if(bApplied)
		{
			if(bAttack)
			{
				spriteBG.color = PanelColor_Attack;
				spriteWinLose.spriteName = bWin ? "ladder_attack_win" : "ladder_attack_lose";
			}
			else
			{
				spriteBG.color = PanelColor_Defense;
				spriteWinLose.spriteName = bWin ? "ladder_defense_win" : "ladder_defense_lose";
			}
		}
		else
		{
			spriteBG.color = PanelColor_Unknown;
			spriteWinLose.spriteName = "ladder_defense_unknown";
		}
		spriteWinLose.MakePixelPerfect();

		spriteResultFrame.spriteName = bWin ? "gradient_box_yellow" : "frame_prize_Disable";

		// The win-count label is reused here to show the attacker's name.
		labelWinCount.text = attacker;
	}

    void OnClickRank()
	{
        Helper.View.Modal.ShowRankInfoDialog();
	}
}
