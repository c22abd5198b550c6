// Stands in for the Unity engine: a named object in the scene that holds a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		internal bool mActiveSelf = true;
		Transform mTransform;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			mName = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			Engine.Register(this);
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any int is accepted here. Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// The setter stores any string. Unity throws when the tag is not defined in the project.
		/// </summary>
		public string tag
		{
			get { return mTag; }
			set { mTag = value; }
		}

		public bool activeSelf
		{
			get { return mActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.mParent)
				{
					if (!t.mGameObject.mActiveSelf)
						return false;
				}
				return !mDestroyed;
			}
		}

		// The old engine's flag: reads as activeInHierarchy, sets as SetActive.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
				return;
			List<GameObject> subtree = Subtree();
			List<bool> before = new List<bool>();
			foreach (GameObject go in subtree)
				before.Add(go.activeInHierarchy);
			mActiveSelf = value;
			for (int i = 0; i < subtree.Count; i++)
				subtree[i].ActiveChanged(before[i]);
		}

		public void SetActiveRecursively(bool state)
		{
			List<GameObject> subtree = Subtree();
			List<bool> before = new List<bool>();
			foreach (GameObject go in subtree)
				before.Add(go.activeInHierarchy);
			foreach (GameObject go in subtree)
				go.mActiveSelf = state;
			for (int i = 0; i < subtree.Count; i++)
				subtree[i].ActiveChanged(before[i]);
		}

		// Calls Awake, OnEnable or OnDisable on this object's behaviours after its active state moved.
		internal void ActiveChanged(bool wasActive)
		{
			bool now = activeInHierarchy;
			if (now == wasActive)
				return;
			foreach (Component c in mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.mDestroyed)
					continue;
				if (now)
					mb.Activate();
				else
					mb.Deactivate(true);
			}
		}

		// This object and all below it, parents before children.
		internal List<GameObject> Subtree()
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(list);
			return list;
		}

		void AddSubtree(List<GameObject> list)
		{
			list.Add(this);
			foreach (Transform child in mTransform.mChildren)
				child.mGameObject.AddSubtree(list);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return mTransform;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null)
					AddComponent(rc.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.mGameObject = this;
			mComponents.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Engine.Register(mb);
				if (activeInHierarchy)
					mb.Activate();
			}
			return c;
		}

		internal void RemoveComponent(Component c)
		{
			mComponents.Remove(c);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
			{
				if (type.IsInstanceOfType(c) && !c.mDestroyed)
					return c;
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in mComponents)
			{
				Type t = c.GetType();
				if ((t.Name == type || t.FullName == type) && !c.mDestroyed)
					return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
			{
				if (c is T && !c.mDestroyed)
					list.Add((T)(object)c);
			}
			return list.ToArray();
		}

		internal Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in mComponents)
			{
				if (type.IsInstanceOfType(c) && !c.mDestroyed)
					list.Add(c);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		Component GetComponentInChildren(Type type)
		{
			foreach (GameObject go in Subtree())
			{
				if (!go.activeInHierarchy)
					continue;
				Component c = go.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (Component c in ComponentsInChildren(typeof(T), includeInactive))
				list.Add((T)(object)c);
			return list.ToArray();
		}

		List<Component> ComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in Subtree())
			{
				if (!includeInactive && !go.activeInHierarchy)
					continue;
				list.AddRange(go.GetComponents(type));
			}
			return list;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		Component GetComponentInParent(Type type)
		{
			for (Transform t = mTransform; t != null; t = t.mParent)
			{
				if (!t.mGameObject.activeInHierarchy)
					continue;
				Component c = t.mGameObject.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in Subtree())
			{
				if (go.activeInHierarchy && Messages.Send(go, methodName, parameter))
					received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// Finds an active object by name, or by a path from a root object when the name holds '/'.
		public static GameObject Find(string name)
		{
			if (name == null)
				return null;
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.mTransform.mParent != null || go.mName != rootName)
						continue;
					Transform found = slash < 0 ? go.mTransform : go.mTransform.Find(path.Substring(slash + 1));
					if (found != null && found.mGameObject.activeInHierarchy)
						return found.mGameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.mName == name && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		/// <summary>
		/// An unknown tag just gives an empty array in this stub. Unity throws for a tag that is
		/// not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.mTag == tag && go.activeInHierarchy)
					list.Add(go);
			}
			return list.ToArray();
		}
	}
}
