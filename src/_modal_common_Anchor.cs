using UnityEngine;
using System.Collections;
using UI;

public class _CommonDialogAnswerOK : ClickHandler<_modal_common_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.Answer(Owner.OkHandler);
		yield return null;
	}
}

public class _CommonDialogAnswerYes : ClickHandler<_modal_common_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.Answer(Owner.YesHandler);
		yield return null;
	}
}

public class _CommonDialogAnswerNo : ClickHandler<_modal_common_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.Answer(Owner.NoHandler);
		yield return null;
	}
}

public class _CommonDialogAnswerLogout : ClickHandler<_modal_common_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.Answer(Owner.LogoutHandler);
		yield return null;
	}
}

/// <summary>
/// Common dialog with a title, comment and notice, and either one OK button (ButtonGroup1) or
/// yes and no (ButtonGroup2). Helper.View.CommonDialog fills it; each button calls its handler
/// with this dialog, and the handler decides whether the dialog goes.
/// </summary>
public class _modal_common_Anchor : MonoBehaviour
{
	public LabelObject mTitle;
	public LabelObject mComment;
	public LabelObject mNotice;

	public GameObject ButtonGroup1;
	public GameObject ButtonGroup2;

	public LabelButtonObjects mButtonOK;
	public LabelButtonObjects mButtonYes;
	public LabelButtonObjects mButtonNo;
	public GameObject mButtonLogout;

	public Helper.View.CommonDialog.Delegate OkHandler = null;
	public Helper.View.CommonDialog.Delegate YesHandler = null;
	public Helper.View.CommonDialog.Delegate NoHandler = null;
	public Helper.View.CommonDialog.Delegate LogoutHandler = null;

	/// <summary>
	/// Labels are synced here, before CommonDialog sets their text on the next frame.
	/// </summary>
	void Awake()
	{
		mTitle.Sync();
		mComment.Sync();
		mNotice.Sync();
		mButtonOK.Sync();
		mButtonYes.Sync();
		mButtonNo.Sync();

		ClickHandler<_modal_common_Anchor>.AttachScript<_CommonDialogAnswerOK>(mButtonOK.Button, this);
		ClickHandler<_modal_common_Anchor>.AttachScript<_CommonDialogAnswerYes>(mButtonYes.Button, this);
		ClickHandler<_modal_common_Anchor>.AttachScript<_CommonDialogAnswerNo>(mButtonNo.Button, this);
		if (mButtonLogout != null)
		{
			ClickHandler<_modal_common_Anchor>.AttachScript<_CommonDialogAnswerLogout>(mButtonLogout, this);
		}
	}

	/// <summary>
	/// Without a handler the button just closes the dialog.
	/// </summary>
	public void Answer(Helper.View.CommonDialog.Delegate _handler)
	{
		if (_handler != null)
		{
			_handler(this);
		}
		else
		{
			NGUITools.Destroy(gameObject);
		}
	}
}
