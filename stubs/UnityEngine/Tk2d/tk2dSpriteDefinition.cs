// Stands in for the tk2d toolkit: one sprite of a collection.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	// [0] is the centre, [1] the size.
	public Vector3[] boundsData = new Vector3[0];
	public Material material;
}
