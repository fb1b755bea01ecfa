// Stand-in for the Unity engine: audio. Plays no sound; a source counts as playing for its clip's length of game
// time (always while loop is set) until Stop.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		bool m_Playing;
		double m_StartTime;

		public bool isPlaying
		{
			get { return m_Playing && clip != null && (loop || Time.s_Time - m_StartTime < clip.length); }
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.s_Time;
		}

		public void Stop() { m_Playing = false; }
	}
}
