// Small working version of NGUI's EventDelegate, written for this project: lists of callbacks that really run.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[Serializable]
	public class Parameter
	{
		/// <summary>
		/// Holds only a fixed value; NGUI's Parameter can also take an object and a field or
		/// property name and read that member each time the delegate runs.
		/// </summary>
		public object value;

		public Parameter()
		{
		}

		public Parameter(object value)
		{
			this.value = value;
		}
	}

	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[NonSerialized] Callback mCallback;
	[NonSerialized] MethodInfo mMethod;
	[SerializeField] Parameter[] mParameters;
	public bool oneShot;

	public EventDelegate()
	{
	}

	public EventDelegate(Callback call)
	{
		Set(call);
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		Set(target, methodName);
	}

	public MonoBehaviour target
	{
		get { return mTarget; }
		set { Set(value, mMethodName); }
	}

	public string methodName
	{
		get { return mMethodName; }
		set { Set(mTarget, value); }
	}

	// One slot per parameter of the target method, filled by the caller before Execute.
	public Parameter[] parameters
	{
		get
		{
			if (mParameters == null)
			{
				MethodInfo m = FindMethod();
				int count = m != null ? m.GetParameters().Length : 0;
				mParameters = new Parameter[count];
				for (int i = 0; i < count; i++)
				{
					mParameters[i] = new Parameter();
				}
			}
			return mParameters;
		}
	}

	void Set(Callback call)
	{
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = call != null ? call.Method.Name : null;
		mMethod = null;
		mParameters = null;
	}

	void Set(MonoBehaviour target, string methodName)
	{
		mCallback = null;
		mTarget = target;
		mMethodName = methodName;
		mMethod = null;
		mParameters = null;
	}

	MethodInfo FindMethod()
	{
		if (mMethod == null && !ReferenceEquals(mTarget, null) && !string.IsNullOrEmpty(mMethodName))
		{
			for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == mMethodName)
					{
						mMethod = m;
						break;
					}
				}
			}
		}
		return mMethod;
	}

	public bool Execute()
	{
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		if (mTarget == null)
		{
			return false;
		}
		MethodInfo m = FindMethod();
		if (m == null)
		{
			Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName);
			return false;
		}
		Parameter[] ps = parameters;
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
		{
			args[i] = ps[i] != null ? ps[i].value : null;
		}
		m.Invoke(mTarget, args);
		return true;
	}

	public override bool Equals(object obj)
	{
		Callback call = obj as Callback;
		if (call != null)
		{
			return mCallback != null ? mCallback.Equals(call) : (ReferenceEquals(mTarget, call.Target) && mMethodName == call.Method.Name);
		}
		EventDelegate del = obj as EventDelegate;
		if (del != null)
		{
			if (mCallback != null && del.mCallback != null)
			{
				return mCallback.Equals(del.mCallback);
			}
			return ReferenceEquals(mTarget, del.mTarget) && mMethodName == del.mMethodName;
		}
		return false;
	}

	public override int GetHashCode()
	{
		return mMethodName != null ? mMethodName.GetHashCode() : 0;
	}

	public override string ToString()
	{
		return (mTarget != null ? mTarget.GetType().Name + "." : "") + mMethodName;
	}

	// Runs every delegate the list holds when the call starts; one-shot ones leave the list after they ran.
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null)
			{
				continue;
			}
			if (del.oneShot)
			{
				list.Remove(del);
			}
			del.Execute();
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			return null;
		}
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null)
		{
			return;
		}
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		return Add(list, callback, false);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null)
		{
			return null;
		}
		foreach (EventDelegate existing in list)
		{
			if (existing != null && existing.Equals(callback))
			{
				return existing;
			}
		}
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		Add(list, del, del != null && del.oneShot);
	}

	public static void Add(List<EventDelegate> list, EventDelegate del, bool oneShot)
	{
		if (list == null || del == null)
		{
			return;
		}
		bool hasParameters = del.mParameters != null && del.mParameters.Length > 0;
		foreach (EventDelegate existing in list)
		{
			if (!hasParameters && existing != null && existing.Equals(del))
			{
				return;
			}
		}
		del.oneShot = oneShot;
		list.Add(del);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		// Removes every matching entry, while NGUI's Remove takes out only the first match and
		// returns.
		return list != null && list.RemoveAll(d => d != null && d.Equals(callback)) > 0;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate del)
	{
		return list != null && list.RemoveAll(d => d != null && d.Equals(del)) > 0;
	}
}
