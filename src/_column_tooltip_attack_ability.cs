/*
 * Fills a fixed row of ability icon slots in a unit tooltip. SetAttackAbility uses
 * IsShowAbilityPanel to decide whether the panel appears at all, then claims slots in a set order:
 * per-unit abilities, a howitzer or sniper damage type, a fire or pinpoint buff, desant sub
 * categories, and last the unit type's own abilities. Each Display helper fills the slot it is
 * given and reports whether it used it, so the shared iconIndex only advances on success. Entries
 * beyond the number of slots are dropped without notice.
 */
using UnityEngine;

public class _column_tooltip_attack_ability : MonoBehaviour
{
    public UILabel Label_AttackAbility;
    public GameObject Panel_Ability;

    [System.Serializable]
    public class UnitAbilityIcon
    {
        public GameObject Panel_Icon;
        public WCPopupHelp PopupHelp;
        public UISprite Sprite_Icon;
        public UILabel Label_Bonus;
    }
    /// <summary>
    /// The number of slots is the tooltip's capacity; every placement below checks iconIndex
    /// against this length.
    /// </summary>
    public UnitAbilityIcon[] abilityIcons;
    private bool mInit = false;

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Sets only the flag; there is no other state to prepare.
    /// </summary>
    private void Init()
    {
        if (mInit == false)
        {
            mInit = true;
        }
    }

    public void SetAttackAbility(JsonUnitType jut, JsonUnit ju)
    {
        Init();
        if (IsShowAbilityPanel(jut, ju))
        {
            UIHelper.SetActive(Panel_Ability, true);

            int iconIndex = 0;
            int abilityIndex = 0;

            // globals.unit.ability
            int addedUnitAbilityIconCount = DisplayUnitAbility(iconIndex, (ju != null)? ju.abilities : null);
            iconIndex += addedUnitAbilityIconCount;

            // The damage type takes a slot only if one is left after the unit abilities.
            UnitAbilityIcon icon = (iconIndex < abilityIcons.Length) ? abilityIcons[iconIndex] : null;
            if (icon != null && DisplayDamageType(icon, jut.damage_type))
            {
                iconIndex++;
            }
            if (iconIndex < abilityIcons.Length)
            {
                icon = abilityIcons[iconIndex];
                if (DisplayBuffCategory(icon, jut))
                {
                    iconIndex++;
                }
            }
            // Each desant sub category takes one more slot while slots remain.
            for (int i = 0; jut.sub_category != null && i < jut.sub_category.Length && iconIndex < abilityIcons.Length; ++i)
            {
                icon = abilityIcons[iconIndex];
                if (DisplaySubCategory(icon, jut.sub_category[i]))
                {
                    iconIndex++;
                }
            }

            // This last loop covers every remaining slot, filling them with the type's abilities
            // in order and hiding the rest. With four slots, one unit ability, a sniper rifle and
            // three type abilities, slots 2 and 3 get the first two type abilities and the third
            // is not shown.
            for (; iconIndex < abilityIcons.Length; ++iconIndex)
            {
                icon = abilityIcons[iconIndex];
                bool isEnable = jut.ability != null && abilityIndex < jut.ability.Length;
                UIHelper.SetActive(icon.Panel_Icon, isEnable);

                if (isEnable)
                {
                    JsonAbility ja = jut.ability[abilityIndex++];
                    SetAbilityIcon(icon, ja);
                }
            }
        }
        else
        {
            UIHelper.SetActive(Panel_Ability, false);
        }
    }


