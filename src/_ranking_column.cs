/*
 * Fills one row of a ranking list from one of four record types: corps ranking, ladder
 * leaderboard, social ranking and general leaderboard. Each setter shows the normal panel, hides
 * the empty one and writes name, rank and score. It then chooses level, nationality icon and
 * background by whether the row belongs to the local player or their corps, and for the local
 * player it reads level, fame and record from Mode.abs_me. SetEmptyColumn switches a row to its
 * placeholder, and fields a setter does not touch keep whatever an earlier call wrote.
 */
using System;
using Kakao;
using Facebook;
using UnityEngine;

public class _ranking_column : MonoBehaviour {  
	public WWWTexture FaceTexture;
	public UILabel Label_Ranking;
	public UILabel Label_PlayerName;
	public UILabel Label_Score;
	public UILabel Label_ChangeRanking;
	public UISprite Sprite_ChangeDir;
	public UISprite Sprite_BG;
	public UILabel Label_Level;
	public UISprite Sprite_Nationality;
	public UILabel Label_FameLevel;
	public UILabel Label_Record;
	public GameObject Panel_Normal;
	public GameObject Panel_Empty;
	public GameObject Panel_Button; //승급전 버튼 판넬
	public GameObject Panel_Rank; //계급정보 판넬
	public UISprite RankSprite; //계급 아이콘
	/// <summary>
	/// Shared by every column: ranks below 99 get this label scale, ranks 99 to 998 get
	/// Top999FontSize, and higher ranks keep the scale the label already has.
	/// </summary>
	public static int Top99FontSize = 40;
	public static int Top999FontSize = 36;

	public UISprite SpriteLevel;
    public UISprite SpriteFameLevel;
	[System.NonSerialized]
	bool isCorpsRanking;
	void Start () {
		if(RankSprite!=null) {
		}
	}

	void Update () {
		
	}

	/// <summary>
	/// 연맹 랭킹을 UI에 설정한다.
	/// </summary>
	public void SetCorps(JsonCorpsRanking jr) {
		isCorpsRanking = true;
		UIHelper.SetActive(Panel_Normal, true);
		UIHelper.SetActive(Panel_Empty, false);

		// Corps rows have no rank icon, level or fame, so these per-player widgets are hidden; the
		// null checks let a prefab omit any of them.
		if(RankSprite!=null) {
			UIHelper.SetActive(RankSprite.gameObject, false);
		}
		if(Label_FameLevel!=null) {
			UIHelper.SetActive(Label_FameLevel.gameObject, false);
		}
		if(Label_Level!=null) {
			UIHelper.SetActive(Label_Level.gameObject, false);
		}
		if(SpriteLevel!=null) {
			UIHelper.SetActive(SpriteLevel.gameObject, false);
		}
		if(SpriteFameLevel!=null) {
			UIHelper.SetActive(SpriteFameLevel.gameObject, false);
		}

		Label_PlayerName.text = jr.name;

		// Example: ranking 5 scales to 40, ranking 120 to 36, and ranking 1500 leaves the scale
		// untouched; a negative ranking also takes the 40 branch and then prints "---".
		if(jr.ranking < 99) {
			Label_Ranking.transform.localScale = new Vector3(Top99FontSize, Top99FontSize, 1f);
		} else if(jr.ranking < 999) {
			Label_Ranking.transform.localScale = new Vector3(Top999FontSize, Top999FontSize, 1f);
		}
		Label_Ranking.text = (jr.ranking >= 0) ? jr.ranking.ToString() : "---";

		if(Label_Score != null) {
			Label_Score.text = (jr.score >= 0) ? jr.score.ToString() : "---";
		}
		// The empty-id check keeps a player without a corps from matching a row whose id is also
		// empty; the own corps row gets the player's own unit icon and the highlight background.
		if(jr.id == CorpsHelper.GetMyCorpsId() && !string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId())) {
			Sprite_Nationality.spriteName = Util.GetUnitIcon();
			if(Label_FameLevel != null) {
			}
			SetSpriteBG(true);
		} else {
			Sprite_Nationality.spriteName = Util.GetUnitIcon(jr.nationality);
			if(Label_FameLevel != null) {
			}
			SetSpriteBG(false);
		}

