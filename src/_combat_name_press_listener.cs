/*
 * Passes press and release on this object to the owner anchor's OnPressMiniBtn.
 */
using UnityEngine;

public class _combat_name_press_listener : MonoBehaviour
{
	public _B_CombatName_PC_Anchor Owner;

    public void OnPress(bool isPress)
    {
        Owner.OnPressMiniBtn(isPress);
    }
}
