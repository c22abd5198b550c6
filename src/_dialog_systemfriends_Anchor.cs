/*
 * Runs the system-friends dialog. In Start, small ClickHandler subclasses are attached to the
 * close button, the five tabs and the invite button, and each calls back into the owning dialog
 * when clicked. The Facebook, Twitter, Kakaotalk and Pmang tabs only hide the direct-entry panel,
 * empty the grid and show a text_will_support message. The direct tab shows a panel where a friend
 * code can be typed, and inviting sends an AddNeighbor RPC with that code, writing Success or Fail
 * into the input field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UI;

public class _CloseSystemFriendsDialog : ClickHandler<_dialog_systemfriends_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		// Destroys the dialog before its yield, while the other handlers wait one frame before
		// calling the owner.
		Destroy(Owner.gameObject);
		yield return null;
	}
}
public class _LoadFacebookFriends : ClickHandler<_dialog_systemfriends_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		yield return null;
		Owner.LoadFacebookFriends();
	}
}

public class _LoadTwitterFriends : ClickHandler<_dialog_systemfriends_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		yield return null;
		Owner.LoadTwitterFriends();
	}
}

public class _LoadKakaotalkFriends : ClickHandler<_dialog_systemfriends_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		yield return null;
		Owner.LoadKakaotalkFriends();
	}
}

public class _LoadPmangFriends : ClickHandler<_dialog_systemfriends_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		yield return null;
		Owner.LoadPmangFriends();
	}
}

public class _LoadDirectFriends : ClickHandler<_dialog_systemfriends_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		yield return null;
		Owner.LoadDirectFriends();
	}
}

public class _InviteFriends : ClickHandler<_dialog_systemfriends_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		yield return null;
		Owner.InviteFriends();
	}
}

public class _dialog_systemfriends_Anchor : ScriptBase
{
	public GameObject FacebookTab;
	public GameObject TwitterTab;
	public GameObject KakaotalkTab;
	public GameObject PmangTab;
	public GameObject DirectTab;

	public GameObject InviteButton;
	public GameObject CloseButton;

	
	public GridObject Grid = null;
	public GameObject ColumnPrefab = null;
	
	public PanelObject DirectGroup = null;
	public InputObject FriendID;
	public LabelObject MyID = null;

	public GameObject dragPanelObject = null;
	public GameObject pivotLeftTop = null;
	public GameObject pivotRightBottom = null;
	public GameObject stretchedView = null;

	bool applyStretch = true;

	Dictionary<string, GameObject> achvColumns = new Dictionary<string, GameObject>();
	
	void Start()
	{
		// The wrappers are synced before the handlers are attached and before MyID and DirectGroup
		// are used below.
		Grid.Sync();
		DirectGroup.Sync();
		FriendID.Sync();
		MyID.Sync();

		_CloseSystemFriendsDialog.AttachScript<_CloseSystemFriendsDialog>(CloseButton, this);
		_LoadFacebookFriends.AttachScript<_LoadFacebookFriends>(FacebookTab, this);
		_LoadTwitterFriends.AttachScript<_LoadTwitterFriends>(TwitterTab, this);
		_LoadKakaotalkFriends.AttachScript<_LoadKakaotalkFriends>(KakaotalkTab, this);
		_LoadPmangFriends.AttachScript<_LoadPmangFriends>(PmangTab, this);
		_LoadDirectFriends.AttachScript<_LoadDirectFriends>(DirectTab, this);
		_InviteFriends.AttachScript<_InviteFriends>(InviteButton, this);

		ObjectTag.Tagging(gameObject, ObjectType.Dialog, "systemFriends");
		// Concatenation with an empty string turns the account code into text.
		MyID.label_.text = string.Empty + Mode.abs_me.account.code;
		
		DirectGroup.SetActive(false);

		// The reposition runs a frame later, after LoadDirectFriends below has already cleared the
		// columns and shown the direct panel.
		StartCoroutine(CO_RefreshFriends());
		
		LoadDirectFriends();
	}

	private IEnumerator CO_RefreshFriends()
	{
		yield return null;
		RefreshFriends();
	}

	void LateUpdate()
	{
		if (applyStretch)
		{
			StartCoroutine(ApplyStretch());
			applyStretch = false;
		}
	}

	IEnumerator ApplyStretch()
	{
		yield return null;
		UIHelper.StretchGrid(dragPanelObject, Grid.grid_.gameObject, stretchedView, pivotLeftTop, pivotRightBottom);
	}

	public void RefreshFriends()
	{
		// Only repositions the grid; no columns are created here, so after ClearColumn the grid
		// stays empty.
		Grid.grid_.repositionNow = true;
		Grid.grid_.Reposition();
	}
	
	void ClearColumn()
	{
		for (int n = 0; n < Grid.gridObject.transform.childCount; n++)
		{
			Transform trans = Grid.gridObject.transform.GetChild(n);
			Destroy(trans.gameObject);
		}
		
		
		achvColumns.Clear();
	}

	public void LoadFacebookFriends()
	{
		DirectGroup.SetActive(false);
		ClearColumn();
		StartCoroutine(CO_RefreshFriends());

		// Only this tab re-arms the stretch, so LateUpdate stretches the grid again; the other
		// tabs leave the earlier stretch in place.
		applyStretch = true;

		Util.ShowMessageBox(LangConf.GetText("text_will_support"));
	}
	
	public void LoadTwitterFriends()
	{
		DirectGroup.SetActive(false);
		ClearColumn();
		StartCoroutine(CO_RefreshFriends());

		Util.ShowMessageBox(LangConf.GetText("text_will_support"));
	}
	
	public void LoadKakaotalkFriends()
	{
		DirectGroup.SetActive(false);
		ClearColumn();
		StartCoroutine(CO_RefreshFriends());

		Util.ShowMessageBox(LangConf.GetText("text_will_support"));
	}
	
	public void LoadPmangFriends()
	{
		DirectGroup.SetActive(false);
		ClearColumn();
		StartCoroutine(CO_RefreshFriends());

		Util.ShowMessageBox(LangConf.GetText("text_will_support"));
	}
	
	public void LoadDirectFriends()
	{
		ClearColumn();
		DirectGroup.SetActive(true);
	}

	public void InviteFriends()
	{
		// Invite does nothing unless the direct panel is showing, which happens after the direct
		// tab was chosen.
		if (DirectGroup.panelObject.active == true)
		{
			string friendCode = FriendID.GetValue();
			
			// The loading indicator is turned off again in both the success handler and the error
			// handler.
			Util.ShowLoadingWait(true);
			
			AddNeighbor addRequest = new AddNeighbor(friendCode);
			Util.RPC_Send(addRequest, new RPCHandlers(
				new Delegate.MyOKHandler(delegate(object req, RPCClient client)
				{
				AddNeighbor r = (AddNeighbor)req;
				if (DebugHelper.enableLog == true) Debug.Log("Add Neighbor : Success : " + r.code);
				// The result is reported by overwriting the typed code in the input field.
				FriendID.input_.text = "Success";
				Util.ShowLoadingWait(false);
			}),
				new Delegate.MyErrorHandler(delegate(object req, RPCClient client)
				                            {
				AddNeighbor r = (AddNeighbor)req;
				if (DebugHelper.enableLog == true) Debug.Log("Add Neighbor : Fail : " + r.code);
				FriendID.input_.text = "Fail";
				Util.ShowLoadingWait(false);
			})));
		}
	}
}
