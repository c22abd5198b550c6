using UnityEngine;

/// <summary>
/// One day of the attendance row: the day, what it gives and whether it is taken.
/// </summary>
public class attendance_check_item : MonoBehaviour {
	public UILabel Label_Day;
	public UISprite Sprite_Reward;
	public UILabel Label_Reward;
	public GameObject Checked;
	public GameObject Today;

	private Vector3 orgRewardScale;
	private bool mInit = false;

	void Init() {
		if (mInit) {
			return;
		}
		orgRewardScale = Sprite_Reward.transform.localScale;
		mInit = true;
	}

	/// <summary>
	/// Days up to rewardedDate are taken; attendanceDate is the day that can be taken now.
	/// </summary>
	public void SetItem(int day, int rewardedDate, int attendanceDate) {
		Init();

		Label_Day.text = string.Format(LangConf.GetText("text_attendance_day"), day);

		JsonAttendRewardType jart;
		if (Mode.meta.attendRewardTypes.TryGetValue(day, out jart)) {
			Sprite_Reward.spriteName = GetItemSprite(jart.reward);
			Util.ResizeFixedSizeSprite(Sprite_Reward, orgRewardScale);
			Label_Reward.text = GetItemValue(jart.reward).ToString();
		}

		UIHelper.SetActive(Checked, day <= rewardedDate);
		UIHelper.SetActive(Today, day == attendanceDate && day > rewardedDate);
	}

	public void SetChecked() {
		UIHelper.SetActive(Checked, true);
		UIHelper.SetActive(Today, false);
	}

	/// <summary>
	/// The amount of what the reward mainly gives: its first item, else cash, coin, supply, fuel,
	/// energy; 0 when it gives nothing of these.
	/// </summary>
	public static int GetItemValue(JsonRewardType reward) {
		if (reward == null) {
			return 0;
		}
		if (reward.items != null && reward.items.Length > 0) {
			return reward.items[0].count;
		}
		if (reward.cash > 0) return reward.cash;
		if (reward.coin > 0) return reward.coin;
		if (reward.supply > 0) return reward.supply;
		if (reward.fuel > 0) return reward.fuel;
		return reward.energy;
	}

	static string GetItemSprite(JsonRewardType reward) {
		if (reward.items != null && reward.items.Length > 0) {
			JsonGameItemType git;
			if (Mode.meta.gameItemTypes.TryGetValue(reward.items[0].id, out git)) {
				return git.sprite;
			}
			return UI.TooltipUtil.GetCostIcon(CostValue.Item);
		}
		if (reward.cash > 0) return UI.TooltipUtil.GetCostIcon(CostValue.Cash);
		if (reward.coin > 0) return UI.TooltipUtil.GetCostIcon(CostValue.Coin);
		if (reward.supply > 0) return UI.TooltipUtil.GetCostIcon(CostValue.Supply);
		if (reward.fuel > 0) return UI.TooltipUtil.GetCostIcon(CostValue.Fuel);
		return UI.TooltipUtil.GetCostIcon(CostValue.Energy);
	}
}
