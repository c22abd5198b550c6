using UnityEngine;

/// <summary>
/// Anchor component with no behaviour of its own.
/// </summary>
public class menu_gift_btns_Anchor : MonoBehaviour {

    public menu_gift_btns_Anchor() {
    }

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
}
