/*
 * Combat result dialog anchor that adds nothing to CombatResultDialogBase.
 */
using UI;
using UnityEngine;

public class _B_CombatResult_dialog_Anchor : CombatResultDialogBase
{
}
