/*
 * Shows queued notifications one at a time in a panel that slides in from the left edge. Add
 * queues an entry and starts the slide-in if the panel is not expanded. SetState allows only
 * Hidden, Showing, Show, Hiding, then Hidden again. OnNext, from the timer or the button, removes
 * the front entry and slides it out. After hiding, the next entry slides in if any remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UI;

public class _notification_panel : ScriptBase
{
	public class Notify
	{
		public string title;
		public string desc;
		public bool showButton;
	
		public Notify( string _title, string _desc, bool _showButton ){
			title = _title;
			desc = _desc;
			showButton = _showButton;
		}
	};

	public GameObject Button_Next ;

	public UILabel Label_DescCount ;
	public GameObject Panel_Desc ;
	public UILabel Label_Title ;
	public UILabel Label_Desc ;
	Vector3 orgDescPos ;

	public int cellWidth = 55;

	List<Notify> notifies = new List<Notify>();

	enum State
	{
		Hidden,
		Show,
		Hiding,
		Showing,
	}

	State state = State.Hidden;

	float curHideDelay = 0;
	public float hideDelay = 3; //なにも操作をしなかったら、何秒で隠すかな？

	bool expand = false;

	bool mInit = false;

	Vector3 orgPanelPos;
	Vector3 hidePanelPos;

	// Use this for initialization
	void Start () {
		Init();
	}
	
	void Init()
	{
		if( mInit == false )
		{
			mInit = true;

			orgPanelPos = Panel_Desc.transform.localPosition;

			hidePanelPos = orgPanelPos;
			// The hidden position is one screen width left of where the panel was placed.
			hidePanelPos.x -= Screen.width;

			orgDescPos = Label_Desc.transform.localPosition;

			UIHelper.SetActive( Panel_Desc, false );
			Panel_Desc.transform.localPosition = hidePanelPos;
		}
	}

	// Update is called once per frame
	void Update () {
		// Counts down only for notifications without a button; reaching zero moves to the next
		// one.
		if( curHideDelay > 0 ){
			curHideDelay -= Time.deltaTime;
			if( curHideDelay <= 0 ){
				OnNext();
			}
		}
	}

	public void SetExpand( bool _expand){
		if( expand == _expand )
			return;

		expand = _expand;

		if( expand ){
			UIHelper.SetActive( Panel_Desc, true );
		}
		else{
			UIHelper.SetActive( Panel_Desc, false );
			// Resets the timer so a collapsed panel does not advance the queue.
			curHideDelay = 0;
		}
	}

	void ShowNotify(Notify _notify)
	{
		Label_Title.text = _notify.title ;
		Label_Desc.text = _notify.desc ;

		UIHelper.SetActive( Button_Next, _notify.showButton );

		//一応ボタンの表示状態で、表示位置を調整します
		if( _notify.showButton )
		{
			Label_Desc.transform.localPosition = orgDescPos;
		}
		else
		{
			Vector3 pos = orgDescPos;
			Label_Desc.transform.localPosition = pos;
		}

		// Entries with a button stay until OnExecute; others close after hideDelay seconds.
		curHideDelay = _notify.showButton == false ? hideDelay : 0;

		UpdateCount();
	}

	void UpdateCount()
	{
		// Shows the number of queued entries, including the one on screen.
		string countText = notifies.Count.ToString();

		Label_DescCount.text = countText;
	}

	void OnExecute()
	{
		if( DebugHelper.enableLog )
			Debug.Log("OnExecute");
		OnNext();
	}

	void OnNext()
	{
		// Only acts in Show, so input during a slide is ignored and no entry is dropped twice.
		if( state == State.Show ){
			if( notifies.Count > 0 ){
				notifies.RemoveAt(0);
			}
			SetState( State.Hiding );
		}
	}

	public void Add( string title, string desc, bool showButton )
	{
		// Init is called here so positions are captured even if Add runs before Start.
		Init();

		notifies.Add( new Notify(title, desc, showButton) );

		//拡張されていない場合は、拡張状態をかいふくさせます
		if( ! expand ){
			SetState( State.Showing );
		}

		UpdateCount();
	}

	void SetState( State newState ){
		if( state == newState )
			return;

		// Any transition other than the next step in the cycle is silently ignored.
		switch( state ){
		case State.Hidden:
			if( newState != State.Showing )
				return ;
			break;
		case State.Showing:
			if( newState != State.Show )
				return;
			break;
		case State.Show:
			if( newState != State.Hiding )
				return;
			break;
		case State.Hiding:
			if( newState != State.Hidden )
				return;
			break;
		}

		state = newState;

		switch( newState ){
		case State.Showing:
			SetExpand( true );
			Panel_Desc.transform.localPosition = hidePanelPos;
			// The panel is reset off screen and filled with the front entry before the slide-in
			// starts.
			ShowNotify( notifies[0] );
			StartCoroutine( CO_Showing() );
			break;
		case State.Show:
			break;
		case State.Hiding:
			StartCoroutine( CO_Hiding() );
			break;
		case State.Hidden:
			SetExpand( false );
			break;
		}
	}

	IEnumerator CO_Hiding(){
		TweenPosition tp = TweenPosition.Begin( Panel_Desc.gameObject, 0.2f, hidePanelPos );
		tp.method = UITweener.Method.EaseInOut;

		// Waits 0.1 s longer than the 0.2 s tween so the slide finishes before the state changes.
		yield return new WaitForSeconds(0.3f);

		OnHidingDone();
	}

	IEnumerator CO_Showing(){
		TweenPosition tp = TweenPosition.Begin( Panel_Desc.gameObject, 0.2f, orgPanelPos );
		tp.method = UITweener.Method.EaseInOut;

		yield return new WaitForSeconds(0.3f);

		OnShowingDone();
	}

	void OnShowingDone(){
		SetState( State.Show );
	}

	void OnHidingDone(){
		SetState( State.Hidden );

		// If entries remain after hiding, the cycle starts again with the next one.
		if( notifies.Count > 0 ){
			SetState( State.Showing );
		}
	}
}
