// Stand-in for the Unity engine (UnityEngine): game objects, their components and activation, and messages
// sent by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_Components = new List<Component>();
		[NonSerialized] internal bool m_ActiveSelf = true;
		[NonSerialized] internal bool m_Registered;
		[NonSerialized] internal bool m_KeepOnLoad;
		[NonSerialized] Transform m_Transform;

		/// <summary>
		/// Any int is accepted as a layer here, unlike Unity, which rejects a layer outside 0 to
		/// 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws for a tag that is not
		/// defined in the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (register)
				EngineHost.Register(this);
		}

		// The first active object of that name.
		public static GameObject Find(string name)
		{
			// Only the whole name is compared here, so a name with slashes never matches, unlike
			// Unity, which reads it as a path down the hierarchy.
			foreach (GameObject go in EngineHost.SceneObjects())
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get { return m_ActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			RefreshHierarchyState();
		}

		// Runs Awake, OnEnable and OnDisable wherever the activation of this object or its children changed.
		internal void RefreshHierarchyState()
		{
			if (!m_Registered || m_Destroyed)
				return;
			foreach (Component c in m_Components.ToArray())
				c.RefreshState();
			for (int i = 0; i < m_Transform.m_Children.Count; i++)
				m_Transform.m_Children[i].gameObject.RefreshHierarchyState();
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
			{
				Debug.LogError("Can't add component 'Transform' to " + name + " because such a component is already added to the game object!", this);
				return null;
			}
			// The RequireComponent and DisallowMultipleComponent attributes are ignored here,
			// unlike Unity, which first adds the required components and refuses a second copy of
			// a disallowed one.
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			c.RefreshState();
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !(c is MissingScript))
					return c;
			return null;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		// Finds a component by the name of its class.
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (c.GetType().Name == type && !(c is MissingScript))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
				if (c is T)
					found.Add((T)(object)c);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in m_Components)
				if (c is T && !(c is MissingScript))
					found.Add((T)(object)c);
			for (int i = 0; i < m_Transform.m_Children.Count; i++)
				m_Transform.m_Children[i].gameObject.CollectInChildren(found, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			T[] found = GetComponentsInParent<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		// This object's components first, then its parent's, up to the root.
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.m_Components)
						if (c is T && !(c is MissingScript))
							found.Add((T)(object)c);
			return found.ToArray();
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!", this);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!", this);
		}

		bool Broadcast(string methodName, object value)
		{
			if (!activeInHierarchy)
				return false;
			bool received = Deliver(methodName, value);
			for (int i = 0; i < m_Transform.m_Children.Count; i++)
				received |= m_Transform.m_Children[i].gameObject.Broadcast(methodName, value);
			return received;
		}

		// Calls the method, public or private, on every script of this object.
		bool Deliver(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour) || !c)
					continue;
				MethodInfo m = EngineHost.FindMethod(c.GetType(), methodName, value != null);
				if (m == null)
					continue;
				received = true;
				EngineHost.Invoke(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
			}
			return received;
		}

		internal override void DestroyObject()
		{
			for (int i = m_Transform.m_Children.Count - 1; i >= 0; i--)
				m_Transform.m_Children[i].gameObject.DestroyObject();
			for (int i = m_Components.Count - 1; i >= 1; i--)
				m_Components[i].DestroyObject();
			if (m_Transform.m_Parent != null)
				m_Transform.m_Parent.m_Children.Remove(m_Transform);
			m_Transform.m_Destroyed = true;
			m_Destroyed = true;
			EngineHost.Unregister(this);
		}
	}
}
