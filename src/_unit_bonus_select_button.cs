/*
 * Handles one selectable bonus entry. A click sends "Select" to Owner with this entry as the
 * argument, and Select(bool) shows or hides the mark and records isSelect. Start clears the
 * selection and disables the inner bonus button's collider.
 */
using UnityEngine;

public class _unit_bonus_select_button : MonoBehaviour {
    public _button_unit_bonus bonusButton;
    public GameObject selectMark;
    public UILabel Label_Bonus;
    public string medalID;

    [HideInInspector]
    public GameObject Owner;

    public bool isSelect = false;

    public int serverIndex = -1;

    void Start()
    {
        Select(false);

        BoxCollider box = bonusButton.GetComponent<BoxCollider>();
        if (box != null)
        {
            box.enabled = false;
        }
    }

    void Update()
    {

    }

    public void Select(bool sel)
    {
        try
        {
            UIHelper.SetActive(selectMark, sel);
        }
        catch (System.Exception _ex)
        {
            // If toggling the mark fails, the error is only logged, and isSelect is still updated
            // below.
            if(DebugHelper.enableLog)
                Debug.LogWarning(_ex); 
        }

        isSelect = sel;
       }

    void OnClick()
    {
        if (Owner != null)
        {
            Owner.SendMessage("Select", this);
        }
    }
}
