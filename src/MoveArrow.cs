/*
 * Places four corner arrows around a unit footprint sized in tiles. Setting unitSize repositions
 * them at once, and Start positions them for the default size of one.
 */
using UnityEngine;

public class MoveArrow : MonoBehaviour
{
	int mUnitSize = 1;
	public int unitSize{
		
		set{
		 	mUnitSize = value;
			ResetPosition();
		}
	}
	
	public GameObject LeftUpArrow;
	public GameObject LeftDownArrow;
	public GameObject RightUpArrow;
	public GameObject RightDownArrow;
	
	public int baseWidth = 32;
	public int baseHeight = 16;
	public int perUnitWidth = 32;
	public int perUnitHeight = 16;
	// Use this for initialization
	void Start ()
	{
		ResetPosition();
	}
	
	void ResetPosition()
	{
		// With the defaults and size 1, w = 32 + 32*2 = 96 and h = 16 + 16*2 = 48.
		float w = baseWidth + perUnitWidth*(mUnitSize + 1);
		float h = baseHeight + perUnitHeight*(mUnitSize + 1);
		// Larger units raise all four arrows by half a tile height per extra tile; the gap is zero
		// for size 1.
		float heightGap = (mUnitSize-1)*WarcloudApp.TileHeightHalf;
		float scale = transform.localScale.x;
		// Upper arrows get a positive z and lower arrows a negative one; both are divided by the x
		// scale to keep the world offset fixed.
		LeftUpArrow.transform.localPosition = new Vector3(-w, heightGap + h, 0.5f/scale);
		LeftDownArrow.transform.localPosition = new Vector3(-w, heightGap - h, -10/scale);
		RightUpArrow.transform.localPosition = new Vector3(w, heightGap + h, 0.5f/scale);
		RightDownArrow.transform.localPosition = new Vector3(w, heightGap - h, -10/scale);
	}
	

}
