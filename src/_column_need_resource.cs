using UnityEngine;

/// <summary>
/// Holds references for one resource requirement row. It has no behaviour of its own.
/// </summary>
public class _column_need_resource : MonoBehaviour
{
    public UISprite Sprite_Icon;
    public GameObject Panel_NeedMark;
    public UILabel Label_Number;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
