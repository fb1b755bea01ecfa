// Stand-in for Prime31's FacebookManager (Android): the events through which the Facebook plug-in answers.
// FacebookAndroid raises them.
using System;

namespace Prime31
{
	public class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;
		public static event Action<P31Error> dialogFailedEvent;

		internal static void LoginFailed(P31Error error)
		{
			if (loginFailedEvent != null)
			{
				loginFailedEvent(error);
			}
		}

		internal static void DialogFailed(P31Error error)
		{
			if (dialogFailedEvent != null)
			{
				dialogFailedEvent(error);
			}
		}
	}
}
