/*
 * Runs the corps screen as three horizontally sliding panels: the main menu with ranking, search
 * and fame tabs, the find-enemy view, and the deploy/prepare view. Start builds two copies of the
 * order-editing prefab, one per side panel, and sets one to deploy mode and one to enemy-view
 * mode. Off-screen panels sit at plus or minus 1.5 screen widths, and each transition tweens them
 * into and out of x = 0. currentStage records the visible panel so the back button can pick the
 * reverse step. The find-enemy copy reports a chosen enemy through OnConfirmEnemyListener, which
 * moves to the prepare stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class dialog_corps_main : MonoBehaviour {

	private enum Stage{
		MAIN,
		ENEMYFIND,
		PREPARE
	}

	public enum MainMenuTab{
		RANKING,
		FAME,
		SEARCH,
	}

	[System.Serializable]
	public class TabContent{
		public GameObject tab;
		public GameObject content;
		public UIGrid grid;

		UISlicedSprite background ;
		Vector3 background_org_scale;
		UILabel text;

		string text_key;

		/// <summary>
		/// Caches the tab's background sprite, its original scale and its label, then hides the
		/// content at zero scale. With useCustomText, the UILocalize key is kept and the component
		/// is destroyed after one localization, so later SetAddonText calls are not overwritten by
		/// it.
		/// </summary>
		public void Init(bool useCustomText)
		{
			Transform background_ = tab.transform.FindChild("bg/bg");
			if(null != background_)
			{
				background_org_scale = background_.localScale;
				background = background_.gameObject.GetComponent<UISlicedSprite>();
			}
			Transform text_ = tab.transform.FindChild("text");
			if(null != text_)
			{
				text = text_.gameObject.GetComponent<UILabel>();
			}
			
			if(useCustomText && null != text)
			{
				UILocalize localize = text.gameObject.GetComponent<UILocalize>();
				if(null != localize)
				{
					text_key = localize.key;
					localize.Localize();
					Destroy(localize);
				}
			}
			if(null != content)
			{
				UIHelper.SetActive(content,false);
				content.transform.localScale = Vector3.zero;
			}
		}
		public void SetAddonText(string txt)
		{

			// text_key stays null unless Init ran with true and found a UILocalize, so in that
			// case the label is left unchanged.
			if(!string.IsNullOrEmpty(text_key))
			{
				string fixedText = LangConf.GetText(text_key);
				text.text = fixedText + txt;
			}
		}
		public void Activate()
		{
			if(null != background)
			{
				background.color = new Color(1f,1f,1f);
				// Widening the background by 4 units on x, on top of the cached original scale,
				// marks the selected tab; Deactivate restores the original scale.
				background.gameObject.transform.localScale = background_org_scale + new Vector3(4f,0f,0f);
			}
			if(null != text)
			{
				text.color = new Color(1f,1f,1f);
			}
			if(null != content)
			{
				UIHelper.SetActive(content,true);
				// The grid is laid out at full scale and then shrunk back to zero, so the
				// 0.15-second TweenScale grows already positioned items from nothing to full size.
				content.transform.localScale = Vector3.one;
				grid.Reposition();
				content.transform.localScale = Vector3.zero;
				TweenScale ts = TweenScale.Begin(content,0.15f,Vector3.one);
			}
		}
		public void Deactivate()
		{
			if(null != background)
			{
				background.color = new Color(0.77f,0.77f,0.77f);
				background.gameObject.transform.localScale = background_org_scale;
			}
			if(null != text)
			{
				text.color = new Color(0.77f,0.77f,0.77f);
			}
			// Only visible content is tweened, so deactivating a tab that is already hidden starts
			// no animation and no hide callback.
			if(null != content && content.active)
			{
				TweenScale ts =  TweenScale.Begin(content,0.15f,Vector3.zero);
				// The content is hidden only after the shrink finishes; hiding it at once would
				// cut the animation short.
				ts.onFinished = delegate(UITweener tween){
					if(null != content)
					{
						UIHelper.SetActive(content,false);
					}
				};
			}
		}
	}

	public GameObject panel_mainmenu;
	public GameObject panel_preparecombat;

	public TabContent tabRanking;
	public TabContent tabSearch;
	public TabContent tabFame;


	public GameObject forceListItem;
	public GameObject orderEditingPrefab;

	public GameObject myCorpsInfoPanel;
	public GameObject createCorpsPanel;
	public GameObject findEnemyPanel;

	public UILabel titleLabel;
	public UILabel myCorpsName;

	/// <summary>
	/// Deploy-mode editor on the prepare panel; filled by ResetCorps when an enemy is confirmed.
	/// </summary>
	private dialog_corps_main_prepare_combat _prepareCombat;
	public dialog_corps_main_prepare_combat prepareCombat{
		get {
			return _prepareCombat;
		} 
	}
	/// <summary>
	/// Enemy-view editor on the find-enemy panel; it runs the enemy search and hands the reply to
	/// OnConfirmEnemy.
	/// </summary>
	private dialog_corps_main_prepare_combat _findCombatEnemy;
	public dialog_corps_main_prepare_combat findCombatEnemy{
		get {
			return _findCombatEnemy;
		}
	}

	public GameObject closeBtn;
	public GameObject backBtn;
	public UIButtonEx mainStartBtn;

	/// <summary>
	/// MAIN, ENEMYFIND or PREPARE; OnBackBtn reads it to pick the reverse transition.
	/// </summary>
	private Stage currentStage;

	public dialog_corps_main_tab_ranking		rankingTab;
	public dialog_corps_main_tab_search			searchTab;
	public dialog_corps_main_tab_fame			fameTab;
	public NPCAdjutant NPC;

	private scrolling_text_component scrollText;

	void Start () {
		tabRanking.Init(false);
		tabSearch.Init(false);
		tabFame.Init(false);
		scrollText = GetComponent<scrolling_text_component>();
		this.NPC.Init();
		UIHelper.SetMyNPC(this.NPC);

		titleLabel.text = LangConf.GetText ("corps_dialog_title");

		// Both side panels start 1.5 screen widths to the right, e.g. x = 1440 on a 960-pixel-wide
		// screen, so only the main menu is visible.
		Vector3 pos = panel_preparecombat.transform.localPosition;
		pos.x = Screen.width * 1.5f;
		panel_preparecombat.transform.localPosition = pos;
		panel_mainmenu.transform.localPosition = Vector3.zero;
		// Each side panel gets its own instance of the editor prefab, so deploy state and
		// enemy-view state never share cells.
		GameObject preOrder = Instantiate(orderEditingPrefab) as GameObject;
		preOrder.transform.parent = panel_preparecombat.transform;
		preOrder.transform.localPosition = Vector3.zero;
		preOrder.transform.localScale = Vector3.one;
		GameObject findOrder = Instantiate(orderEditingPrefab) as GameObject;
		findOrder.transform.parent = findEnemyPanel.transform;
		findOrder.transform.localPosition = Vector3.zero;
		findOrder.transform.localScale = Vector3.one;

		Transform findTrans = findEnemyPanel.transform;
		pos = findTrans.localPosition;
		pos.x = Screen.width * 1.5f;
		findTrans.localPosition = pos;

		_prepareCombat = preOrder.GetComponent<dialog_corps_main_prepare_combat>();
		_prepareCombat.SetDeployPrepareMode();
		_findCombatEnemy = findOrder.GetComponent<dialog_corps_main_prepare_combat>();
		_findCombatEnemy.SetEnemyViewMode();
		_findCombatEnemy.OnConfirmEnemyListener = OnConfirmEnemy;


		UIHelper.SetActive(backBtn,false);
		myCorpsName.text = string.Empty;
		UpdateMyCorpsPanel();
		// Activates the ranking tab and greys the other two; it also runs the ranking tab's
		// activation.
		SelectTab(MainMenuTab.RANKING);
		OnScrollingTextFinished();
		currentStage = Stage.MAIN;

		// The plain title from above stays until a season is known.
		StartCoroutine(CO_UpdateTitle());
	}

	void Update () {
		this.NPC.Update();
	}

	/// <summary>
	/// Polls once per frame until CorpsHelper reports a current season, writes the season name into
	/// the title once, then ends.
	/// </summary>
	IEnumerator CO_UpdateTitle(){
		while(true)
		{
			yield return null;
			GetCorpsSeasons.Season season = CorpsHelper.GetCurrentSeason();
			
			if(null == season)
			{
				continue;
			}
			titleLabel.text = string.Format(LangConf.GetText ("corps_dialog_title_fmt"), season.name); 
			break;
		}
	}

	/// <summary>
	/// Shows the corps info panel when the player has a corps id and the create-corps panel when
	/// the id is null or empty.
	/// </summary>
	void UpdateMyCorpsPanel()
	{
		if(string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()))
		{
			UIHelper.SetActive(myCorpsInfoPanel,false);
			UIHelper.SetActive(createCorpsPanel,true);
		}
		else
		{
			UIHelper.SetActive(myCorpsInfoPanel,true);
			UIHelper.SetActive(createCorpsPanel,false);

			UpdateMyCorpsName();
		}
	}

	void UpdateMyCorpsName()
	{
		// The name arrives asynchronously through UpdateMyCorpsNameCallback, while the start
		// button is enabled at once from the corps id alone.
		CorpsHelper.GetCorps(CorpsHelper.GetMyCorpsId(),
		                     new CorpsHelper.FetchCorpsListener(UpdateMyCorpsNameCallback), false);

		mainStartBtn.isEnabled = !string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId());
	}

	void UpdateMyCorpsNameCallback(JsonCorps corps)
	{
		// A null corps leaves the current name label unchanged.
		if(corps != null)
		{
			myCorpsName.text = corps.name;
		}
	}
	void SelectTab(MainMenuTab tab)
	{
		switch(tab)
		{
		case MainMenuTab.RANKING:
			tabRanking.Activate();
			tabSearch.Deactivate();
			tabFame.Deactivate();
			OnActiveRanking();
			break;
		case MainMenuTab.SEARCH:
			tabRanking.Deactivate();
			tabSearch.Activate();
			tabFame.Deactivate();
			OnActiveSearch();
			break;
		case MainMenuTab.FAME:
			tabRanking.Deactivate();
			tabSearch.Deactivate();
			tabFame.Activate();
			OnActiveFame();
			break;
		}

	}


	void OnCloseBtn()
	{
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Snaps the main menu to the left edge and slides it back to centre, pushes the prepare panel
	/// right and parks the find-enemy panel on the left.
	/// </summary>
	void MoveToMainStage()
	{
		panel_mainmenu.transform.localPosition = new Vector3(- Screen.width * 1.5f,0f,0f);
		iTween.MoveTo(panel_mainmenu, iTween.Hash("x", 0, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));
		iTween.MoveTo(panel_preparecombat, iTween.Hash("x", Screen.width * 1.5, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));
		Transform findTrans = findEnemyPanel.transform;
		findTrans.localPosition = new Vector3(- Screen.width * 1.5f,0f,0f);

		UpdateMyCorpsPanel();

		currentStage = Stage.MAIN;
		UIHelper.SetActive(backBtn,false);
	}

	public void MoveToPrepareStage()
	{
		// Main and find-enemy panels leave to the left while the prepare panel slides in from the
		// right, where it waits off screen.
		iTween.MoveTo(panel_mainmenu, iTween.Hash("x", - Screen.width * 1.5, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));
		iTween.MoveTo(findEnemyPanel, iTween.Hash("x", - Screen.width * 1.5, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));
		iTween.MoveTo(panel_preparecombat, iTween.Hash("x", 0, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));

		currentStage = Stage.PREPARE;
		UIHelper.SetActive(backBtn,true);
	}

	void MoveToMainStageFromFindEnemy()
	{
		// Return path from the enemy search: the main menu re-enters from the left and the
		// find-enemy panel leaves to the right, where OnStartGame expects it.
		panel_mainmenu.transform.localPosition = new Vector3(- Screen.width * 1.5f,0f,0f);
		iTween.MoveTo(panel_mainmenu, iTween.Hash("x", 0, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));
		iTween.MoveTo(findEnemyPanel, iTween.Hash("x", Screen.width * 1.5, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));

		UpdateMyCorpsPanel();

		currentStage = Stage.MAIN;
		UIHelper.SetActive(backBtn,false);
	}

	void MoveToEnemyFindFromDeploy()
	{
		// The deploy order is saved before leaving, so ResetCorps can restore it when an enemy is
		// confirmed again.
		prepareCombat.SaveCorps();
		// The find-enemy panel comes back from the left, where MoveToPrepareStage left it.
		iTween.MoveTo(findEnemyPanel, iTween.Hash("x", 0, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));
		iTween.MoveTo(panel_preparecombat, iTween.Hash("x", Screen.width * 1.5, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));
		
		currentStage = Stage.ENEMYFIND;

		UIHelper.SetActive(backBtn,true);

	}

	void OnOpenCorpsInfo()
	{
		Helper.View.PopupInfoCorpsDialog(CorpsHelper.GetMyCorpsId());
	}
	void OnCreateCorps()
	{
		Helper.View.PopupCreateCorpsDialog();
		// This dialog closes itself once the create-corps dialog is opened.
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Unlike MoveToMainStageFromFindEnemy, this neither repositions the main menu first nor
	/// refreshes the corps panel.
	/// </summary>
	public void CloseFindEnemyWindow()
	{
		iTween.MoveTo(panel_mainmenu, iTween.Hash("x", 0, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));
		iTween.MoveTo(findEnemyPanel, iTween.Hash("x", Screen.width * 1.5, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));

		currentStage = Stage.MAIN;
		UIHelper.SetActive(backBtn,false);
	}

	void OnStartGame()
	{
		// A match can only start for a player who belongs to a corps; each failed check shows a
		// message and keeps the main stage.
		if(string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()))
		{
			Util.ShowMessageBox(LangConf.GetText("corps_can_start_by_corps_user"));
			return;
		}

		if(DefenseHelper.getTotalWarInProgress() != null) {
			Helper.View.Modal.ShowSimpleConfirm( "CannotStartCombatDueToTotalWarInProgress" );
			return;
		}


		UT.CombatIssue issue = Util.CheckCombatsUnderway();
		if(issue != null)
		{
			Helper.View.Modal.ShowSimpleConfirm("text_already_combat_underway");
			return;
		}

		// The find-enemy panel is snapped to the right first, since going back from the prepare
		// stage can leave it on the left.
		Vector3 findTrans = findEnemyPanel.transform.localPosition;
		findTrans.x = Screen.width * 1.5f;
		findEnemyPanel.transform.localPosition = findTrans;

		iTween.MoveTo(panel_mainmenu, iTween.Hash("x", - Screen.width * 1.5, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));
		iTween.MoveTo(findEnemyPanel, iTween.Hash("x", 0, "easeType", "easeInOutExpo", "loopType", "none", "delay", 0,"islocal",true));

		// false asks for a fresh search rather than another opponent; the reply is shown by the
		// enemy-view editor.
		findCombatEnemy.TryFindingCorpsEnemy(false);
		currentStage = Stage.ENEMYFIND;

		UIHelper.SetActive(backBtn,true);

	}

	/// <summary>
	/// Called by the find-enemy editor after it checks both sides have at least five forces. A null
	/// reply or missing corps field keeps the player on the search panel.
	/// </summary>
	void OnConfirmEnemy(FindCorpsEnemy.Response rcv)
	{
		if(null == rcv 
		   || null == rcv.corps_field)
		{
			Util.ShowMessageBox(LangConf.GetText("corps_not_set_field"));
			return;
		}
		
		MoveToPrepareStage();


		// Fills the deploy editor with both corps and the battle seed from the same reply.
		prepareCombat.ResetCorps(rcv.my_corps_force,rcv.enemy_corps_force,rcv.random_seed);
		

		UIHelper.SetActive(backBtn,true);
	}

	void OnActiveRanking()
	{
		rankingTab.OnActivated();
	}

	void OnOpenTestCorps()
	{
		Helper.View.PopupInfoCorpsDialog("1");
	}

	void OnRankingTab()
	{
		SelectTab(MainMenuTab.RANKING);
	}

	void OnFameTab()
	{
		SelectTab(MainMenuTab.FAME);
	}

	void OnSearchTab()
	{
		SelectTab(MainMenuTab.SEARCH);
	}

	void OnActiveSearch()
	{
		searchTab.OnActivated();

	}

	void OnActiveFame()
	{
		fameTab.OnActivated();
	}


	void OnScrollingTextFinished()
	{
		// Begins the NPC line scrolling at speed 1; the component's finish message calls this
		// method again and starts another line.
		scrollText.BeginScroll (LangConf.GetText (TextTable.corpsNPCChat.getText ()), 1f);
	}

	/// <summary>
	/// The back button goes one step backwards: PREPARE to ENEMYFIND, ENEMYFIND to MAIN; on MAIN it
	/// does nothing.
	/// </summary>
	void OnBackBtn()
	{
		switch(currentStage)
		{
		case Stage.MAIN:
			//nothing to do
			break;
		case Stage.ENEMYFIND:

			MoveToMainStageFromFindEnemy();
			break;
		case Stage.PREPARE:
			MoveToEnemyFindFromDeploy();
		break;
		}
		
	}
}
