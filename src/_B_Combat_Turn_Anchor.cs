/*
 * Displays the turn count, alone or as turn/limit, and stretches its frame and black background
 * sprites to fit the text. Start hides the object and captures the original scales through Init;
 * ResetTurn runs Init if needed, shows the object and passes the string to SetTurnString. Each
 * resize starts from the captured scales, so widths never add up across calls.
 */
using UI;
using UnityEngine;
using UT;

public class _B_Combat_Turn_Anchor : MonoBehaviour
{
	public CombatIssue mCombatIssue;

	public UILabel mTurnLabel;
	public UISlicedSprite TurnFrame;
	public UISlicedSprite TurnBlackBG;
	public GameObject Panel_TurnCounter;
	public GameObject Pos_TurnCounterInBattle;
	Vector3 orgFrameScale;
	Vector3 orgBGScale;
	public int defaultLen = 3;
	public float charWidth = 11;
	/// <summary>
	/// Keeps Init from recapturing scales that SetTurnString has already widened.
	/// </summary>
	bool mInit;

	void Start()
	{
		UIHelper.HideFromStart(gameObject);
		Init();
		UIHelper.ShowByLayer(gameObject, false);
	}

	void Init()
	{
		if (!mInit)
		{
			mTurnLabel.text = string.Empty;
			orgFrameScale = TurnFrame.transform.localScale;
			orgBGScale = TurnBlackBG.transform.localScale;

			mInit = true;
		}
	}
	
	void Update()
	{
	}

	public void ShowInBattle()
	{
		Panel_TurnCounter.transform.localPosition = Pos_TurnCounterInBattle.transform.localPosition;
	}

	public void ResetTurn(int _turn)
	{
		Init();
		UIHelper.ShowByLayer(gameObject, true);
		SetTurnString(_turn.ToString());
	}
	public void ResetTurn(int _turn, int _limitTurn)
	{
		Init();
		UIHelper.ShowByLayer(gameObject, true);
		SetTurnString(_turn.ToString() + "/" + _limitTurn.ToString());
	}

	void SetTurnString(string strTurn)
	{
		if (Version.isOneWorld())
		{
			mTurnLabel.text = strTurn;
			Vector3 addScale = this.TurnBlackBG.transform.localScale;
			// In this branch the background width is the label's rendered width plus 10, and the
			// frame widens by however much that exceeds the original background width.
			addScale.x = (mTurnLabel.relativeSize.x * mTurnLabel.transform.localScale.x) + 10;
			if (addScale.x > orgBGScale.x)
			{
				TurnBlackBG.transform.localScale = addScale;
				Vector3 frameScale = orgFrameScale;
				frameScale.x += (addScale.x - orgBGScale.x);
				TurnFrame.transform.localScale = frameScale;
			}
			else
			{
				TurnBlackBG.transform.localScale = orgBGScale;
				TurnFrame.transform.localScale = orgFrameScale;
			}
		}
		else
		{
			if (strTurn.Length > defaultLen)
			{
				// Example: with defaultLen 3 and charWidth 11, the text "12/30" has 2 extra
				// characters, so frame and background each widen by 22 and the frame turns orange.
				int count = strTurn.Length - defaultLen;
				float posX = count * charWidth;

				Vector3 addScale = orgFrameScale;
				Vector3 addBgScale = orgBGScale;
				addScale.x += posX;
				addBgScale.x += posX;

				TurnFrame.transform.localScale = addScale;
				TurnBlackBG.transform.localScale = addBgScale;

				TurnFrame.color = new Color(255/255f, 155/255f, 0/255f, 255/255f);
			}
			else
			{
				TurnFrame.transform.localScale = orgFrameScale;
				TurnBlackBG.transform.localScale = orgBGScale;
				TurnFrame.color = Color.white;
			}
			mTurnLabel.text = strTurn;
		}
	}
}
