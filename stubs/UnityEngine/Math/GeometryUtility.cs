// Stands in for the Unity engine: GeometryUtility, box against planes.
namespace UnityEngine
{
	public static class GeometryUtility
	{
		// The six planes of the camera's view (left, right, bottom, top, near, far), facing inwards.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			float w = Screen.width, h = Screen.height;
			float n = camera.nearClipPlane, f = camera.farClipPlane;
			Vector3 nearLB = camera.ScreenToWorldPoint(new Vector3(0f, 0f, n)), farLB = camera.ScreenToWorldPoint(new Vector3(0f, 0f, f));
			Vector3 nearRT = camera.ScreenToWorldPoint(new Vector3(w, h, n)), farRT = camera.ScreenToWorldPoint(new Vector3(w, h, f));
			Vector3 nearLT = camera.ScreenToWorldPoint(new Vector3(0f, h, n)), nearRB = camera.ScreenToWorldPoint(new Vector3(w, 0f, n));
			Vector3 farLT = camera.ScreenToWorldPoint(new Vector3(0f, h, f));
			Vector3 forward = camera.transform.rotation * Vector3.forward;
			return new Plane[] {
				PlaneFacing(nearLB, farLB, nearLT, nearRT),
				PlaneFacing(nearRT, farRT, nearRB, nearLB),
				PlaneFacing(nearLB, farLB, nearRB, nearLT),
				PlaneFacing(nearRT, farRT, nearLT, nearLB),
				new Plane(forward, nearLB),
				new Plane(forward * -1f, farLB),
			};
		}

		// The plane through a, b and c, turned so that the point inside lies in front of it.
		static Plane PlaneFacing(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
		{
			Vector3 normal = Vector3.Cross(b - a, c - a).normalized;
			if (Vector3.Dot(normal, inside - a) < 0f)
				normal = normal * -1f;
			return new Plane(normal, a);
		}

		// True unless the box lies wholly behind one of the planes (planes face inwards).
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			for (int i = 0; i < planes.Length; i++)
			{
				Vector3 n = planes[i].normal;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (planes[i].GetDistanceToPoint(c) + r < 0f)
					return false;
			}
			return true;
		}
	}
}
