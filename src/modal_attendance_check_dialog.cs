/*
 * The daily attendance dialog. Start builds one reward row for each day from 1 to the highest
 * reward id, works out today's day from serial_attendance and attendance_cooltime, and enables the
 * attend button only when today is still unrewarded. OnAttend sends the Attend RPC, applies the
 * returned force and reward, ticks today's row and shows a reward dialog matching the reward. A
 * failed request re-enables the button.
 */
using UnityEngine;
using System;

public class modal_attendance_check_dialog : MonoBehaviour {
	public UIGrid grid;
	public GameObject gridPrefab;
	public UIButtonEx attendBtn;
	public UILabel labelAlreadyCheckedToday;

	attendance_check_item today_item;

	// Use this for initialization
	void Start () {

		// Stays at -1 when there are no reward types, and then the row loop below builds nothing.
		int maxAttendReward = -1;

		foreach ( JsonAttendRewardType jarr in Mode.meta.attendRewardTypes.Values )
		{
			maxAttendReward = Mathf.Max(maxAttendReward, jarr.id);
		}

		//현재 user의 출석 날짜 정보.
		int attendanceDate = 0;
		//현재 user의 보상 날짜 정보.
		int rewardedDate = 0;

		//header forcr의 serial_attendance를 통해 정보를 채워넣을 수 있다. 

		if (Mode.abs_me != null && Mode.abs_me.force != null) {
			attendanceDate = Mode.abs_me.force.serial_attendance;
			rewardedDate = Mode.abs_me.force.serial_attendance;

			
			// A cooldown of 0 always restarts at day 1 with nothing rewarded, which enables the
			// button.
			if(Mode.abs_me.force.attendance_cooltime==0){
				//timelimit이 0이면 오늘 체크 되지 않은 상태.
				attendanceDate = 1;
				rewardedDate = 0;
			}

			//보상 받을 수 있는 게 남아 있다면
			else if (Mode.abs_me.force.attendance_cooltime < 86400) {
				attendanceDate ++;
				if(attendanceDate > maxAttendReward){
					//맊땅이면 처음부터.
					attendanceDate = 1;
					rewardedDate = 0;
				}
			}
			
		}

		for (int i = 1; i <= maxAttendReward; i++) {

			var jg = Instantiate(gridPrefab) as GameObject;
			
			attendance_check_item jai = jg.GetComponent<attendance_check_item>();
			
			jai.SetItem(i, rewardedDate, attendanceDate);
			
			jg.transform.parent = this.grid.gameObject.transform;
			jg.transform.localScale = Vector3.one;
			jg.transform.localPosition = new Vector3(0, 0, -1);
			
			// Remembers the row for the computed day so that OnAttend can mark it after a
			// successful reply.
			if (i == attendanceDate)
				today_item = jai;
		}


		attendBtn.isEnabled = (attendanceDate > rewardedDate) || 
							  ( attendanceDate == 1 && rewardedDate == 0);
		UIHelper.SetActive (labelAlreadyCheckedToday.gameObject, !attendBtn.isEnabled);

		
		
		grid.Reposition();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClose() {
		Destroy(this.gameObject);
	}

	void OnAttend() {

    // The button is disabled first so the request cannot be sent twice. Only the failure handler
    // turns it back on.
    if(attendBtn != null) attendBtn.isEnabled = false;

		Util.RPC_Send(new Attend(), 	new RPCHandlers(delegate(object req, RPCClient client2) {

			Attend attend = (Attend)req;
            try
            {
                Helper.Net.update_force(attend.response.force);
                Helper.Net.update_reward(attend.response.reward);

                if (today_item != null) today_item.SetChecked();
            }
            catch (Exception ex)
            {
                Debug.LogError("this dialog might have been close already." +ex.ToString());
            }

            try
            {
                // A positive reward value shows the item dialog when the reward has items, and
                // otherwise the mini dialog. A zero value only confirms attendance.
                if (attendance_check_item.GetItemValue(attend.response.reward) > 0)
                {
                    if (attend.response.reward.items != null && attend.response.reward.items.Length > 0)
                    {
                        Helper.View.Modal.ShowCommonItemRewardDialog(LangConf.GetText("AttendanceReward"),
                                                                     LangConf.GetText("GetRewarded"),
                                                                     attend.response.reward);
                    }
                    else
                    {
                        Helper.View.Modal.ShowCommonRewardMiniDialog(LangConf.GetText("AttendanceReward"),
                                                                     LangConf.GetText("GetRewarded"),
                                                                     attend.response.reward);
                    }
                    
                }
                else
                {
                    Helper.View.Modal.ShowSimpleConfirm("CompletedTodayAttendance");
                }
			}catch (Exception ex) { 
                Debug.LogError(ex.ToString()); 
            }

		}, delegate(object req2, RPCClient client2) {
            try
            {
                attendBtn.isEnabled = true;
			}catch (Exception ex) {
                Debug.LogError(ex.ToString());
            }
		}));		
    }
}
