// Stands in for the Unity engine: Bounds, an axis-aligned box.
namespace UnityEngine
{
	/// <summary>
	/// A box kept as centre and half-size; Encapsulate widens it to include a point.
	/// </summary>
	public struct Bounds
	{
		Vector3 mCenter;
		Vector3 mExtents;

		public Bounds(Vector3 center, Vector3 size)
		{
			mCenter = center;
			mExtents = size * 0.5f;
		}

		public Vector3 center { get { return mCenter; } }
		public Vector3 size { get { return mExtents * 2f; } }
		public Vector3 extents { get { return mExtents; } }
		public Vector3 min { get { return mCenter - mExtents; } }
		public Vector3 max { get { return mCenter + mExtents; } }

		// Grows the box to take in the point.
		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			lo = new Vector3(Mathf.Min(lo.x, point.x), Mathf.Min(lo.y, point.y), Mathf.Min(lo.z, point.z));
			hi = new Vector3(Mathf.Max(hi.x, point.x), Mathf.Max(hi.y, point.y), Mathf.Max(hi.z, point.z));
			mCenter = (lo + hi) * 0.5f;
			mExtents = (hi - lo) * 0.5f;
		}

		public override string ToString()
		{
			return "Center: " + mCenter + ", Extents: " + mExtents;
		}
	}
}
