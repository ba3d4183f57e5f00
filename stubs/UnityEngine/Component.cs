// Stand-in for the Unity engine (UnityEngine): components, behaviours and scripts, with the lifecycle the
// engine drives (Awake, OnEnable, Start, OnDisable, OnDestroy), coroutines and Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Attaches scripts to game objects and drives their lifecycle: RefreshState, run whenever
	/// activity or enabled changes, does nothing for a destroyed or unregistered object, sends
	/// Awake the first time the object is active in the hierarchy, then OnEnable or OnDisable only
	/// when active-and-enabled flips, stopping coroutines if the object went inactive. Destroying
	/// sends only the OnDisable and OnDestroy the component had earned, then detaches it. Lookups
	/// and messages forward to the game object; coroutines and Invoke calls are queued in
	/// EngineHost.
	/// </summary>
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_GameObject;
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] internal bool m_CallbacksEnabled;
		[NonSerialized] internal bool m_Started;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }

		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

		internal virtual bool enabledSelf { get { return true; } }

		// Awake the first time the object is active; OnEnable or OnDisable when active-and-enabled changes.
		internal void RefreshState()
		{
			if (m_Destroyed || !m_GameObject.m_Registered)
				return;
			if (!m_Awoken && m_GameObject.activeInHierarchy)
			{
				m_Awoken = true;
				EngineHost.SendLifecycle(this, "Awake");
			}
			bool active = m_GameObject.activeInHierarchy;
			bool wanted = m_Awoken && active && enabledSelf && !m_Destroyed;
			if (wanted == m_CallbacksEnabled)
				return;
			m_CallbacksEnabled = wanted;
			if (!active)
				EngineHost.StopCoroutines(this);
			EngineHost.SendLifecycle(this, wanted ? "OnEnable" : "OnDisable");
		}

		internal override void DestroyObject()
		{
			if (m_CallbacksEnabled)
			{
				m_CallbacksEnabled = false;
				EngineHost.SendLifecycle(this, "OnDisable");
			}
			if (m_Awoken)
				EngineHost.SendLifecycle(this, "OnDestroy");
			EngineHost.StopCoroutines(this);
			m_Destroyed = true;
			m_GameObject.m_Components.Remove(this);
		}

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				RefreshState();
			}
		}

		internal override bool enabledSelf { get { return m_Enabled; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!", this);
				return null;
			}
			return EngineHost.StartCoroutine(this, routine);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = EngineHost.FindMethod(GetType(), methodName, value != null);
			if (m == null || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!", this);
				return null;
			}
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			return EngineHost.StartCoroutine(this, routine);
		}

		public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }

		public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time); }
		public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
	}

	// What the engine puts in place of a script whose class is gone: GetComponents lists it, and it reads as null.
	sealed class MissingScript : MonoBehaviour
	{
		public MissingScript() { m_Destroyed = true; }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object m_WaitingFor;
		internal float m_ResumeTime;
		internal int m_LastStepFrame;
		internal bool m_Done;
	}
}
