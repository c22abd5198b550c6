/*
 * Shows a one-button confirm dialog whose OK button and background close component stay disabled
 * while blockTime counts down in Update. AnswerOK is ignored during that window. After it,
 * AnswerOK destroys the dialog and calls YesHandler once, guarded by confirmed.
 */
using UnityEngine;
using System.Collections;
using UI;

public class _modal_common_simple_confirm : GameObjectTooltipBase
{
	public GameObject okButton;
	
	public UILabel labelComments;
	public UILabel labelOK;
	
	public GameObject BlackBG;
	
	public float blockTime;
	
	public Helper.View.SimpleConfirmDialog.Delegate YesHandler = null;
	
	private bool mHide = false;
	private bool confirmed = false;
	
	void Start ( )
	{
		_CommonSimplePopupConfirm confirm = okButton.AddComponent<_CommonSimplePopupConfirm>();
		confirm.SetOwner(this);
		
		if ( blockTime > 0 )
		{
			EnableOKButton(false);
		}
		
	}
	
	void Update ( )
	{
		if ( blockTime > 0 )
		{
			blockTime -= Time.deltaTime;
			// For example, a blockTime of 2 re-enables the buttons on the first frame at least 2
			// seconds after the countdown starts.
			if ( blockTime <= 0 )
			{
				EnableOKButton(true);
			}
		}
		
	}
	
	void EnableOKButton ( bool enable )
	{
		
		UIHelper.EnableButton(okButton, enable);
		UIButtonClose closeButton = BlackBG.GetComponent<UIButtonClose>();
		if ( closeButton != null )	closeButton.enabled = enable;
		
	}
	
	void OnDisable ( )
	{

		// An unplanned disable answers OK, but during the block window AnswerOK returns early and
		// no handler fires.
		if ( !mHide )
		{
			AnswerOK();
		}
	}
	
	public void HideBlackBG()
	{
		UIHelper.SetActive(BlackBG ,false);
	}
	
	public void Hide ( )
	{
		mHide = true;
		GameObject.Destroy( gameObject );
	}
	
	public void AnswerOK ( )
	{

		if ( blockTime > 0 ) return;
		
		Hide();
		OnAnswerOK();
	}
	

	
	protected virtual void OnAnswerOK ( ) 
	{
		if ( !confirmed && YesHandler != null )
		{
			confirmed = true;
			YesHandler();
		}
	}
	

}
public class _CommonSimplePopupConfirm : ClickHandler< _modal_common_simple_confirm>
{
	override protected IEnumerator OnClickTarget()
	{
		Owner.AnswerOK();
		yield return null;
	}
}
