/*
 * Shows the reward for the first achievement in a shared queue and lets the player claim it.
 * RefreshAchievement fills the dialog from index 0 and requires a non-empty queue. Claiming sends
 * an RPC, applies the response, may open a mystery box dialog, and calls Close, which drops the
 * head entry and hides the object. Because Close only deactivates, RefreshAchievement can
 * reactivate the same dialog for the next entry. A Facebook post names the player and the current
 * achievement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;

public class _SendMissionReward : UI.ClickHandler<_modal_order_complete_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.SendRewardAchievement();
		yield return null;
	}
}

public class _CloseMissionCompleteDialog : UI.ClickHandler<_modal_order_complete_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.Close();
		yield return null;
	}
}

public class _modal_order_complete_Anchor : UI.ScriptBase
{
	public List<JsonAchievement> Ref_AchievementQueue;
	public UI.MixedSprite Sprite_MissionInfo;
	public UILabel Label_MissionInfo;
	public GameObject SendRewardButton;
	public GameObject CloseButton;
	
	public GameObject Panel_RewardResources;
	public CommonRewardDialog.RewardPanel[] rewardPanels;
	public CommonRewardDialog.RewardPanel Reward_GameItem;
	
	public UIButtonEx facebookBtn;
	
	bool isMysteryBox = false;
	string mysteryBoxID = string.Empty;
	
	void Start()
	{
		Sprite_MissionInfo.Sync();
		UI.ClickHandler<_modal_order_complete_Anchor>.AttachScript<_SendMissionReward>(SendRewardButton, this);
		UI.ClickHandler<_modal_order_complete_Anchor>.AttachScript<_CloseMissionCompleteDialog>(CloseButton, this);
		RefreshAchievement();
		
		NGUITools.SetActive(CloseButton, false);
	}
	
	void Update()
	{
	}

	public void RefreshAchievement()
	{
		NGUITools.SetActive(this.gameObject, true);
		UIHelper.EnableButton(SendRewardButton, true);
		
		JsonAchievementType achievementType = Mode.meta.achievementTypes[Ref_AchievementQueue[0].id];
		
		isMysteryBox = false;
		mysteryBoxID = string.Empty;
		
		// With reward items, only the first is shown, fitted to 80, and the dialog counts as a
		// mystery box when that item's type has category "mystery-box"; otherwise the resource
		// panels show the reward.
		if(achievementType.reward.items != null && achievementType.reward.items.Length > 0)
		{
			UIHelper.SetActive(Reward_GameItem.panel, true);
			UIHelper.SetActive(Panel_RewardResources.gameObject, false);
			
			float fitSize = 80f;
			
			CommonRewardDialog.ShowItemPanel(Reward_GameItem, achievementType.reward.items[0]);
			Reward_GameItem.ResizeFitSize(fitSize);
			
			// check mystery box
			string itemId = achievementType.reward.items[0].id;
			
			JsonGameItemType gameitemType;
			if(Mode.meta.gameItemTypes.TryGetValue(itemId, out gameitemType))
			{
				if(gameitemType.category == "mystery-box")
				{
					isMysteryBox = true;
					mysteryBoxID = itemId;
				}
				
			}
		}
		else
		{
			UIHelper.SetActive(Reward_GameItem.panel, false);
			UIHelper.SetActive(Panel_RewardResources.gameObject, true);
			
			
			CommonRewardDialog.ShowRewardPanel(rewardPanels, achievementType.reward);
		}
		
		Label_MissionInfo.text = achievementType.name;
		Sprite_MissionInfo.SetBuildingSprite(achievementType.sprite);
		
		SFXTable.Play(SFX.CONGRATULATION_2);
	}
	
	public void SendRewardAchievement()
	{
		if(Ref_AchievementQueue.Count > 0)
		{
			string id = Ref_AchievementQueue[0].id;
			Util.ShowLoadingWait(true);
			// Disabling the button during the request keeps a second click from claiming the same
			// entry again.
			UIHelper.EnableButton(SendRewardButton, false);
			
			Util.RPC_Send(new RewardAchievement(id), new RPCHandlers
			              (
					(req, client) => {
						RewardAchievement request = (RewardAchievement)req;
						EnmasseModule.CheckAchievement(request.achvID);
						
						// Errors while applying force or reward are only logged, so the mystery
						// box, Close and hiding the wait indicator still run.
						try
						{
							Helper.Net.update_force(request.response.force);
							Helper.Net.update_reward(request.response.reward, this.gameObject);
						}catch(Exception ex)
						{
							if (DebugHelper.enableLog) Debug.LogWarning(ex);
						}
						
						if(isMysteryBox)
						{
							Helper.View.PopupMysteryBoxDialog(mysteryBoxID, false, MysteryBoxDialog.RepeatMode.None);
						}
						
						Close();
						
						Util.ShowLoadingWait(false);
						
						Util.CheckRewardCanMix(request.response.reward);
					}, ( req, client ) => {
						// On failure the dialog also closes, which removes the head entry from the
						// queue.
						Close();
						Util.ShowLoadingWait(false);
					}
				)
			);
		}

	}

	public void Close()
	{
		try
		{
			// 1. achievement가 존재하면 리스트에서 삭제
			if(Ref_AchievementQueue.Count > 0)
				Ref_AchievementQueue.RemoveAt(0);
			
			// 2. NGUI 활성화/비활성화(삭제하면 문제 일으킴)
			NGUITools.SetActive(this.gameObject, false);
		}catch(Exception ex)
		{
			if (DebugHelper.enableLog) Debug.LogWarning(ex);
		}
	}
	
	/// <summary>
	/// Without a login, the post is made from the login callback; a login result carrying an error
	/// posts nothing.
	/// </summary>
	void OnFacebook()
	{
		if(!FB.IsLoggedIn)
		{
			ExternalAPIModule.FacebookLogin(FBCallback);
		}
		else
		{
			PostOnFacebook();
		}
	}
	
	void PostOnFacebook()
	{
		// The button is disabled before posting so the post isn't sent twice.
		facebookBtn.isEnabled = false;
		
		Dictionary<string, string> dic = new Dictionary<string, string>();
		dic.Add("name", Mode.abs_me.force.nickname);
		
		if(Ref_AchievementQueue.Count > 0)
		{
			JsonAchievementType achievement = Mode.meta.achievementTypes[Ref_AchievementQueue[0].id];
			if(achievement != null)
			{
				dic.Add("achievement", achievement.name);
			}
		}
		
		StartCoroutine(FBHelper.CO_PostOnMyWall("missioncomplete", dic));
	}
	
	void FBCallback(FBResult result)
	{
		if(!string.IsNullOrEmpty(result.Error))
		{
		}
		else
		{
			PostOnFacebook();
		}
	}
}
