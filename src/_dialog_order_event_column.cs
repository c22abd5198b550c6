/*
 * Event row built on the mission row. It shows the event title, the current count and an icon,
 * switching to a clear icon once the first condition's count is reached but not yet received. A
 * click flips mSelected and passes the row to the dialog, which toggles the event's detail rows.
 */
using UnityEngine;
using UI;

public class _dialog_order_event_column : _dialog_order_column
{
	public JsonGameEvent	ge;
	[HideInInspector]
	public _dialog_order_dialog_Anchor		dialog;
	
	public UILabel			Label_count;

	private bool			mSelected = false;

	// Use this for initialization
	new void Start()
	{
		// MissionDiscription is not synced or filled for event rows.
		MissionButton.Sync();
		MissionNotice.Sync();
		Sprite_MissionIcon.Sync();

		RefreshInfo();
	}

	// Update is called once per frame
	new void Update()
	{

	}

	public void RefreshInfo()
	{
		JsonGameEventCondition jgec = ge.conditions[0];

		bool is_received = jgec.received;
		// Current 5 against a count of 5, unreceived, is achieved; once received, it is not.
		bool achieved = (ge.current >= jgec.count) && !is_received;

		string sprite = "img_oper_event";

		// A purchase-reward or empty category switches to the cash icon.
		if ("purchase-reward" == ge.category || string.Empty == ge.category)
		{
			sprite = "cash-1";
		}

		MissionButton.Label.label_.text = ge.title;

		Label_count.text = ge.current.ToString();
		if (achieved)
		{
			Sprite_MissionIcon.SetBuildingSprite("img_icon_mission_clear");
		}
		else
		{
			try { 
				if (Util.IsUnitSprite(sprite))
					Sprite_MissionIcon.SetUnitSprite(sprite);
				else
					Sprite_MissionIcon.SetBuildingSprite(sprite);

			} catch (System.Exception e) {
				if (DebugHelper.enableLog) Debug.LogWarning(e);
			}
		}

		bool isNew = false;
		bool isProgress = false;

		if (isNew)
		{
			MissionNotice.label_.text = LangConf.GetText("text_status_new");
		}
		else if (isProgress)
		{
			MissionNotice.label_.text = LangConf.GetText("text_status_progress");
		}
		else
		{
			MissionNotice.label_.text = string.Empty;
		}
	}

	void OnClickHelp()
	{
		string helpText = this.ge.description;
		Util.AddHelpPanel(string.Empty, helpText);
	}

	void OnClick()
	{
		mSelected = !mSelected;
		dialog.ClickEventColumn(this, mSelected);
	}
}
