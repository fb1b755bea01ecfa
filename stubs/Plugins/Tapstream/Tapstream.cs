// Stand-in for the Tapstream SDK (install and event tracking): events are sent nowhere, so nothing of them is kept.
public class Tapstream
{
	public class Config
	{
	}

	public class Event
	{
		public Event(string name, bool oneTimeOnly)
		{
		}

		public void AddPair(string key, object value)
		{
		}
	}

	public static void Create(string accountName, string developerSecret, Config config)
	{
	}

	public static void FireEvent(Event e)
	{
	}
}
