/*
 * Fills one mission row from the achievement type stored under mJsonAchievement.id: the name on
 * the button, the description, the icon and a status note. mJsonAchievement must be set before
 * Start, and RefreshAchievementInfo can be called again after it is replaced.
 */
using UnityEngine;
using UI;


public class _dialog_order_column : MonoBehaviour {

	public JsonAchievement	mJsonAchievement;

	public LabelButtonObjects	MissionButton;
	public MixedSprite			Sprite_MissionIcon;
	public LabelObject			MissionDiscription;
	public LabelObject			MissionNotice;

	// Use this for initialization
	void Start ()
	{
		MissionButton.Sync();
		MissionDiscription.Sync();
		MissionNotice.Sync();
		Sprite_MissionIcon.Sync();

		RefreshAchievementInfo();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void RefreshAchievementInfo()
	{
		JsonAchievementType jat = Mode.meta.achievementTypes[mJsonAchievement.id];

		MissionButton.Label.label_.text = jat.name;

		MissionDiscription.label_.text = jat.description;
		// Icon failures are only logged, so the status text below is still set.
		try { 
			if (Util.IsUnitSprite(jat.sprite))
				Sprite_MissionIcon.SetUnitSprite(jat.sprite);
			else
				Sprite_MissionIcon.SetBuildingSprite(jat.sprite);

		} catch (System.Exception e) {
			if (DebugHelper.enableLog) Debug.LogWarning(e);
		}

		// An unseen mission shows "new" even while it is in progress; a seen one shows "progress"
		// only while isProgress holds, and otherwise shows nothing.
		if (mJsonAchievement.is_checked == false)
		{
			MissionNotice.label_.text = LangConf.GetText("text_status_new");
		}
		else if (mJsonAchievement.isProgress(jat))
		{
			MissionNotice.label_.text = LangConf.GetText("text_status_progress");
		}
		else
		{
			MissionNotice.label_.text = string.Empty;
		}
	}
}
