using UnityEngine;
using System.Collections;

/// <summary>
/// Fades the screen in from black over seconds on the camera it is added to, then calls func_after
/// and removes itself.
/// </summary>
public class Scene_FadeIn : MonoBehaviour
{
	public float seconds;
	public Delegate.VoidDelegate func_after;

	// 0 is black, 1 is the scene fully shown.
	public float alpha;

	IEnumerator Start()
	{
		float elapsed = 0f;
		while (elapsed < seconds)
		{
			alpha = elapsed / seconds;
			yield return null;
			elapsed += Time.deltaTime;
		}
		alpha = 1f;

		if (func_after != null)
		{
			func_after();
		}
		Destroy(this);
	}
}
