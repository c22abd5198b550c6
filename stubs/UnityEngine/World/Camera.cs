// Stands in for the Unity engine: Camera, with the engine's screen and world mapping for a camera at its transform (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		const float kFieldOfView = 60f;

		float mOrthographicSize = 5f;
		float mNearClipPlane = 0.3f;

		public bool orthographic { get; set; }

		public float orthographicSize
		{
			get { return mOrthographicSize; }
			set { mOrthographicSize = value; }
		}

		public float nearClipPlane
		{
			get { return mNearClipPlane; }
			set { mNearClipPlane = value; }
		}

		public float farClipPlane = 1000f;

		CameraClearFlags mClearFlags = CameraClearFlags.Skybox;
		Color mBackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);

		public CameraClearFlags clearFlags
		{
			get { return mClearFlags; }
			set { mClearFlags = value; }
		}

		public Color backgroundColor
		{
			get { return mBackgroundColor; }
			set { mBackgroundColor = value; }
		}

		// No renderer: there is no screen to clear.
		public void DoClear()
		{
		}

		// The whole screen.
		public Rect pixelRect
		{
			get { return new Rect(0f, 0f, Screen.width, Screen.height); }
		}

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras)
				{
					if (c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		// The old name of main.
		public static Camera mainCamera
		{
			get { return main; }
		}

		// Every enabled camera on an active object.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (!go.activeInHierarchy)
						continue;
					foreach (Camera c in go.GetComponents<Camera>())
					{
						if (c.enabled)
							list.Add(c);
					}
				}
				return list.ToArray();
			}
		}

		// Half the view's height at the given distance in front of the camera.
		float HalfHeight(float distance)
		{
			return orthographic ? mOrthographicSize : distance * (float)System.Math.Tan(kFieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		// x and y in pixels, z the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			float halfHeight = HalfHeight(position.z);
			float halfWidth = halfHeight * r.width / r.height;
			Vector3 local = new Vector3(((position.x - r.x) / r.width * 2f - 1f) * halfWidth, ((position.y - r.y) / r.height * 2f - 1f) * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeight(local.z);
			float halfWidth = halfHeight * r.width / r.height;
			return new Vector3(r.x + (local.x / halfWidth + 1f) * 0.5f * r.width, r.y + (local.y / halfHeight + 1f) * 0.5f * r.height, local.z);
		}

		// From the near plane, straight ahead for an orthographic camera, away from the eye for a perspective one.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, mNearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, direction);
		}
	}
}
