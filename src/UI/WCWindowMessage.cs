using UnityEngine;

/// <summary>
/// Sits on a window that covers another one (see WCSlideWindow) and tells the covered window once
/// when the cover goes: when it is destroyed, or already when it is turned off.
/// </summary>
public class WCWindowMessage : MonoBehaviour
{
	public enum Event
	{
		Destroy,
		Deactive,
	}

	Event mEvent;
	WCSlideWindow mListener;

	public void Listen(Event _event, WCSlideWindow _listener)
	{
		mEvent = _event;
		mListener = _listener;
	}

	void OnDisable()
	{
		if (mEvent == Event.Deactive)
		{
			Notify();
		}
	}

	void OnDestroy()
	{
		Notify();
	}

	void Notify()
	{
		WCSlideWindow listener = mListener;
		mListener = null;
		if (listener != null)
		{
			listener.SlideUp();
		}
	}
}
