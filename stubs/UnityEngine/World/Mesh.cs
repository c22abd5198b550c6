// Stands in for the Unity engine: Mesh and MeshFilter, which keep the geometry set on them (nothing is drawn).
namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];
		Vector3[] mNormals = new Vector3[0];
		Vector2[] mUV = new Vector2[0];
		Color[] mColors = new Color[0];
		int[] mTriangles = new int[0];
		Bounds mBounds;

		// Each read gives a copy, as in the engine.
		public Vector3[] vertices
		{
			get { return (Vector3[])mVertices.Clone(); }
			set { mVertices = (Vector3[])value.Clone(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])mNormals.Clone(); }
			set { mNormals = (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])mUV.Clone(); }
			set { mUV = (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])mColors.Clone(); }
			set { mColors = (Color[])value.Clone(); }
		}

		// Indices past the vertices are refused, as in the engine.
		public int[] triangles
		{
			get { return (int[])mTriangles.Clone(); }
			set
			{
				foreach (int i in value)
				{
					if (i < 0 || i >= mVertices.Length)
					{
						Debug.LogError("Mesh.triangles is out of bounds: the supplied triangle array references vertices that do not exist.");
						return;
					}
				}
				mTriangles = (int[])value.Clone();
				RecalculateBounds();
			}
		}

		internal Bounds bounds
		{
			get { return mBounds; }
		}

		public void RecalculateBounds()
		{
			if (mVertices.Length == 0)
			{
				mBounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(mVertices[0], Vector3.zero);
			foreach (Vector3 v in mVertices)
				b.Encapsulate(v);
			mBounds = b;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh mMesh;

		// A filter with no mesh gets a new empty one when first asked, as in the engine.
		public Mesh mesh
		{
			get
			{
				if (mMesh == null)
					mMesh = new Mesh();
				return mMesh;
			}
			set { mMesh = value; }
		}
	}
}
