// Stands in for the Unity engine: the frame loop that runs objects, messages, coroutines and destruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// The host's part: the start example and the tests drive frames with this; the scripts never call it.
	public static class Engine
	{
		// Raised after LoadLevel has cleared the scene, with the level's name, so the host can build it.
		public static event Action<string> LevelLoaded;

		// Runs one frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end-of-frame waits, then destruction.
		public static void Step(float deltaTime = 1f / 30f)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;

			RunStarts();
			sFixedTime += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && sFixedTime >= Time.fixedDeltaTime)
			{
				sFixedTime -= Time.fixedDeltaTime;
				CallAll("FixedUpdate");
			}
			CallAll("Update");
			RunInvokes();
			RunCoroutines(false);
			CallAll("LateUpdate");
			RunCoroutines(true);
			RunDestroyQueue();

			if (sPendingLevel != null)
			{
				string level = sPendingLevel;
				sPendingLevel = null;
				foreach (GameObject go in SceneObjects())
				{
					if (go.transform.mParent == null && !go.mDontDestroyOnLoad && !go.mDestroyed)
						DestroyNow(go);
				}
				sLevelLoadTime = Time.time;
				if (LevelLoaded != null)
					LevelLoaded(level);
			}
		}

		// Unloads the scene at the end of this frame, keeping objects marked DontDestroyOnLoad.
		public static void LoadLevel(string name)
		{
			sPendingLevel = name;
		}

		// The application went to the background (true) or came back (false).
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (mb.mDestroyed || !mb.mGameObject.activeInHierarchy)
					continue;
				Messages.Call(mb, "OnApplicationFocus", !paused);
				Messages.Call(mb, "OnApplicationPause", paused);
			}
		}

		// Forgets every object and coroutine without calling them, and sets Time back to zero.
		public static void Reset()
		{
			foreach (GameObject go in sObjects)
			{
				go.mDestroyed = true;
				foreach (Component c in go.mComponents)
					c.mDestroyed = true;
			}
			sObjects.Clear();
			sBehaviours.Clear();
			sCoroutines.Clear();
			sDestroyQueue.Clear();
			sInvokes.Clear();
			sPendingLevel = null;
			sFixedTime = 0f;
			sLevelLoadTime = 0f;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
		}

		// ---- engine internals ----

		class DestroyEntry
		{
			public Object target;
			public float time;
		}

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<DestroyEntry> sDestroyQueue = new List<DestroyEntry>();
		static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
		static string sPendingLevel;
		static float sFixedTime;
		internal static float sLevelLoadTime;
		static bool sEndOfFrame;

		internal static void Register(GameObject go)
		{
			sObjects.Add(go);
		}

		internal static void Register(MonoBehaviour mb)
		{
			sBehaviours.Add(mb);
		}

		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in sObjects)
			{
				if (!go.mDestroyed)
					list.Add(go);
			}
			return list;
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour mb in sBehaviours.ToArray())
				{
					if (mb.mStartCalled || !mb.mEnableCalled || mb.mDestroyed)
						continue;
					mb.mStartCalled = true;
					any = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in sBehaviours.ToArray())
			{
				if (mb.mStartCalled && mb.mEnableCalled && !mb.mDestroyed)
					Messages.Call(mb, message);
			}
		}

		// ---- Destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			DestroyEntry e = new DestroyEntry();
			e.target = obj;
			e.time = Time.time + delay;
			sDestroyQueue.Add(e);
		}

		static void RunDestroyQueue()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (DestroyEntry e in sDestroyQueue.ToArray())
				{
					if (e.time > Time.time)
						continue;
					sDestroyQueue.Remove(e);
					any = true;
					if (!e.target.mDestroyed)
						DestroyNow(e.target);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> subtree = go.Subtree();
				foreach (GameObject g in subtree)
				{
					foreach (Component c in g.mComponents.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.mDestroyed)
							mb.Deactivate(true);
					}
				}
				foreach (GameObject g in subtree)
				{
					foreach (Component c in g.mComponents.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.mDestroyed && mb.mAwakeCalled)
							Messages.Call(mb, "OnDestroy");
					}
				}
				Transform parent = go.transform.mParent;
				if (parent != null)
				{
					parent.mChildren.Remove(go.transform);
					go.transform.mParent = null;
				}
				foreach (GameObject g in subtree)
				{
					g.mDestroyed = true;
					foreach (Component c in g.mComponents)
					{
						c.mDestroyed = true;
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null)
							Forget(mb);
					}
					sObjects.Remove(g);
				}
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			if (comp != null)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					mb.Deactivate(true);
					if (mb.mAwakeCalled)
						Messages.Call(mb, "OnDestroy");
					Forget(mb);
				}
				comp.mDestroyed = true;
				if (comp.mGameObject != null)
					comp.mGameObject.RemoveComponent(comp);
				return;
			}
			obj.mDestroyed = true;
		}

		static void Forget(MonoBehaviour mb)
		{
			sBehaviours.Remove(mb);
			StopCoroutines(mb, null);
			sInvokes.RemoveAll(e => e.owner == mb);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.method = method;
			e.time = Time.time + time;
			sInvokes.Add(e);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in sInvokes.ToArray())
			{
				if (e.time > Time.time || !sInvokes.Contains(e))
					continue;
				sInvokes.Remove(e);
				if (e.owner.mGameObject.activeInHierarchy && e.owner.enabled)
					Messages.Call(e.owner, e.method);
			}
		}

		// ---- Coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (owner.mDestroyed || !owner.mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.mOwner = owner;
			c.mRoutine = routine;
			c.mMethodName = methodName;
			sCoroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (c.mOwner == owner && (match == null || match(c)))
				{
					c.mDone = true;
					sCoroutines.Remove(c);
				}
			}
		}

		// Runs the coroutine up to its next yield and notes what it waits on.
		static void Advance(Coroutine c)
		{
			if (c.mDone)
				return;
			bool more;
			try
			{
				more = c.mRoutine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				Finish(c);
				return;
			}
			object wait = c.mRoutine.Current;
			c.mWaitOn = wait;
			c.mYieldFrame = Time.frameCount;
			c.mYieldedAtEndOfFrame = sEndOfFrame;
			WaitForSeconds seconds = wait as WaitForSeconds;
			if (seconds != null)
				c.mResumeTime = Time.time + seconds.mSeconds;
			IEnumerator nested = wait as IEnumerator;
			if (nested != null && !(wait is CustomYieldInstruction))
			{
				Coroutine child = new Coroutine();
				child.mOwner = c.mOwner;
				child.mRoutine = nested;
				c.mWaitOn = child;
				sCoroutines.Add(child);
				Advance(child);
			}
		}

		static void Finish(Coroutine c)
		{
			if (c.mDone)
				return;
			c.mDone = true;
			sCoroutines.Remove(c);
			// A coroutine that waited on this one goes on at once.
			foreach (Coroutine waiting in sCoroutines.ToArray())
			{
				if (waiting.mWaitOn == c && !waiting.mDone)
					Advance(waiting);
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object wait = c.mWaitOn;
			if (wait is WaitForEndOfFrame)
				return endOfFrame && (c.mYieldFrame < Time.frameCount || !c.mYieldedAtEndOfFrame);
			if (endOfFrame || c.mYieldFrame >= Time.frameCount)
				return false;
			Coroutine other = wait as Coroutine;
			if (other != null)
				return other.mDone;
			if (wait is WaitForSeconds)
				return Time.time >= c.mResumeTime;
			CustomYieldInstruction custom = wait as CustomYieldInstruction;
			if (custom != null)
				return !custom.keepWaiting;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			sEndOfFrame = endOfFrame;
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (!c.mDone && Ready(c, endOfFrame))
					Advance(c);
			}
			sEndOfFrame = false;
		}
	}
}
