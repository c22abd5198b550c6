/*
 * Declares an empty UI.ScriptBase subclass with no members of its own.
 */
using UnityEngine;

public class _tooltip_combat_group_flag : UI.ScriptBase
{
}
