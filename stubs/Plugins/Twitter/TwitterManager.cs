// Stand-in for Prime31's TwitterManager (Android): the events through which the Twitter plug-in answers.
// TwitterAndroid raises them.
using System;

namespace Prime31
{
	public class TwitterManager
	{
		public static event Action<string> loginSucceededEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;

		internal static void LoginFailed(string error)
		{
			if (loginFailedEvent != null)
			{
				loginFailedEvent(error);
			}
		}

		internal static void RequestDidFail(string error)
		{
			if (requestDidFailEvent != null)
			{
				requestDidFailEvent(error);
			}
		}
	}
}
