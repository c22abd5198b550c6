/*
 * Drives one battle unit's overlay: HP and fury gauges, turn-order badge and name/level label.
 * SetUICamPanel takes those widgets from a _battle_unit_hp_panel and registers that panel's
 * GameObject in attachUIList, which OnDisable deactivates and OnDestroy destroys along with this
 * component. SetHP and SetFury turn raw values into 0–1 ratios that go to SLIDERCHECK trackers
 * bound to the sliders; the first value is written straight into the slider, and later changes go
 * through UIHelper.MoveSlider. The turn-order methods share showHighlightTurnOrder and the color
 * statics, so highlighting, dimming and hiding all recolor and rescale the same badge.
 */
using UnityEngine;
using System.Collections.Generic;

public class _BattleUnitStatusPanel : MonoBehaviour {
    /// <summary>
    /// Sprite names swapped onto the HP foreground and background by SetHP, depending on the HP
    /// ratio and whether the target is a unit or an obstacle.
    /// </summary>
    const string lowHPSprite = "gauge_unit_hp_bar_red";
    const string midHPSprite = "gauge_unit_hp_bar_yellow";
    const string defaultHPSprite = "gauge_unit_hp_bar"; 
    const string obstacleHPSprite = "gauge_obstacle_hp_bar";  
    const string defaultHPBG = "gauge_unit_hp_bg";
    /// <summary>
    /// In a bunker the background takes the same sprite name as the normal unit foreground.
    /// </summary>
    const string bunkerHPBG = "gauge_unit_hp_bar";

	public UILabel Command;
	public UISprite Stance;
	public UISprite Buff;
    [HideInInspector]
    UISlider HPGauge;
    [HideInInspector]
    UISprite HPGaugeBG;
    [HideInInspector]
    UIFilledSprite HPGaugeFG;

    [HideInInspector]
    UISlider FuryGauge;

    [HideInInspector]
    UILabel TurnOrder;
    [HideInInspector]
    GameObject TurnOrderPanel;
    [HideInInspector]
    UISprite TurnOrderBG;
    [HideInInspector]
    public UILabel UnitNameLabel;

    [HideInInspector]
    public UILabel UnitDebugStat;

    /// <summary>
    /// UI objects this component owns: deactivated in OnDisable and destroyed in OnDestroy.
    /// </summary>
    public List<GameObject> attachUIList = new List<GameObject>();

	
	/// <summary>
	/// Change trackers bound to the HP and fury sliders in SetUICamPanel; SetHP and SetFury read
	/// their changed flag.
	/// </summary>
	SLIDERCHECK hpSliderValue = new SLIDERCHECK();
	SLIDERCHECK furySliderValue = new SLIDERCHECK();
	bool mInit = false;


    /// <summary>
    /// Badge text colors: active when highlighted, default at rest, dim when dimmed.
    /// </summary>
    static Color activeTurnOrderColor = new Color(1f, 1f, 0f, 1f);
    static Color defaultTurnOrderColor = new Color(0.9f, 0.9f, 0f, 1f);
    static Color dimTurnOrderColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    [HideInInspector]
    public int turnOrderNum = 0;
    public float lastHPRatio = 0f;
    
    bool mLastObstacle = false;
    /// <summary>
    /// Cleared by SetShowHP(false); SetHP then does nothing.
    /// </summary>
    bool mShowHP = true;

    /// <summary>
    /// Static, so it applies to every panel at once; it only gates showing the name label on
    /// highlight.
    /// </summary>
    public static bool mShowNameLevel = true;

    /// <summary>
    /// Make the first HP and fury values jump straight into their sliders.
    /// </summary>
    bool mFirstSet = true;
    bool mFirstSetFury = true;

    public enum NameType
    {
    	Player,
    	NPC,
    	NamedNPC,
    }
	
	void Start ()
	{
		Init();
	}

