// Stands in for the Unity engine: the frame loop that runs objects, messages, coroutines and destruction.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// The host's part: the start example and the tests drive frames with this; the scripts never call it.
	public static class Engine
	{
		// Runs one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, end-of-frame waits, then destruction.
		public static void Step(float deltaTime = 1f / 30f)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += Time.deltaTime;

			RunStarts();
			sFixedTime += Time.deltaTime;
			// The remainder carries over between Steps, and nothing limits the catch-up. A single
			// Step of one second from a zero remainder runs FixedUpdate about 50 times in a row.
			// Unity clamps a long frame by its maximum allowed timestep.
			while (sFixedTime >= FixedDeltaTime)
			{
				sFixedTime -= FixedDeltaTime;
				// Time.deltaTime keeps the whole frame's value during these calls. In Unity,
				// Time.deltaTime inside FixedUpdate reads the fixed timestep, 0.02 by default.
				CallAll("FixedUpdate");
			}
			CallAll("Update");
			RunCoroutines(false);
			CallAll("LateUpdate");
			RunCoroutines(true);
			RunDestroyQueue();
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
			sFixedTime = 0f;
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.frameCount = 0;
		}

		// ---- engine internals ----

		static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<Object> sDestroyQueue = new List<Object>();
		const float FixedDeltaTime = 0.02f;
		static float sFixedTime;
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

		internal static void QueueDestroy(Object obj)
		{
			sDestroyQueue.Add(obj);
		}

		// What OnDestroy destroys goes in the same frame.
		static void RunDestroyQueue()
		{
			while (sDestroyQueue.Count > 0)
			{
				Object target = sDestroyQueue[0];
				sDestroyQueue.RemoveAt(0);
				if (!target.mDestroyed)
					DestroyNow(target);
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
			// Any other yielded value, WaitForFixedUpdate included, acts like yield null and
			// resumes after Update of a later frame. Unity resumes WaitForFixedUpdate after
			// FixedUpdate instead.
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
