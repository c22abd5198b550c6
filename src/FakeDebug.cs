/*
 * Destroys its own GameObject as soon as it starts.
 */
using UnityEngine;


public class FakeDebug : MonoBehaviour
{
	void Start() {
		Destroy(gameObject);
	}
}