	/// <summary>
	/// Sets the flag only; no widget setup happens here.
	/// </summary>
	void Init ()
	{
		if( ! mInit )
		{
			mInit = true;
		}
	}

    void OnDestroy()
    {
        foreach(var ui in attachUIList)
        {
            // Any exception is swallowed so the remaining entries are still processed and the list
            // is still cleared.
            try {
                GameObject.Destroy(ui);
            }
            catch(System.Exception)
            {
            }
        }
        attachUIList.Clear();
    }

    void OnDisable()
    {
        foreach (var ui in attachUIList)
        {
            try
            {
                NGUITools.SetActive(ui, false);
            }
            catch (System.Exception)
            {
            }
        }
    }

    /// <summary>
    /// Must run before SetHP, SetFury, SetTurnOrder, SetActive(false), SetDirectionToRight and the
    /// turn-order color methods, because they use these fields without null checks.
    /// </summary>
    public void SetUICamPanel(GameObject hpObj, _battle_unit_hp_panel hpPanel)
    {
        AddAttachUI(hpObj);
        HPGauge = hpPanel.HPGauge;
        HPGaugeFG = HPGauge.foreground.GetComponent<UIFilledSprite>();
        HPGaugeBG = hpPanel.SpriteHPBG;
        FuryGauge = hpPanel.FuryGauge;

        TurnOrder = hpPanel.TurnOrderLabel;
        TurnOrderPanel = hpPanel.TurnOrderPanel;
        TurnOrderBG = hpPanel.TurnOrderBG;

        UnitNameLabel = hpPanel.UnitNameLabel;

        // Starts with an empty, hidden badge at default colors and a hidden name label and fury
        // gauge; SetTurnOrder, HighlightTurnOrder and SetFury show them later.
        TurnOrder.text = string.Empty;
        if (TurnOrderPanel != null)
            UIHelper.SetActive(TurnOrderPanel.gameObject, false);

        TurnOrder.color = defaultTurnOrderColor;
        TurnOrderBG.color = Util.White;
        hpSliderValue.slider = HPGauge;
        furySliderValue.slider = FuryGauge;
        UnitDebugStat = hpPanel.UnitDebugStat;

        if (UnitNameLabel != null)
            UIHelper.SetActive(UnitNameLabel.gameObject, false);

        UIHelper.SetActive(FuryGauge.gameObject, false);
    }

    public void SetShowHP(bool show)
    {
        mShowHP = show;
        if (show)
            return;
        // After a call with false HPGauge and UnitNameLabel are null, so SetHP returns early and the
        // null-checked paths skip them. SetDirectionToRight must not rely on HPGauge afterwards.
        UIHelper.SetActive(HPGauge.gameObject, false);
        UIHelper.SetActive(UnitNameLabel.gameObject, false);
        UnitNameLabel = null;
        HPGauge = null;
    }
    
    public void AddAttachUI(GameObject ui)
    {
        attachUIList.Add(ui);
    }

	void Update ()
	{

	}

	/// <summary>
	/// Hiding also deactivates the gauge, badge and name label one by one; showing does not
	/// reactivate them.
	/// </summary>
	public void SetActive(bool _state)
	{
		
		UIHelper.SetActive(this.gameObject, _state);
        if(!_state)
        {
            if (HPGauge != null)
                UIHelper.SetActive(HPGauge.gameObject, false);

            if (TurnOrderPanel != null)
                UIHelper.SetActive(TurnOrderPanel, false);
            
            if(UnitNameLabel != null)
                UIHelper.SetActive(UnitNameLabel.gameObject, false);

            // FuryGauge is not null-checked here, unlike the other widgets.
            UIHelper.SetActive(FuryGauge.gameObject, false);
        }
	}
	