    /// <summary>
    /// DamageAssessmentCombat가 CombatUnitDescriptor를 사용하기때문에, 추가로 필요함
    /// </summary>
    /// <param name="jut"></param>
    /// <param name="ju"></param>
    public bool SetAttackAbility(JsonUnitType jut, JsonCombatUnit ju)
    {
        Init();
        // Uses the same slot order as the JsonUnit overload; the return value tells the caller
        // whether the panel was shown.
        if (IsShowAbilityPanel(jut, ju))
        {
            UIHelper.SetActive(Panel_Ability, true);

            int iconIndex = 0;
            int abilityIndex = 0;

            // globals.unit.ability
            int addedUnitAbilityIconCount = DisplayUnitAbility(iconIndex, ju.abilities);
            iconIndex += addedUnitAbilityIconCount;

            UnitAbilityIcon icon = (iconIndex < abilityIcons.Length) ? abilityIcons[iconIndex] : null;
            if (icon != null && DisplayDamageType(icon, jut.damage_type))
            {
                iconIndex++;
            }
            if (iconIndex < abilityIcons.Length)
            {
                icon = abilityIcons[iconIndex];
                if (DisplayBuffCategory(icon, jut))
                {
                    iconIndex++;
                }
            }
            for (int i = 0; jut.sub_category != null && i < jut.sub_category.Length && iconIndex < abilityIcons.Length; ++i)
            {
                icon = abilityIcons[iconIndex];
                if (DisplaySubCategory(icon, jut.sub_category[i]))
                {
                    iconIndex++;
                }
            }

            for (; iconIndex < abilityIcons.Length; ++iconIndex)
            {
                icon = abilityIcons[iconIndex];
                bool isEnable = jut.ability != null && abilityIndex < jut.ability.Length;
                UIHelper.SetActive(icon.Panel_Icon, isEnable);

                if (isEnable)
                {
                    JsonAbility ja = jut.ability[abilityIndex++];
                    SetAbilityIcon(icon, ja);
                }
            }

            return true;
        }
        else
        {
            UIHelper.SetActive(Panel_Ability, false);
            return false;
        }
    }

    private void SetAbilityIcon(UnitAbilityIcon icon, JsonAbility ja)
    {
        // Positive bonuses get a plus sign: 5 shows "+5", while 0 shows "0" and -2 shows "-2".
        icon.Label_Bonus.text = (ja.bonus <= 0? string.Empty : "+") + ja.bonus;
        icon.Sprite_Icon.spriteName = UI.TooltipUtil.GetAbilityIcon(ja);
        icon.PopupHelp.langHelpPrefix = UI.TooltipUtil.GetAbilityHelpPrefix(ja);
    }

    /// <summary>
    /// This function return Unit Ability icon count.
    /// </summary>
    /// <param name="iconIndex"></param>
    /// <param name="abilities"></param>
    /// <returns></returns>
    private int DisplayUnitAbility(int iconIndex, string[] abilities)
    {
        // Ability IDs that GetAbilityType cannot resolve are skipped without using a slot, and the
        // loop stops when the slots run out. Starting at index 0 with three IDs, the middle one
        // unknown, and two slots, the two known IDs fill slots 0 and 1 and 2 is returned.
        int addedIconCount = 0;
        if (abilities != null && abilities.Length > 0)
        {
            foreach (string eachAbility in abilities)
            {
                int index = iconIndex + addedIconCount;
                if (index >= abilityIcons.Length)
                {
                    break;
                }
                JsonUnitAbilityType abilityType = Util_ServerValue.GetAbilityType(eachAbility);
                if (abilityType != null)
                {
                    UnitAbilityIcon unitAbilityIcon = abilityIcons[index];
                    SetAbilityIcon(unitAbilityIcon, abilityType.ability);
                    addedIconCount++;
                }
            }
        }
        return addedIconCount;
    }