		// Shows the commander nickname, or "---" when it is null or empty.
		if(Label_Record != null) {
			if(!string.IsNullOrEmpty(jr.commander_nickname)) {
				Label_Record.text = jr.commander_nickname;
			} else {
				Label_Record.text = "---";
			}
		}
	}

	/// <summary>
	/// Fills a ladder leaderboard row; unlike SetCorps it writes Label_Level without a null check,
	/// so the prefab must assign it.
	/// </summary>
	public void SetUser(GetLadderLeaderboard.LeaderboardItem jr)
	{
		UIHelper.SetActive(Panel_Normal, true);
		UIHelper.SetActive(Panel_Empty, false);

		Label_PlayerName.text = jr.nickname;

		if (jr.ranking < 99)
		{
			Label_Ranking.transform.localScale = new Vector3(Top99FontSize, Top99FontSize, 1f);
		}
		else if (jr.ranking < 999)
		{
			Label_Ranking.transform.localScale = new Vector3(Top999FontSize, Top999FontSize, 1f);
		}
		Label_Ranking.text = (jr.ranking >= 0) ? jr.ranking.ToString() : "---";

		if (Label_Score != null)
		{
			Label_Score.text = (jr.score >= 0) ? jr.score.ToString() : "---";
		}

		// For the local player, level, fame and win record come from Mode.abs_me rather than from
		// the leaderboard entry.
		if (UIHelper.IsMyUserID(jr.user_id))
		{
			Label_Level.text = Mode.abs_me.force.level.ToString();
			Sprite_Nationality.spriteName = Util.GetUnitIcon();
			if (Label_FameLevel != null)
			{
				Label_FameLevel.text = Mode.abs_me.force.fame_level.ToString();
			}
			SetSpriteBG(true);

			if (Label_Record != null)
			{
				// The record label is hidden when no rating is loaded.
				if (Mode.abs_me.rating != null)
				{
					UIHelper.SetActive(Label_Record.gameObject, true);
					string recordText = string.Format(LangConf.GetText("CombatWinCountFormat"), Mode.abs_me.rating.win);
					// The streak text is appended only from two wins in a row: serial_win 3 gives
					// the win text plus the streak text, serial_win 1 gives the win text alone.
					if(Mode.abs_me.rating.serial_win > 1)
					{
						recordText += string.Format(LangConf.GetText("CombatSerialWinCountFormat"), Mode.abs_me.rating.serial_win);
					}
					Label_Record.text = recordText;
				}
				else
				{
					UIHelper.SetActive(Label_Record.gameObject, false);
				}
			}
		}
		else
		{
			Label_Level.text = jr.level.ToString();
			Sprite_Nationality.spriteName = Util.GetUnitIcon(jr.nationality);
			if (Label_FameLevel != null)
			{
				Label_FameLevel.text = jr.fame_level.ToString();
			}
			SetSpriteBG(false);

			// Rows of other players never show a record.
			if (Label_Record != null)
			{
				UIHelper.SetActive(Label_Record.gameObject, false);
			}
		}

		//계급 sprite
		if(RankSprite!=null) {
			// An empty icon name from Util.GetRankIcon hides the whole rank panel; otherwise the
			// sprite is resized to its native pixel size.
			RankSprite.spriteName = Util.GetRankIcon(jr.rank);
			if(string.IsNullOrEmpty(RankSprite.spriteName)) {
				UIHelper.SetActive(Panel_Rank, false);
			} else {
				UIHelper.SetActive(Panel_Rank, true);
				RankSprite.MakePixelPerfect();
			}
		}
	}

	/// <summary>
	/// Fills a friend ranking row; name and face are looked up by user id from the neighbor data,
	/// not read from the item.
	/// </summary>
	public void SetUser(JsonSocialRankingItem jr)
	{
		UIHelper.SetActive(Panel_Normal, true);
		UIHelper.SetActive(Panel_Empty, false);

		if (Label_Record != null)
		{
			UIHelper.SetActive(Label_Record.gameObject, false);
		}

		Label_PlayerName.text = UIHelper.GetNeighborName(jr.user_id);
		if (FaceTexture != null) {
			UIHelper.SetFace(jr.user_id, FaceTexture);
		}

		// No label scaling and no "---" fallback here; the rank is printed as it is.
		Label_Ranking.text = jr.rank.ToString();

		if (Label_Score != null)
		{
			Label_Score.text = jr.score.ToString();
		}

		if (Label_ChangeRanking != null)
		{
			SetChangeRanking(jr.Change);
		}

		if (UIHelper.IsMyUserID(jr.user_id))
		{
			Label_Level.text = Mode.abs_me.force.level.ToString();
			Sprite_Nationality.spriteName = Util.GetUnitIcon();
			SetSpriteBG(true);
		}
		else
		{
			// If the neighbor is not found, the level is cleared, but the nationality sprite keeps
			// the value from the row's previous use.
			JsonNeighbor jn = UIHelper.GetNeighbor(jr.user_id);
			if (jn != null)
			{
				Label_Level.text = jn.level.ToString();
				Sprite_Nationality.spriteName = Util.GetUnitIcon(jn.nationality);
			}
			else
			{
				Label_Level.text = string.Empty;
			}
			SetSpriteBG(false);
		}
	}

	/// <summary>
	/// Like the ladder version, except that the record is always hidden, negative ranking and score
	/// are printed as numbers, and the user is matched by jr.id.
	/// </summary>
	public void SetUser(GetLeaderboard.LeaderboardItem jr) {
		UIHelper.SetActive(Panel_Normal, true);
		UIHelper.SetActive(Panel_Empty, false);

		if(Label_Record != null) {
			UIHelper.SetActive(Label_Record.gameObject, false);
		}

		Label_PlayerName.text = jr.nickname;

		if(jr.ranking < 99) {
			Label_Ranking.transform.localScale = new Vector3(Top99FontSize, Top99FontSize, 1f);
		} else if(jr.ranking < 999) {
			Label_Ranking.transform.localScale = new Vector3(Top999FontSize, Top999FontSize, 1f);
		}
		Label_Ranking.text = jr.ranking.ToString();

		if(Label_Score != null) {
			Label_Score.text = jr.score.ToString();
		}

		if(UIHelper.IsMyUserID(jr.id)) {
			Label_Level.text = Mode.abs_me.force.level.ToString();
			Sprite_Nationality.spriteName = Util.GetUnitIcon();
			if(Label_FameLevel != null) {
				Label_FameLevel.text = Mode.abs_me.force.fame_level.ToString();
			}
			SetSpriteBG(true);
		} else {
			Label_Level.text = jr.level.ToString();
			Sprite_Nationality.spriteName = Util.GetUnitIcon(jr.nationality);
			if(Label_FameLevel != null) {
				Label_FameLevel.text = jr.fame_level.ToString();
			}
			SetSpriteBG(false);
		}

		//계급 sprite
		if(RankSprite!=null) {
			RankSprite.spriteName = Util.GetRankIcon(jr.rank);
			if(string.IsNullOrEmpty(RankSprite.spriteName)) {
				UIHelper.SetActive(Panel_Rank, false);
			} else {
				UIHelper.SetActive(Panel_Rank, true);
				RankSprite.MakePixelPerfect();
			}
		}
	}

	/// <summary>
	/// Picks the highlight frame for the local player's row and the normal frame for all other
	/// rows.
	/// </summary>
	private void SetSpriteBG(bool myself)
	{
		if (Sprite_BG != null)
		{
			Sprite_BG.spriteName = myself ? "frame_clear_operation_2" : "frame_popup_on";
		}
	}

	/// <summary>
	/// Only swaps panels; labels keep their text until the next setter call overwrites them.
	/// </summary>
	public void SetEmptyColumn()
	{
		UIHelper.SetActive(Panel_Normal, false);
		UIHelper.SetActive(Panel_Empty, true);
	}

	/// <summary>
	/// Shows a signed rank change next to a direction sprite; a change of zero hides both.
	/// </summary>
	private void SetChangeRanking(int changeRanking)
	{
		if (Label_ChangeRanking != null && Sprite_ChangeDir != null)
		{
			bool show = changeRanking != 0;
			UIHelper.SetActive(Label_ChangeRanking.gameObject, show);
			UIHelper.SetActive(Sprite_ChangeDir.gameObject, show);
			if (show)
			{
				Vector3 pv = Sprite_ChangeDir.transform.localScale;
				// Positive change gives a green "+3" and forces the sprite's y scale negative,
				// flipping it; negative change gives a red "-2" with y forced positive. Because
				// Mathf.Abs is used, refilling a row repeatedly gives the same result.
				if (changeRanking >= 0)
				{
					Label_ChangeRanking.color = Util.Green;
					pv.y = -Mathf.Abs(pv.y);
					Label_ChangeRanking.text = "+" + changeRanking.ToString();
				}
				else
				{
					Label_ChangeRanking.color = Util.Red;
					pv.y = Mathf.Abs(pv.y);
					Label_ChangeRanking.text = changeRanking.ToString();
				}
				Sprite_ChangeDir.transform.localScale = pv;
			}
		}
	}

	/// <summary>
	/// Corps rows do not open the rank info dialog.
	/// </summary>
	void OnClickRank() {
		if(!isCorpsRanking) {
			Helper.View.Modal.ShowRankInfoDialog();
		}
	}
}
