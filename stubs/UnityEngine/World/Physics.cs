// Stands in for the Unity engine: Physics queries answered as an empty physics world would, and layer names.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }

		public Collider collider { get; internal set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity);
		}

		// No physics world: a ray meets nothing.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return new RaycastHit[0];
		}
	}

	public struct LayerMask
	{
		// The engine's built-in layers; a project's own layer names take the free slots 8 to 31 as they are first asked for.
		static readonly List<string> sNames = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null
		};

		int mMask;

		public static implicit operator int(LayerMask mask)
		{
			return mask.mMask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.mMask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			int layer = sNames.IndexOf(layerName);
			if (layer >= 0 || string.IsNullOrEmpty(layerName))
				return layer;
			if (sNames.Count >= 32)
				return -1;
			sNames.Add(layerName);
			return sNames.Count - 1;
		}
	}
}
