using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The debug menu of the resident scene: a development build (the engine's setting UNITY_DEVELOPMENT_BUILD=1) opens it on
	// a touch of three fingers; a release build has none.
	public class DebugMenuTests
	{
		[Fact]
		public void ThreeFingersOpenTheDebugMenuOfADevelopmentBuild()
		{
			Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", "1");
			try
			{
				using (GameHarness h = new GameHarness())
				{
					h.NewPlayer();
					h.Play("tap:20;20;3");
					h.RunUntil(() => DebugMenu.Instance.menuEnabled, "the debug menu");

					// The main menu's second page: the game speed, one step up.
					h.Play("click:DebugMenu/m_RootObj/NextPage,click:07_ChangeGameSpeed,click:m_GroupButton2/B1,wait:1");

					Assert.Equal(2f, Time.timeScale);
					Assert.False(DebugMenu.Instance.menuEnabled);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("UNITY_DEVELOPMENT_BUILD", null);
			}
		}

		[Fact]
		public void AReleaseBuildHasNoDebugMenu()
		{
			using (GameHarness h = new GameHarness())
			{
				h.NewPlayer();
				h.Play("tap:20;20;3,wait:30");

				Assert.Null(DebugMenu.Instance);
				Assert.Null(GameObject.Find("DebugMenu"));
				Assert.Equal(1f, Time.timeScale);
			}
		}
	}
}
