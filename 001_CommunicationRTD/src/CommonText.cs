/// <summary>
/// The common texts and settings of the com_text JSON: the addresses the menus open (support,
/// information, terms, privacy policy, store pages), the terms version, the banners shown at the
/// title, and reserved values the client reads as settings. ResidentManager reads the copy built
/// into the app first and replaces it with the one downloaded from the server.
/// </summary>
[System.Serializable]
public class CommonText
{
	public string info;						//!< お知らせページ
	public string home;						//!< サポートページ
	public string Famitsu;					//!< 攻略サイト
	public string GooglePlayAppURL;			//!< ストアのアプリページ(レビューも同じ)
	public string settlement_url;			//!< 資金決済法に基づく表示
	public int terms_ver;					//!< 利用規約のバージョン
	public string url_terms;				//!< 利用規約
	public string url_privacy_policy;		//!< プライバシーポリシー
	public string reserved0;				//!< 通信のタイムアウト秒数(小数可)
	public string reserved1;				//!< WikiのURL
	public string reserved5;				//!< 特定商取引法に基づく表示
	public string reserved6;				//!< インフォメーションのURL
	public TitleBanner[] title_banner;		//!< タイトルバナー(無い時は表示しない)

	/// <summary>
	/// One banner leading to another app. begin_date and end_date are UTC times written as the
	/// digits yyyyMMddHH; 0 means no limit.
	/// </summary>
	[System.Serializable]
	public class TitleBanner
	{
		public bool enable;
		public string image_url;
		public string app_url_android;
		public string store_url_android;
		public string app_name_android;
		public int begin_date;
		public int end_date;
		public string analyze_url;
	}
}
