// Stand-in for the Tapstream SDK (install and event tracking): events are built as usual and sent nowhere.
using System.Collections.Generic;

public class Tapstream
{
	public class Config
	{
	}

	public class Event
	{
		public string name;
		public bool oneTimeOnly;
		public Dictionary<string, object> pairs = new Dictionary<string, object>();

		public Event(string name, bool oneTimeOnly)
		{
			this.name = name;
			this.oneTimeOnly = oneTimeOnly;
		}

		public void AddPair(string key, object value)
		{
			pairs[key] = value;
		}
	}

	public static void Create(string accountName, string developerSecret, Config config)
	{
	}

	public static void FireEvent(Event e)
	{
	}
}
