// Stands in for NGUI's EventDelegate: a callback or a method named on a target, run in lists.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	public MonoBehaviour target;
	public string methodName;
	public bool oneShot;
	Callback m_callback;

	public EventDelegate() { }
	public EventDelegate(Callback call) { m_callback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public void Execute()
	{
		if (m_callback != null)
		{
			m_callback();
			return;
		}
		if (target == null || string.IsNullOrEmpty(methodName)) return;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			// Only parameterless methods are found here, whereas NGUI's EventDelegate also calls
			// methods that take its stored parameters.
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null)
			{
				m.Invoke(target, null);
				return;
			}
		}
	}

	public static void Add(List<EventDelegate> list, Callback call) { Add(list, call, false); }

	public static void Add(List<EventDelegate> list, Callback call, bool oneShot)
	{
		EventDelegate del = new EventDelegate(call);
		del.oneShot = oneShot;
		Add(list, del);
	}

	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		foreach (EventDelegate d in list)
			if (d.m_callback == del.m_callback && d.target == del.target && d.methodName == del.methodName) return;
		list.Add(del);
	}

	public static void Remove(List<EventDelegate> list, Callback call)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].m_callback == call)
			{
				list.RemoveAt(i);
				return;
			}
		}
	}

	// Runs the delegates the list holds now; those a callback removes are skipped, one-shots dropped.
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			if (!list.Contains(del)) continue;
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}
}
