/*
 * Reward row shown under an expanded mission, starting with the game-item panel hidden.
 * ShowItemPanel instead hides every generic reward panel, fills the game-item panel and sets the
 * help popup's prefix from the box id.
 */
using UnityEngine;
using UI;

public class _dialog_order_column_reward : MonoBehaviour
{
	public CommonRewardDialog.RewardPanel[] rewardPanels;
	public CommonRewardDialog.RewardPanel Reward_GameItem;
	public WCPopupHelp		Popup_Help;

	bool	mInit = false;

	void Start ()
	{
		Init();
	}

	/// <summary>
	/// mInit lets ShowItemPanel run before Start without Start hiding the item panel again
	/// afterwards.
	/// </summary>
	void Init()
	{
		if (!mInit)
		{
			mInit = true;
			UIHelper.SetActive(Reward_GameItem.panel, false);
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
			// Ids other than the four boxes leave the prefix empty, replacing any earlier one.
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
					else if (item.id == "corps-box")
					{
						helpPrefix = "corps-box";
					}
				}

				this.Popup_Help.langHelpPrefix = helpPrefix;
			}
		}
	}

	void Update ()
	{

	}

}
