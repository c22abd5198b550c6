/*
 * Marks its game object to survive scene loads as soon as it wakes.
 */
using UnityEngine;

public class Empty : MonoBehaviour
{
	public string name;
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
}
