namespace MasterDataRTD
{
	/// <summary>
	/// A banner of a running gacha as get_gacha_banner sends it: the gacha, the banner image
	/// to download and its place in the list (higher priority first). A value type, so arrays
	/// of banners can be filled slot by slot.
	/// </summary>
	[System.Serializable]
	public struct GachaBanner
	{
		public int gacha_id;
		public int priority;
		public string banner_texture;

		/// <summary>
		/// Empties the banner (no gacha, priority 0, no image).
		/// </summary>
		public void Init()
		{
			gacha_id = 0;
			priority = 0;
			banner_texture = null;
		}
	}
}
