// Stands in for the Unity engine: GeometryUtility, box against planes.
namespace UnityEngine
{
	public static class GeometryUtility
	{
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
