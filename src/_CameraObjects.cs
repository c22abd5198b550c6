using System;
using UnityEngine;

/// <summary>
/// A scene's camera group. The group object is set in the scene; Sync takes its camera, which the
/// scripts read and the map drag works with, and its shake.
/// </summary>
[Serializable]
public class _CameraObjects
{
	public GameObject groupObject;

	[HideInInspector] public Camera mainCamera;
	[HideInInspector] public Camera dragCamera;
	[HideInInspector] public CameraImpact cameraImpact;

	public void Sync()
	{
		mainCamera = groupObject.GetComponent<Camera>();
		dragCamera = mainCamera;
		cameraImpact = groupObject.GetComponent<CameraImpact>();
	}
}
