/*
 * Routes game events to ordered lists of condition-and-action rules and runs the first rule whose
 * conditions all hold. Static SendEvent reaches the component on the environment object tagged
 * "tutorial", and OnEvent looks up the rules for that event. Conditions are string keys that the
 * static IsMatch checks against player state. Actions show guide panels, push or remove twinkle
 * markers, focus on an object, or set the battle tutorial flag. Rules enter the table only through
 * the protected Add, and nothing runs unless the basic or standard tutorial flag is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Base step of a rule; Execute gets the object sent with the event, which may be null, and
	/// does nothing by default.
	/// </summary>
	public class Action {
		public virtual void Execute(object obj){
		}
	}
	/// <summary>
	/// Shows a guide panel with a text key and sprite name; the two-argument constructor makes the
	/// speaker Adjutant.
	/// </summary>
	public class GuideAction : Action {
		protected string langTxt;
		protected string spriteName;
		protected guide_panel.NPCType npcType;

		public GuideAction(string _langTxt, string _spriteName){
			langTxt = _langTxt;
			spriteName = _spriteName;
			npcType = guide_panel.NPCType.Adjutant;
		}
		
		public GuideAction(string _langTxt, string _spriteName, guide_panel.NPCType _npcType){
			langTxt = _langTxt;
			spriteName = _spriteName;
			npcType = _npcType;
		}

		/// <summary>
		/// The event object is ignored; the panel is created first and only then given its NPC
		/// type.
		/// </summary>
		public override void Execute(object obj){
			guide_panel panel = Util.AddGuidePanel(langTxt, spriteName);
			panel.SetNPCType(npcType);
		}
	}

	public class ArrowAction : Action {
		/// <summary>
		/// Nullable so the tag-only constructor can leave it unset, which picks the tag-only
		/// PushTwinkle overload in Execute.
		/// </summary>
		ObjectType? objectType;
		string tagName;
		
		public ArrowAction(string _tagName){
			tagName = _tagName;
		}

		public ArrowAction(ObjectType _ot, string _tagName){
			objectType = _ot;
			tagName = _tagName;
		}
		
		public override void Execute(object obj){
			// With a type set, the marker lookup is scoped to that object type; otherwise only the
			// tag name is passed.
			if(objectType != null && objectType != null){
				TagUtil.PushTwinkle(objectType.Value, tagName);
			}else{
				TagUtil.PushTwinkle(tagName);
			}
		}
	}

	public class ArrowRemoveAction : Action {
		string tagName;
		
		public ArrowRemoveAction(string _tagName){
			tagName = _tagName;
		}
		
		public override void Execute(object obj){
			TagUtil.RemoveAction(tagName);
		}
	}

	public class FocusAction : Action {
		public FocusAction(){
		}

		/// <summary>
		/// Focuses only when the event object is a GameObject; null or any other type does nothing.
		/// </summary>
		public override void Execute(object obj){
			if(obj != null){
				GameObject go = obj as GameObject;
				if(go != null){
					Util.FocusBasecampObject(go);
				}
			}
		}
	}

	public class BattleTutorialAction : Action {
		public BattleTutorialAction(){
		}
		
		/// <summary>
		/// The event object is ignored; this only raises the global battle tutorial flag.
		/// </summary>
		public override void Execute(object obj){
			ContentsConfig.battleTutorial = true;
		}
	}
	
	/// <summary>
	/// A rule: every condition must hold, then every action runs. The constructors fix the allowed
	/// shapes, from one to three conditions and one to four actions, and each adds at least one of
	/// both.
	/// </summary>
	public class CondAction {
		List<string> conds = new List<string>();
		List<Action> actions = new List<Action>();

		public CondAction(string c1, Action a){
			conds.Add(c1);
			actions.Add(a);
		}

		public CondAction(string c1, Action a1, Action a2){
			conds.Add(c1);
			actions.Add(a1);
			actions.Add(a2);
		}
		public CondAction(string c1, Action a1, Action a2, Action a3){
			conds.Add(c1);
			actions.Add(a1);
			actions.Add(a2);
			actions.Add(a3);
		}

		public CondAction(string c1, Action a1, Action a2, Action a3, Action a4){
			conds.Add(c1);
			actions.Add(a1);
			actions.Add(a2);
			actions.Add(a3);
			actions.Add(a4);
		}

		public CondAction(string c1, string c2, Action a){
			conds.Add(c1);
			conds.Add(c2);
			actions.Add(a);
		}

		public CondAction(string c1, string c2, Action a1, Action a2){
			conds.Add(c1);
			conds.Add(c2);
			actions.Add(a1);
			actions.Add(a2);
		}

		public CondAction(string c1, string c2, string c3, Action a){
			conds.Add(c1);
			conds.Add(c2);
			conds.Add(c3);
			actions.Add(a);
		}
		
		/// <summary>
		/// Stops at the first failing condition, so later conditions are not evaluated.
		/// </summary>
		public bool IsMatch(object obj){
			foreach(string cond in conds){
				if(! Tutorial.IsMatch(cond, obj)){
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Runs the actions in the order they were passed to the constructor, each with the same
		/// event object.
		/// </summary>
		public void Execute(object obj){
			foreach(Action act in actions){
				act.Execute(obj);
			}
		}
	}

	public class GuideData {
		public string cond;
		public Action action;
	}

	/// <summary>
	/// Passes no object, so object-dependent keys such as product_progress and product_complete
	/// return false.
	/// </summary>
	public static bool IsMatch(string cond){
		return IsMatch(cond, null);
	}
	
	/// <summary>
	/// Unknown keys, and branches that fall through without returning, end in the final false.
	/// </summary>
	public static bool IsMatch(string cond, object obj){
		if(cond == "true"){
			return true;
		}else if(cond == "no_barrack"){
			string type = GetNationality() + "-barrack";
			return ! ObjectTag.HasTagType(ObjectType.Building, type);
		}else if(cond == "no_popup_mission"){
			return ContentsValue.popupMissionCount == 0;
		}else if(cond == "first_popup_mission") {
			return ContentsValue.popupMissionCount == 1;
		}else if(cond == "no_unit"){
			return Mode.Player.Units.Count == 0;
		}else if(cond == "min_unit"){
			return Mode.Player.Units.Count <= 1;
		}else if(cond.StartsWith("unit_count")){
			int pos1 = cond.IndexOf('>');
			int pos2 = cond.IndexOf('<');
			int pos3 = cond.IndexOf('=');
			
			int compVal = 0;
			int myVal = Util.GetBasecampUnitCount();
			
			if(pos3 >= 0){
				compVal = int.Parse(cond.Substring(pos3 + 1));
			}else if(pos1 >= 0){
				compVal = int.Parse(cond.Substring(pos1 + 1));
			}else if(pos2 >= 0){
				compVal = int.Parse(cond.Substring(pos2 + 1));
			}
			
			if(pos1 >= 0 && pos3 >= 0){
				return myVal >= compVal;
			}else if(pos2 >= 0 && pos3 >= 0){
				return myVal <= compVal;
			}else if(pos1 >= 0){
				return myVal > compVal;
			}else if(pos2 >= 0){
				return myVal < compVal;
			}else{
				return myVal == compVal;
			}
		}else if(cond == "product_progress"){
			// Reads the production state of the building behind the event object; a null or
			// non-GameObject object falls through to false.
			if(obj != null){
				GameObject go = obj as GameObject;
				if(go != null){
					BuildingControl bc = Util.GetBuildingControl(go);
					return bc.isProductProgress;
				}
			}
		}else if(cond == "product_complete"){
			if(obj != null){
				GameObject go = obj as GameObject;
				if(go != null){
					BuildingControl bc = Util.GetBuildingControl(go);
					return bc.isProductComplete;
				}
			}
		}else if(cond == "no_combat") {
			// True with no combats, or with exactly one combat played at most once and not
			// completed; the loop only ever inspects the first value.
			if(Mode.abs_me.combats.Count == 0){
				return true;
			}else if(Mode.abs_me.combats.Count == 1){
				foreach(JsonCombat jc in Mode.abs_me.combats.Values){
					if(jc.play_count <= 1 && jc.status != "completed"){
						return true;
					}
					break;
				}
			}
		}else if(cond == "one_combat"){
			// True only for exactly one combat that has been won at least once.
			if(Mode.abs_me.combats.Count == 1){
				foreach(JsonCombat jc in Mode.abs_me.combats.Values){
					if(jc.win_count >= 1){
						return true;
					}
					break;
				}
			}
		}else if(cond == "one_training_ground" || cond == "two_training_ground") {
			// Exact counts: with three camp grounds neither key matches.
			int cnt = 0;
			foreach(JsonBuilding jb in Mode.abs_me.buildings.Values){
				if(Util.IsCampGround(jb)){
					cnt++;
				}
			}
			if(cond == "one_training_ground"){
				return cnt == 1;
			}else{
				return cnt == 2;
			}
		}else if(cond == "no_supply" || cond == "one_supply") {
			// no_supply returns false at the first building whose type contains "-supply";
			// otherwise both keys fall to the last line. Example: zero supplies gives true for
			// no_supply and false for one_supply.
			int cnt = 0;
			bool must_zero = (cond == "no_supply");
			foreach(JsonBuilding jb in Mode.abs_me.buildings.Values){
				if(jb.building_type.IndexOf("-supply") >= 0){
					if(must_zero){
						return false;
					}
					cnt++;
				}
			}
			return (cond != "one_supply" || cnt == 1);
		}
		return false;
	}
	/// <summary>
	/// Any nationality other than "us" is treated as the German side by every getter below.
	/// </summary>
	public static bool isUS {
		get{ return (Mode.abs_me.force.nationality == "us"); }
	}
	public static string GetNationality() {
		return isUS ? "us" : "ger";
	}
	public static string GetFirstUnitType() {
		return isUS ? "rifleman" : "volksgrenadier";
	}
	public static string GetFirstCombatGroupFlag() {
		return isUS ? "Button@combatGroupFlag#1" : "Button@combatGroupFlag#ger-1";
	}
	public static string GetCombatFlag() {
		return isUS ? "img_oper_flag_allies" : "img_oper_flag_germany";
	}
	public static string GetCombatEnemyFlag() {
		return isUS ? "img_oper_flag_germany" : "img_oper_flag_allies";
	}
	public static string GetCombatButton() {
		return isUS ? "img_operstart_allies" : "img_operstart_Genemy";
	}
	public static string GetTrainingGround() {
		return isUS ? "us-training-ground" : "ger-training-ground";
	}
	public static string GetSupply() {
		return isUS ? "us-supply" : "ger-supply";
	}
	/// <summary>
	/// Per event, rules in the order added; OnEvent tries them in that order.
	/// </summary>
	private Dictionary<Event, List<CondAction>> datas = new Dictionary<Event, List<CondAction>>();
	
	void Start(){
	}
	/// <summary>
	/// Creates the list on first use; each call appends, so the same rule added twice is kept
	/// twice.
	/// </summary>
	protected void Add(Event ev, CondAction condAction){
		List<CondAction> list;
		if(! datas.TryGetValue(ev, out list)){
			list = new List<CondAction>();
			datas.Add(ev, list);
		}
		list.Add(condAction);
	}
	
	public enum Event {
		EnterBasecamp,
		PopupMissionDialog,
		CloseMissionDialog,
		PopupConstructDialog,
		SelectConstruct,
		BarrackConstructStartOK,
		BarrackConstructComplete,
		BarrackConstructCompleteDone,
		SelectBarrack,
		PopupBarrackDialog,
		StartProductUnit,
		BarrackProductComplete,
		BarrackProductCompleteDone,
		TrainingConstructCompleteDone,
		SupplyConstructCompleteDone,
		PopupOperationMap,
		ContinueCombat,
		BombardTiming
	}
	/// <summary>
	/// Goes through ObjectTag by method name rather than holding a reference to the component.
	/// </summary>
	public static void SendEvent(Event _event){
		if(ContentsConfig.basicTutorial || ContentsConfig.standardTutorial){
			ObjectTag.SendMessage(ObjectType.Environment, "tutorial", "OnEvent", _event);
		}
	}
	/// <summary>
	/// Any exception from lookup, condition parsing or an action is caught and only logged when
	/// DebugHelper.enableLog is on.
	/// </summary>
	public static void SendEvent(Event _event, object _obj){
		if(ContentsConfig.basicTutorial || ContentsConfig.standardTutorial){
			try{
				ObjectTag tag = ObjectTag.Find(ObjectType.Environment, "tutorial");
				if(tag != null){
					Tutorial tutorial = tag.gameObject.GetComponent<Tutorial>();
					tutorial.OnEvent(_event, _obj);
				}
			}catch(Exception e){
				if(DebugHelper.enableLog) Debug.LogWarning(e);
			}
		}
	}
	
	public void OnEvent(Event ev){
		OnEvent(ev, null);
	}
	/// <summary>
	/// Only the first matching rule runs, so rules added earlier take priority; events with no
	/// rules do nothing.
	/// </summary>
	public void OnEvent(Event ev, object obj){
		if(ContentsConfig.basicTutorial || ContentsConfig.standardTutorial){
			List<CondAction> list;
			if(datas.TryGetValue(ev, out list)){
				foreach(CondAction ca in list){
					if(ca.IsMatch(obj)){
						ca.Execute(obj);
						break;
					}
				}
			}
		}
	}
}
