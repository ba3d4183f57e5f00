// Stand-in for the Unity engine's player loop: the host's part, not Unity's API. A test or the start runs
// frames with RunFrame; each frame advances the simulated Time, then runs Start, FixedUpdate, Update,
// Invoke calls, coroutines, LateUpdate and the deferred Destroys, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		struct PendingDestroy
		{
			public Object target;
			public float time;
		}

		class Invocation
		{
			public MonoBehaviour owner;
			public string methodName;
			public float time;
		}

		public struct LogEntry
		{
			public LogType type;
			public string message;
			public Object context;
		}

		static List<GameObject> s_Objects = new List<GameObject>();
		static List<Coroutine> s_Coroutines = new List<Coroutine>();
		static List<Invocation> s_Invocations = new List<Invocation>();
		static List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static Dictionary<int, Action> s_Scenes = new Dictionary<int, Action>();
		static List<KeyCode> s_KeysToRelease = new List<KeyCode>();
		internal static int s_LevelToLoad = -1;

		// Every message logged through Debug since the last Reset.
		public static readonly List<LogEntry> Logs = new List<LogEntry>();

		// Forgets every object, coroutine, log, preference and the time: a new, empty player.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				foreach (Component c in go.m_Components)
					c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Coroutines.Clear();
			s_Invocations.Clear();
			s_Destroys.Clear();
			Logs.Clear();
			s_Scenes.Clear();
			s_KeysToRelease.Clear();
			s_LevelToLoad = -1;
			Input.s_KeysUp.Clear();
			SystemInfo.systemMemorySize = 2048;
			Time.Reset();
			PlayerPrefs.DeleteAll();
			Random.seed = 0;
		}

		// Runs one frame that lasts deltaTime seconds of real time.
		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			Input.s_KeysUp.Clear();
			Input.s_KeysUp.UnionWith(s_KeysToRelease);
			s_KeysToRelease.Clear();
			for (bool started = true; started; )
			{
				started = false;
				foreach (Component c in LiveComponents())
				{
					if (c.m_Started || !c.m_CallbacksEnabled)
						continue;
					c.m_Started = true;
					started = true;
					MethodInfo start = FindMethod(c.GetType(), "Start", false);
					if (start == null)
						continue;
					IEnumerator routine = Invoke(c, start, null) as IEnumerator;
					if (routine != null)
						StartCoroutine((MonoBehaviour)c, routine);
				}
			}
			SendToAll("FixedUpdate");
			SendToAll("Update");
			RunInvocations();
			RunCoroutines();
			SendToAll("LateUpdate");
			RunDestroys();
			if (s_LevelToLoad >= 0)
			{
				int index = s_LevelToLoad;
				s_LevelToLoad = -1;
				LoadScene(index);
			}
		}

		// What a scene file holds, built in code: the host registers a builder for each scene index.
		public static void RegisterScene(int index, Action builder) { s_Scenes[index] = builder; }

		// Destroys every object not kept with DontDestroyOnLoad, then builds the scene.
		public static void LoadScene(int index)
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.m_Registered && go.transform.m_Parent == null && !go.m_KeepOnLoad)
					go.DestroyObject();
			s_Scenes[index]();
		}

		// The player releases a key: Input.GetKeyUp reports it during the next frame.
		public static void PressKey(KeyCode key) { s_KeysToRelease.Add(key); }

		// The device sends the application to the background (true) or brings it back (false): focus, then pause.
		public static void SetApplicationPaused(bool paused)
		{
			foreach (string message in new[] { "OnApplicationFocus", "OnApplicationPause" })
				foreach (Component c in LiveComponents())
				{
					MethodInfo m = FindMethod(c.GetType(), message, true);
					if (m != null && m.GetParameters().Length == 1)
						Invoke(c, m, new object[] { message == "OnApplicationPause" ? paused : !paused });
				}
		}

		// The physics reports that two colliders have met: the scripts on each object get OnTriggerEnter with the other.
		public static void Touch(Collider a, Collider b)
		{
			a.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
			b.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++)
				RunFrame(deltaTime);
		}

		// Takes an object built in the scene out of it, as a prefab asset: it stays out of the frames, and each
		// Instantiate of it makes an active copy in the scene. Build it inactive, so that nothing in it wakes.
		public static GameObject MakePrefab(GameObject root)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
				Unregister(t.gameObject);
			root.m_ActiveSelf = true;
			return root;
		}

		// What a scene holds in place of a script whose class is missing.
		public static void AddMissingScript(GameObject go)
		{
			go.m_Components.Add(new MissingScript { m_GameObject = go });
		}

		internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.ToArray(); }

		internal static void Register(GameObject go)
		{
			go.m_Registered = true;
			s_Objects.Add(go);
		}

		internal static void Unregister(GameObject go)
		{
			go.m_Registered = false;
			s_Objects.Remove(go);
		}

		static List<Component> LiveComponents()
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in s_Objects)
				foreach (Component c in go.m_Components)
					if (c is Behaviour && c.m_CallbacksEnabled)
						list.Add(c);
			return list;
		}

		static void SendToAll(string methodName)
		{
			foreach (Component c in LiveComponents())
				if (c.m_CallbacksEnabled && c.m_Started)
					SendLifecycle(c, methodName);
		}

		internal static void SendLifecycle(Component c, string methodName)
		{
			if (!(c is Behaviour))
				return;
			MethodInfo m = FindMethod(c.GetType(), methodName, false);
			if (m != null)
				Invoke(c, m, null);
		}

		// Finds a method by name on the type or its bases, public or private, with one parameter when an
		// argument is given and one exists, else with none.
		internal static MethodInfo FindMethod(Type type, string methodName, bool withArgument)
		{
			Dictionary<string, MethodInfo> methods;
			if (!s_Methods.TryGetValue(type, out methods))
				s_Methods[type] = methods = new Dictionary<string, MethodInfo>();
			string key = methodName + (withArgument ? "/1" : "/0");
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int count = m.GetParameters().Length;
					if (m.Name != methodName || count > 1 || m.IsGenericMethodDefinition)
						continue;
					if (found == null || (count == 1) == withArgument)
						found = m;
				}
			}
			methods[key] = found;
			return found;
		}

		// As in Unity, an exception thrown by a script is logged and the frame goes on.
		internal static object Invoke(Object target, MethodInfo method, object[] arguments)
		{
			try
			{
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException, target);
				return null;
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { m_Owner = owner };
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Step(c);
			return c;
		}

		// Runs the coroutine until its next yield and notes what it waits for.
		static void Step(Coroutine c)
		{
			c.m_LastStepFrame = Time.frameCount;
			c.m_WaitingFor = null;
			while (c.m_Stack.Count > 0)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, c.m_Owner);
					more = false;
					c.m_Stack.Clear();
					break;
				}
				if (!more)
				{
					c.m_Stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)current);
					continue;
				}
				Coroutine other = current as Coroutine;
				if (other != null && other.m_Done)
					continue;
				c.m_WaitingFor = current;
				if (current is WaitForSeconds)
					c.m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
				return;
			}
			c.m_Done = true;
			s_Coroutines.Remove(c);
			foreach (Coroutine waiting in s_Coroutines.ToArray())
				if (ReferenceEquals(waiting.m_WaitingFor, c))
					Step(waiting);
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done || c.m_LastStepFrame == Time.frameCount)
					continue;
				if (c.m_WaitingFor is WaitForSeconds && Time.time < c.m_ResumeTime)
					continue;
				Coroutine other = c.m_WaitingFor as Coroutine;
				if (other != null && !other.m_Done)
					continue;
				Step(c);
			}
		}

		internal static void StopCoroutines(Component owner)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (ReferenceEquals(c.m_Owner, owner))
				{
					c.m_Done = true;
					s_Coroutines.Remove(c);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
		{
			s_Invocations.Add(new Invocation { owner = owner, methodName = methodName, time = Time.time + time });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			s_Invocations.RemoveAll(i => ReferenceEquals(i.owner, owner) && (methodName == null || i.methodName == methodName));
		}

		static void RunInvocations()
		{
			foreach (Invocation i in s_Invocations.ToArray())
			{
				if (!s_Invocations.Contains(i) || Time.time < i.time)
					continue;
				s_Invocations.Remove(i);
				MethodInfo m = i.owner ? FindMethod(i.owner.GetType(), i.methodName, false) : null;
				if (m != null)
					Invoke(i.owner, m, null);
			}
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			s_Destroys.Add(new PendingDestroy { target = target, time = Time.time + delay });
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy d in s_Destroys.ToArray())
			{
				if (Time.time < d.time)
					continue;
				s_Destroys.Remove(d);
				if (d.target)
					d.target.DestroyObject();
			}
		}

		internal static void AddLog(LogType type, string message, Object context)
		{
			Logs.Add(new LogEntry { type = type, message = message, context = context });
			Console.WriteLine(type + ": " + message);
		}
	}
}
