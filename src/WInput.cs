using UnityEngine;

public class WInput
{
	public WInput()
	{
	
	}
	
	// mobile이면 touch
	// pc면 mouse
	// 기타 등등에 따라 분기해서 표준화 함.
	static public bool isTouched()
	{
		if ( 0 < Input.touchCount && Input.GetTouch(0).phase == TouchPhase.Began )
			return true;
	
		if ( Input.GetMouseButtonDown(0) )
			return true;
				
		return false;
	}
}
