// Stands in for the Unity engine: Plane, a unit normal and its distance from the origin.
namespace UnityEngine
{
	public struct Plane
	{
		Vector3 mNormal;
		float mDistance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			mNormal = inNormal.normalized;
			mDistance = -Vector3.Dot(mNormal, inPoint);
		}

		public Vector3 normal { get { return mNormal; } }
		public float distance { get { return mDistance; } }

		// Positive on the side the normal points to.
		public float GetDistanceToPoint(Vector3 inPt)
		{
			return Vector3.Dot(mNormal, inPt) + mDistance;
		}

		// Distance along the ray to the plane; false with enter 0 when parallel, false with a
		// negative enter when the plane lies behind the ray.
		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, mNormal);
			float ndot = -Vector3.Dot(ray.origin, mNormal) - mDistance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}
}
