/*
 * Tooltip column showing an attack style icon, its text and a tile damage pattern, either with a
 * target-weight help popup or with the popup switched off.
 */
using UnityEngine;

public class _column_tooltip_attack_style : MonoBehaviour
{
    public UISprite Sprite_Icon;
    public UILabel Label_AttackStyle;
    public WCPopupHelp PopupHelp;
    public attack_tile_position_panel attackTilePanel;

    private Vector3 orgIconScale;
    private bool mInit = false;

    void Start()
    {
        Init();
    }

    private void Init()
    {
        if (mInit == false)
        {
            mInit = true;
            // The prefab's icon scale is stored once so every resize uses the same reference.
            orgIconScale = Sprite_Icon.transform.localScale;
        }
    }

    /// <summary>
    /// 전탄 범위의 대상 가중치 공격 칼럼 셋팅
    /// </summary>
    /// <param name="targetWeight"></param>
    public void SetAttackTargetWeightColumn(string iconName, string targetWeight, string txtAttackStyle, int[,] damage_patterns)
    {
        Init();
        Sprite_Icon.spriteName = iconName;
        Util.ResizeFixedSizeSprite(Sprite_Icon, orgIconScale);

        // The help key is built from the weight, so a weight of "front" gives
        // "target_weight_front".
        PopupHelp.langHelpPrefix = "target_weight_" + targetWeight;

        Label_AttackStyle.text = txtAttackStyle;
        attackTilePanel.SetAttackTiles(damage_patterns);
    }

    /// <summary>
    /// 전탄 범위의 대상 가중치 없는 공격 칼럼 셋팅
    /// </summary>
    /// <param name="iconName"></param>
    public void SetAttackAreaColumn(string iconName, string txtAttackStyle, int[,] damage_patterns)
    {
        Init();
        Sprite_Icon.spriteName = iconName;
        Util.ResizeFixedSizeSprite(Sprite_Icon, orgIconScale);

        // This class never re-enables PopupHelp; SetAttackTargetWeightColumn only changes its
        // prefix.
        PopupHelp.enabled = false;

        Label_AttackStyle.text = txtAttackStyle;
        attackTilePanel.SetAttackTiles(damage_patterns);
    }
}
