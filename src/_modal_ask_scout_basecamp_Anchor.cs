/*
 * Shows a prompt to scout another user's basecamp and prices it in fuel. Start reads the base
 * cost. If the player has a corps, it requests that corps, polls until OnReceiveCorps sets the
 * flag, and makes the scout free when userid is a member. OnScout starts the visit with that
 * membership result, then destroys the modal.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;

public class _modal_ask_scout_basecamp_Anchor : MonoBehaviour {
	public _column_tooltip_need_cost	fuelCost;
	public UIButtonEx	scoutButton;
	public UILabel		labelScoutMessage;
	[HideInInspector]
	public string		userid;	// 스카웃 대상
	[HideInInspector]
	public string		usernickname;	// 스카웃 대상

	[NonSerialized]
	bool				receivedCorps = false;
	[NonSerialized]
	JsonCorps			myCorps = null;
	[NonSerialized]
	bool				isMyCorpsMember = false;
	

	// Use this for initialization
	IEnumerator	Start() {
		int fuel = Util_ServerValue.GetScoutFuelCost();

		if(!string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId())) {
			Util.ShowLoadingWait(true);

			receivedCorps = false;
			myCorps = null;
			isMyCorpsMember = false;

			CorpsHelper.GetCorps(CorpsHelper.GetMyCorpsId(),OnReceiveCorps,false);

			// Waits at most 100 polls of 0.1 s, about 10 seconds; if no reply arrives, the base
			// cost stays.
			int limit_count = 100;
			while(receivedCorps == false && limit_count > 0) {
				--limit_count;
				yield return new WaitForSeconds(0.1f);
			}

			if(myCorps != null && myCorps.members != null) {
				for(int i=0 ; i<myCorps.members.Length ; ++i) {
					if(myCorps.members[i].user_id == userid) {
						fuel = 0;
						isMyCorpsMember = true;
						break;
					}
				}
			}

			Util.ShowLoadingWait(false);
		}



		string	cost = fuel.ToString();
		if(fuel <= 0) {
			cost = LangConf.GetText("text_subbutton_free");
		}

		// The fuel-shortage flag and the button state both compare current fuel with the final
		// cost.
		fuelCost.SetColumn(CostValue.Fuel, "img_icon_fuel", cost,Mode.abs_me.force.fuel<fuel,false);
		scoutButton.isEnabled = (Mode.abs_me.force.fuel >= fuel);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void AnswerCancel()
	{
		GameObject.Destroy(gameObject);
	}
	
	void OnScout()
	{
		if(!string.IsNullOrEmpty(userid) && !string.IsNullOrEmpty(usernickname)) {
			PVPHelper.VisitBasecamp(userid,usernickname, isMyCorpsMember);
		}

		// Closes even when userid or nickname is empty.
		AnswerCancel();
	}

	public void	RefreshName() {
		if(!string.IsNullOrEmpty(usernickname)) {
			labelScoutMessage.text = string.Format(LangConf.GetText("ScoutBasecamp"), usernickname);
		}
	}


	void	OnReceiveCorps(JsonCorps corps) {
		receivedCorps = true;
		myCorps = corps;
	}

}
