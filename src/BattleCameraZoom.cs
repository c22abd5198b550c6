using UnityEngine;

/// <summary>
/// Zooms the battlefield camera group between set positions. The z of a position is the camera
/// distance: MinZoomCenter is the close view, MaxZoomCenter and MaxZoomBottom the far views, the
/// bottom one lower so the tactic dialog does not cover the field.
/// </summary>
public class BattleCameraZoom : MonoBehaviour
{
	public static Vector3 MinZoomCenter = new Vector3(0f, -900f, -1600f);
	public static Vector3 MaxZoomCenter = new Vector3(0f, -1300f, -2600f);
	public static Vector3 MaxZoomBottom = new Vector3(0f, -1900f, -2600f);
	public static float MaxZoomOut = 2600f;

	public float zoomSpeed = 6f;
	public float targetZoomDist;
	public bool isZooming;

	Vector3 mTargetPos;
	Vector3 mOrgPos;

	void Awake()
	{
		ResetOrgZoom();
	}

	public bool isTargetMaxZoom
	{
		get { return targetZoomDist >= MaxZoomOut; }
	}

	/// <summary>
	/// The position the camera is at now becomes its resting place, with no zoom running.
	/// </summary>
	public void ResetOrgZoom()
	{
		mOrgPos = transform.localPosition;
		mTargetPos = mOrgPos;
		targetZoomDist = Mathf.Abs(mOrgPos.z);
		isZooming = false;
	}

	/// <summary>
	/// Starts moving to zoomPos. False when the camera already rests there, so nothing starts.
	/// </summary>
	public bool SetTargetZoom(Vector3 zoomPos)
	{
		targetZoomDist = Mathf.Abs(zoomPos.z);
		if ((transform.localPosition - zoomPos).sqrMagnitude < 1f)
		{
			mTargetPos = zoomPos;
			isZooming = false;
			return false;
		}
		mTargetPos = zoomPos;
		isZooming = true;
		return true;
	}

	public void ToggleZoom()
	{
		SetTargetZoom(isTargetMaxZoom ? MinZoomCenter : MaxZoomCenter);
	}

	void Update()
	{
		if (!isZooming)
		{
			return;
		}
		Vector3 pos = Vector3.Lerp(transform.localPosition, mTargetPos, Mathf.Min(1f, zoomSpeed * Time.deltaTime));
		if ((pos - mTargetPos).sqrMagnitude < 1f)
		{
			pos = mTargetPos;
			isZooming = false;
		}
		transform.localPosition = pos;
		if (!isZooming)
		{
			Util.UpdateBattlefieldBoundary(isTargetMaxZoom, false);
		}
	}
}
