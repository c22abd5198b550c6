using UnityEngine;

/// <summary>
/// The boss's hp across the top of the battle screen. The hp is cut into gauges: the bar shows the
/// current gauge and the label how many gauges are left.
/// </summary>
public class boss_hp_panel : MonoBehaviour
{
	public UILabel Label_Name;
	public UISlider HPGauge;
	public UILabel Label_GaugeCount;

	string mKey;
	int mHpMax;
	int mGaugeCount;
	int mLastHp = -1;

	public void SetBoss(string key, string nickname, int hpMax, int maxHpGauge)
	{
		mKey = key;
		mHpMax = Mathf.Max(1, hpMax);
		mGaugeCount = Mathf.Max(1, maxHpGauge);
		if (Label_Name != null)
		{
			Label_Name.text = nickname;
		}
		mLastHp = -1;
		Refresh(hpMax);
	}

	void Update()
	{
		if (string.IsNullOrEmpty(mKey) || Mode.CurrentCombat == null)
		{
			return;
		}
		BattleUnit bu = Mode.CurrentCombat.GetBattleUnit(mKey);
		if (bu != null && bu.jcvalue_ != null)
		{
			Refresh(bu.jcvalue_.hp);
		}
	}

	void Refresh(int hp)
	{
		if (hp == mLastHp)
		{
			return;
		}
		mLastHp = hp;

		hp = Mathf.Clamp(hp, 0, mHpMax);
		float perGauge = (float)mHpMax / mGaugeCount;
		// With 600 hp in 6 gauges, 250 hp is 3 gauges with the bar half full.
		int gauges = Mathf.CeilToInt(hp / perGauge);
		float rest = hp - (gauges - 1) * perGauge;

		if (HPGauge != null)
		{
			HPGauge.sliderValue = gauges > 0 ? rest / perGauge : 0f;
		}
		if (Label_GaugeCount != null)
		{
			Label_GaugeCount.text = "x" + gauges;
		}
	}
}
