using System.Collections.Generic;
using CommunicationRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The downloaded images: the title banner that the common texts name, and ComManager.DownloadImage through AccessURL.
	public class BannerTests
	{
		const string Host = "https://rtd.game-server.example/rtd/6.0.2/";

		[Fact]
		public void TheTitleShowsTheServersBannerAndATouchOpensIt()
		{
			using (GameHarness h = new GameHarness())
			{
				// The common texts name banner/title_banner_01_640x120.png; the banner slides in with it.
				h.Play("wait:60,click:m_BannerTexture");
				UITexture shown = GameObject.Find("m_BannerTexture").GetComponent<UITexture>();
				Assert.Equal(new[] { 640, 120 }, new[] { shown.mainTexture.width, shown.mainTexture.height });
				Assert.Null(ComManager.m_LastLoadTexture);

				// The touch is counted (no app of the banner here: the store opens) before the link opens.
				h.RunUntil(() => h.TakeServerLog().Contains("banner_analyze user 0 goto 0"), "the banner's touch count");

				// Its close button slides it out; the title still takes the tap.
				h.Play("click:m_CloseSprite,wait:30");
				Assert.Null(GameObject.Find("m_BannerObj"));
				h.Play("tap,scene:Tutorial");
			}
		}

		[Fact]
		public void EachImageShownIsTheOneItsOwnRequestBrought()
		{
			using (GameHarness h = new GameHarness())
			{
				// Two images one after the other: each texture and its bytes come from its own reply.
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.DownloadImage(Host + "banner/event_300x80.png", true, true, 0f)));
				Texture2D first = ComManager.m_LastLoadTexture;
				byte[] firstBytes = ComManager.m_LastLoadTexBinary;
				ComManager.m_LastLoadTexture = null;
				Assert.Equal(PROC_CODE.OK, h.Run(ComManager.Instance.DownloadImage(Host + "banner/event_200x40.png", true, true, 0f)));
				Texture2D second = ComManager.m_LastLoadTexture;

				Assert.Equal(new[] { 300, 80 }, new[] { first.width, first.height });
				Assert.Equal(new[] { 200, 40 }, new[] { second.width, second.height });
				Assert.NotEqual(firstBytes, ComManager.m_LastLoadTexBinary);
			}
		}
	}
}
