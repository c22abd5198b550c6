// Stands in for the NGUI toolkit: a bitmap font, its glyphs kept in a BMFont.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	BMFont mFont = new BMFont();

	public BMFont bmFont
	{
		get { return mFont; }
	}
}
