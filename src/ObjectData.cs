/*
 * Holds a per-object tile size, one tile by default.
 */
using UnityEngine;

public class ObjectData : MonoBehaviour {

	public int tileSize = 1;
}
