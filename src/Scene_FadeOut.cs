using UnityEngine;
using System.Collections;

/// <summary>
/// Fades the screen out to black over seconds on the camera it is added to, then calls func_after
/// and removes itself.
/// </summary>
public class Scene_FadeOut : MonoBehaviour
{
	public float seconds;
	public Delegate.VoidDelegate func_after;

	// 1 is the scene fully shown, 0 is black.
	public float alpha = 1f;

	IEnumerator Start()
	{
		float elapsed = 0f;
		while (elapsed < seconds)
		{
			alpha = 1f - elapsed / seconds;
			yield return null;
			elapsed += Time.deltaTime;
		}
		alpha = 0f;

		if (func_after != null)
		{
			func_after();
		}
		Destroy(this);
	}
}
