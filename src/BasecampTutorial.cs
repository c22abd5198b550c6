/*
 * Registers in Awake the guide steps for a new base. Each Add ties a game event to a named
 * condition and the actions it runs: guide text, arrows, and focus.
 */
using UnityEngine;

/// <summary>
/// The first steps at the base, before the first combat: build a barrack, train a unit in it and
/// start the first combat.
/// </summary>
public class BasecampTutorial : Tutorial
{
	void Awake()
	{
		// The key is the nationality followed by -barrack; it names the construct-list item that
		// the arrow points at.
		string barrack = GetNationality() + "-barrack";

		Add(Event.EnterBasecamp, new CondAction("no_barrack",
			new GuideAction("text_guide_tutorial_build_barrack", null),
			new ArrowAction(ObjectType.Button, "construct")));
		Add(Event.EnterBasecamp, new CondAction("no_unit",
			new GuideAction("text_guide_tutorial_train_unit", GetFirstUnitType())));
		// EnterBasecamp gets no_barrack, no_unit and true entries, added in that order.
		Add(Event.EnterBasecamp, new CondAction("true",
			new GuideAction("text_guide_tutorial_start_combat", null),
			new ArrowAction(ObjectType.Button, "operation")));

		Add(Event.PopupConstructDialog, new CondAction("no_barrack",
			new ArrowAction(ObjectType.ListItem, TagName.ListItemTypeName("construct", barrack))));

		Add(Event.BarrackConstructStartOK, new CondAction("true",
			new ArrowRemoveAction(ObjectTag.GetKey(ObjectType.Button, "construct"))));

		Add(Event.BarrackConstructCompleteDone, new CondAction("no_unit",
			new GuideAction("text_guide_tutorial_train_unit", GetFirstUnitType()),
			new FocusAction()));

		Add(Event.PopupBarrackDialog, new CondAction("no_unit",
			new ArrowAction(ObjectType.ListItem, TagName.ListItemTypeName("barrack", GetFirstUnitType()))));

		Add(Event.BarrackProductCompleteDone, new CondAction("true",
			new GuideAction("text_guide_tutorial_start_combat", null),
			new ArrowAction(ObjectType.Button, "operation")));

		// When the operation map opens, the arrow goes to the first combat group's flag and the
		// battle tutorial action is added.
		Add(Event.PopupOperationMap, new CondAction("true",
			new ArrowAction(GetFirstCombatGroupFlag()),
			new BattleTutorialAction()));
	}
}
