/*
 * One condition row of an expanded mission: a count, a completed check and, when the condition
 * type is set, its name and icon. For the "accum-playtime" category the count becomes remaining
 * time, reduced by deltaValue, which each OnPlayTimeCounted call raises by one before redrawing.
 */
using UnityEngine;

public class _dialog_order_column_sub : MonoBehaviour 
{
	public JsonAchievementConditionType	mJsonAchievementConditionType;
	public JsonAchievementCondition		mJsonAchievementCondition;

	public UILabel			ConditionDescription;
	public UILabel			ConditionCount;
	public UISprite			ConditionCheck;
	public UI.MixedSprite	ConditionIcon;

	private int deltaValue;

	// Use this for initialization
	void Start ()
	{
		RefreshConditionInfo();
		ConditionIcon.Sync();
		ObjectTag.Tagging(gameObject, ObjectType.ListItem, "accum-playtime");
		
		// Seeded after the first refresh, so the first text subtracts nothing.
		deltaValue = _Main.GetGamePlayCount();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void OnPlayTimeCounted()
	{
		deltaValue++;
		RefreshConditionInfo();
	}

	public void RefreshConditionInfo()
	{
		if (mJsonAchievementConditionType != null && mJsonAchievementConditionType.category == "accum-playtime")
		{
			// The result is treated as minutes: max 120, current 30 and deltaValue 10 give 80,
			// which is passed on as 4800 seconds.
			int left = mJsonAchievementCondition.max - mJsonAchievementCondition.current - deltaValue;
			ConditionCount.text = string.Format(LangConf.GetText("mission_play_time_left_format"), Util.GetTimeStringFromIntSec(left * 60,false));
		}
		else
		{
			// For example, current 3 and max 5 read "3/5".
			ConditionCount.text = mJsonAchievementCondition.current + "/" + mJsonAchievementCondition.max;
		}

		NGUITools.SetActive(ConditionCheck.gameObject, mJsonAchievementCondition.is_completed);
		// Description and icon come from the type, so they are set only when it is present.
		if (mJsonAchievementConditionType == null)
			return;
		ConditionDescription.text = mJsonAchievementConditionType.name;

		if (Util.IsUnitSprite(mJsonAchievementConditionType.sprite))
			ConditionIcon.SetUnitSprite(mJsonAchievementConditionType.sprite);
		else
			ConditionIcon.SetBuildingSprite(mJsonAchievementConditionType.sprite);
	}
}
