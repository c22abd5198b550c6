using UnityEngine;
using System.Collections;

/// <summary>
/// Covers a scene change: Start_Change darkens the screen, Finish_Change brings it back and
/// removes the component.
/// </summary>
public class Scene_Change : MonoBehaviour
{
	// 0 is the scene fully shown, 1 is fully covered.
	public float cover;

	public IEnumerator Start_Change(float _seconds)
	{
		float elapsed = 0f;
		while (elapsed < _seconds)
		{
			cover = elapsed / _seconds;
			yield return null;
			elapsed += Time.deltaTime;
		}
		cover = 1f;
	}

	public IEnumerator Finish_Change(float _seconds)
	{
		float elapsed = 0f;
		while (elapsed < _seconds)
		{
			cover = 1f - elapsed / _seconds;
			yield return null;
			elapsed += Time.deltaTime;
		}
		cover = 0f;
		Destroy(this);
	}
}
