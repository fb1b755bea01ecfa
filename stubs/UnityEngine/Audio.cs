// Stand-in for the Unity engine: audio. Plays no sound; a source with a clip counts as playing while loop is set,
// until Stop (a clip has no length here).
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		bool m_Playing;

		public bool isPlaying { get { return m_Playing && clip != null && loop; } }

		public void Play() { m_Playing = true; }

		public void Stop() { m_Playing = false; }
	}
}
