using UnityEngine;
using System.Collections;

public class _ExchangePurchaseOK : UI.ClickHandler<_tooltip_exchange_purchase>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.AnswerOK();
		yield return null;
	}
}

public class _ExchangePurchaseCancel : UI.ClickHandler<_tooltip_exchange_purchase>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.AnswerCancel();
		yield return null;
	}
}

/// <summary>
/// Asks whether to pay the missing resources with cash; ExchangePurchase fills the text, the
/// shortfall columns and what each answer does.
/// </summary>
public class _tooltip_exchange_purchase : UI.ModalPopupAsk
{
	public UILabel askLabel;
	public UILabel okLabel;

	public GameObject okButton;
	public GameObject cancelButton;

	public UIExpandPanel expandPanel;

	Delegate.VoidDelegate okDelegate_;
	Delegate.VoidDelegate cancelDelegate_;

	void Start()
	{
		UI.ClickHandler<_tooltip_exchange_purchase>.AttachScript<_ExchangePurchaseOK>(okButton, this);
		UI.ClickHandler<_tooltip_exchange_purchase>.AttachScript<_ExchangePurchaseCancel>(cancelButton, this);
	}

	protected override void OnUpdate() {}

	/// <summary>
	/// Each show replaces the answers of the one before.
	/// </summary>
	public void ResetDelegate(Delegate.VoidDelegate ok_d, Delegate.VoidDelegate cancel_d)
	{
		okDelegate_ = ok_d;
		cancelDelegate_ = cancel_d;
	}

	public void InitButtonPos()
	{
		UIButtonOffsetEx okButtonOffset = okButton.GetComponent<UIButtonOffsetEx>();
		if (okButtonOffset != null)
		{
			okButtonOffset.Init();
		}

		UIButtonOffsetEx cancelButtonOffset = cancelButton.GetComponent<UIButtonOffsetEx>();
		if (cancelButtonOffset != null)
		{
			cancelButtonOffset.Init();
		}
	}

	/// <summary>
	/// The popup is hidden first, and an answer is used once.
	/// </summary>
	public void AnswerOK()
	{
		HideTooltip();
		Delegate.VoidDelegate d = okDelegate_;
		ResetDelegate(null, null);
		if (d != null)
		{
			d();
		}
	}

	public void AnswerCancel()
	{
		HideTooltip();
		Delegate.VoidDelegate d = cancelDelegate_;
		ResetDelegate(null, null);
		if (d != null)
		{
			d();
		}
	}

	/// <summary>
	/// Closing the popup any other way counts as cancel.
	/// </summary>
	protected override void CloseDialog()
	{
		AnswerCancel();
	}
}
