using UnityEngine;
using System.Collections;

/// <summary>
/// A reward icon that pops up where a reward was gained and rises away. While it is up, the top
/// menu holds its amount back; when it lands (or is cancelled) the amount shows there.
/// </summary>
public class _reward_item_panel : MonoBehaviour
{
	public UISprite Sprite_Icon;
	public UILabel Label_Number;

	/// <summary>
	/// Seconds the icon stays before it lands, and how far it rises meanwhile.
	/// </summary>
	public float flyTime = 1.0f;
	public float riseHeight = 120f;

	private RewardValue mType = RewardValue.NONE;
	private int mNumber = 0;
	private Helper.Net.RewardApply mApply = Helper.Net.RewardApply.Normal;
	private bool mHeld = false;
	private bool mDone = false;

	public void SetApplyToHUD(Helper.Net.RewardApply applyToHUD)
	{
		mApply = applyToHUD;
	}

	/// <summary>
	/// _type is a reward name as the server sends it: exp, energy, cash, supply, fuel, coin or fame.
	/// </summary>
	public void SetIconType(string _type, int number)
	{
		mType = GetRewardValue(_type);
		mNumber = number;

		Sprite_Icon.spriteName = UI.TooltipUtil.GetCostIcon(GetCostValue(mType));
		Label_Number.text = "+" + number;

		// A reward already counted by the caller (AlreadyAddDropped) is not held again.
		if (mApply == Helper.Net.RewardApply.Normal && mType != RewardValue.NONE)
		{
			Util.AddDropReward(mType, mNumber, false);
			mHeld = true;
		}

		StartCoroutine(CO_Fly());
	}

	IEnumerator CO_Fly()
	{
		Vector3 to = transform.localPosition;
		to.y += riseHeight;
		TweenPosition tp = TweenPosition.Begin(gameObject, flyTime, to);
		tp.method = UITweener.Method.EaseInOut;

		yield return new WaitForSeconds(flyTime);

		Land(true);
	}

	/// <summary>
	/// Lands at once without its sound, as when the scene changes.
	/// </summary>
	public void CancelReward()
	{
		Land(false);
	}

	void Land(bool playSound)
	{
		if (mDone)
		{
			return;
		}
		mDone = true;

		if (mApply != Helper.Net.RewardApply.None && mType != RewardValue.NONE)
		{
			// Only what this icon held back is released; an amount the caller held is released
			// here as well.
			if (mHeld || mApply == Helper.Net.RewardApply.AlreadyAddDropped)
			{
				Util.RemoveDropReward(mType, mNumber, playSound);
			}
		}

		NGUITools.Destroy(gameObject);
	}

	static RewardValue GetRewardValue(string _type)
	{
		switch (_type)
		{
		case "exp":		return RewardValue.Exp;
		case "coin":	return RewardValue.Coin;
		case "cash":	return RewardValue.Cash;
		case "energy":	return RewardValue.Energy;
		case "supply":	return RewardValue.Supply;
		case "fuel":	return RewardValue.Fuel;
		case "fame":	return RewardValue.Fame;
		}
		return RewardValue.NONE;
	}

	static CostValue GetCostValue(RewardValue _type)
	{
		switch (_type)
		{
		case RewardValue.Exp:		return CostValue.Exp;
		case RewardValue.Coin:		return CostValue.Coin;
		case RewardValue.Cash:		return CostValue.Cash;
		case RewardValue.Energy:	return CostValue.Energy;
		case RewardValue.Supply:	return CostValue.Supply;
		case RewardValue.Fuel:		return CostValue.Fuel;
		case RewardValue.Fame:		return CostValue.Fame;
		}
		return CostValue.NONE;
	}
}
