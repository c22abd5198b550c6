// Stands in for the Unity engine: colliders, which keep their shape and give world bounds; there is no physics world to hit.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		// The world box around the shape; empty when the collider is off, as in the engine.
		public Bounds bounds
		{
			get
			{
				if (!mEnabled || !gameObject.activeInHierarchy)
					return new Bounds();
				Bounds local = LocalBounds();
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
					world.Encapsulate(transform.TransformPoint(corner));
				}
				return world;
			}
		}

		internal virtual Bounds LocalBounds()
		{
			return new Bounds();
		}

		// No physics world: a ray meets nothing.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 mSize = Vector3.one;

		public Vector3 center { get; set; }

		public Vector3 size
		{
			get { return mSize; }
			set { mSize = value; }
		}

		internal override Bounds LocalBounds()
		{
			return new Bounds(center, mSize);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override Bounds LocalBounds()
		{
			return sharedMesh != null ? sharedMesh.bounds : new Bounds();
		}
	}
}
