// Stands in for the Unity engine: Rect, x and y at its minimum corner.
using System.Globalization;

namespace UnityEngine
{
	public struct Rect
	{
		float mX;
		float mY;
		float mWidth;
		float mHeight;

		public Rect(float left, float top, float width, float height)
		{
			mX = left;
			mY = top;
			mWidth = width;
			mHeight = height;
		}

		public float x { get { return mX; } set { mX = value; } }
		public float y { get { return mY; } set { mY = value; } }
		public float width { get { return mWidth; } set { mWidth = value; } }
		public float height { get { return mHeight; } set { mHeight = value; } }

		public void Set(float left, float top, float width, float height)
		{
			mX = left;
			mY = top;
			mWidth = width;
			mHeight = height;
		}

		/// <summary>
		/// These edges are read-only in this stub, unlike Unity, where setting xMin, yMin, xMax or
		/// yMax moves that edge and keeps the opposite one.
		/// </summary>
		public float xMin { get { return mX; } }
		public float yMin { get { return mY; } }
		public float xMax { get { return mX + mWidth; } }
		public float yMax { get { return mY + mHeight; } }

		public Vector2 center { get { return new Vector2(mX + mWidth / 2f, mY + mHeight / 2f); } }

		// The minimum edges are inside, the maximum edges outside.
		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public bool Contains(Vector3 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mWidth, mHeight);
		}
	}
}
