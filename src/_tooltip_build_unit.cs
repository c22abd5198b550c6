using UnityEngine;

/// <summary>
/// Unit-count tooltip; UpdateInfo ignores the building and sets placeholder text.
/// </summary>
public class _tooltip_build_unit : UI.GameObjectTooltipBase
{
    public UI.LabelObject   unitCount;

	// Use this for initialization
	void Start()
    {
        // LabelObject must be synced before its label_ is used.
        unitCount.Sync();

        SetActive(false);
	}

	// Update is called once per frame
	void Update()
    {


	}

    public void UpdateInfo(Building _bldg)
    {
        unitCount.label_.text = "FIXME";
    }

}
