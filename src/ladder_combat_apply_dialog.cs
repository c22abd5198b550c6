/*
 * Drives the dialog where the player chooses to apply or discard the result of a past ladder
 * battle. SetHistory stores the history id that the request sends, along with both forces used by
 * the score comparison. OnApply and OnDiscard send ApplyLadderHistory with the matching ignore
 * flag, and the first history entry in the reply starts CO_OpenResultApply, which reveals the
 * result and finally enables OK. OnClose tells the ladder main UI to update its score before the
 * dialog destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ladder_combat_apply_dialog : MonoBehaviour {
	
	/// <summary>
	/// Normal until Apply or Discard is pressed; any other state makes those handlers return at
	/// once, so repeated presses send only one request.
	/// </summary>
	private State
		mState;
	
	public NPCAdjutant
		NPC;
	public UILabel
		Label_Title,
		Label_Text;
	public UISprite
		Sprite_Result,
		Sprite_Cover;
	public UILabel
		Label_ResultPoint;
	public GameObject
		Button_Ignore,
		Button_Apply,
		Button_OK;
	
	public EnemyPanel
		Enemy;
	
	public GameObject
		Button_CompareScore;
	public GameObject
		Panel_CompareScore;
	public UILabel
		Label_CompareScore;

	public UILabel Label_ApplyBonus;
	public GameObject Panel_ApplyBonusResult;
	public UILabel Label_ApplyBonusValue;
	
	private JsonLadderForce mMyForce;
	private JsonLadderForce mEnemyForce;

	/// <summary>
	/// Makes Init run once, whether Start or SetHistory reaches it first.
	/// </summary>
	private bool mInit;

	public bool test_result;

	public string mHistoryID = string.Empty;
	
	void Start()
	{
		Init();
	}
	
	private void Init()
	{
		if(!mInit)
		{
			NPC.Init();
			UIHelper.SetActive(Panel_CompareScore, false);
			UIHelper.SetActive(Panel_ApplyBonusResult, false);
			
			Label_ApplyBonus.text = string.Format(LangConf.GetText("LadderApplyBonus"), 
					Util_ServerValue.GetConfigInt("ladder_apply_history_energy", 0));
			Label_ApplyBonusValue.text = string.Format("+{0}", 
					Util_ServerValue.GetConfigInt("ladder_apply_history_energy", 0));

			mInit = true;
		}
	}
	
	
	void Update()
	{

		NPC.Update();

		if(test_result)
		{
			test_result = false;
			StartCoroutine(CO_OpenResultApply("win", true));
		}
	}
	
	private void UpdateNPCFace(string langTitle)
	{
		var isUS = Util.IsUS(langTitle);
		NPC.SetFace(Mode.GetNPCType(isUS));
	}
	
	public void SetHistory(string historyID, JsonLadderForce myForce, JsonLadderForce enemyForce)
	{
		// Init runs here too, so the labels and NPC are ready even if this is called before Start.
		Init();
		
		mMyForce = myForce;
		mEnemyForce = enemyForce;
		mHistoryID = historyID;
		
		NPC.SetFace(Mode.GetNPCType(Util.IsUS()));
		
		string title = LangConf.GetText("LadderApplyCombatTitle");
		string desc = LangConf.GetText("LadderApplyCombatDesc");
		
		SFXTable.Play(SFX.EXPLOSION1);
		
		Label_Title.text = title;
		Label_Text.text = desc;
		
		UIHelper.SetActive(Sprite_Result.gameObject, false);
		UIHelper.SetActive(Label_ResultPoint.gameObject, false);
		
		Enemy.Set(enemyForce);
		
		UIHelper.SetActive(Button_OK, false);
	}
	
	
	private void ShowOpenResult(string status)
	{
		mState = State.ShowResult;
		
		UIHelper.SetActive(Button_Ignore, false);
		UIHelper.SetActive(Button_Apply, false);
		
		bool bWin = status == "win";
		Sprite_Result.spriteName = bWin ? "ladder_defense_win" : "ladder_defense_lose";
		
		var ta = TweenAlpha.Begin(Sprite_Cover.gameObject, 1.0f, 0);
		ta.method = UITweener.Method.EaseInOut;
		
		int history_point = Util_ServerValue.Ladder.GetHistoryPoint(status);
		// Negative points already carry a minus sign, so only zero and positive values get a plus:
		// 5 shows +5, 0 shows +0, -3 shows -3.
		Label_ResultPoint.text = (history_point < 0 ? string.Empty : "+") + history_point.ToString();
	}
	
	void OnClose()
	{
		ObjectTag.SendMessage(
				ObjectType.Ranking, "ladder_main_ui", "UpdateScore");

		// Deactivating first hides the dialog at once, since Destroy only takes effect at the end
		// of the frame.
		if(gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}
	
	void OnClickRank()
	{
        Helper.View.Modal.ShowRankInfoDialog();
	}
	
	private void OnApply()
	{
		if(mState != State.Normal)
		{
			return;
		}
		
		mState = State.OpenResult;
		
		Request_OpenResult(false);
	}
	
	/// <summary>
	/// ignore is true for Discard and false for Apply; the loading indicator covers the request and
	/// is cleared in both handlers.
	/// </summary>
	private void Request_OpenResult(bool ignore)
	{
		Util.ShowLoadingWait(true);
		
		var rpcReq = new ApplyLadderHistory(mHistoryID, ignore);
		
		Util.RPC_Send(rpcReq,
				new RPCHandlers(
						delegate(object req, RPCClient client)
						{
							var reqReal = (ApplyLadderHistory)req;
							Util.ShowLoadingWait(false);
						
							// Only the first returned history entry is used, and only when the
							// array is not empty; the ladder status view is told to refresh its
							// history on every successful reply.
							if(reqReal.response.history != null
									&& reqReal.response.history.Length > 0)
							{
								var history = 
										reqReal.response.history[0];

								StartCoroutine(CO_OpenResultApply(
										history.status, (ignore == false)));
							}
							
							ObjectTag.SendMessage(
									ObjectType.Ranking, 
									"ladder_status", "ForceRefreshHistory");

							return;
						},
						delegate(object req, RPCClient client)
						{
							Util.ShowLoadingWait(false);
							// On failure the state returns to Normal, so Apply or Discard can be
							// pressed again.
							mState = State.Normal;
							return;
						}));
	}

	/// <summary>
	/// The yields sit outside the try blocks because C# does not allow yield return inside a try
	/// that has a catch. An exception in a step is only logged, and only when enableLog is on, so
	/// the sequence still reaches the OK button: reveal, 0.3 s, text and animations, 1 s, OK
	/// button, 1 s, point label hidden.
	/// </summary>
	private IEnumerator CO_OpenResultApply(string status, bool applyScore)
	{
		var isWin = (status == "win");
		try
		{
			ShowOpenResult(status);
		}
		catch (System.Exception e)
		{
			if(DebugHelper.enableLog) Debug.LogWarning(e);
		}
		yield return new WaitForSeconds(0.3f);
		
		try
		{
			SFXTable.Play(isWin ? SFX.SPARKLE1 : SFX.EVENT_LOSS);
			string descText = string.Empty;
			if (isWin) {
				NPC.SetEmotion(NPCAdjutant.Emotion.Happy, 5.0f);
				descText = LangConf.GetText ("LadderApplyCombatDescWin");
			} else {
				NPC.SetEmotion(NPCAdjutant.Emotion.Sad, 5.0f);
				descText = LangConf.GetText ("LadderApplyCombatDescLose");
			}
			// The extra line judges the choice against the point value: applying a positive result
			// or discarding a negative one counts as good, so a zero result is rated bad whether
			// it is applied or discarded.
			int point = Util_ServerValue.Ladder.GetHistoryPoint(status);
			if(applyScore)
			{
				if (point > 0) {
					descText += "\n" + LangConf.GetText ("LadderApplyCombatGoodApply");
				} else {
					descText += "\n" + LangConf.GetText ("LadderApplyCombatBadApply");
				}
			}
			else
			{
				if (point < 0) {
					descText += "\n" + LangConf.GetText ("LadderApplyCombatGoodDiscard");
				} else {
					descText += "\n" + LangConf.GetText ("LadderApplyCombatBadDiscard");
				}
			}

			Label_Text.text = descText;
			
			UIHelper.SetActive(Sprite_Result.gameObject, true);
			UIHelper.SetActive(Label_ResultPoint.gameObject, applyScore);
			
			var orgScale = Sprite_Result.transform.localScale;
			
			Sprite_Result.transform.localScale = orgScale * 2.0f;
			TweenScale ts = TweenScale.Begin(Sprite_Result.gameObject, 0.7f, orgScale);
			ts.method = UITweener.Method.EaseInOut;

			if(applyScore)
			{
				// Only an applied score shows the point label: yellow for a win, red for a loss,
				// rising 40 units while the bonus panel floats away.
				Label_ResultPoint.color = isWin ? Util.ColorGameYellow : Util.ColorLabelRed;
				
				var targetPos = Label_ResultPoint.transform.localPosition + new Vector3(0, 40, 0);
				TweenPosition tp = TweenPosition.Begin(Label_ResultPoint.gameObject, 0.7f, targetPos);
				tp.method = UITweener.Method.EaseInOut;
				
				UIHelper.SetActive(Panel_ApplyBonusResult, true);
				
				var bonus_panel = 
						Panel_ApplyBonusResult.GetComponent<ladder_combat_apply_bonus_panel>();
				bonus_panel.BeginDisappearing();
			}
		}
		catch (System.Exception e)
		{
			if(DebugHelper.enableLog) Debug.LogWarning(e);
		}
		yield return new WaitForSeconds(1.0f);
		
		UIHelper.SetActive(Button_OK, true);
		
		yield return new WaitForSeconds(1.0f);
		try
		{
			UIHelper.SetActive(Label_ResultPoint.gameObject, false);	
		}
		catch (System.Exception e)
		{
			if(DebugHelper.enableLog) Debug.LogWarning(e);
		}
	}
	
	private void OnDiscard()
	{
		if(mState != State.Normal)
		{
			return;
		}
		
		mState = State.OpenResult;
		
		Request_OpenResult(true);
	}
	
	private void OnOK()
	{
		OnClose();
	}
	
	private bool mShowScore;
	
	private void OnClickCompareScore()
	{
		if(mShowScore == false)
		{
			mShowScore = true;
			// Scores are floored at 1, so the division below never divides by zero.
			int myPoint = Mathf.Max(LadderHelper.GetForceScore(mMyForce), 1);
			int enemyPoint = Mathf.Max(LadderHelper.GetForceScore(mEnemyForce), 1);
			
			// The difference is a percentage of the smaller score, truncated toward zero: my 300
			// against enemy 100 gives 200, extremely strong; my 100 against 150 gives -50, enemy
			// more strong; my 100 against 119 gives -19, similar.
			int ratio = (myPoint - enemyPoint) * 100 / Mathf.Min(myPoint, enemyPoint);
			
			string key = string.Empty;
			if(ratio <= -100)
			{
				key = "CompareScore_EnemyExtreamlyStrong";
			}
			else if(ratio >= 100)
			{
				key = "CompareScore_MeExtreamlyStrong";
			}
			else if(ratio <= -50)
			{
				key = "CompareScore_EnemyMoreStrong";
			}
			else if(ratio >= 50)
			{
				key = "CompareScore_MeMorelyStrong";
			}
			else if(ratio <= -20)
			{
				key = "CompareScore_EnemySlightlyStrong";
			}
			else if(ratio >= 20)
			{
				key = "CompareScore_MeSlightlyStrong";
			}
			else
			{
				key = "CompareScore_Similar";
			}
			
			if(DebugConfig.enableDebug)
			{
				Debug.Log(string.Format(
						"My={0}, Enemy={1}, Ratio={2}, Text={3}",
						myPoint, enemyPoint, ratio, key));
			}
			
			float alphaDuration = 1.0f;
			// Each widget under the compare button fades to transparent over one second as the
			// compare panel appears; mShowScore keeps this from running twice.
			foreach(var ui in Button_CompareScore.GetComponentsInChildren<UIWidget>())
			{
				var ta = TweenAlpha.Begin(ui.gameObject, alphaDuration, 0);
				ta.method = UITweener.Method.EaseInOut;
			}

			UIHelper.SetActive(Panel_CompareScore, true);

			Label_CompareScore.text = LangConf.GetText(key);
		}
	}

	[System.Serializable]
	public class EnemyPanel
	{
		public UILabel
			Label_Name;
		public UILabel
			Label_Level;
		public UISprite
			Sprite_Nationality;
		public UISprite
			Sprite_Rank;
		public user_decoration_panel
			DecoPanel;
		
		public void Set(JsonLadderForce force)
		{
			Label_Name.text = force.nickname;
			Label_Level.text = force.level.ToString();
			Sprite_Nationality.spriteName = Util.GetUnitIcon(force.nationality);
			Sprite_Rank.spriteName = Util.GetRankIcon(force.rank);
			Sprite_Rank.MakePixelPerfect();
			
			DecoPanel.SetRank(force.rank);
		}
	}
	
	private enum State
	{
		Normal,

		OpenResult,
		ShowResult,
	}
}
