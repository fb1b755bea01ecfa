// Stand-in for the Unity engine: Animation, Animator and their parts. Nothing moves: a state "plays" on game time
// for its clip's length (0 when there is no clip data), so isPlaying turns false once that time has passed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimationCullingType
	{
		AlwaysAnimate = 0,
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	[Serializable]
	public sealed class AnimationState
	{
		[SerializeField]
		internal string m_Name;
		[SerializeField]
		internal AnimationClip m_Clip;
		internal bool m_Playing;
		internal double m_StartTime;
		float m_StoppedTime;

		public string name { get { return m_Name; } }
		public float length { get { return m_Clip == null ? 0f : m_Clip.length; } }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public bool enabled { get; set; }

		public float time
		{
			get { return m_Playing ? (float)(Time.s_Time - m_StartTime) * speed : m_StoppedTime; }
			set
			{
				if (m_Playing) m_StartTime = Time.s_Time - (speed == 0f ? 0f : value / speed);
				else m_StoppedTime = value;
			}
		}

		internal bool IsPlaying { get { return m_Playing && time < length; } }

		internal void Play()
		{
			m_Playing = true;
			enabled = true;
			weight = 1f;
			m_StartTime = Time.s_Time;
		}

		internal void Stop()
		{
			m_Playing = false;
			enabled = false;
			m_StoppedTime = 0f;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[SerializeField]
		AnimationClip m_Clip;
		[SerializeField]
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public bool playAutomatically { get; set; } = true;
		public AnimationCullingType cullingType { get; set; }

		public AnimationState this[string name] { get { return Find(name); } }

		AnimationState Find(string name)
		{
			foreach (AnimationState s in m_States)
			{
				if (s.m_Name == name) return s;
			}
			return null;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.IsPlaying) return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.IsPlaying;
		}

		public bool Play()
		{
			if (m_Clip == null) return false;
			if (Find(m_Clip.name) == null) AddClip(m_Clip, m_Clip.name);
			return Play(m_Clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in m_States) s.Stop();
			state.Play();
			return true;
		}

		/// <summary>
		/// Plays the state at once and stops the others, with no blend, where Unity fades it in
		/// over fadeLength (0.3 seconds by default).
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }

		/// <summary>
		/// Queues nothing: the state starts now only if none is playing, else never, and the state
		/// itself is returned, where Unity plays a copy of it once the current animations end.
		/// </summary>
		public AnimationState CrossFadeQueued(string animation)
		{
			AnimationState state = Find(animation);
			if (state != null && !isPlaying) Play(animation);
			return state;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States) s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null) s.Stop();
		}

		public void Rewind(string name)
		{
			AnimationState s = Find(name);
			if (s != null) s.time = 0f;
		}

		/// <summary>
		/// Empty here, where Unity applies the animations' current state to the object.
		/// </summary>
		public void Sample() { }

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s == null ? null : s.m_Clip;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			m_States.Add(new AnimationState { m_Name = newName, m_Clip = clip });
		}

		public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.m_Name == clipName); }
		public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => s.m_Clip == clip); }

		public int GetClipCount() { return m_States.Count; }

		public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
	}

	public class RuntimeAnimatorController : Object
	{
	}

	// There is no state machine data here, so no state name matches.
	public struct AnimatorStateInfo
	{
		public bool IsName(string name) { return false; }
	}

	// Runs no state machine, so the parameters set change nothing.
	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public void SetBool(string name, bool value) { }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
	}
}
