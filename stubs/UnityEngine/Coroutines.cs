// Stand-in for the Unity engine: coroutines and the things they wait for. A coroutine runs at once to its first
// yield, then is stepped once a frame after Update: null or any plain value waits one frame, WaitForSeconds waits
// on game time, a WWW or AsyncOperation until done, a Coroutine (or a yielded IEnumerator, run as one) until it ends,
// WaitForEndOfFrame until the end of the frame. Coroutines die with their behaviour or when its object goes inactive.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get { return true; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal bool m_Done;
		internal object m_Wait;
		internal int m_WaitFrame;
		internal double m_WaitUntil;
		internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.IsNativeAlive || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			s_Running.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			if (co.m_Done) return;
			bool more;
			try
			{
				more = co.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Engine.Report(e);
				more = false;
			}
			if (co.m_Done) return;
			if (!more)
			{
				co.m_Done = true;
				s_Running.Remove(co);
				foreach (Coroutine waiter in co.m_Waiters.ToArray())
				{
					if (waiter.m_Wait == co) Step(waiter);
				}
				return;
			}
			object wait = co.m_Routine.Current;
			co.m_WaitFrame = Time.frameCount;
			if (wait is WaitForSeconds)
			{
				co.m_WaitUntil = Time.s_Time + ((WaitForSeconds)wait).m_Seconds;
			}
			else if (wait is IEnumerator)
			{
				wait = Start(co.m_Owner, (IEnumerator)wait, null);
			}
			co.m_Wait = wait;
			Coroutine child = wait as Coroutine;
			if (child != null && !child.m_Done) child.m_Waiters.Add(co);
		}

		static bool Ready(Coroutine co)
		{
			object wait = co.m_Wait;
			if (wait is Coroutine) return ((Coroutine)wait).m_Done;
			if (wait is WWW) return ((WWW)wait).isDone;
			if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
			if (wait is WaitForEndOfFrame) return false;
			if (Time.frameCount <= co.m_WaitFrame) return false;
			if (wait is WaitForSeconds) return Time.s_Time >= co.m_WaitUntil - 1E-06;
			return true;
		}

		internal static void StepAll()
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (!co.m_Done && Ready(co)) Step(co);
			}
		}

		internal static void StepEndOfFrame()
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (!co.m_Done && co.m_Wait is WaitForEndOfFrame) Step(co);
			}
		}

		internal static void Stop(Coroutine co)
		{
			if (co == null || co.m_Done) return;
			co.m_Done = true;
			s_Running.Remove(co);
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (co.m_Owner == owner && co.m_MethodName == methodName) Stop(co);
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (ReferenceEquals(co.m_Owner, owner)) Stop(co);
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine co in s_Running) co.m_Done = true;
			s_Running.Clear();
		}
	}
}
