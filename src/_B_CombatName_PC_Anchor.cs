/*
 * Drives the combat header HUD: the combat name and objective labels, a detail panel that
 * collapses to a mini panel after a delay, and animated fuel, supply and score readouts for
 * total-war combats. UpdateTotalWar only sets targets on three interpolation_value objects. Update
 * advances them every frame and redraws the sliders and labels only when they report a change.
 * Every 31 frames, Update also hides or shows the objective label and schedules the collapse. In
 * corps combat mode, holding the mini panel button keeps the panels open and delays the collapse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UT;
using UI;
public class _B_CombatName_PC_Anchor : MonoBehaviour {
	public CombatIssue mCombatIssue;
	public UILabel      mCombatNameLabel;
	public UILabel      mCombatObjectLabel;
	public UILabel      mCombatGroupNameLabel;

	public UILabel      mSupplyStatus;
	public UILabel      mFuelStatus;
	
	public UISlider     mSupplySlider;
	public UISlider     mFuelSlider;

	public GameObject	detailPanel;
	public GameObject	miniPanel;
	public GameObject	totalwarPanel;
	public UILabel		totalwarScoreLabel;
	public UISprite		Sprite_BG;
	public GameObject	corpsChatPanel;
    public GameObject miniPanelBtn;
    public GameObject corpsPanel;
    public UILabel leftSideCorpsName;
    public UILabel rightSideCorpsName;

	/// <summary>
	/// UpdateTotalWar sets targetValue on these. Each frame's Update() result decides whether
	/// curValue is redrawn.
	/// </summary>
	interpolation_value totalwar_score = new interpolation_value();
	interpolation_value totalwar_remain_fuel = new interpolation_value();
	interpolation_value totalwar_remain_supply = new interpolation_value();

	/// <summary>
	/// Lets only one CO_ShowMinimizePanel run at a time. It is set before the 3 second wait and
	/// cleared at the end.
	/// </summary>
	bool beginMinimize = false;

    /// <summary>
    /// True while the mini panel button is held; CO_ShowMinimizePanel waits on it before
    /// collapsing.
    /// </summary>
    bool isPressingMiniPanel = false;

    /// <summary>
    /// Starting at 30 makes the throttled check in Update run on the very first frame.
    /// </summary>
    int count = 30;
	void Start()
	{
        UIHelper.SetActive(corpsChatPanel, !string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()));

		// Fuel and supply share a speed of 500; the score keeps interpolation_value's default
		// speed.
		totalwar_remain_fuel.interpolation_speed =
		totalwar_remain_supply.interpolation_speed = 500.0f/1.0f;

		JsonCombatType jct = mCombatIssue.JCombatType;

		UIHelper.HideFromStart(this.gameObject);

		RefreshCombatName();
		// Runs with no delay and with field units applied, so the first readout already subtracts
		// what deployed units use.
		this.ShowTotalWar( jct.isTotalWar, 0.0f , true);

		NGUITools.SetActive(this.detailPanel, true);
		NGUITools.SetActive(this.miniPanel, false);

        NGUITools.SetActive(this.corpsPanel, false);

        if (ContentsConfig.corpsCombatMode)
        {
            var mListener = miniPanelBtn.AddComponent<_combat_name_press_listener>();
            mListener.Owner = this;
        }

        if (ContentsConfig.ladderCombatMode || ContentsConfig.corpsCombatMode)
            Sprite_BG.color = Color.yellow;
    }

    void OnEnable()
    {
        UIHelper.SetActive(corpsChatPanel, !string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()));
    }

	/// <summary>
	/// Only sets targets, and the visible numbers catch up in Update. Does nothing without a
	/// total-war panel or outside total war.
	/// </summary>
	public void UpdateTotalWar(bool applyFieldUnit)
	{
        if (totalwarPanel != null)
        {
            JsonCombatType jct = mCombatIssue.JCombatType;
            if (jct.isTotalWar)
            {
                int total_fuel = DefenseHelper.getRemainFuel();
                int total_supply = DefenseHelper.getRemainSupply();

                // Example: 1000 remaining fuel with 250 used by field units gives a target of 750.
                if (applyFieldUnit)
                {
                    total_fuel -= CombatHelper.CalculateTotalFuel();
                    total_supply -= CombatHelper.CalculateTotalSupply();
                }

                totalwar_remain_fuel.targetValue = total_fuel;
                totalwar_remain_supply.targetValue = total_supply;

                JsonTotalWar jtw = DefenseHelper.getTotalWarInProgress();
                // The score stays 0 when no total war is in progress; otherwise it is the sum of
                // five score parts.
                int score = 0;
                if (jtw != null)
                {
                    score = jtw.score_combat +
                            jtw.score_survival +
                            jtw.score_turn +
                            jtw.score_extra +
                            jtw.score_non_deploy;
                }

                totalwar_score.targetValue = score;
            }
        }
	}

    /// <summary>
    /// The left label shows my turn and then my nickname, and the right label shows the enemy
    /// nickname and then its turn, for example "(3) Alpha" and "Bravo (2)".
    /// </summary>
    public void UpdateCorpsNames()
    {
        try
        {
            if (mCombatIssue != null && mCombatIssue.corpsCombat != null)
            {
                leftSideCorpsName.text = string.Format("({0}) {1}", mCombatIssue.corpsCombat.GetCurrentTurn(true), mCombatIssue.corpsCombat.myForce.nickname);
                rightSideCorpsName.text = string.Format("{0} ({1})", mCombatIssue.corpsCombat.enemyForce.nickname, mCombatIssue.corpsCombat.GetCurrentTurn(false));
            }
        }
        catch (System.Exception)
        {
            // Any failure while reading corps data falls back to dashes on both sides.
            leftSideCorpsName.text = "---";
            rightSideCorpsName.text = "---";
        }
    }

	/// <summary>
	/// Reads the interpolated current values, not the targets, so the sliders and text follow the
	/// animation.
	/// </summary>
	void UpdateTotalWarRemains()
	{
		int cur_remain_fuel 	= totalwar_remain_fuel.curValue;
		int	cur_remain_supply 	= totalwar_remain_supply.curValue;
		int max_total_supply 	= DefenseHelper.getTotalSupply();
		int max_total_fuel 		= DefenseHelper.getTotalFuel();

		// A zero or negative maximum leaves the slider as it is and avoids a NaN or infinite
		// value; 300 of 1200 supply gives 0.25.
		if (max_total_supply > 0)
		{
			mSupplySlider.sliderValue = cur_remain_supply / (float)max_total_supply;
		}

		if (max_total_fuel > 0)
		{
			mFuelSlider.sliderValue = cur_remain_fuel / (float)max_total_fuel;	
		}

		// The text always reads current/max, for example "300/1200", even when the maximum is 0.
		if (mSupplyStatus != null)
		{
			mSupplyStatus.text = cur_remain_supply.ToString()+"/"+max_total_supply.ToString();
		}

		if (mFuelStatus != null)
		{
			mFuelStatus.text = cur_remain_fuel.ToString()+"/"+max_total_fuel.ToString();
		}
	}

	/// <summary>
	/// Total war shows a wave counter built from the wave number and the number of combat types in
	/// the group; every other combat shows its plain name.
	/// </summary>
	public void RefreshCombatName()
	{
		JsonCombatType jcomt = mCombatIssue.JCombatType;
		if( jcomt.isTotalWar ) 
		{
			int wave = jcomt.wave;
			mCombatNameLabel.text = 
				string.Format( 
				LangConf.GetText( "TotalWarWaveStatusFormat" ), 
				wave, 
				DefenseHelper.getNumCombatTypesInCombatGroup( jcomt.combat_group_type ) );
		}
        else if (jcomt.isCorpsCombat)
        {
            mCombatNameLabel.text = jcomt.name;
        }
		else
		{
			mCombatNameLabel.text = jcomt.name;
		}
	}

	/// <summary>
	/// Does nothing in corps combat. Otherwise it reopens the detail panel only if it is hidden,
	/// and schedules it to collapse again.
	/// </summary>
	void OnShowDetail()
	{

        JsonCombatType jcomt = mCombatIssue.JCombatType;

        if (jcomt != null && jcomt.isCorpsCombat)
        {
            // corps combat 인 경우 펼쳐진 상태 안해.ㅎ..
        }
        else
        {
            if (this.detailPanel.active == false)
            {
                NGUITools.SetActive(this.detailPanel, true);
                NGUITools.SetActive(this.miniPanel, false);
                StartCoroutine(CO_ShowMinimizePanel());
            }
        }
	}

    /// <summary>
    /// Holding the button shows the detail and corps panels; releasing it hides both and lets a
    /// waiting collapse finish.
    /// </summary>
    public void OnPressMiniBtn(bool isPress)
    {
        isPressingMiniPanel = isPress;
        NGUITools.SetActive(detailPanel, isPress);
        NGUITools.SetActive(corpsPanel, isPress);
    }

	/// <summary>
	/// Waits delaytime seconds first when it is positive. The objective label is then empty in
	/// total war, shows "my vs enemy" corps names in corps combat outside the map editor, and shows
	/// the combat objective otherwise.
	/// </summary>
	IEnumerator CO_ShowTotalWar(bool show, float delaytime, bool applyFieldUnit)
	{
		if( delaytime > 0.0f )
			yield return new WaitForSeconds( delaytime );

		if (show)
		{
			mCombatObjectLabel.text = string.Empty;

			NGUITools.SetActive( this.totalwarPanel, true );
			UpdateTotalWar( applyFieldUnit );
		}
        else if (mCombatIssue != null && mCombatIssue.JCombatType != null && mCombatIssue.JCombatType.isCorpsCombat && !ContentsConfig.corpsMapEditor)
        {
            mCombatObjectLabel.text = string.Format("{0} vs {1}", mCombatIssue.corpsCombat.myOriginalCorps.name, mCombatIssue.corpsCombat.enemyOriginalCorps.name);
            NGUITools.SetActive( this.totalwarPanel, false );
        }
		else
		{
			JsonCombatType jct = mCombatIssue.JCombatType;
			mCombatObjectLabel.text = jct.objective;
			NGUITools.SetActive( this.totalwarPanel, false );
		}

		yield return null;
	}

	/// <summary>
	/// Forces show off when the combat type is known not to be total war; a null type keeps the
	/// caller's value.
	/// </summary>
	public void ShowTotalWar( bool show, float delaytime, bool applyFieldUnit)
	{
		JsonCombatType jct = mCombatIssue.JCombatType;
		if (jct != null && jct.isTotalWar == false)
		{
			show = false;
		}

		StartCoroutine( CO_ShowTotalWar( show, delaytime, applyFieldUnit ) );
	}

	/// <summary>
	/// Returns at once if another run is active. After 3 seconds, and once the mini button is
	/// released, it hides the detail panel and shows the mini panel, except in total war, where
	/// neither panel remains.
	/// </summary>
	IEnumerator CO_ShowMinimizePanel()
	{
		if (this.beginMinimize)
			yield break;

		bool isTotalWar = false;

		JsonCombatType jct = mCombatIssue.JCombatType;

		if( jct != null ) isTotalWar = jct.isTotalWar;

		this.beginMinimize = true;

		yield return new WaitForSeconds(3.0f);

        while (isPressingMiniPanel)
        {
            yield return null;
        }

        try
        {
            NGUITools.SetActive(this.detailPanel, false);
            NGUITools.SetActive(this.miniPanel, !isTotalWar);    // total war 일 경우 panel 최소화 인시키고 없앤다.
        }
        catch (System.Exception ex)
        {
            // Errors are logged only with debug logging on, and beginMinimize is still reset
            // below.
            if (DebugHelper.enableLog)
                Debug.LogWarning(ex);
        }


		this.beginMinimize = false;
	}

	void UpdateTotalWarScoreLabel()
	{
		totalwarScoreLabel.text = totalwar_score.curValue.ToString();
	}

    void Update()
    {
        // Separate ifs keep both Update() calls running each frame; with || the supply step would
        // be skipped whenever fuel changed.
        bool anyUpdated = false;
        if (totalwar_remain_fuel.Update())
        {
            anyUpdated = true;
        }
        if (totalwar_remain_supply.Update())
        {
            anyUpdated = true;
        }

        if (anyUpdated)
            UpdateTotalWarRemains();

        if (totalwar_score.Update())
        {
            UpdateTotalWarScoreLabel();
        }

        // Frames with count 0 to 29 return here; at 30 the check runs and count resets, so it
        // repeats every 31 frames.
        if (count++ < 30)
            return;

        count = 0;

        // The objective label is hidden while the Capacity UI is open. Otherwise, if the detail
        // panel shows, the label returns and a collapse is scheduled unless one is already
        // running.
        if (WarcloudApp.BF.UI.Capacity != null && WarcloudApp.BF.UI.Capacity.active)
        {
            UIHelper.SetActive(mCombatObjectLabel.gameObject, false);
        }
        else if (this.detailPanel.active)
        {
            UIHelper.SetActive(mCombatObjectLabel.gameObject, true);

            if (!beginMinimize)
            {
                StartCoroutine(CO_ShowMinimizePanel());
            }
        }
    }

	/// <summary>
	/// Opens the help text on total-war resources; the handler below does the same for the score.
	/// </summary>
	void OnClickTotalWar()
	{
		Util.AddHelpPanel( string.Empty, "text_guide_totalwar_resource", null );
	}
	
	void OnClickTotalwarScore()
	{
		Util.AddHelpPanel( string.Empty, "text_guide_totalwar_score", null );
	}
    
    void OnShowCorpsChat()
    {
        Helper.View.Modal.ShowCorpsChat();
    }
}
