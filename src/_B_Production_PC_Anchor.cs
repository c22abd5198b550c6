/*
 * Shows the pre-battle ready panel in one of three layouts: normal, ladder promotion or corps.
 * Start hides the object, caches the promote panels' positions and classifies the combat from the
 * main script's combat issue. A ladder combat counts as a promotion only when the player's rating
 * is changing, and only then is that rating kept. ShowReady activates the matching layout and
 * returns 3.0 for promotion, 1.0 for normal and a speed-scaled value for corps. For a promotion it
 * also starts a coroutine that fills the promote info and slides the panels.
 */
using System.Collections;
using UnityEngine;

public class _B_Production_PC_Anchor : MonoBehaviour 
{
	public UT.CombatIssue mCombatIssue;

	public UI.SpriteObject mReadySprite;

	public GameObject NormalPanel;
    public GameObject PromotePanel;
    public GameObject PromotePanelReady;
    public GameObject PromotePanelPromote;

    public ladder_promote_info_panel promote_info_panel;

    public GameObject corpsPanel;
    public corps_ready_panel corpsLeftSide;
    public corps_ready_panel corpsRightSide;

    Vector3 PromotePanelOriginPos;
    Vector3 PromotePanelReadyPos;

    bool isPromoteCombat = false;
    bool isCorpsCombat = false;


    JsonRating rating = null;
	
	#region LIFE
	void Start() 
	{
		mReadySprite.Sync();
		
		NGUITools.SetActive(gameObject, false);


        if (PromotePanel != null)
            NGUITools.SetActive(PromotePanel, false);

        // Authored positions are cached here because the slide animations move the panels relative
        // to them.
        if (PromotePanelReady != null)
            PromotePanelReadyPos = PromotePanelReady.transform.localPosition;

        if (PromotePanelPromote != null)
            PromotePanelOriginPos = PromotePanelPromote.transform.localPosition;


        var combat_type = WarcloudApp.Main != null
                          && WarcloudApp.Main.Script != null
                          && WarcloudApp.Main.Script.combatIssue != null ?
                      WarcloudApp.Main.Script.combatIssue.JCombatType :
                      null;

        if (combat_type != null)
        {
            if (combat_type.isLadder && Mode.abs_me != null)
            {
                // This local shadows the rating field; the field is set further down, and only for
                // a promotion combat.
                var rating = Mode.abs_me.rating;
                if (rating != null)
                    isPromoteCombat = rating.isChanging;
            }
            else if (combat_type.isCorpsCombat)
            {
                isCorpsCombat = true;
            }
        }

        if (isPromoteCombat == true)
        {
            rating = Mode.abs_me.rating;
        }
        else
        {
            rating = null;
        }
    }
	#endregion //LIFE

	
	#region FUNCTION
	void Update()
	{
		
	}

    /// <summary>
    /// Waits a frame before refreshing the info panel and then holds for one second. Over 0.5
    /// seconds it then slides the promote panel in from a screen width to the right while the ready
    /// panel slides a screen width to the left.
    /// </summary>
    IEnumerator CO_PlayReadyBar()
    {
        yield return null;

        if (promote_info_panel != null && rating != null)
            promote_info_panel.Refresh(rating);

        yield return new WaitForSeconds(1.0f);

        PromotePanelPromote.transform.localPosition = PromotePanelOriginPos + new Vector3(Screen.width, 0, 0);
        TweenPosition tp = TweenPosition.Begin(PromotePanelPromote, 0.5f, PromotePanelOriginPos);
        tp.method = UITweener.Method.EaseInOut;
        tp.style = UITweener.Style.Once;

        TweenPosition tp2 = TweenPosition.Begin(PromotePanelReady, 0.5f, PromotePanelReadyPos - new Vector3(Screen.width, 0, 0));
        tp2.method = UITweener.Method.EaseInOut;
        tp2.style = UITweener.Style.Once;
    }

	public float ShowReady()
	{

        if (isCorpsCombat)
        {
            UIHelper.SetActive(PromotePanel, false);
            UIHelper.SetActive(NormalPanel, false);
            UIHelper.SetActive(corpsPanel, true);


            if (WarcloudApp.Main != null
                    && WarcloudApp.Main.Script != null
                    && WarcloudApp.Main.Script.combatIssue != null)
            {
                var combat = WarcloudApp.Main.Script.combatIssue.corpsCombat;
                var corpsCount = combat.myCorps.Length;
                corpsLeftSide.UpdateInfo(combat.myOriginalCorps.name, combat.GetCurrentTurn(true), corpsCount, combat.myForce);
                corpsRightSide.UpdateInfo(combat.enemyOriginalCorps.name, combat.GetCurrentTurn(false), corpsCount, combat.enemyForce);
                // Scales with battle speed but never drops below 0.7. Speed 1.0 gives 2.0, while
                // speed 0.2 gives 0.4, which is raised to 0.7.
                return Mathf.Max(0.7f, 2.0f * ContentsValue.battleSpeed);
            }

            // A corps combat with no combat issue falls back to the normal layout.
            UIHelper.SetActive(PromotePanel, false);
            UIHelper.SetActive(NormalPanel, true);
            UIHelper.SetActive(corpsPanel, false);
            return 1.0f;
        }

        if (isPromoteCombat == true)
        {
            // Placed off-screen right before the coroutine starts, so it stays out of view during
            // the one-second hold.
            PromotePanelPromote.transform.localPosition = PromotePanelOriginPos + new Vector3(Screen.width, 0, 0);
            StartCoroutine(CO_PlayReadyBar());

            UIHelper.SetActive(PromotePanel, true);
            UIHelper.SetActive(NormalPanel, false);
            UIHelper.SetActive(corpsPanel, false);
        }
        else
        {
            UIHelper.SetActive(PromotePanel, false);
            UIHelper.SetActive(NormalPanel, true);
            UIHelper.SetActive(corpsPanel, false);

            return 1.0f;
        }

        return 3.0f;
    }
	#endregion		
	
	
}
