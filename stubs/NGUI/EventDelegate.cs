// Stand-in for the NGUI plug-in: a call to a method of a component by name, with its parameters' values, and the
// button whose click runs its list of them.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public class Parameter
	{
		public object value;
	}

	const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters = new Parameter[0];

	readonly MethodInfo m_Method;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
		m_Method = target.GetType().GetMethod(methodName, Flags);
		parameters = new Parameter[m_Method.GetParameters().Length];
		for (int i = 0; i < parameters.Length; i++)
			parameters[i] = new Parameter();
	}

	public void Execute()
	{
		m_Method.Invoke(target, System.Array.ConvertAll(parameters, p => p.value));
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
			d.Execute();
	}
}
