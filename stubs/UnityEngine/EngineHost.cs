// Stand-in for the Unity engine: the host surface (not Unity API) through which the start program and the tests
// do the engine's part: run frames, name the scenes and build their root objects, inject input, reset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Game time added per frame (seconds).
		public static float FrameTime = 1f / 30f;

		// Real seconds a frame waits at most for a request on its way (0: FrameTime, as a device's frame would). A test
		// harness waits longer, so that the frames a reply takes do not depend on how busy the machine is.
		public static float NetworkWait = 0f;

		// Scene names in build order (Application.LoadLevel by index reads them).
		public static string[] Scenes = new string[0];

		// Creates a loaded scene's root objects; called with the scene name by Application.LoadLevel(Additive).
		public static Action<string> SceneLoader;

		// Fills a blank prefab that Resources.Load or a placeholder AssetBundle makes (the path or asset name asked, the
		// inactive object): the scripts its root holds and the parts their references point at.
		public static Action<string, GameObject> PrefabLoader;

		// The project's script execution order settings: the scripts of a type listed here run Start, Update and LateUpdate
		// after the default order 0 (a higher number) or before it (a lower one); scripts of one order run in the order
		// they were made.
		public static Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		// Set by Application.Quit.
		public static bool QuitRequested { get; internal set; }

		// Exceptions thrown by the game's scripts and coroutines (Unity logs them and goes on).
		public static readonly List<Exception> Exceptions = new List<Exception>();

		// One frame: the return from a URL opened, pending Starts, Update, coroutines, LateUpdate, end-of-frame
		// coroutines, the destroy queue, pending level loads, then game time advances by FrameTime. While a WWW request
		// is on its way the frame first waits for it up to FrameTime (or NetworkWait) of real time, so game time does not
		// run ahead of the network.
		public static void RunFrame()
		{
			WWW.WaitForAny(NetworkWait > 0f ? NetworkWait : FrameTime);
			Application.ProcessReturn();
			Input.BeginFrame();
			Engine.RunStarts();
			Engine.RunUpdate("Update");
			Coroutines.StepAll();
			Engine.RunUpdate("LateUpdate");
			Coroutines.StepEndOfFrame();
			Engine.ProcessDestroyQueue();
			Application.ProcessLoads();
			Time.Advance();
		}

		// Destroys everything (with OnDisable/OnDestroy) and clears the engine state: time, frame count, input,
		// coroutines, pending loads and requests, scenes, the execution order, the prefabs loaded, the quit request and
		// the recorded exceptions.
		public static void Reset()
		{
			Engine.DestroyAll();
			Coroutines.Clear();
			WWW.AbandonAll();
			Application.ResetState();
			Input.Reset();
			Time.Reset();
			Scenes = new string[0];
			SceneLoader = null;
			PrefabLoader = null;
			ExecutionOrder = new Dictionary<Type, int>();
			Resources.Reset();
			FrameTime = 1f / 30f;
			QuitRequested = false;
			Exceptions.Clear();
		}

		// A tap of one or more fingers at a screen position: TouchPhase.Began (and mouse button 0 down) next frame, Ended
		// (button up) the frame after.
		public static void Touch(Vector2 position, int fingers = 1)
		{
			Input.Enqueue(true, position, fingers);
			Input.Enqueue(false, position, fingers);
		}

		// A drag: touched at the first point (Began), moved along each leg to the next point by at most 20 pixels a frame
		// (Moved), let go at the last (Ended).
		public static void Drag(params Vector2[] points)
		{
			Input.Enqueue(true, points[0], 1);
			for (int leg = 1; leg < points.Length; leg++)
			{
				Vector2 from = points[leg - 1];
				float dx = points[leg].x - from.x, dy = points[leg].y - from.y;
				int steps = (int)System.Math.Ceiling(System.Math.Sqrt(dx * dx + dy * dy) / 20.0);
				for (int i = 1; i <= steps; i++) Input.EnqueueMove(new Vector2(from.x + dx * i / steps, from.y + dy * i / steps));
			}
			Input.Enqueue(false, points[points.Length - 1], 1);
		}

		// A key held (true) or released (false) from the next frame on.
		public static void SetKey(KeyCode key, bool down) { Input.QueueKey(key, down); }

		// OnApplicationQuit to every active script (the host calls it when it ends the program).
		public static void ApplicationQuit() { Engine.SendToAll("OnApplicationQuit", Engine.NoArgument); }
	}
}
