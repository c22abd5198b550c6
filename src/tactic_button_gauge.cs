using UnityEngine;

/// <summary>
/// The cooldown gauge on a tactic button: ratio is how much of the wait has passed, 0 to 1.
/// </summary>
public class tactic_button_gauge : MonoBehaviour
{
	public UIFilledSprite gauge;
	public float ratio;

	void Update()
	{
		if (gauge != null && gauge.fillAmount != ratio)
		{
			gauge.fillAmount = ratio;
		}
	}
}
