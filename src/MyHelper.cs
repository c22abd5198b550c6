/*
 * Scans a unit listed dictionary in insertion order and returns the first unit whose link key
 * matches, or null.
 */
using UnityEngine;

public class MyHelper
{
	public static Unit GetByKey(string _key, ListedDictionary<string, Unit> _ldic)
	{
		for (int i = 0; i < _ldic.Count; ++i)
		{
			Unit c = _ldic.At(i);
			if (_key == c.jlink_.key_)
				return c;
		}
		return null;
	}
}
