using UnityEngine;

/// <summary>
/// What one VIP level takes and gives: the points it needs and its battle bonuses.
/// </summary>
public class modal_vip_info : MonoBehaviour
{
    public UILabel Label_Title;
    public UILabel Label_Point;
    public UILabel Label_Challenge;
    public UILabel Label_Reset;
    public UILabel Label_Speed;

    string mLevel = string.Empty;

    /// <summary>
    /// The level shown, as text; empty until one is set.
    /// </summary>
    public string Level
    {
        get { return mLevel; }
    }

    public void SetLevel(string level)
    {
        mLevel = level;

        JsonVipInfo jv;
        if (!Mode.meta.vipInfos.TryGetValue("vip" + level, out jv))
        {
            return;
        }

        Label_Title.text = "VIP " + jv.level;
        Label_Point.text = jv.point.ToString();
        Label_Challenge.text = jv.battle_bonus.challenge.ToString();
        Label_Reset.text = jv.battle_bonus.reset.ToString();
        Label_Speed.text = "x" + jv.battle_bonus.speed;
    }

    void OnClose()
    {
        NGUITools.Destroy(gameObject);
    }
}
