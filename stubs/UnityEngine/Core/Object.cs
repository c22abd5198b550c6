// Stands in for the Unity engine: the base of every engine object (name, Instantiate, Destroy, null when destroyed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Gives each engine object a name, an ID counted up from 1 and a destroyed flag that makes it
	/// equal null; Destroy and DestroyImmediate pass live objects to Engine.
	/// </summary>
	public class Object
	{
		static int sNextInstanceID = 0;

		internal string mName = "";
		internal bool mDestroyed;
		internal int mInstanceID;

		public Object()
		{
			mInstanceID = NewInstanceID();
		}

		internal static int NewInstanceID()
		{
			return ++sNextInstanceID;
		}

		public string name
		{
			get
			{
				Component c = this as Component;
				if (c != null && !ReferenceEquals(c.mGameObject, null))
					return c.mGameObject.mName;
				return mName;
			}
			set
			{
				Component c = this as Component;
				if (c != null && !ReferenceEquals(c.mGameObject, null))
					c.mGameObject.mName = value;
				else
					mName = value;
			}
		}

		public int GetInstanceID()
		{
			return mInstanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return mInstanceID;
		}

		// Destroyed objects compare equal to null, as in the engine.
		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.mDestroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xRef = ReferenceEquals(x, null);
			bool yRef = ReferenceEquals(y, null);
			if (xRef && yRef)
				return true;
			if (yRef)
				return x.mDestroyed;
			if (xRef)
				return y.mDestroyed;
			// Two different destroyed objects compare unequal in this stub, unlike Unity, which
			// counts both as null and calls them equal.
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original);
		}

		// The object goes at the end of the frame.
		public static void Destroy(Object obj)
		{
			if (IsNull(obj))
				return;
			Engine.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj))
				return;
			Engine.DestroyNow(obj);
		}

		// The stand-in has one scene that no level load replaces, so every object already outlives loads.
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		static Object[] FindObjectsOfType(Type type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
					result.Add(go);
				foreach (Component c in go.mComponents)
				{
					if (type.IsInstanceOfType(c))
						result.Add(c);
				}
			}
			return result.ToArray();
		}
	}
}
