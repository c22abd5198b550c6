/*
 * Fills a slider from 0 to 1 over durationTime seconds, restarting on each enable, with an
 * optional localized label.
 */
using UnityEngine;

public class _tooltip_build_state : UI.GameObjectTooltipBase
{
    public UISlider     slider;
    public UILocalize   labelKey;

    private float remainTime = 0.0f;
    public  float durationTime = 3.0f;

	void Start ()
    {
	}

    public void Init()
    {
    }

    void OnEnable()
    {
        remainTime = durationTime;
    }

    void OnDisable()
    {

    }


    public void SetLocalizeKey(string key)
    {
        if(labelKey != null)
        {
            labelKey.key = key;
            labelKey.Localize();
        }
    }
	
   
	// Update is called once per frame
	void Update ()
    {
        remainTime -= Time.deltaTime;
        // With durationTime 3 and 1.5 s elapsed, value is 0.5; the clamp holds it at 1 after that.
        float value = 1.0f - (remainTime / durationTime);
        value = Mathf.Max(0.0f, Mathf.Min(value, 1.0f));
        slider.sliderValue = value;
	}
}
