/*
 * One condition row of an expanded event: the target count, a claim button, a check tinted by
 * received state, and the reward panels. The dialog sets ge and gc right after the row is created,
 * and Init draws the row once, from Start or from ShowItemPanel. OnClickRecv asks the server for
 * the condition's reward, applies the returned force and reward, redraws the row and opens a
 * mystery-box dialog for each mystery-box item received.
 */
using UnityEngine;
using UI;

public class _dialog_order_event_column_sub : MonoBehaviour
{
	public JsonGameEvent			ge;
	public JsonGameEventCondition	gc;

	public UILabel			ConditionDescription;
	public UISprite			ConditionCheck;
	public MixedSprite			ConditionIcon;

	public BoxCollider		ButtonCollider;
	public UISprite			ButtonBG;
	public UILocalize			Local_Button;

	public CommonRewardDialog.RewardPanel[] rewardPanels;
	public CommonRewardDialog.RewardPanel Reward_GameItem;
	public WCPopupHelp Popup_Help;

	bool mInit = false;

	// Use this for initialization
	void Start()
	{
		Init();
	}

	void Init()
	{
		// mInit is set before RefreshConditionInfo, so that method's call back into ShowItemPanel
		// does not draw the row again.
		if (mInit == false)
		{
			mInit = true;
			ConditionIcon.Sync();
			UIHelper.SetActive(Reward_GameItem.panel, false);

			RefreshConditionInfo();
		}
	}

	public void RefreshConditionInfo()
	{
		JsonGameEventType	jget = Mode.meta.gameEventTypes[ge.category];
		string description = string.Empty;
		// The description shows only the target count.
		description = gc.count.ToString();

		bool	is_received = gc.received;
		// For example, current 3 against a count of 5 leaves the button off; at 5 and unreceived
		// it is on.
		bool	achieved = (ge.current >= gc.count) && !is_received;
		EnableButton(achieved, is_received);

		if (is_received)
		{
			Local_Button.key = "text_event_reward_received";
		}
		else
		{
			Local_Button.key = "text_event_reward_accept";
		}

		Local_Button.Localize();

		// The check is always visible: white once received, faint red before.
		NGUITools.SetActive(ConditionCheck.gameObject, true);
		if (is_received)
		{
			ConditionCheck.color = Color.white;
		}
		else
		{
			ConditionCheck.color = new Color(1.0f, 0.5f, 0.5f, 0.25f);
		}

		ConditionDescription.text = description;
		ConditionIcon.SetActive(false);

		// If the first reward item is a game item, the item panel is used; otherwise the generic
		// panels show the whole reward.
		if (gc.reward != null)
		{
			if (gc.reward.items != null && gc.reward.items.Length > 0 && gc.reward.items[0].kind == "GameItemType")
			{
				ShowItemPanel(gc.reward.items[0]);
			}
			else
			{
				CommonRewardDialog.ShowRewardPanel(this.rewardPanels, gc.reward);
			}
		}
	}

	void EnableButton(bool enable, bool is_received)
	{
		// The collider state decides whether the button can be clicked; a claimable button also
		// twinkles.
		ButtonCollider.enabled = enable;
		ButtonBG.color = is_received == false ? Color.white : Color.gray;
		ButtonBG.spriteName = (!enable) ? "btn_sub_Disable" : "btn_barrackinfo_social_Normal";

		if (enable && !is_received)
		{
			Util.AddTwinklePanel(ButtonCollider.gameObject);
		}
	}

	public void ShowItemPanel(JsonGenericItem item)
	{
		Init();

		if (item.kind == "GameItemType")
		{
			foreach (CommonRewardDialog.RewardPanel panel in this.rewardPanels)
			{
				UIHelper.SetActive(panel.panel, false);
			}

			CommonRewardDialog.ShowItemPanel(this.Reward_GameItem, item);

			// Update help
			string helpPrefix = string.Empty;
			// Exact box ids are tried first, then substrings in order, and the first match wins:
			// "cash-100" gives "cash", and no match leaves the prefix empty.
			if (this.Popup_Help != null)
			{
				if (item.kind == "GameItemType")
				{
					// mystery-box, steel-box, deco-box
					if (item.id == "mystery-box")
					{
						helpPrefix = "mystery-box";
					}
					else if (item.id == "steel-box")
					{
						helpPrefix = "steel-box";
					}
					else if (item.id == "deco-box")
					{
						helpPrefix = "deco-box";
					}
					else if (item.id.Contains("cash-"))
					{
						helpPrefix = "cash";
					}
					else if (item.id.Contains("supply-"))
					{
						helpPrefix = "supply";
					}
					else if (item.id.Contains("coin-"))
					{
						helpPrefix = "gold";
					}
					else if (item.id.Contains("energy-"))
					{
						helpPrefix = "energy";
					}
					else if (item.id.Contains("fuel-"))
					{
						helpPrefix = "fuel";
					}
				}

				this.Popup_Help.langHelpPrefix = helpPrefix;
			}
		}
	}

	void OnClickRecv()
	{
		// Hidden again in both the success handler and the error handler.
		Util.ShowLoadingWait(true);

		// Identifies the event and the condition to claim.
		RewardGameEvent req = new RewardGameEvent(ge.id, gc.id);

		Util.RPC_Send(req, new RPCHandlers(new Delegate.MyOKHandler(delegate(object req1, RPCClient client)
		{
			RewardGameEvent request = (RewardGameEvent)req1;

			Util.ShowLoadingWait(false);
			try
			{
				Helper.Net.update_force(request.response.force);
				Helper.Net.update_reward(request.response.reward, this.gameObject);
				Util.AddNotification(LangConf.GetText("text_notification"), LangConf.GetText("text_notification_game_event_reward"));

				// print changed value
				this.RefreshConditionInfo();

				// Each received game item in the mystery-box category opens its own box dialog.
				if (request.response.reward != null && request.response.reward.items != null)
				{
					foreach (JsonGenericItem genericItem in request.response.reward.items)
					{	
						JsonGameItemType jgit;
						if (genericItem.kind == "GameItemType" && Mode.meta.gameItemTypes.TryGetValue(genericItem.id, out jgit))
						{
							if (jgit.category == "mystery-box")
							{
								Helper.View.PopupMysteryBoxDialog(jgit.id, false, MysteryBoxDialog.RepeatMode.None);
							}
						}
					}
				}
			}
			catch (System.Exception e)
			{
				// Failures are only logged; the loading wait is already hidden.
				if (DebugHelper.enableLog) Debug.LogWarning(e);
			}
		})
		,new Delegate.MyErrorHandler(delegate(object req1, RPCClient client)
		{
			// An error only hides the loading wait.
			Util.ShowLoadingWait(false);
		 })	
		));
	}
}
