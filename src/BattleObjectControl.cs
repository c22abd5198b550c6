using UnityEngine;
using System.Collections;

/// <summary>
/// A thrown or dropped battle object (grenade, dynamite, bomb, railway gun shell) made by
/// BattlefieldManager.CreateBattleObject. The visuals fly it along an arc onto its target and
/// remove it on impact.
/// </summary>
public class BattleObjectControl : MonoBehaviour
{
	public tk2dSprite body;

	/// <summary>
	/// Starts from the point screenRatio of the way across the screen, moved by adjustWorld, and
	/// lands on targetPos (local to the object's parent) after totalThrowTime, peaking
	/// bombingHeight above the straight line. After extraWaitingDelay the object is removed.
	/// </summary>
	public IEnumerator CO_ShowBombingVisual(Vector2 screenRatio, Vector3 adjustWorld, Vector3 targetPos, float bombingHeight, float totalThrowTime, float extraWaitingDelay, bool rotate, float angleZ, float bombScale)
	{
		Vector3 startWorld = transform.position;
		Camera cam = Camera.main;
		if (cam != null)
		{
			Vector3 screenPos = new Vector3(Screen.width * screenRatio.x, Screen.height * screenRatio.y, 0f);
			startWorld = cam.ScreenToWorldPoint(screenPos);
		}
		startWorld += adjustWorld;

		Vector3 start = transform.parent != null ? transform.parent.InverseTransformPoint(startWorld) : startWorld;
		transform.localScale = Vector3.one * bombScale;
		transform.localRotation = Quaternion.Euler(0f, 0f, angleZ);

		yield return StartCoroutine(CO_Fly(start, targetPos, bombingHeight, totalThrowTime, rotate, angleZ));

		if (extraWaitingDelay > 0f)
		{
			yield return new WaitForSeconds(extraWaitingDelay);
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// A railway gun shell: it leaves the gun toward the side it fires at, climbs throwHeight and
	/// lands on targetPos (world), where hitFXPrefab goes off.
	/// </summary>
	public IEnumerator CO_ShowDoraBombingVisual(Vector3 targetPos, bool attackToLeft, float totalThrowTime, float throwHeight, float bombScale, GameObject hitFXPrefab)
	{
		Transform parent = transform.parent;
		Vector3 start = transform.localPosition;
		Vector3 target = parent != null ? parent.InverseTransformPoint(targetPos) : targetPos;
		transform.localScale = Vector3.one * bombScale;
		// The shell points the way it flies.
		transform.localRotation = Quaternion.Euler(0f, 0f, attackToLeft ? 45f : -45f);

		yield return StartCoroutine(CO_Fly(start, target, throwHeight, totalThrowTime, false, 0f));

		if (hitFXPrefab != null && parent != null)
		{
			GameObject fx = NGUITools.AddChild(parent.gameObject, hitFXPrefab);
			fx.transform.localPosition = target;
		}
		Destroy(gameObject);
	}

	IEnumerator CO_Fly(Vector3 start, Vector3 target, float height, float totalTime, bool rotate, float angleZ)
	{
		float elapsed = 0f;
		while (elapsed < totalTime)
		{
			float t = elapsed / totalTime;
			Vector3 pos = Vector3.Lerp(start, target, t);
			// A parabola: 0 at both ends and height at the middle.
			pos.y += 4f * height * t * (1f - t);
			transform.localPosition = pos;
			if (rotate)
			{
				transform.localRotation = Quaternion.Euler(0f, 0f, angleZ + 720f * t);
			}
			yield return null;
			elapsed += Time.deltaTime;
		}
		transform.localPosition = target;
	}
}
