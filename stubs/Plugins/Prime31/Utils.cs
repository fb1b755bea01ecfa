// Stand-in for Prime31's Utils: logObject writes an object to the log.
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			Debug.Log((obj != null) ? obj.ToString() : "null");
		}
	}
}
