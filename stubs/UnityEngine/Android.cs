// Stand-in for the Unity engine: the Android Java bridge. There is no Java here: calls do nothing and return the
// type's default value; a call that returns a Java object returns an object whose calls do the same.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public AndroidJavaObject(string className) { }

		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Result<ReturnType>(); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return Result<ReturnType>(); }

		static ReturnType Result<ReturnType>()
		{
			return typeof(ReturnType) == typeof(AndroidJavaObject) ? (ReturnType)(object)new AndroidJavaObject("java.lang.Object") : default(ReturnType);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
