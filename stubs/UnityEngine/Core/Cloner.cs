// Stands in for the Unity engine: Instantiate's copy of an object with its children and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original)
		{
			if (ReferenceEquals(original, null) || original.mDestroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			Component component = original as Component;
			GameObject go = original as GameObject;
			if (component != null)
				go = component.gameObject;
			if (go == null)
				return CloneAsset(original);

			// Objects and components first, then their fields, then Awake once the whole copy stands.
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(go, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			}
			copy.mName = go.mName + "(Clone)";
			copy.transform.localPosition = go.transform.position;
			copy.transform.localRotation = go.transform.rotation;
			foreach (GameObject g in copy.Subtree())
				g.ActiveChanged(false);
			return component != null ? map[component] : copy;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.mName);
			map[source] = copy;
			copy.mActiveSelf = source.mActiveSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			Transform t = copy.transform;
			map[source.transform] = t;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			foreach (Component c in source.mComponents)
			{
				if (c is Transform || c.mDestroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.mGameObject = copy;
				copy.mComponents.Add(cc);
				MonoBehaviour mb = cc as MonoBehaviour;
				if (mb != null)
				{
					mb.mEnabled = ((MonoBehaviour)c).mEnabled;
					Engine.Register(mb);
				}
				else if (cc is Behaviour)
				{
					((Behaviour)cc).mEnabled = ((Behaviour)c).mEnabled;
				}
				map[c] = cc;
			}
			foreach (Transform child in source.transform.mChildren)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.mParent = t;
				t.mChildren.Add(childCopy.transform);
			}
			return copy;
		}

		// A material, mesh or other asset: a copy of all its fields.
		static Object CloneAsset(Object original)
		{
			Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
			for (Type t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
					f.SetValue(copy, CopyValue(f.GetValue(original), null, 0));
			}
			copy.mInstanceID = Object.NewInstanceID();
			copy.mName = original.mName + "(Clone)";
			return copy;
		}

		// Scripts get their serialized fields (public, or marked SerializeField); other components all their fields.
		static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			bool script = source is MonoBehaviour;
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (script && !IsSerialized(f))
						continue;
					f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
				}
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
				return false;
			return IsSerializable(f.FieldType);
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
				return true;
			if (type.IsArray)
				return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
			if (type.IsGenericType)
				return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
				return false;
			if (type.IsValueType && type.Namespace == "UnityEngine")
				return true;
			return type.IsDefined(typeof(SerializableAttribute), false);
		}

		// Engine objects in the copied tree point at their copies; arrays, lists and serializable classes are copied.
		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null)
				return null;
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				if (map != null && map.TryGetValue(obj, out mapped))
					return mapped;
				return obj;
			}
			Type type = value.GetType();
			// Past a nesting depth of 7, a value is shared with the original instead of being
			// copied. Unity's serialization copies plain serializable classes by value and stops
			// at its own depth limit, so its clone would not hold the same object.
			if (type.IsPrimitive || type.IsEnum || value is string || depth > 7)
				return value;
			Array array = value as Array;
			if (array != null && type.GetArrayRank() == 1)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (map != null && !type.IsValueType && type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(Flags))
					{
						if (!f.IsDefined(typeof(NonSerializedAttribute), false))
							f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
					}
				}
				return copy;
			}
			return value;
		}
	}
}
