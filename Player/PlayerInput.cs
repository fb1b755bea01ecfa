// The player's part: a short list of steps (see the README, "## Start") delivered the way the engine and NGUI
// deliver them: a tap through the engine's touch input, a press as NGUI's click on the button's object, a flick as
// NGUI's drag on the object, text into the UIInput on screen, a key held down for a frame, real time let pass, a label's
// text printed. A step waits until what it acts on is on screen and has stayed there a few frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Player
{
	public sealed class PlayerInput
	{
		const int Settle = 5;

		readonly Queue<string> m_Steps = new Queue<string>();
		int m_Seen;
		int m_Wait = -1;
		DateTime m_SleepEnd = DateTime.MinValue;
		bool m_KeyDown;

		public PlayerInput(string list)
		{
			foreach (string item in (list ?? "").Split(','))
			{
				// "N*a+b+c": the steps a, b, c, N times over.
				int star = item.IndexOf('*');
				int times = star > 0 ? int.Parse(item.Substring(0, star), CultureInfo.InvariantCulture) : 1;
				for (int i = 0; i < times; i++)
				{
					foreach (string step in item.Substring(star + 1).Split('+'))
					{
						string verb = step.Trim().Split(':')[0];
						if (verb.Length == 0) continue;
						if (Array.IndexOf(new[] { "scene", "wait", "tap", "taps", "click", "text", "key", "flick", "sleep", "drag", "read" }, verb) < 0) throw new ArgumentException("unknown input step: " + step);
						if (verb == "key") Enum.Parse(typeof(KeyCode), step.Trim().Substring(4));
						m_Steps.Enqueue(step.Trim());
					}
				}
			}
		}

		public void Step(int frame)
		{
			if (m_Steps.Count == 0) return;
			string step = m_Steps.Peek();
			int colon = step.IndexOf(':');
			string verb = colon < 0 ? step : step.Substring(0, colon);
			string arg = colon < 0 ? "" : step.Substring(colon + 1);
			bool done;
			switch (verb)
			{
			case "wait":
				if (m_Wait < 0) m_Wait = int.Parse(arg, CultureInfo.InvariantCulture);
				done = m_Wait-- <= 0;
				break;
			case "sleep":
				// Real time passes at a device's pace, a frame a 30th of a second.
				if (m_SleepEnd == DateTime.MinValue) m_SleepEnd = DateTime.Now.AddSeconds(double.Parse(arg, CultureInfo.InvariantCulture));
				done = DateTime.Now >= m_SleepEnd;
				if (!done) System.Threading.Thread.Sleep(1000 / 30);
				break;
			case "scene":
				done = Ready(Application.loadedLevelName == arg && !Application.isLoadingLevel);
				break;
			case "tap":
				Vector2 pos = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
				int fingers = 1;
				if (arg.Length > 0)
				{
					string[] xy = arg.Split(';');
					pos = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
					if (xy.Length > 2) fingers = int.Parse(xy[2], CultureInfo.InvariantCulture);
				}
				EngineHost.Touch(pos, fingers);
				done = true;
				break;
			case "taps":
				// Taps at the screen's centre, one every 30 frames, until the object PATH is on screen (as click waits for
				// it); it is not pressed. Pages that go on at any touch (a result's) take as many taps as they need.
				if (Ready(OnScreen(arg) != null))
				{
					done = true;
					break;
				}
				if (m_Seen == 0 && m_Wait-- <= 0)
				{
					EngineHost.Touch(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), 1);
					m_Wait = 30;
				}
				done = false;
				break;
			case "drag":
				float[] d = Array.ConvertAll(arg.Split(';'), v => float.Parse(v, CultureInfo.InvariantCulture));
				Vector2[] points = new Vector2[d.Length / 2];
				for (int i = 0; i < points.Length; i++) points[i] = new Vector2(d[2 * i], d[2 * i + 1]);
				EngineHost.Drag(points);
				done = true;
				break;
			case "click":
				GameObject button = OnScreen(arg);
				done = Ready(button != null) && UICamera.Click(button);
				break;
			case "flick":
				string[] flick = arg.Split(';');
				GameObject panel = OnScreen(flick[0]);
				done = Ready(panel != null) && UICamera.Drag(panel, new Vector2(float.Parse(flick[1], CultureInfo.InvariantCulture), 0f));
				break;
			case "key":
				// Down in one frame, up in the next.
				m_KeyDown = !m_KeyDown;
				EngineHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), arg), m_KeyDown);
				done = !m_KeyDown;
				break;
			case "read":
				// Prints the text of the label PATH once it shows one.
				GameObject shown = OnScreen(arg);
				UILabel label = shown != null ? shown.GetComponent<UILabel>() : null;
				done = Ready(label != null && !string.IsNullOrEmpty(label.text));
				if (done) Debug.Log("[player] " + arg + ": " + label.text);
				break;
			case "text":
				// "FIELD=TEXT" names the field (a name or parent/child) when there is more than one on screen.
				string field = null;
				int eq = arg.IndexOf('=');
				if (eq > 0 && Regex.IsMatch(arg.Substring(0, eq), @"^[\w/()]+$"))
				{
					field = arg.Substring(0, eq);
					arg = arg.Substring(eq + 1);
				}
				GameObject named = field != null ? GameObject.Find(field) : null;
				UIInput input = null;
				foreach (UIInput i in UnityEngine.Object.FindObjectsOfType<UIInput>())
				{
					if (i.gameObject.activeInHierarchy && i.enabled && (field == null || i.gameObject == named))
					{
						input = i;
						break;
					}
				}
				done = Ready(input != null);
				if (done) input.text = arg;
				break;
			default:
				done = true;
				break;
			}
			if (done)
			{
				Debug.Log("[player] frame " + frame + ": " + step);
				m_Steps.Dequeue();
				m_Seen = 0;
				m_Wait = -1;
				m_SleepEnd = DateTime.MinValue;
			}
		}

		// The active object PATH when its collider (if it has one) is on, else null.
		static GameObject OnScreen(string path)
		{
			GameObject go = GameObject.Find(path);
			Collider collider = go != null ? go.GetComponent<Collider>() : null;
			return go != null && (collider == null || collider.enabled) ? go : null;
		}

		// True once the target has been there for Settle frames in a row.
		bool Ready(bool present)
		{
			m_Seen = present ? m_Seen + 1 : 0;
			return m_Seen > Settle;
		}

		public string Pending { get { return m_Steps.Count == 0 ? null : string.Join(",", m_Steps); } }
	}
}
