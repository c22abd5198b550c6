/*
 * Runs a yes/no modal. Init attaches the OK and Cancel click components, and each answer path
 * destroys the dialog and then invokes YesHandler or NoHandler. The mHide flag marks a deliberate
 * close, so the OnDisable raised by destruction is not read as a cancel. The answered flag keeps a
 * second callback from firing.
 */
using UnityEngine;
using UI;

public class _modal_common_simple_ask : GameObjectTooltipBase
{
	public GameObject okButton;
	public GameObject cancelButton;
	public GameObject iconButton;
	public UISprite spriteIcon;
	public GameObject BlackBG;
	public UILabel labelComments;
	public UILabel labelOK;
	public UILabel labelCancel;

	public Helper.View.SimpleAskDialog.Delegate YesHandler = null;
	public Helper.View.SimpleAskDialog.Delegate NoHandler = null;

	public GameObject closeButton;
	
	private bool mCloseable = false;
	private bool mHide = false;

	private bool mInit = false;
	private bool answered = false;

	private Vector3 orgIconScale;

	void Start ( )
	{
		Init();
	}

	/// <summary>
	/// Guarded by mInit, so it runs once whether Start or SetIcon comes first; orgIconScale is
	/// captured here, before SetIcon resizes the sprite.
	/// </summary>
	void Init( ) 
	{
		if (!mInit)
		{
			mInit = true;

			_CommonSimplePopupAnswerOK answerOK = okButton.AddComponent<_CommonSimplePopupAnswerOK>();
			answerOK.SetOwner(this);

			_CommonSimplePopupAnswerCancel answerCancel = cancelButton.AddComponent<_CommonSimplePopupAnswerCancel>();
			answerCancel.SetOwner(this);

			orgIconScale = spriteIcon.transform.localScale;

			ObjectTag.Tagging(gameObject, ObjectType.Dialog, gameObject.name);


			if(closeButton != null)
			{
				UIHelper.SetActive(closeButton, mCloseable);
			}
		}
	}

	void Update ( )
	{
	}

	public void SetIcon(string iconName ,string langHelpPrefix)
	{
		Init();

		// With no icon, both icon objects are hidden and the comment label drops 30 units into the
		// freed space.
		if(string.IsNullOrEmpty(iconName))
		{
			UIHelper.SetActive(iconButton.gameObject ,false);
			UIHelper.SetActive(spriteIcon.gameObject ,false);

			Vector3 labelPos = labelComments.transform.localPosition;
			labelPos.y -= 30.0f;
			labelComments.transform.localPosition = labelPos;
		}
		else
		{
			spriteIcon.spriteName = iconName;
			Util.ResizeFixedSizeSprite(spriteIcon, orgIconScale);

			// A help popup is attached only when a prefix is given, reusing any WCPopupHelp
			// already on the button.
			if(!string.IsNullOrEmpty(langHelpPrefix))
			{
				WCPopupHelp iconHelp = iconButton.GetComponent<WCPopupHelp>();
				
				if(iconHelp == null)
				{
					iconHelp = iconButton.AddComponent<WCPopupHelp>();
				}

				iconHelp.langHelpPrefix = langHelpPrefix;
				iconHelp.Sprite_Icon = spriteIcon;
			}
		}
	}

	public void HideBlackBG()
	{
		UIHelper.SetActive(BlackBG ,false);
	}

	void OnDisable ( )
	{
		// A disable not caused by Hide, such as a parent being deactivated, counts as a cancel.
		if ( !mHide )
		{
			AnswerCancel();
		}
	}

	void CloseDialog ( )
	{
		Hide();
	}

	public void Hide ( )
	{
		mHide = true;
		GameObject.Destroy( gameObject );
	}

	public void AnswerOK ( )
	{
		if ( !mHide )
		{
			// Unity defers Destroy to the end of the frame, so the handler below still runs.
			Hide();
			OnAnswerOK();
		}
	}
	
	public void AnswerCancel ( )
	{
		if ( !mHide )
		{
			Hide();
			OnAnswerCancel();
		}
	}

	protected virtual void OnAnswerOK ( ) 
	{
		if ( !answered && YesHandler != null )
		{
			answered = true;
			YesHandler();
		}
	}

	protected virtual void OnAnswerCancel ( )
	{
		if ( !answered && NoHandler != null )
		{
			answered = true;
			NoHandler();
		}
	}

	void OnCloseBtn()
	{
		// Only Hide is called here, so neither YesHandler nor NoHandler fires.
		if (mCloseable)
		{
			Hide();
		}
	}

	void OnClickBG()
	{
		if (mCloseable)
		{
			Hide();
		}
	}

	public void SetCloseable(bool bCloseable)
	{
		mCloseable = bCloseable;

		if(closeButton != null)
		{
			UIHelper.SetActive(closeButton, mCloseable);
		}
	}
}
