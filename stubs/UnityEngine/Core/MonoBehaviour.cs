// Stands in for the Unity engine: a script component whose messages (Awake, Start, Update...) are called by name.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool mAwakeCalled;
		internal bool mStartCalled;
		internal bool mEnableCalled;

		// The object became active in the hierarchy (or this was added to an active object).
		internal void Activate()
		{
			if (!mAwakeCalled)
			{
				mAwakeCalled = true;
				Messages.Call(this, "Awake");
			}
			if (mEnabled && !mEnableCalled && !mDestroyed && mGameObject.activeInHierarchy)
			{
				mEnableCalled = true;
				Messages.Call(this, "OnEnable");
			}
		}

		// The object left the hierarchy's active part, or this is destroyed: its coroutines end as well.
		internal void Deactivate(bool stopCoroutines)
		{
			if (mEnableCalled)
			{
				mEnableCalled = false;
				Messages.Call(this, "OnDisable");
			}
			if (stopCoroutines)
				Engine.StopCoroutines(this, null);
		}

		internal void EnabledChanged()
		{
			if (!mGameObject.activeInHierarchy)
				return;
			if (mEnabled)
				Activate();
			else
				Deactivate(false);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine_Auto(IEnumerator routine)
		{
			return StartCoroutine(routine);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			IEnumerator routine = Messages.CallForRoutine(this, methodName);
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, c => c.mMethodName == methodName);
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this, null);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
