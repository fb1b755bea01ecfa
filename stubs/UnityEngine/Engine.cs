// Stand-in for the Unity engine: the engine's inner bookkeeping (not Unity API). Keeps the live game objects and
// scripts, calls the script messages by name through reflection (cached per type), runs activation, AddComponent
// and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly object NoArgument = new object();
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();

		static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly HashSet<Object> s_Destroying = new HashSet<Object>(ReferenceEqualityComparer.Instance);
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		// ---- hierarchy ----

		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(root.transform, list);
			return list;
		}

		static void AddSubtree(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform child in t.m_Children.ToArray()) AddSubtree(child, list);
		}

		// ---- messages ----

		static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				s_Methods[type] = byName;
			}
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				HashSet<MethodInfo> seen = new HashSet<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.IsGenericMethodDefinition) continue;
						if (!seen.Add(m.GetBaseDefinition())) continue;
						list.Add(m);
					}
				}
				found = list.ToArray();
				byName[name] = found;
			}
			return found;
		}

		// The method a message with this argument (NoArgument for none) reaches: one taking the argument, else one
		// taking nothing.
		internal static MethodInfo FindMessage(Type type, string name, object value)
		{
			MethodInfo none = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0)
				{
					if (none == null) none = m;
				}
				else if (ps.Length == 1 && value != NoArgument)
				{
					Type pt = ps[0].ParameterType;
					if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value)) return m;
				}
			}
			return none;
		}

		static void Invoke(MonoBehaviour target, MethodInfo method, object value)
		{
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			object result;
			try
			{
				result = method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
				return;
			}
			// Any message method that returns an IEnumerator, Update and LateUpdate included, is
			// started here as a coroutine named after the method. Unity accepts Start and some
			// event messages as coroutines but does not run Update as one.
			IEnumerator routine = result as IEnumerator;
			if (routine != null && target.IsNativeAlive && target.gameObject.activeInHierarchy)
			{
				Coroutines.Start(target, routine, method.Name);
			}
		}

		internal static void Call(MonoBehaviour target, string message)
		{
			MethodInfo m = FindMessage(target.GetType(), message, NoArgument);
			if (m != null) Invoke(target, m, null);
		}

		internal static void Report(Exception e)
		{
			Console.WriteLine(e.ToString());
			EngineHost.Exceptions.Add(e);
		}

		// Every script on the (active) object gets the message, enabled or not.
		internal static void SendMessage(GameObject go, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (go.IsNativeAlive && go.activeInHierarchy)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					MethodInfo m = FindMessage(mb.GetType(), methodName, value);
					if (m == null) continue;
					received = true;
					Invoke(mb, m, value == NoArgument ? null : value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + go.name + ")");
			}
		}

		internal static void SendToAll(string methodName, object value)
		{
			foreach (MonoBehaviour mb in Behaviours.ToArray())
			{
				if (!mb.IsNativeAlive || !mb.gameObject.activeInHierarchy) continue;
				MethodInfo m = FindMessage(mb.GetType(), methodName, value);
				if (m != null) Invoke(mb, m, value == NoArgument ? null : value);
			}
		}

		// ---- life cycle ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
			{
				Debug.LogError("AddComponent failed: " + type + " is not a component that can be added.");
				return null;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			Serialization.ApplyDefaults(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				AddBehaviour(mb);
				if (go.activeInHierarchy) Awaken(mb);
			}
			return c;
		}

		// A new script takes its place in the script execution order (EngineHost.ExecutionOrder): after every script of
		// its order or an earlier one, before those of a later order.
		internal static void AddBehaviour(MonoBehaviour mb)
		{
			int order = Order(mb);
			int i = Behaviours.Count;
			while (i > 0 && Order(Behaviours[i - 1]) > order) i--;
			Behaviours.Insert(i, mb);
		}

		static int Order(MonoBehaviour mb)
		{
			int order;
			EngineHost.ExecutionOrder.TryGetValue(mb.GetType(), out order);
			return order;
		}

		// Awake once (on the first activation), then OnEnable when enabled.
		internal static void Awaken(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
			}
			if (mb.IsNativeAlive && mb.m_Enabled && !mb.m_OnEnableCalled && mb.gameObject.activeInHierarchy)
			{
				mb.m_OnEnableCalled = true;
				Call(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_OnEnableCalled) return;
			mb.m_OnEnableCalled = false;
			Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (!mb.IsNativeAlive || !mb.m_Awoken || !mb.gameObject.activeInHierarchy) return;
			if (mb.m_Enabled) Awaken(mb);
			else Disable(mb);
		}

		// Runs a change of active flags or parents, then sends Awake/OnEnable or OnDisable to the objects whose
		// state in the hierarchy changed. Going inactive stops the scripts' coroutines.
		internal static void ChangeActive(GameObject root, Action change)
		{
			List<GameObject> list = Subtree(root);
			bool[] before = new bool[list.Count];
			for (int i = 0; i < list.Count; i++) before[i] = list[i].activeInHierarchy;
			change();
			for (int i = 0; i < list.Count; i++)
			{
				GameObject go = list[i];
				if (!go.IsNativeAlive) continue;
				bool now = go.activeInHierarchy;
				if (now && !before[i]) Activated(go);
				else if (!now && before[i]) Deactivated(go);
			}
		}

		internal static void Activated(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.IsNativeAlive) continue;
				if (!go.activeInHierarchy) return;
				Awaken(mb);
			}
		}

		static void Deactivated(GameObject go)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.IsNativeAlive) continue;
				Disable(mb);
				Coroutines.StopAll(mb);
			}
		}

		internal static void RunStarts()
		{
			foreach (MonoBehaviour mb in Behaviours.ToArray())
			{
				if (mb.m_Started || !mb.m_Awoken || !mb.IsNativeAlive || !mb.m_Enabled || !mb.gameObject.activeInHierarchy) continue;
				mb.m_Started = true;
				Call(mb, "Start");
			}
		}

		internal static void RunUpdate(string message)
		{
			foreach (MonoBehaviour mb in Behaviours.ToArray())
			{
				if (!mb.m_Started || !mb.IsNativeAlive || !mb.m_Enabled || !mb.gameObject.activeInHierarchy) continue;
				Call(mb, message);
			}
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null)) return;
			s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
		}

		internal static void ProcessDestroyQueue()
		{
			List<Object> due = new List<Object>();
			for (int i = 0; i < s_DestroyQueue.Count; i++)
			{
				if (s_DestroyQueue[i].Value <= Time.s_Time + 1E-06)
				{
					due.Add(s_DestroyQueue[i].Key);
					s_DestroyQueue.RemoveAt(i--);
				}
			}
			foreach (Object obj in due) DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed || !s_Destroying.Add(obj)) return;
			try
			{
				if (obj is GameObject) DestroyGameObject((GameObject)obj);
				else if (obj is Transform) Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				else if (obj is Component) DestroyComponent((Component)obj);
				else obj.m_Destroyed = true;
			}
			finally
			{
				s_Destroying.Remove(obj);
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> list = Subtree(go);
			foreach (GameObject g in list)
			{
				if (g.activeInHierarchy) Deactivated(g);
			}
			foreach (GameObject g in list)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null) continue;
					Coroutines.StopAll(mb);
					if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
				}
			}
			Transform t = go.transform;
			if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
			t.m_Parent = null;
			foreach (GameObject g in list)
			{
				g.m_Destroyed = true;
				Objects.Remove(g);
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					if (c is MonoBehaviour) Behaviours.Remove((MonoBehaviour)c);
				}
			}
		}

		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.IsNativeAlive)
			{
				if (c.gameObject.activeInHierarchy) Disable(mb);
				Coroutines.StopAll(mb);
				if (mb.m_Awoken) Call(mb, "OnDestroy");
				Behaviours.Remove(mb);
			}
			if (!ReferenceEquals(c.m_GameObject, null)) c.m_GameObject.m_Components.Remove(c);
			c.m_Destroyed = true;
		}

		// Everything goes, with OnDisable/OnDestroy, and the engine's lists are emptied.
		internal static void DestroyAll()
		{
			foreach (GameObject go in Objects.ToArray())
			{
				if (go.IsNativeAlive && go.transform.m_Parent == null) DestroyNow(go);
			}
			Objects.Clear();
			Behaviours.Clear();
			s_DestroyQueue.Clear();
		}

		internal static void DestroyForLevelLoad()
		{
			foreach (GameObject go in Objects.ToArray())
			{
				if (go.IsNativeAlive && go.transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			}
		}
	}
}
