/*
 * Sets up the ladder search screen. Start chooses between the NPC-combat content and the normal
 * content from the player's total battle count, and ShowReady fills the target panel from a
 * FindLadderEnemy reply and animates it into view.
 */
using UnityEngine;

public class ladder_search_panel : MonoBehaviour {
	
	public UILocalize
		Local_Title;
	public GameObject
		Label_Desc;
	public UISprite[]
		Sprite_Icon;
	
	public GameObject
		Panel_TargetInfo;
	public UILabel
		Label_Level;
	public UILabel
		Label_ForceName;
	public UISprite
		Sprite_Nationality;
	public UILabel
		Label_WinCount;
	public UILabel
		Label_SerialWinCount;
	public user_decoration_panel
		DecoPanel;

	public GameObject
		contentsPanelNormal;
	public GameObject
		contentsPanelNPCCombat;
	public UILabel
		Label_NpcCombatCount;


	void Start ()
	{
		UIHelper.SetActive(Panel_TargetInfo, false);
		// The server config value defaults to 5: a player with 3 wins and 1 loss (count 4) still
		// sees the NPC-combat content, while 5 battles switch to the normal content.
		int npcCombatCount = Util_ServerValue.GetConfigInt("ladder_first_npc_combat_count", 5);
		if(Label_NpcCombatCount != null)
		{
			Label_NpcCombatCount.text = string.Format(LangConf.GetText("ladder_first_npc_combat_desc"), npcCombatCount);
		}

		int count = 0;
		// A missing rating counts as zero battles.
		if(Mode.abs_me.rating != null)
		{
			count = Mode.abs_me.rating.win + Mode.abs_me.rating.lose;
		}

		if(count < npcCombatCount)			// n회 이상 전투하면 NPC 전투하지 않는다.
		{
			UIHelper.SetActive(contentsPanelNPCCombat, true);
			UIHelper.SetActive(contentsPanelNormal, false);
		}
		else
		{
			UIHelper.SetActive(contentsPanelNPCCombat, false);
			UIHelper.SetActive(contentsPanelNormal, true);
		}
	}

	void Update () {
	}

	private void ShowReady(FindLadderEnemy rcvEnemy)
	{
		JsonLadderForce force = rcvEnemy.response.enemy_force;
		
		Local_Title.key = "LadderSearchTitleReady";
		Local_Title.Localize();
		DecoPanel.SetRank(force.rank);
		
		UIHelper.SetActive(Panel_TargetInfo, true);
		UIHelper.SetActive(Label_Desc, false);
		
		Label_Level.text = force.level.ToString();
		Label_ForceName.text = force.nickname;
		
		var rating = rcvEnemy.response.enemy_rating;
		// A missing enemy rating shows zero wins and zero serial wins.
		var win = (rating != null) ? rating.win : 0;
		var serialWin = (rating != null) ? rating.serial_win : 0;
		Sprite_Nationality.spriteName = Util.GetUnitIcon(force.nationality);
		
		Label_WinCount.text = string.Format(LangConf.GetText("CombatWinCountFormat"), win);
		Label_SerialWinCount.text = string.Format(LangConf.GetText("CombatSerialWinCountFormat"), serialWin);
		
		// With a serial win count of 0 or 1, the serial label is hidden and the win label shifts
		// 35 units to the right.
		if(serialWin <= 1)
		{
			UIHelper.SetActive(Label_SerialWinCount.gameObject, false);
			
			var newPosition = Label_WinCount.transform.localPosition + new Vector3(35.0f, 0, 0);
			Label_WinCount.transform.localPosition = newPosition;
		}
		
		foreach(var spr in Sprite_Icon)
		{
			var scale = spr.gameObject.transform.localScale;
			// Each icon tweens back and forth between its current scale and 1.5 times that scale.
			scale.x *= 1.5f;
			scale.y *= 1.5f;
			var ts = TweenScale.Begin(spr.gameObject, 0.7f, scale);
			ts.method = UITweener.Method.EaseInOut;
			ts.style = UITweener.Style.PingPong;
			ts.method = UITweener.Method.BounceIn;
		}
		
		{
			// The target panel is placed 1000 units left of its position and slides back over 0.5
			// s.
			var originalPos = Panel_TargetInfo.transform.localPosition;
			Panel_TargetInfo.transform.localPosition = 
					originalPos + new Vector3(-1000.0f, 0, 0);
			TweenPosition.Begin(Panel_TargetInfo, 0.5f, originalPos);
		}
	}
}
