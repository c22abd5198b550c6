/// <summary>
/// Battle-side helpers for the tactic dialog that the ground and the dialog share: sliding it out
/// of the way of the field and back.
/// </summary>
public class BattleGroundHandler
{
	static _dialog_build_dialog_Anchor TacticDialog
	{
		get
		{
			if (WarcloudApp.BF == null || WarcloudApp.BF.CoreScript == null)
				return null;
			return WarcloudApp.BF.CoreScript.tacticDialog;
		}
	}

	/// <summary>
	/// True while a unit's info is open because the player clicked it.
	/// </summary>
	public static bool IsUnitClicked()
	{
		return Helper.View.Combat.LookingUnitInfo;
	}

	/// <summary>
	/// True while the tactic dialog is sliding back up.
	/// </summary>
	public static bool IsTacticRecovering()
	{
		var dialog = TacticDialog;
		return dialog != null && dialog.IsDialogSlideUp();
	}

	public static void SlideUpTacticDialog()
	{
		var dialog = TacticDialog;
		if (dialog != null)
		{
			dialog.SlideUp();
		}
	}

	public static void SlideDownTacticDialog()
	{
		var dialog = TacticDialog;
		if (dialog != null)
		{
			dialog.SlideDown();
		}
	}
}
