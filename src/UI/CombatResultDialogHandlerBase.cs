/*
 * Lets a combat result dialog handler show or hide its Owner dialog object through NGUITools.
 */
using UnityEngine;
namespace UI {
    public class CombatResultDialogHandlerBase : MonoBehaviour 
    {
        public CombatResultDialogBase Owner { get; set; }
        public void SetActive(bool _state)
        {
            NGUITools.SetActive(Owner.gameObject, _state);
        }
    }
}
