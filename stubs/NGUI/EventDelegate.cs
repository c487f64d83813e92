// Stand-in of NGUI: EventDelegate, the callbacks of UITweener.onFinished.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback _call) { mCallback = _call; }

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	/// <summary>Calls each delegate of the list as it was on entry; a callback may change the list.</summary>
	public static void Execute(List<EventDelegate> _list)
	{
		if (_list == null) return;
		foreach (EventDelegate del in _list.ToArray())
		{
			if (del != null) del.Execute();
		}
	}
}
