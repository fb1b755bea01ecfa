/*
 * Checks that MySharedPrefsCalls_iOS stores int, bool, float, string and long values, reads each
 * back after Commit, returns the caller's default for a key it never stored, and forgets a key
 * once it is removed.
 */
using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class SharedPrefsTests
	{
		[Fact]
		public void StoresEachKindAndGivesTheDefaultForAMissingKey()
		{
			Environment.SetEnvironmentVariable("UNITY_DATA_DIR", Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid()));
			MySharedPrefsCalls_iOS.PutInt("i", 42);
			MySharedPrefsCalls_iOS.PutBoolean("b", true);
			MySharedPrefsCalls_iOS.PutFloat("f", 1.5f);
			MySharedPrefsCalls_iOS.PutString("s", "text");
			// 9000000000 is above int.MaxValue (2147483647), so reading back the same value shows
			// the full long was stored.
			MySharedPrefsCalls_iOS.PutLong("l", 9000000000L);
			Assert.True(MySharedPrefsCalls_iOS.Commit());

			Assert.Equal(42, MySharedPrefsCalls_iOS.GetInt("i", 0));
			Assert.True(MySharedPrefsCalls_iOS.GetBoolean("b", false));
			Assert.Equal(1.5f, MySharedPrefsCalls_iOS.GetFloat("f", 0f));
			Assert.Equal("text", MySharedPrefsCalls_iOS.GetString("s", ""));
			Assert.Equal(9000000000L, MySharedPrefsCalls_iOS.GetLong("l", 0L));
			// "missing" was never put, so the default 7 comes back.
			Assert.Equal(7, MySharedPrefsCalls_iOS.GetInt("missing", 7));
			Assert.False(MySharedPrefsCalls_iOS.Contains("missing"));

			MySharedPrefsCalls_iOS.Remove("i");
			// After Remove, the default -1 comes back instead of 42.
			Assert.Equal(-1, MySharedPrefsCalls_iOS.GetInt("i", -1));
		}
	}
}
