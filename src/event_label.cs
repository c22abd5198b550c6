/*
 * Holds three UILabel references, for an event's text, its date and its discount ratio.
 */
using UnityEngine;

public class event_label : MonoBehaviour
{
	public UILabel Label_Text;
	public UILabel Label_Date;
	public UILabel Label_DiscountRatio;

	void Start()
	{
	}

	void Update()
	{
	}
}