	/// <summary>
	/// Mirrors the gauges, badge and buff icon by negating each local x position, e.g. x 40 becomes
	/// -40; nothing is tracked, so a second call with false flips them back.
	/// </summary>
	public void SetDirectionToRight(bool isLeftArea)
	{
        if (!isLeftArea)
        {
            if (HPGauge != null)
            {
                Vector3 _scale = HPGauge.transform.localPosition;
                _scale.x = -_scale.x;
                HPGauge.transform.localPosition = _scale;
            }

            Vector3 fScale = FuryGauge.transform.localPosition;
            fScale.x = -fScale.x;
            FuryGauge.transform.localPosition = fScale;

            if (TurnOrderPanel != null)
            {
                Vector3 _scale = TurnOrderPanel.transform.localPosition;
                _scale.x = -_scale.x;
                TurnOrderPanel.transform.localPosition = _scale;
            }

            Vector3 _Buffscale = Buff.transform.localPosition;
            _Buffscale.x = -_Buffscale.x;
            Buff.transform.localPosition = _Buffscale;
        }
	}

    /// <summary>
    /// The level goes to the format as argument {0} and the name as {1}; the format text is looked
    /// up by key according to nameType, with Player using the default key.
    /// </summary>
    public void SetUnitNameLevel(string unitName, int level, NameType nameType)
    {
        if (UnitNameLabel != null)
        {
            string tempName = string.Empty;
            switch (nameType)
            {
                case NameType.NamedNPC:
                    tempName = "text_unit_name_level_special";
                    break;
                case NameType.NPC:
                    tempName = "text_unit_name_level_npc";
                    break;
                default:
                    tempName = "text_unit_name_level";
                    break;
            }

            string fmt = LangConf.GetText(tempName);
            UnitNameLabel.text = string.Format(fmt, level, unitName);
        }
    }

    /// <summary>
    /// Returns right after Init when HP display is off, so none of the widgets are touched.
    /// </summary>
    public void SetHP(int curHP, int maxHP, bool isUnit, bool inBunker)
    {
        Init();
        
        if (!mShowHP)
            return;

        // Float division: 30 of 100 gives 0.3.
        float hpRatio = curHP / (float)maxHP;

        hpSliderValue.Change(hpRatio);

        // Written straight into the slider on the first call and when this panel last showed an
        // obstacle and now shows a unit.
        if (mFirstSet || (mLastObstacle && isUnit == true))
        {
            HPGauge.sliderValue = hpRatio;
            mFirstSet = false;
        }

        if (hpSliderValue.changed)
        {
            UIHelper.MoveSlider(hpSliderValue, 0.2f);
        }

        // Obstacles always use the obstacle sprite whatever the ratio, and the bunker flag picks
        // only the background.
        if (!isUnit)
        {
            HPGaugeFG.spriteName = obstacleHPSprite;
            HPGaugeBG.spriteName = (inBunker) ? bunkerHPBG : defaultHPBG;
            mLastObstacle = true;
        }
        else
        {
            // Thresholds are inclusive: 20/100 = 0.2 picks the low sprite, 0.3 and 0.5 pick the
            // mid sprite, 0.51 picks the default.
            if (hpRatio <= 0.2f)
            {
                HPGaugeFG.spriteName = lowHPSprite;
            }
            else if (hpRatio <= 0.5f)
            {
                HPGaugeFG.spriteName = midHPSprite;
            }
            else
            {
                HPGaugeFG.spriteName = defaultHPSprite;
            }
            HPGaugeBG.spriteName = defaultHPBG;
            mLastObstacle = false;
        }
        
        lastHPRatio = hpRatio;
    }

    public void SetFury(int curFury, int maxFury)
    {
        Init();
        // A negative current value or a maximum of zero or below hides the gauge, and its tracker
        // keeps its old value.
        if (curFury >= 0 && maxFury > 0)
        {
            UIHelper.SetActive(FuryGauge.gameObject, true);
            var furyRatio = (maxFury > 0) ? curFury / (float)maxFury : 0f;
            furySliderValue.Change(furyRatio);

            // Only the first valid fury value is written straight into the slider; unlike HP there
            // is no reset case.
            if (mFirstSetFury)
            {
                FuryGauge.sliderValue = furyRatio;
                mFirstSetFury = false;
            }

            if (furySliderValue.changed)
            {
                UIHelper.MoveSlider(furySliderValue, 0.2f);
            }
        }
        else
        {
            UIHelper.SetActive(FuryGauge.gameObject, false);
        }
    }

