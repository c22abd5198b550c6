/*
 * Shows exactly one of three spot icons (big town, small town or camp) by activating its object
 * and hiding the other two. The Show methods only record the chosen type, and UpdateIcon applies
 * it once, from Start, so the type must be chosen before the first frame for it to appear.
 */
using UnityEngine;

public class _dialog_operation_map_spot : MonoBehaviour
{
	public enum SpotType
	{
		NONE = 0,
		TOWN_BIG,
		TOWN_SMALL,
		CAMP,
		SPOT_TYPE_MAX
	}
	public GameObject	townBig;
	public GameObject	townSmall;
	public GameObject	camp;

	private SpotType	curSpotType;

	void Start()
	{
		UpdateIcon();
	}


	void Update()
	{
	
	}

	public void ShowTownBig()
	{
		curSpotType = SpotType.TOWN_BIG;
	}

	public void ShowTownSmall()
	{
		curSpotType = SpotType.TOWN_SMALL;
	}

	public void ShowCamp()
	{
		curSpotType = SpotType.CAMP;
	}

	void UpdateIcon()
	{
		// NONE, SPOT_TYPE_MAX and any other value reach default, which hides all three.
		switch (curSpotType)
		{
		case SpotType.TOWN_BIG:
			townBig.SetActive(true);
			townSmall.SetActive(false);
			camp.SetActive(false);
			break;
		case SpotType.TOWN_SMALL:
			townBig.SetActive(false);
			townSmall.SetActive(true);
			camp.SetActive(false);
			break;
		case SpotType.CAMP:
			townBig.SetActive(false);
			townSmall.SetActive(false);
			camp.SetActive(true);
			break;
		default:
			townBig.SetActive(false);
			townSmall.SetActive(false);
			camp.SetActive(false);
			break;
		}
	}
}
