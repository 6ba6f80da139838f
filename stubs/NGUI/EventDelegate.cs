// Stand-in for NGUI's EventDelegate: a callback, or a method named on a target, run by Execute.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	Callback mCall;
	MonoBehaviour mTarget;
	string mMethodName;

	public EventDelegate(Callback call)
	{
		mCall = call;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Calls the callback, or the target's method (any access); nothing when its object was destroyed.</summary>
	public void Execute()
	{
		Object owner = mCall != null ? mCall.Target as Object : mTarget;
		if ((object)owner != null && owner == null)
		{
			return;
		}
		if (mCall != null)
		{
			mCall();
		}
		else if (mTarget != null)
		{
			MethodInfo m = Engine.FindMethod(mTarget.GetType(), mMethodName, 0);
			if (m != null)
			{
				Engine.Invoke(mTarget, m, null);
			}
		}
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list != null)
		{
			foreach (EventDelegate d in list.ToArray())
			{
				d?.Execute();
			}
		}
	}
}
