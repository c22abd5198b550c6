using UnityEngine;

using System.Collections.Generic;

public class ColorHelper {
	public static Dictionary<string, Color> unitColors = new Dictionary<string, Color>{
		{"r", new Color (255f/255f, 164f/255f, 164f/255f, 255f/255f)},
		{"b", new Color (168f/255f, 164f/255f, 255f/255f, 255f/255f)},
		{"g", new Color (164f/255f, 255f/255f, 171f/255f, 255f/255f)},
		{"y", new Color (255f/255f, 255f/255f, 164f/255f, 255f/255f)},
	};

	/// <summary>
	/// Keys other than r, b, g or y yield white, since a failed lookup falls back to the white
	/// value.
	/// </summary>
	public static Color GetUnitColor(string colorKey) {
		Color res = Color.white;
		if (!unitColors.TryGetValue (colorKey, out res)) res = Color.white;
		return res;
	}
}
