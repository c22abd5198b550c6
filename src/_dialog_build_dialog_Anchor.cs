/// <summary>
/// The list dialog prefab shared by construction, inventory, friends and battle units. All of its
/// behaviour is UI.BuildDialogBase's; the handler added beside it fills the list.
/// </summary>
public class _dialog_build_dialog_Anchor : UI.BuildDialogBase
{
}
