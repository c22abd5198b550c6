/*
 * Drives a PvP target-search panel that slides a search panel and a target-info panel on and off
 * screen with 0.3 s position tweens. It repeatedly asks the server for an opponent and then lets
 * the player attack the one found. Init runs once, guarded by mInit, and records the original
 * positions and icon scales that later tweens and resizes go back to. A search runs OnStartSearch
 * → CO_StartSearch → CO_Request_FindEnemy, which polls FindEnemy until an enemy comes back, a
 * request fails, the player stops, or 30 seconds pass, and then calls ShowTargetInfo. The found
 * enemy is kept in mEnemyForce for OnStartAttack.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class pvp_start_panel : MonoBehaviour
{
	public NPCAdjutant NPC;
	public UILabel Label_Desc;
	public UISprite Sprite_Search;
	public UILabel Label_SearchGold;
	public UILabel Label_TargetName;
	public UILabel Label_TargetLevel;
	public UILabel Label_TargetCoin;
	public UILabel Label_TargetSupply;
	public UILabel Label_TargetFuel;
	public UILabel Label_SearchNextGold;
	public UISprite Icon_Supply;
	public UISprite Icon_Fuel;
	public UISprite Icon_Coin;
	public GameObject Panel_Search;
	public GameObject Panel_TargetInfo;
	public GameObject Panel_TargetDetail;
	public GameObject Panel_TargetEmpty;
	public GameObject Button_Attack;
	public GameObject Panel_SearchStop;
	public GameObject Button_SearchStop;
	public UILabel PVPEnergy;
	public UISprite PVPEnergyIcon;
	
	/// <summary>
	/// Created in Init under the main UI camera object and destroyed in OnDisable; while it is
	/// non-null, disabling the panel also reports a "cancelled" search result.
	/// </summary>
	[HideInInspector] public GameObject OperationMenu;
	
	/// <summary>
	/// Captured in Init before any tween moves the panels; a panel is hidden by tweening to its
	/// stored position minus Screen.height and shown by tweening back to it.
	/// </summary>
	Vector3 orgSearchPos, orgTargetInfoPos;
	/// <summary>
	/// Original local scales, handed to Util.ResizeFixedSizeSprite after new target values are
	/// shown.
	/// </summary>
	Vector3 orgIconSupply, orgIconFuel, orgIconCoin;
	
	/// <summary>
	/// Target from the last successful search; while it is null, OnStartAttack does nothing.
	/// </summary>
	JsonForce mEnemyForce;
	
	bool mInit;
	/// <summary>
	/// searching is true from OnStartSearch until StopSearch and keeps a second search coroutine
	/// from starting. continueSearch is the loop condition of CO_Request_FindEnemy and is cleared
	/// by a found enemy, an RPC error, the timeout or the stop button.
	/// </summary>
	bool searching;
	bool continueSearch;
	
	void Start()
	{
		Init();
	}
	void Init()
	{
		if (!mInit)
		{
			// Set before SetContent, which calls Init again; setting it first keeps that call from
			// re-entering this block.
			mInit = true;
		
			OperationMenu = NGUITools.AddChild(WarcloudApp.UICam.mainObject, WarcloudApp.BC.UI.OperationMenuPrefab);
			
			orgSearchPos = Panel_Search.transform.localPosition;
			orgTargetInfoPos = Panel_TargetInfo.transform.localPosition;
			orgIconSupply = Icon_Supply.transform.localScale;
			orgIconFuel = Icon_Fuel.transform.localScale;
			orgIconCoin = Icon_Coin.transform.localScale;
			
			SetContent();
			
			TweenColor tween = Sprite_Search.GetComponent<TweenColor>();
			tween.enabled = false;
			
			// Starts the info panel one screen height below its place, the same spot ShowSearch
			// tweens it to, so the first ShowTargetInfo slides it up into view.
			Vector3 pos = orgTargetInfoPos;
			pos.y -= Screen.height;
			Panel_TargetInfo.transform.localPosition = pos;
			UIHelper.SetActive(Panel_TargetInfo, false);
		
			string szCoin = Util_ServerValue.GetCoinFindEnemy().ToString();
			Label_SearchGold.text = szCoin;
			Label_SearchNextGold.text = szCoin;
		
			// Energy cost of an attack, with 1 passed as the default; a cost of zero or less hides
			// the energy icon and label.
			int nPVPEnergy = Util_ServerValue.GetConfigInt("pvp_invasion_energy", 1);
			if (nPVPEnergy > 0) {
				PVPEnergy.text = nPVPEnergy.ToString();
			}
			else {
				UIHelper.SetActive(PVPEnergyIcon.gameObject, false);
				UIHelper.SetActive(PVPEnergy.gameObject, false);
			}
			
			ShowSearch();
		}
	}
	
	void Update()
	{		
		NPC.Update();
	}
	
	/// <summary>
	/// Runs whenever the panel is disabled while OperationMenu exists, including when OnClose
	/// deactivates it, so it also fires after a finished search.
	/// </summary>
	void OnDisable()
	{
		if (OperationMenu != null) {
			Destroy(OperationMenu);
			StatisticsHelper.FireEvent_Raid_SearchResult("cancelled");
		}
	}
	
	public void SetContent()
	{
		Init();
		
		NPC.SetFace(Mode.GetNPCType(Util.IsUS()));
		
		string szText = LangConf.GetText("text_pvp_desc");
		Label_Desc.text = szText;
	}
	
	/// <summary>
	/// Returns to the search state: hides the stop panel, tweens the search panel back, and tweens
	/// the info panel one screen height below.
	/// </summary>
	public void ShowSearch()
	{
		UIHelper.SetActive(Panel_SearchStop, false);
		TweenPosition panelsearch = TweenPosition.Begin(Panel_Search, 0.3f, orgSearchPos);
		panelsearch.method = UITweener.Method.EaseInOut;
		
		Vector3 pos = orgTargetInfoPos;
		pos.y -= Screen.height;
		TweenPosition panelinfo = TweenPosition.Begin(Panel_TargetInfo, 0.3f, pos);
		panelinfo.method = UITweener.Method.EaseInOut;
	}
	
	/// <summary>
	/// A null enemy means the search found nothing: the empty panel shows and the attack button is
	/// disabled. The target labels and icons are only updated when an enemy is present; each panel
	/// is null-checked before use.
	/// </summary>
	public void ShowTargetInfo(JsonForce enemy)
	{
		if (enemy != null) {
			StatisticsHelper.FireEvent_Raid_SearchResult("found");
		}
		else {
			StatisticsHelper.FireEvent_Raid_SearchResult("did not found");
		}
		
		mEnemyForce = enemy;
		
		if (Panel_TargetInfo != null) {
			UIHelper.SetActive(Panel_TargetInfo, true);
		}
		bool bFound = enemy != null;
		if (Panel_TargetDetail != null) {
			UIHelper.SetActive(Panel_TargetDetail, bFound);
		}
		if (Panel_TargetEmpty != null) {
			UIHelper.SetActive(Panel_TargetEmpty, !bFound);
		}
		if (Button_Attack != null) {
			UIHelper.EnableButton(Button_Attack, bFound);
		}

		Vector3 posSearch, posInfo;
		posSearch = orgSearchPos;
		posSearch.y -= Screen.height;
		if (Panel_Search != null) {
			TweenPosition panelsearch = TweenPosition.Begin(Panel_Search, 0.3f, posSearch);
			panelsearch.method = UITweener.Method.EaseInOut;
		}
		if (Panel_TargetInfo != null) {
			posInfo = orgTargetInfoPos;

			TweenPosition paneltarget = TweenPosition.Begin(Panel_TargetInfo, 0.3f, posInfo);
			paneltarget.method = UITweener.Method.EaseInOut;
		}
		
		if (bFound) {
			Label_TargetName.text	 = enemy.nickname;
			Label_TargetLevel.text	 = enemy.level.ToString();

			Label_TargetSupply.text	 = enemy.supply.ToString();
			Label_TargetFuel.text	 = enemy.fuel.ToString();
			Label_TargetCoin.text	 = enemy.coin.ToString();

			// Shows the cost of the next search again, read fresh from the server config.
			Label_SearchNextGold.text	 = Util_ServerValue.GetCoinFindEnemy().ToString();
			
			Util.ResizeFixedSizeSprite(Icon_Supply, orgIconSupply);
			Util.ResizeFixedSizeSprite(Icon_Fuel, orgIconFuel);
			Util.ResizeFixedSizeSprite(Icon_Coin, orgIconCoin);
		}
	}
	
	void OnClose()
	{
		// The active check keeps a second call from destroying the object twice; deactivating
		// first also runs OnDisable.
		if (gameObject.active)
		{
			gameObject.active = false;
			Destroy(gameObject);
		}
	}
	
	void CloseDialog()
	{
		OnClose();
	}

	/// <summary>
	/// Compares the player's coin with the search cost. On a shortfall it shows a gold prompt whose
	/// OK closes all dialogs and opens the shop and whose cancel does nothing, and then returns
	/// false.
	/// </summary>
	bool CheckEnoughGold()
	{
		bool bEnough = (Mode.abs_me.force.coin >= Util_ServerValue.GetCoinFindEnemy());
		if(false == bEnough)
		{
			Helper.View.Modal.ShowSimpleAsk("text_gold_charge_ask", "img_icon_gold", "gold",
                () =>
                {
                    Util.CloseAllDialog();
                    Util.PopupShopDialog(0);
                },
                () =>
                {
                });
			return false;
		}		
		return true;
	}
	
	/// <summary>
	/// Slides the search panel back before searching again; OnStartSearch repeats the gold check.
	/// </summary>
	void OnStartSearchNext()
	{
		if (false == CheckEnoughGold()) return;
	
		ShowSearch();
		
		if (DebugHelper.enableLog) Debug.Log("OnStartSearchNext");
		OnStartSearch();
	}
	void OnStartSearch()
	{
		if (false == CheckEnoughGold()) return;
	
		if (DebugHelper.enableLog) Debug.Log("OnStartSearch");
		
		if(!searching)
		{
			TweenColor tween = Sprite_Search.GetComponent<TweenColor>();
			tween.enabled = true;
			
			searching = true;
			StartCoroutine(CO_StartSearch());
		}		
	}
	
	void StopSearch()
	{
		if (searching)
		{
			searching = false;
			
			TweenColor tween = Sprite_Search.GetComponent<TweenColor>();
			tween.enabled = false;
			Sprite_Search.color = Color.white;
		}
	}
	
	/// <summary>
	/// Shows the loading overlay and yields one frame so it can appear before the request loop
	/// starts.
	/// </summary>
	System.Collections.IEnumerator CO_StartSearch()
	{
		Util.ShowLoadingWait(true);
		Util.ShowLoadingText("txt_loading_pvp_search");
		yield return null;
		
		StartCoroutine(CO_Request_FindEnemy());
	}

	/// <summary>
	/// Wired to the stop button; the loop ends after the current request returns, or during its
	/// pacing wait.
	/// </summary>
	void OnStopContinueSearch()
	{
		continueSearch = false;
		UIHelper.EnableButton(Button_SearchStop, false);
	}
	
	System.Collections.IEnumerator CO_Request_FindEnemy()
	{
		continueSearch = true;
		
		bool found = false;
		const float searchDelay = 30.0f;
		const float oneRequestDelay = 5.0f;
		
		// Real time is used, so the 30 s limit does not depend on Time.timeScale.
		float endTime = Time.realtimeSinceStartup + searchDelay;
		
		UIHelper.EnableButton(Button_SearchStop, true);
		UIHelper.SetActive(Panel_SearchStop, true);
		
		// The starting seed is random in 0–19 and rises by one per request; the log prints it
		// after the increment.
		int seed = UnityEngine.Random.Range(0, 20);
		do
		{
			FindEnemy snd = new FindEnemy(seed++);
			bool requestComplete = false;
			float requestStartTime = Time.realtimeSinceStartup;
			
			if (DebugHelper.enableLog) Debug.Log("[" + seed + "] Request FindEnemy");
			
			// Success handler: it applies the returned force and reward, logging any exception
			// instead of throwing. An enemy ends the loop; an empty result continues only while
			// the deadline has not passed.
			Util.RPC_Send(snd, new RPCHandlers(delegate(object req, RPCClient client) {
				var res = (FindEnemy)req;
				
				requestComplete = true;

				JsonForce enemy = res.response.enemy_force;

                try
                {
				    Helper.Net.update_force(res.response.force);
					Helper.Net.update_reward(res.response.reward, gameObject);
                }
                catch (System.Exception e) {
                    if(DebugHelper.enableLog) Debug.LogWarning(e);
                }

                if (enemy != null)
				{
					continueSearch = false;
					found = true;
					
					SFXTable.Play(SFX.EXPLOSION2);
					
					ShowTargetInfo(enemy);
				}
				else {
					continueSearch = continueSearch && (Time.realtimeSinceStartup < endTime);
				}
			}, delegate(object req, RPCClient client) {
				// Error handler: it ends the loop without setting found, so the empty result is
				// shown.
				requestComplete = true;
				continueSearch = false;
			}));
			
			// The RPC completes asynchronously, so the coroutine waits frame by frame for either
			// handler.
			while (!requestComplete) {
				yield return null;
			}
			
			// Paces requests at least 5 s apart: a request that took 1.2 s is followed by about
			// 3.8 s of waiting, counted with Time.deltaTime, which the stop button can cut short.
			if (continueSearch) {
				float elapsedTime = Time.realtimeSinceStartup - requestStartTime;
				if (elapsedTime < oneRequestDelay) {
					float extraWaitingTime = (oneRequestDelay - elapsedTime);
					do {
						extraWaitingTime -= Time.deltaTime;
						yield return null;
					} while (continueSearch && extraWaitingTime > 0.0f);
				}
			}
		} while (continueSearch);
		
		UIHelper.SetActive(Panel_SearchStop, false);
		Util.ShowLoadingWait(false);

		StopSearch();
				
		// Reached after a timeout, an error or a stop as well as after an empty search.
		if (!found)
		{
			SFXTable.Play(SFX.TOO_BAD_2);
			ShowTargetInfo(null);
		}
		
		yield return null;
	}
	
	void OnStartAttack()
	{
		if (DebugHelper.enableLog) Debug.Log("OnStartAttack");
	
		// Three checks follow: a target must exist, energy must cover the configured cost, and an
		// active shield needs confirmation.
		if (mEnemyForce == null) return;

		int nPVPEnergy = Util_ServerValue.GetConfigInt("pvp_invasion_energy", 1);
		if (Mode.abs_me.force.energy.current < nPVPEnergy)
		{
			Util.ShowMessageBox(string.Format(LangConf.GetText("not_enough_energy_to_start_pvp"), nPVPEnergy));
			return;
		}

		// The shield counts as on while its remaining time is above zero; the player must accept
		// the warning before ExecuteStartAttack, and cancelling does nothing.
		bool isShieldOn = Mode.abs_me.shield != null && Mode.abs_me.shield.shield_remain_time > 0.0f;
		if (isShieldOn) {
			Helper.View.Modal.ShowSimpleAsk("text_pvp_start_shield_off_warning", "order_OP", "shield",
                () =>
                {
                    ExecuteStartAttack();
                },
                () =>
                {
                });
		}
		else {
			ExecuteStartAttack();
		}
	}

	void ExecuteStartAttack()
	{
		// Passes the stored target's id and nickname, with false as the third argument.
		PVPHelper.ExecuteStartAttack(mEnemyForce.id, mEnemyForce.nickname, false);
	}
}
