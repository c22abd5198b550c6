/*
 * Loading overlay with a text label, whose icon starts hidden. SetForSplash hides the background
 * and icon and moves the label to BottomPos, or shows them again and moves it to CenterPos; it
 * does nothing while the object is inactive.
 */
using UnityEngine;

public class _modal_loading_wait : MonoBehaviour
{
	public UILabel Label_Txt;
	public UISprite Sprite_BG;
	public UISprite Sprite_Icon;
	public GameObject CenterPos;
	public GameObject BottomPos;
	
	// Use this for initialization
	void Start ()
	{
		UIHelper.SetActive( Sprite_Icon.gameObject , false );
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    void OnDisable()
    {
        
    }

	public void SetText( string text )
	{
		Label_Txt.text = text;
	}

	public void SetForSplash(bool forSplash)
	{
		if (gameObject.active)
		{ 
			UIHelper.SetActive( Sprite_BG.gameObject, !forSplash);
			UIHelper.SetActive( Sprite_Icon.gameObject, !forSplash);
			if (forSplash)
			{
				Label_Txt.transform.position = BottomPos.transform.position;
			}
			else
			{
				Label_Txt.transform.position = CenterPos.transform.position;
			}
		}
	}
}
