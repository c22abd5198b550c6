/*
 * Registers in Awake the guide steps that follow the first combat. Each Add ties a game event to a
 * named condition and the actions it runs: guide text, arrows on the construct button or a
 * construct-list item, and focus. Two entries are added for each event, in a set order.
 */
using UnityEngine;

/// <summary>
/// The steps after the first won combat: a second training ground and a supply building.
/// </summary>
public class BasecampStandardTutorial : Tutorial
{
	/// <summary>
	/// Needed once the first combat is won, until the base has both.
	/// </summary>
	public static bool NeedTutorial()
	{
		return IsMatch("one_combat") && (IsMatch("one_training_ground") || IsMatch("no_supply"));
	}

	void Awake()
	{
		// The construct button's tag key is read once, so the arrow placed on it at EnterBasecamp
		// can be removed when the construct dialog opens.
		string construct = ObjectTag.GetKey(ObjectType.Button, "construct");

		Add(Event.EnterBasecamp, new CondAction("one_training_ground",
			new GuideAction("text_guide_tutorial_build_training_ground", null),
			new ArrowAction(ObjectType.Button, "construct")));
		Add(Event.EnterBasecamp, new CondAction("no_supply",
			new GuideAction("text_guide_tutorial_build_supply", null),
			new ArrowAction(ObjectType.Button, "construct")));

		// The arrow moves from the construct button to the list item of the building type still
		// wanted.
		Add(Event.PopupConstructDialog, new CondAction("one_training_ground",
			new ArrowRemoveAction(construct),
			new ArrowAction(ObjectType.ListItem, TagName.ListItemTypeName("construct", GetTrainingGround()))));
		Add(Event.PopupConstructDialog, new CondAction("no_supply",
			new ArrowRemoveAction(construct),
			new ArrowAction(ObjectType.ListItem, TagName.ListItemTypeName("construct", GetSupply()))));

		Add(Event.TrainingConstructCompleteDone, new CondAction("no_supply",
			new GuideAction("text_guide_tutorial_build_supply", null),
			new FocusAction()));
		// This entry has the true condition and is added after the no_supply entry for the same
		// event.
		Add(Event.TrainingConstructCompleteDone, new CondAction("true",
			new GuideAction("text_guide_tutorial_standard_complete", null)));

		Add(Event.SupplyConstructCompleteDone, new CondAction("one_training_ground",
			new GuideAction("text_guide_tutorial_build_training_ground", null),
			new FocusAction()));
		Add(Event.SupplyConstructCompleteDone, new CondAction("true",
			new GuideAction("text_guide_tutorial_standard_complete", null)));
	}
}