    public static bool IsShowAbilityPanel(JsonUnitType jut, JsonUnit ju)
    {
        // A unit with any per-unit ability shows the panel even when its type has nothing to
        // display.
        if (ju != null && ju.abilities != null && ju.abilities.Length > 0)
        {
            return true;
        }
        if (IsShowAbilityPanel(jut))
        {
            return true;
        }
        return false;
    }
    public static bool IsShowAbilityPanel(JsonUnitType jut, JsonCombatUnit jcu)
    {
        if (jcu != null && jcu.abilities != null && jcu.abilities.Length > 0)
        {
            return true;
        }
        if (IsShowAbilityPanel(jut))
        {
            return true;
        }
        return false;
    }
    public static bool IsShowAbilityPanel(JsonUnitType jut)
    {
        // Checks the same conditions the Display helpers and the final ability loop act on.
        // damage_type is dereferenced, so it must not be null; any string containing "howitzer"
        // qualifies.
        if (jut.damage_type.IndexOf("howitzer") >= 0 ||
            jut.damage_type == "sniper rifle")
        {
            return true;
        }

        if (jut.buff_category == "fire" ||
            jut.fury_buff_category == "fire" ||
            jut.buff_category == "pinpoint" ||
            jut.fury_buff_category == "pinpoint" )
        {
            return true;
        }

        if (jut.ability != null && jut.ability.Length > 0)
        {
            return true;
        }

        // Among the sub categories, only "desant" makes the panel show.
        if (jut.sub_category != null)
        {
            for (int i = 0; i < jut.sub_category.Length; ++i)
            {
                if (jut.sub_category[i] == "desant")
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool DisplayDamageType(UnitAbilityIcon icon, string damage_type)
    {
        // Howitzer is matched as a substring and sniper rifle only as the exact string; both clear
        // the bonus label.
        if (damage_type.IndexOf("howitzer") >= 0)
        {
            icon.Label_Bonus.text = string.Empty;
            icon.Sprite_Icon.spriteName = "icon_attack_howitzer";
            icon.PopupHelp.langHelpPrefix = "attack_howitzer";
            UIHelper.SetActive(icon.Panel_Icon, true);
            return true;
        }
        else if (damage_type == "sniper rifle")
        {
            icon.Label_Bonus.text = string.Empty;
            icon.Sprite_Icon.spriteName = "icon_attack_sniper";
            icon.PopupHelp.langHelpPrefix = "attack_sniper_rifle";
            UIHelper.SetActive(icon.Panel_Icon, true);
            return true;
        }
        return false;
    }
    private bool DisplayBuffCategory(UnitAbilityIcon icon, JsonUnitType jut)
    {
        // A non-empty buff_category takes precedence: fury_buff_category is looked at only when
        // buff_category is null or empty, even if buff_category is neither fire nor pinpoint.
        if (string.IsNullOrEmpty(jut.buff_category) == false)
        {
            return DisplayBuffCategory(icon, jut.buff_category, jut.buff_effect);
        }
        else if (string.IsNullOrEmpty(jut.fury_buff_category) == false)
        {
            return DisplayBuffCategory(icon, jut.fury_buff_category, jut.fury_buff_effect);
        }
        return false;
    }
    private bool DisplayBuffCategory(UnitAbilityIcon icon, string buff, string effect)
    {
        if (buff == "fire")
        {
            // For buffs, the effect string becomes the bonus label, and the popup is given this
            // slot's sprite.
            icon.Label_Bonus.text = effect;
            icon.Sprite_Icon.spriteName = "icon_attack_fire";
            icon.PopupHelp.langHelpPrefix = "attack_fire";
            icon.PopupHelp.Sprite_Icon = icon.Sprite_Icon;
            UIHelper.SetActive(icon.Panel_Icon, true);
            return true;
        }
        else if (buff == "pinpoint")
        {
            icon.Label_Bonus.text = effect;
            icon.Sprite_Icon.spriteName = "icon_attack_pinpoint";
            icon.PopupHelp.langHelpPrefix = "attack_pinpoint";
            icon.PopupHelp.Sprite_Icon = icon.Sprite_Icon;
            UIHelper.SetActive(icon.Panel_Icon, true);
            return true;
        }
        return false;
    }

    private bool DisplaySubCategory(UnitAbilityIcon icon, string subCategory)
    {
        // Only desant has an icon; other sub categories return false and leave the slot free for
        // the next entry.
        if (subCategory == "desant")
        {
            icon.Label_Bonus.text = string.Empty;
            icon.Sprite_Icon.spriteName = "icon_unit_desant";
            icon.PopupHelp.langHelpPrefix = "unit_desant";
            UIHelper.SetActive(icon.Panel_Icon, true);
            return true;
        }
        return false;
    }
}
