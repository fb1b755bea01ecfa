// Stand-in for the Unity engine: Input. State comes from the host (EngineHost.Touch/SetKey) and
// changes at the start of a frame: a touch of one or more fingers that land and lift together, finger 0 mirrored on
// mouse button 0 as on a device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
	}

	public enum KeyCode
	{
		Escape = 27,
		E = 101,
		R = 114,
		W = 119,
		RightControl = 305,
	}

	public struct Touch
	{
		internal TouchPhase m_Phase;

		public TouchPhase phase { get { return m_Phase; } }
	}

	public static class Input
	{
		struct TouchEvent
		{
			public bool Down;
			public bool Move;
			public Vector2 Position;
			public int Fingers;
		}

		static readonly Queue<TouchEvent> s_Events = new Queue<TouchEvent>();
		static int s_TouchCount;
		static TouchPhase s_Phase;
		static Vector2 s_Position;
		static bool s_MouseHeld;
		static bool s_MouseDown;
		static readonly List<KeyValuePair<KeyCode, bool>> s_KeyChanges = new List<KeyValuePair<KeyCode, bool>>();
		static readonly HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

		public static int touchCount { get { return s_TouchCount; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touchCount) throw new ArgumentException("Index out of bounds.");
			// All touches share the one phase of the whole tap, and a Touch carries nothing but
			// that phase. Unity gives each finger its own phase, position and id.
			return new Touch { m_Phase = s_Phase };
		}

		public static Touch[] touches
		{
			get
			{
				Touch[] all = new Touch[touchCount];
				for (int i = 0; i < all.Length; i++) all[i] = GetTouch(i);
				return all;
			}
		}

		public static Vector3 mousePosition { get { return new Vector3(s_Position.x, s_Position.y, 0f); } }

		/// <summary>
		/// Only button 0 is modelled, so buttons 1 and 2 always read false here, unlike Unity,
		/// which reports the right and middle buttons too.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_MouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }

		public static bool GetKey(KeyCode key) { return s_KeysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

		internal static void Enqueue(bool down, Vector2 position, int fingers)
		{
			s_Events.Enqueue(new TouchEvent { Down = down, Position = position, Fingers = fingers });
		}

		internal static void EnqueueMove(Vector2 position)
		{
			s_Events.Enqueue(new TouchEvent { Move = true, Position = position });
		}

		internal static void QueueKey(KeyCode key, bool down)
		{
			s_KeyChanges.Add(new KeyValuePair<KeyCode, bool>(key, down));
		}

		// One queued touch change per frame, all key changes at once.
		internal static void BeginFrame()
		{
			s_MouseDown = false;
			if (s_Phase == TouchPhase.Ended) s_TouchCount = 0;
			else if (s_TouchCount > 0) s_Phase = TouchPhase.Stationary;
			if (s_Events.Count > 0)
			{
				TouchEvent e = s_Events.Dequeue();
				if (e.Down)
				{
					s_TouchCount = e.Fingers;
					s_Phase = TouchPhase.Began;
					s_Position = e.Position;
					s_MouseDown = true;
					s_MouseHeld = true;
				}
				else if (e.Move)
				{
					if (s_TouchCount > 0)
					{
						s_Phase = TouchPhase.Moved;
						s_Position = e.Position;
					}
				}
				else if (s_TouchCount > 0)
				{
					s_Phase = TouchPhase.Ended;
					s_MouseHeld = false;
				}
			}

			s_KeysDown.Clear();
			foreach (KeyValuePair<KeyCode, bool> change in s_KeyChanges)
			{
				if (change.Value && s_KeysHeld.Add(change.Key)) s_KeysDown.Add(change.Key);
				else if (!change.Value) s_KeysHeld.Remove(change.Key);
			}
			s_KeyChanges.Clear();
		}

		internal static void Reset()
		{
			s_Events.Clear();
			s_TouchCount = 0;
			s_Phase = TouchPhase.Began;
			s_Position = Vector2.zero;
			s_MouseHeld = false;
			s_MouseDown = false;
			s_KeyChanges.Clear();
			s_KeysHeld.Clear();
			s_KeysDown.Clear();
		}
	}
}