    /// <summary>
    /// Outside the battle editor every order, negative ones included, is shown as its number; in
    /// the editor -1, -2 and any other negative map to fixed labels, e.g. -3 shows the last one.
    /// </summary>
    public void SetTurnOrder(int order)
    {
        turnOrderNum = order;
        if (!DebugConfig.isBattleEditor)
        {
            TurnOrder.text = order.ToString();
        }
        else if(order >= 0)
        {
            TurnOrder.text = order.ToString();
        }
        else if(order == -1)
        {
            TurnOrder.text = "[3030f0]Win";
        }
        else if(order == -2)
        {
            TurnOrder.text = "[f03030]Lose";
        }
        else
        {
            TurnOrder.text = "[30f030]All";
        }

        // Setting an order always shows the badge; HideTurnOrder hides it again without clearing
        // the text.
        if (TurnOrderPanel != null)
            UIHelper.SetActive(TurnOrderPanel.gameObject, true);
    }

    public void HideTurnOrder()
    {
        if(TurnOrderPanel != null)
            UIHelper.SetActive(TurnOrderPanel.gameObject, false);
    }

    /// <summary>
    /// Remembers the highlight state, so repeated calls with the same value do nothing.
    /// </summary>
    bool showHighlightTurnOrder = false;
    public void HighlightTurnOrder(bool show)
    {

        if (show && !showHighlightTurnOrder)
        {
            showHighlightTurnOrder = true;
            TurnOrder.color = activeTurnOrderColor;
            TurnOrderBG.color = Util.White;
            // The badge jumps to 1.8 scale, then the ping-pong tween swings it toward 1.3 over 0.7
            // with a bounce.
            if (TurnOrderPanel != null)
                TurnOrderPanel.transform.localScale = Vector3.one * 1.8f;

            if (UnitNameLabel != null && mShowNameLevel)
                UIHelper.SetActive(UnitNameLabel.gameObject, true);

            if (TurnOrderPanel != null)
            {
                var panelScaleTween = TweenScale.Begin(TurnOrderPanel.gameObject, 0.7f, Vector3.one * 1.3f);
                panelScaleTween.method = UITweener.Method.BounceIn;
                panelScaleTween.style = UITweener.Style.PingPong;
            }
        }
        else if(!show && showHighlightTurnOrder)
        {
            showHighlightTurnOrder = false;
            TurnOrder.color = defaultTurnOrderColor;
            TurnOrderBG.color = Util.White;
            if (UnitNameLabel != null)
                UIHelper.SetActive(UnitNameLabel.gameObject, false);

            if (TurnOrderPanel != null)
            {
                // The tween is disabled before the scale is reset to one, because a running
                // ping-pong tween would keep overwriting the scale.
                var tweenComponent = TurnOrderPanel.gameObject.GetComponent<TweenScale>();
                if (tweenComponent != null)
                {
                    tweenComponent.enabled = false;
                }

                TurnOrderPanel.transform.localScale = Vector3.one;
            }
            

        }
    }

    /// <summary>
    /// Dimming hides the name label, but undimming does not show it again; only HighlightTurnOrder
    /// does.
    /// </summary>
    public void DimTurnOrder(bool dim)
    {
        if (dim)
        {
            TurnOrder.color = dimTurnOrderColor;
            TurnOrderBG.color = Util.Gray;
            if (UnitNameLabel != null)
                UIHelper.SetActive(UnitNameLabel.gameObject, false);
        }
        else
        {
            TurnOrder.color = defaultTurnOrderColor;
            TurnOrderBG.color = Util.White;
        }
    }

}
