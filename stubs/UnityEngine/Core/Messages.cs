// Stands in for the Unity engine: calls script methods by name, as the engine's messages do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		class Method
		{
			public MethodInfo info;
			public Type parameter;
		}

		static readonly Dictionary<Type, Dictionary<string, List<Method>>> sCache = new Dictionary<Type, Dictionary<string, List<Method>>>();

		// Methods of that name with at most one parameter, the most derived first, private ones of base classes too.
		static List<Method> Find(Type type, string name)
		{
			Dictionary<string, List<Method>> byName;
			if (!sCache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, List<Method>>();
				sCache[type] = byName;
			}
			List<Method> list;
			if (byName.TryGetValue(name, out list))
				return list;
			list = new List<Method>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
						continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length > 1)
						continue;
					Method method = new Method();
					method.info = m;
					method.parameter = ps.Length == 1 ? ps[0].ParameterType : null;
					list.Add(method);
				}
			}
			byName[name] = list;
			return list;
		}

		static Method Pick(List<Method> methods, object value, bool hasValue)
		{
			Method none = null, one = null;
			foreach (Method m in methods)
			{
				if (m.parameter == null)
				{
					if (none == null)
						none = m;
				}
				else if (one == null && (value == null || m.parameter.IsInstanceOfType(value)))
				{
					one = m;
				}
			}
			if (!hasValue)
				return none;
			if (value != null)
				return one ?? none;
			return none ?? one;
		}

		static object Invoke(MonoBehaviour target, Method m, object value)
		{
			object[] args = null;
			if (m.parameter != null)
				args = new object[] { value == null && m.parameter.IsValueType ? Activator.CreateInstance(m.parameter) : value };
			try
			{
				return m.info.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// Calls the named message on one script; a message written as a coroutine is started as one.
		internal static bool Call(MonoBehaviour target, string name)
		{
			return Call(target, name, null, false);
		}

		internal static bool Call(MonoBehaviour target, string name, object value)
		{
			return Call(target, name, value, true);
		}

		static bool Call(MonoBehaviour target, string name, object value, bool hasValue)
		{
			Method m = Pick(Find(target.GetType(), name), value, hasValue);
			if (m == null)
				return false;
			IEnumerator routine = Invoke(target, m, value) as IEnumerator;
			if (routine != null && !target.mDestroyed && target.mGameObject.activeInHierarchy)
				Engine.StartCoroutine(target, routine, null);
			return true;
		}

		// SendMessage: every script on the object that has the method gets it.
		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.mComponents.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.mDestroyed && Call(mb, name, value, true))
					received = true;
			}
			return received;
		}

		// StartCoroutine by name: the routine that the method returns.
		internal static IEnumerator CallForRoutine(MonoBehaviour target, string name)
		{
			Method m = Pick(Find(target.GetType(), name), null, false);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.info.ReturnType))
				return null;
			return Invoke(target, m, null) as IEnumerator;
		}
	}
}
