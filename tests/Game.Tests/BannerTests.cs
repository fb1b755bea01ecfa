using CommunicationRTD;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The downloaded images: the title banner of the common texts, and ComManager.DownloadImage through AccessURL.
	public class BannerTests
	{
		const string Host = "https://rtd.game-server.example/rtd/6.0.2/";

		[Fact]
		public void EachImageShownIsTheOneItsOwnRequestBrought()
		{
			using (GameHarness h = new GameHarness())
			{
				// The banner as its scene holds it: the banner object and its texture widget.
				GameObject root = new GameObject("BannerManager");
				BannerManager banner = root.AddComponent<BannerManager>();
				banner.m_BannerObj = new GameObject("m_BannerObj");
				banner.m_BannerObj.transform.parent = root.transform;
				banner.m_BannerTexture = new GameObject("m_BannerTexture").AddComponent<UITexture>();
				banner.m_BannerTexture.transform.parent = banner.m_BannerObj.transform;
				banner.m_BannerTexture.material = new Material((Shader)null);

				// The common texts name banner/title_banner_01_640x120.png.
				Assert.True(banner.CheckShowTitleBanner());
				banner.DownloadBannerImage();
				h.RunUntil(() => banner.enabled, "the banner's image");
				Texture shown = banner.m_BannerTexture.material.mainTexture;
				Assert.Equal(640, shown.width);
				Assert.Equal(120, shown.height);
				Assert.Null(ComManager.m_LastLoadTexture);
				banner.OpenBanner();
				h.RunFrames(60);
				Assert.True(banner.m_BannerObj.activeSelf);

				// Two more images one after the other: each texture and its bytes come from its own reply.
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
