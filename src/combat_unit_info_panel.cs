/*
 * A tooltip panel that slides in to show a combat unit's name, rank icon, attack style and seven
 * stats. Awake places the slide panel at HidePos and records the upper panel's position and the
 * background's scale; Refresh restores these when the unit has an attack ability and uses the
 * Pos_HideAbility values when it does not. Show and Hide tween the slide panel over 0.2 seconds,
 * and mShow makes a repeated call do nothing. Refresh shows each stat with its bonus over the unit
 * type's base, or question marks for units that hide their stats.
 */
using UnityEngine;
using System;

public class combat_unit_info_panel : UI.GameObjectTooltipBase
{
	public UILabel Label_name;
    public UISprite Sprite_Rank;
    public user_decoration_panel DecoPanel;
    public _column_tooltip_attack_ability AttackAbilityColumn;
	public UILabel AttackStyle;
	public WCPopupHelp AttackStyleHelp;
    public GameObject Panel_Slide;
    public GameObject Panel_Upper;
    public GameObject Panel_BG;
    public GameObject Pos_HideAbility;
    public Vector3 ScaleBG_HideAbility;

    [HideInInspector]
    public Vector3 Pos_Org;
    [HideInInspector]
    public Vector3 ScaleBG_Org;

    public  _dialog_unit_info_anchor.UnitStatusValues stats = new _dialog_unit_info_anchor.UnitStatusValues();

    Color orgNameColor;
    bool mInit = false;
    bool mShow = true;

    /// <summary>
    /// The hidden position, 240 units to the left of the shown position at the origin.
    /// </summary>
    static Vector3 HidePos = new Vector3(-240.0f, 0f, 0f);
    void Awake()
    {
        Panel_Slide.transform.localPosition = HidePos;

        Pos_Org = Panel_Upper.transform.localPosition;
        ScaleBG_Org = Panel_BG.transform.localScale;
        mShow = false;
    }
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Captures the label's starting colour once, so Refresh can restore it after showing a unique
    /// unit; Refresh calls Init itself in case it runs before Start.
    /// </summary>
    void Init()
    {
        if (!mInit)
        {
            orgNameColor = Label_name.color;
            mInit = true;
        }
    }
    void Update()
    {
    
    }

    void Show()
    {
        if (!mShow)
        {
            Vector3 slidePos = new Vector3(0f, 0f, 0f);
            TweenPosition tweener = TweenPosition.Begin(Panel_Slide, 0.2f, slidePos);
            tweener.method = UITweener.Method.EaseInOut;
            mShow = true;
        }
    }

    void Hide()
    {
        if (mShow)
        {
            TweenPosition tweener = TweenPosition.Begin(Panel_Slide, 0.2f, HidePos);
            tweener.method = UITweener.Method.EaseInOut;
            mShow = false;
        }
    }
    
    void SetStatus(_dialog_unit_info_anchor.Status _status, Int32 _value, Int32 _bonusValue)
    {
        // Only a positive bonus is shown; e.g. attack 120 on a type base of 100 shows 120 with
        // bonus 20, while 100 or less shows the value alone.
        if( _bonusValue<=0 )
        {
            stats.values[(Int32)_status].SetValue( _value.ToString() );
        }
        else
        {
            stats.values[(Int32)_status].SetValue( _value.ToString(), _bonusValue.ToString() );
        }
    }

    void SetUnknownStatus(_dialog_unit_info_anchor.Status _status)
    {
        stats.values[(Int32)_status].SetValue("?", "?");
    }

    public void Refresh(JsonCombatUnit ju)
    {
        Init();

        JsonUnitType ut;
        // A unit type missing from the table leaves the panel unchanged.
        if (!Mode.meta.unitTypes.TryGetValue(ju.unit_type, out ut))
            return;

        Label_name.text = UIHelper.LocalizeUnitNickname(ju.nickname, ut);
        Label_name.color = (ju.isUnique) ? Util.ColorUniqueUnit : orgNameColor;

        JsonUnitLevelInfo li;
        // Level 1 gets no rank icon; higher levels show the icon from the level table when there
        // is an entry.
        if (ju.level > 1 && Mode.meta.unitLevelInfo.TryGetValue(ju.level, out li))
        {
        	UIHelper.SetActive(Sprite_Rank.gameObject, true);
            Sprite_Rank.spriteName = li.icon;
            Sprite_Rank.MakePixelPerfect();
        }
        else
        {
            UIHelper.SetActive(Sprite_Rank.gameObject, false);
        }

        // An empty target weight or none falls back to the unit type's; the same weight forms the
        // help key, target_weight_ followed by the weight.
        var target_weight = (!string.IsNullOrEmpty(ju.target_weight) && ju.target_weight != "none") ? ju.target_weight : ut.GetAnyTargetWeight();
        AttackStyle.text = Util.GetUnitTargetWeightString(target_weight);
        AttackStyleHelp.langHelpPrefix = "target_weight_" + target_weight;

        // Stats are hidden when the unit has both extra ability and extra visual data, or is a
        // boss; the decoration panel is then shown with the ltc rank.
        bool isUnknown = (ju.extraAbility != null && ju.extraAbility.Length > 0
            && ju.extraVisual != null && ju.extraVisual.Length > 0) || TypeUtil.isBossUnit(ju.unit_type);
        if (isUnknown)
        {
            UIHelper.SetActive(DecoPanel.gameObject, true);
            DecoPanel.SetRank("ltc");
            SetUnknownStatus(_dialog_unit_info_anchor.Status.Attack);
            SetUnknownStatus(_dialog_unit_info_anchor.Status.Accuracy);
            SetUnknownStatus(_dialog_unit_info_anchor.Status.Defense);
            SetUnknownStatus(_dialog_unit_info_anchor.Status.Avoid);
            SetUnknownStatus(_dialog_unit_info_anchor.Status.Critical);
            SetUnknownStatus(_dialog_unit_info_anchor.Status.Counter);
            SetUnknownStatus(_dialog_unit_info_anchor.Status.Speed);
        }
        else
        {
            UIHelper.SetActive(DecoPanel.gameObject, false);
            SetStatus(_dialog_unit_info_anchor.Status.Attack, ju.attack, ju.attack - ut.attack);
            SetStatus(_dialog_unit_info_anchor.Status.Accuracy, ju.accuracy, ju.accuracy - ut.accuracy);
            SetStatus(_dialog_unit_info_anchor.Status.Defense, ju.armor, ju.armor - ut.armor);
            SetStatus(_dialog_unit_info_anchor.Status.Avoid, ju.evade, ju.evade - ut.evade);
            SetStatus(_dialog_unit_info_anchor.Status.Critical, ju.critical, ju.critical - ut.critical);
            SetStatus(_dialog_unit_info_anchor.Status.Counter, ju.counter, ju.counter - ut.counter);
            SetStatus(_dialog_unit_info_anchor.Status.Speed, ju.speed, ju.speed - ut.speed);
        }

        //Ability
        if (AttackAbilityColumn.SetAttackAbility(ut, ju))
        {
            // Restores the layout recorded in Awake while the ability row is shown.
            Panel_Upper.transform.localPosition = Pos_Org;
            Panel_BG.transform.localScale = ScaleBG_Org;
        }
        else
        {
            // Without an ability row, the upper panel moves to the marker's position and the
            // background shrinks to ScaleBG_HideAbility.
            Panel_Upper.transform.localPosition = Pos_HideAbility.transform.localPosition;
            Panel_BG.transform.localScale = ScaleBG_HideAbility;
        }
        
    }
}
