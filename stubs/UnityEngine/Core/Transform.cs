// Stands in for the Unity engine: position, rotation and scale of a GameObject in its parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Stores local position, rotation and scale with a parent link and child list, and computes
	/// world values by walking up the parents. Reparenting keeps the world pose, relinks child
	/// lists and, if active-in-hierarchy changed, notifies the subtree with each object's previous
	/// state.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value); }
		}

		// The new parent keeps this object where it stands in the world.
		void SetParent(Transform parent)
		{
			if (ReferenceEquals(parent, null) || parent.mDestroyed)
				parent = null;
			if (parent == mParent)
				return;
			for (Transform p = parent; p != null; p = p.mParent)
			{
				if (p == this)
					return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = mGameObject.activeInHierarchy;
			List<GameObject> subtree = mGameObject.Subtree();
			List<bool> before = new List<bool>();
			foreach (GameObject go in subtree)
				before.Add(go.activeInHierarchy);

			if (mParent != null)
				mParent.mChildren.Remove(this);
			mParent = parent;
			if (parent != null)
				parent.mChildren.Add(this);

			position = pos;
			rotation = rot;
			Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
			mLocalScale = new Vector3(Divide(scale.x, ps.x), Divide(scale.y, ps.y), Divide(scale.z, ps.z));
			if (wasActive != mGameObject.activeInHierarchy)
			{
				for (int i = 0; i < subtree.Count; i++)
					subtree[i].ActiveChanged(before[i]);
			}
		}

		static float Divide(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		// Local point of this transform to world space, through every parent.
		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = mLocalRotation * Vector3.Scale(mLocalScale, position) + mLocalPosition;
			return mParent == null ? p : mParent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = mParent == null ? position : mParent.InverseTransformPoint(position);
			p = Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition);
			return new Vector3(Divide(p.x, mLocalScale.x), Divide(p.y, mLocalScale.y), Divide(p.z, mLocalScale.z));
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.mParent != null)
					t = t.mParent;
				return t;
			}
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		public int GetChildCount()
		{
			return mChildren.Count;
		}

		public Transform GetChild(int index)
		{
			return mChildren[index];
		}

		// Finds a child by name, or by a path of names joined with '/'.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in t.mChildren)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public void DetachChildren()
		{
			foreach (Transform child in mChildren.ToArray())
				child.parent = null;
		}

		/// <summary>
		/// Walks a copy of the children taken here, unlike Unity, which reads the live list by
		/// index, so reparenting during a loop skips nothing.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return mChildren.ToArray().GetEnumerator();
		}
	}
}
