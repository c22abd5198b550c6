// Stands in for the NGUI toolkit: tweens the local rotation.
using UnityEngine;

public class TweenRotation : UITweener
{
	/// <summary>
	/// Euler angles in degrees; each axis turns the short way round.
	/// </summary>
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(
			LerpAngle(from.x, to.x, factor),
			LerpAngle(from.y, to.y, factor),
			LerpAngle(from.z, to.z, factor));
	}

	static float LerpAngle(float a, float b, float t)
	{
		float delta = (b - a) % 360f;
		if (delta > 180f) delta -= 360f;
		else if (delta < -180f) delta += 360f;
		return a + delta * t;
	}

	/// <summary>
	/// Turns go from its rotation now to rot; a duration of 0 or less sets it at once.
	/// </summary>
	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = UITweener.Begin<TweenRotation>(go, duration);
		comp.from = go.transform.localRotation.eulerAngles;
		comp.to = rot.eulerAngles;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
