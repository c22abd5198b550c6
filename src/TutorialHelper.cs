/*
 * Runs a scripted tutorial as a queue of dash-separated event strings, served by one lazily found
 * or created instance. Init loads the events from meta general data. Update then takes the next
 * event off the queue whenever no event is running and starts a coroutine chosen by the event's
 * first word. Each coroutine holds EventInProcessing true while it runs. The click, tactic,
 * command and auto steps record the player action they expect and poll until VerifyTarget sees a
 * matching action and clears the expectation. Init must run before the first Update, or the object
 * destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialHelper : MonoBehaviour
{
	static TutorialHelper				mInstance = null;
	/// <summary>
	/// Returns the cached instance, or else the first one found in the scene, or else one added to
	/// a new GameObject named "_TutorialHelper".
	/// </summary>
	static public TutorialHelper instance
	{
		get
		{
			if(mInstance==null)
			{
				mInstance = FindObjectOfType(typeof(TutorialHelper)) as TutorialHelper;
				if(mInstance==null)
				{
					GameObject go = new GameObject("_TutorialHelper");
					mInstance = go.AddComponent<TutorialHelper>();
				}
			}
			return mInstance;
		}
	}
	
	private Dictionary<string, string> StateDefine;
	/// <summary>
	/// FIFO of event strings such as "click-ally-1,2", filled by Init and Push and consumed from
	/// the front by Update.
	/// </summary>
	private List<string> EventQ;
	/// <summary>
	/// Gate for Update, which takes a new event only while this is false; each Process_ coroutine
	/// sets it true on entry and false on exit.
	/// </summary>
	private bool EventInProcessing;

	private FirstBattleTutorial.FakeBombardTacticActiveAction action = null;
	
	private bool completed = false;
	private bool skipVerify = false;

	/// <summary>
	/// Expected player action: wait_action_ stays true until VerifyTarget matches actionType_ and
	/// one of the two objectTag_ slots.
	/// </summary>
	private bool wait_action_ = false;
	private string actionType_ = null;
	private string[] objectTag_ = new string[2];
		
	private	List<GameObject> twinkles = new List<GameObject>();
	/// <summary>
	/// Set to "auto" by Process_AutoUnit and reset to "undefined" by a successful VerifyTarget.
	/// </summary>
	private	string autoRun = "undefined";
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The queue is paused while a fade_title_panel exists under the UI camera's main object.
		fade_title_panel sp = WarcloudApp.UICam.mainObject.GetComponentInChildren<fade_title_panel>();
		
		if(null != sp)
		{
			return;
		}
		
		// A null queue means Init was never called, so the GameObject is destroyed.
		if(null == EventQ)
		{
			Destroy(gameObject);
			return;
		}
		
		if(0 < EventQ.Count && false == EventInProcessing)
		{
			string ev = EventQ[0];
			EventQ.RemoveAt(0);
			// Splitting "click-tactic-a-b" gives four parts, and the next step rejoins the last
			// two into "a-b", so a tactic id may hold one dash.
			string[] eventss = ev.Split('-');
			
			if(3 < eventss.Length && "tactic" == eventss[1])
			{
				eventss[2] += ("-"+eventss[3]);
			}
			
			if(2 == eventss.Length) Debug.LogWarning(">>>>>0------------------- "+eventss[0]+" : "+eventss[1]);
			if(3 == eventss.Length) Debug.LogWarning(">>>>>0------------------- "+eventss[0]+" : "+eventss[1]+":"+eventss[2]);
			if(4 == eventss.Length) Debug.LogWarning(">>>>>0------------------- "+eventss[0]+" : "+eventss[1]+":"+eventss[2]+":"+eventss[3]);

			// An unknown kind only shows a message box; EventInProcessing is untouched, so the
			// next event runs on a later frame.
			switch(eventss[0])
			{
				case "guide" :
					Util.StartCoroutine(Process_Guide(eventss[1]));
					break;

				case "select" :
					switch(eventss[1])
					{
						case "ally" :
							Util.StartCoroutine(Process_SelectUnit(eventss[1], eventss[2]));
							break;
							
						case "enemy" :
							Util.StartCoroutine(Process_SelectUnit(eventss[1], eventss[2]));
							break;

						default :
							Util.ShowMessageBox("Undefined : "+eventss[1]);
							break;
					}
					break;
					
				case "auto" :
					Util.StartCoroutine(Process_AutoUnit(eventss[1], eventss[2]));
					break;

				case "click" :
					string article = string.Empty;
					
					// An optional fourth part is the second target; "click-ally-1,2-3,4" gives
					// pos1 "1,2" and article "3,4".
					if(3 < eventss.Length)
					{
						article = eventss[3];
					}
					
					switch(eventss[1])
					{
						case "ally" :
							Util.StartCoroutine(Process_ClickUnit(eventss[1], eventss[2], article));
							break;

						case "enemy" :
							Util.StartCoroutine(Process_ClickUnit(eventss[1], eventss[2], article));
							break;

						case "tactic" :
							Util.StartCoroutine(Process_ClickTactic(eventss[2]));
							break;
							
						case "command" :
							Util.StartCoroutine(Process_ClickCommand(eventss[2]));
							break;

						default :
							Util.ShowMessageBox("Undefined : "+eventss[1]);
							break;
					}
					break;

				case "wait" :
					Util.StartCoroutine(Process_Wait(eventss[1]));
					break;

				case "complete" :
					Util.StartCoroutine(Process_Complete(eventss[1]));
					break;
					
				default :
					Util.ShowMessageBox("Undefined : "+eventss[0]);
					break;
			}
		}
	}
	
	/// <summary>
	/// Scans ids "tutorial-0" to "tutorial-999" and skips the missing ones. It stops after queuing
	/// the first entry whose content1 starts with "complete-", so that entry is queued too.
	/// </summary>
	public void Init()
	{
		StateDefine = new Dictionary<string, string>();
		EventQ = new List<string>();
		EventInProcessing = false;
	
		for(int i = 0; i < 1000; i++)
		{
			string id = "tutorial-"+i;
		
			JsonGeneralData jsGeneral;
			if(Mode.meta.generalData.TryGetValue(id, out jsGeneral))
			{
				string ev = jsGeneral.content1;
				
				Push(ev);
				
				if(true == jsGeneral.content1.StartsWith("complete-"))
				{
					break;
				}
			}
		}

		action = new FirstBattleTutorial.FakeBombardTacticActiveAction ();
		action.Execute (null);
	}
	
	public void Push(string ev)
	{
		EventQ.Add(ev);
	}
	
	/// <summary>
	/// Shows a guide panel, with the Adjutant speaker for one id and General for the others. It
	/// then polls every 0.1 s until no "guide" dialog remains, and waits 0.1 s more before
	/// releasing the queue.
	/// </summary>
	public IEnumerator Process_Guide(string id)
	{
		EventInProcessing = true;
	
		guide_panel.NPCType npcType = guide_panel.NPCType.General;

		if("text_guide_first_tutorial_combat_complete_us" == id)
		{
			npcType = guide_panel.NPCType.Adjutant;
		}
		
		guide_panel guidePanel = Util.AddGuidePanel(id, null);
		guidePanel.SetNPCType(npcType);
		
		ObjectTag ot = ObjectTag.Find(ObjectType.Dialog, "guide");
		while(null != ot)
		{
			yield return new WaitForSeconds(0.1f);
			ot = ObjectTag.Find(ObjectType.Dialog, "guide");
		}
		
		yield return new WaitForSeconds(0.1f);
			
		EventInProcessing = false;
	}
	
	/// <summary>
	/// "clear" removes every twinkle panel added so far. Any other pos must be "x,y" for int.Parse;
	/// "ally" picks the left side of the field. This step ends within its first frame.
	/// </summary>
	public IEnumerator Process_SelectUnit(string type, string pos)
	{
		EventInProcessing = true;
		
		if("clear" == pos)
		{
			foreach(GameObject go in twinkles)
			{
				Util.RemoveTwinklePanel(go);
			}
			
			twinkles.Clear();
		}
		else
		{
			string[] xy = pos.Split(',');
			int x = int.Parse(xy[0]);
			int y = int.Parse(xy[1]);
			
			WarcloudBattlefield wbf_ = WarcloudApp.Main.Object.GetComponent<WarcloudBattlefield>();
			
			bool isLeftSide = ("ally" == type);
			
			FieldUnit fieldUnit = wbf_.GetFieldUnit(x, y, isLeftSide);
			
			if(null != fieldUnit)
			{
				if(null != fieldUnit.unitObject)
				{
					Util.AddTutorialTwinklePanelInBattle(fieldUnit.unitObject);
					twinkles.Add(fieldUnit.unitObject);
				}
			}
		}
		
		EventInProcessing = false;
		yield return null;
	}
	
	/// <summary>
	/// The expected action type is the event's own second word, not "click", and both tag slots
	/// hold the same pos.
	/// </summary>
	public IEnumerator Process_AutoUnit(string type, string pos)
	{
		EventInProcessing = true;

		autoRun = "auto";
		wait_action_ = true;
		actionType_ = type;
		objectTag_[0] = pos;
		objectTag_[1] = pos;
		
		while(wait_action_)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		EventInProcessing = false;
	}
	
	/// <summary>
	/// Yields one frame before it sets the expectation. The tags become "type#pos", so ally "1,2"
	/// with no fourth part gives "ally#1,2" and "ally#".
	/// </summary>
	public IEnumerator Process_ClickUnit(string type, string pos1, string pos2)
	{
		EventInProcessing = true;
		
		yield return null;
		
		wait_action_ = true;
		actionType_ = "click";
		objectTag_[0] = type+"#"+pos1;
		objectTag_[1] = type+"#"+pos2;
		
		while(wait_action_)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		EventInProcessing = false;
	}
	
	/// <summary>
	/// The expectation is set before waiting for the player's turn. The category click and the 0.1
	/// s pause come before the lookup so that the list item exists when it is searched for.
	/// </summary>
	public IEnumerator Process_ClickTactic(string id)
	{
		EventInProcessing = true;
		wait_action_ = true;
		actionType_ = "button";
		objectTag_[0] = "tactic#"+id;
		objectTag_[1] = "tactic#"+id;

		WarcloudBattlefield wbf = WarcloudApp.Main.Object.GetComponent<WarcloudBattlefield>();
		
		UI.TacticHandler th = wbf.tacticDialog.GetComponent<UI.TacticHandler>();
		
		while(false == wbf.isMyTurn)
		{
			yield return null;
		}
		
		if( FirstBattleTutorial.BOMBING_TACTIC == id )
		{
			th.Owner.Category_Buttons[1].SendMessage("OnClick");	// 화력 전술 카테고리
		}
		else
		{
			th.Owner.Category_Buttons[0].SendMessage("OnClick");	// 육상 전술 카테고리
		}
		
		yield return new WaitForSeconds(0.1f);
	
		ObjectTag ot = ObjectTag.Find(ObjectType.ListItem, "tactic#"+id);

		if(null != ot)
		{
			Util.AddTwinklePanel(ot.gameObject);
		}
		else
		{
			Debug.Log("NOT FOUND : [tactic#"+id+"]");
		}
		
		while(wait_action_)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		EventInProcessing = false;
	}
	
	/// <summary>
	/// Highlights the first tooltip button whose lowercased functionName contains id, so an id with
	/// uppercase letters never matches.
	/// </summary>
	public IEnumerator Process_ClickCommand(string id)
	{
		EventInProcessing = true;

		ObjectTag ot = ObjectTag.Find(ObjectType.Dialog, "commonTooltip");
		
		if(null != ot)
		{
			string funcName = "OnCommand";
			
			UIButtonMessage[] btns = ot.GetComponentsInChildren<UIButtonMessage>();
			
			foreach(UIButtonMessage btn in btns)
			{
				string fName = btn.functionName.ToLower();
				
				if(true == fName.Contains(id))
				{
					Util.AddTwinklePanel(btn.gameObject);
					break;
				}
			}
		}
		else
		{
			Debug.Log("NOT FOUND : [commonTooltip]");
		}

		wait_action_ = true;
		actionType_ = "command";
		objectTag_[0] = id;
		objectTag_[1] = id;
		
		while(wait_action_)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		EventInProcessing = false;
	}

	public IEnumerator Process_Wait(string time)
	{
		EventInProcessing = true;

		// time is seconds in float.Parse format, e.g. "wait-1.5" pauses the queue 1.5 s.
		float ftime = float.Parse(time);
		yield return new WaitForSeconds(ftime);
		
		EventInProcessing = false;
	}
	
	public void SetComplete()
	{
		completed = true;
	}

	/// <summary>
	/// Reports the current combat's data through CompleteFirstCombat, then clears skipVerify before
	/// releasing the queue.
	/// </summary>
	public IEnumerator Process_Complete(string id)
	{
		EventInProcessing = true;
		
		completed = false;
		
		UT.CombatViewHelper.CompleteFirstCombat(Mode.CurrentCombat.jvalue_);
		
		completed = true;
		
		while(!completed)
		{
			SetSkipVerify(true);
			yield return null;
		}
		
		SetSkipVerify(false);
		
		EventInProcessing = false;
	}
	
	public IEnumerator Process6()
	{
		EventInProcessing = true;

		yield return null;
		
		EventInProcessing = false;
	}
	
	public IEnumerator Process7()
	{
		EventInProcessing = true;

		yield return null;
		
		EventInProcessing = false;
	}
	
	public string GetAutoRun()
	{
		return autoRun;
	}
	
	public string GetActionType()
	{
		return actionType_;
	}
	
	public string[] GetObjectTag()
	{
		return objectTag_;
	}

	/// <summary>
	/// Exact string match against either tag slot.
	/// </summary>
	public bool CompareObjectTags(string tag)
	{
		if(tag == objectTag_[0])
		{
			return true;
		}

		if(tag == objectTag_[1])
		{
			return true;
		}
		
		return false;
	}

	public bool SetSkipVerify(bool skip)
	{
		skipVerify = skip;
		return skipVerify;
	}

	/// <summary>
	/// Matches like VerifyTarget but leaves the expectation in place, so it can be called
	/// repeatedly. With the first tutorial battle off, every action passes. A pending skipVerify
	/// lets exactly one check pass and is cleared by it.
	/// </summary>
	public bool OnlyCheckTarget(string actionType, string tag)
	{
		if(false == ContentsConfig.firstTutorialBattle)
		{
			return true;
		}
		
		if(true == skipVerify)
		{
			skipVerify = false;
			return true;
		}
		
		if(actionType_ != actionType  || false == CompareObjectTags(tag))
		{
			return false;
		}
	
		return true;
	}
	
	/// <summary>
	/// On a match, this resets all expectation fields to "undefined" and clears wait_action_. The
	/// waiting coroutine then exits on its next 0.1 s poll and Update can take the next event. The
	/// skipVerify path returns true without clearing wait_action_.
	/// </summary>
	public bool VerifyTarget(string actionType, string tag)
	{
		if(false == ContentsConfig.firstTutorialBattle)
		{
			return true;
		}
		
		if(true == skipVerify)
		{
			skipVerify = false;
			return true;
		}

		if(actionType_ != actionType  || false == CompareObjectTags(tag))
		{
			return false;
		}
		
		Debug.LogWarning(">>>>>1------------------- "+actionType+" : "+tag);
		
		autoRun = "undefined";
		wait_action_ = false;
		actionType_ = "undefined";
		objectTag_[0] = "undefined";
		objectTag_[1] = "undefined";
		
		return true;
	}
}
