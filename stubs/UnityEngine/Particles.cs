// Stand-in for the Unity engine: ParticleSystem. Emits nothing; after Play it counts as playing for startDelay +
// duration of game time until Stop.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public float duration = 5f;
		public float startDelay;
		public Color startColor = Color.white;
		bool m_Playing;
		bool m_Paused;
		double m_StartTime;

		public bool isPlaying
		{
			get { return m_Playing && !m_Paused && Time.s_Time - m_StartTime < startDelay + duration; }
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				if (!ps.m_Paused || !ps.m_Playing) ps.m_StartTime = Time.s_Time;
				ps.m_Playing = true;
				ps.m_Paused = false;
			}
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.m_Playing = false;
				ps.m_Paused = false;
			}
		}

		public void Pause()
		{
			foreach (ParticleSystem ps in Targets(true)) ps.m_Paused = true;
		}

		/// <summary>
		/// Both overloads are empty because nothing is emitted here, whereas Unity's Clear removes
		/// every live particle.
		/// </summary>
		public void Clear() { }
		public void Clear(bool withChildren) { }

		public bool IsAlive() { return isPlaying; }

		ParticleSystem[] Targets(bool withChildren)
		{
			return withChildren && gameObject != null ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}
	}
}
