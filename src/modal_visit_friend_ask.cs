using UnityEngine;

/// <summary>
/// Asks whether to visit a friend's base or to help at once without visiting. The answers go to
/// the given handlers; the caller closes the dialog.
/// </summary>
public class modal_visit_friend_ask : MonoBehaviour
{
	public delegate void ActionHandler();

	public WWWTexture FaceTexture;
	public UILabel labelName;
	public UILabel labelComments;

	private ActionHandler mVisitHandler;
	private ActionHandler mActionHandler;
	private bool answered;

	public void SetContent(string neighborID, ActionHandler visitHandler, ActionHandler actionHandler)
	{
		labelName.text = UIHelper.GetNeighborName(neighborID);
		labelComments.text = LangConf.GetText("text_visit_friend_ask");
		UIHelper.SetFace(neighborID, FaceTexture);

		mVisitHandler = visitHandler;
		mActionHandler = actionHandler;
	}

	public void CloseDialog()
	{
		if (this.gameObject.activeSelf)
		{
			this.gameObject.SetActive(false);
			GameObject.Destroy(this.gameObject);
		}
	}

	// answered allows only one handler call per dialog.
	void OnVisit()
	{
		if (!answered && mVisitHandler != null)
		{
			answered = true;
			mVisitHandler();
		}
	}

	void OnAction()
	{
		if (!answered && mActionHandler != null)
		{
			answered = true;
			mActionHandler();
		}
	}

	void OnClose()
	{
		CloseDialog();
	}
}
