using UnityEngine;

// --------------------------------------------------
// クラス定義(Inspector制御用)
// --------------------------------------------------
// サーバーメンテナンス用の制御をクラス化
[System.Serializable]
public class LanguageParam
{
	/// <summary>
	/// Marks whether the data has been loaded; the other fields hold sizes and positions for the
	/// background, text, logo and buttons.
	/// </summary>
	public  bool 	mb_Init;			// false:データ読み込みまだ	true:データ読み込み済み
	public  Vector3	m_Bg_Size;			// 背景サイズ
	public  int		m_Msg_Width;		// テキストの幅
	public  Vector3	m_Msg_Pos;			// テキスト位置
	public  Vector3 m_Logo_Pos;			// 会社ロゴ
	public  Vector3[]m_Btn_Pos;			// ボタン
	
}
