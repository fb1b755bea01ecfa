using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// システムユーティリティ
/// </summary>
public class SystemUtility : Singleton<SystemUtility>
{
	// サーバー時間判定用タイムゾーン
	public static TimeZoneInfo s_ServerTimeZone;

	/// <summary>
	/// プラットフォームごとのURLを返す
	/// </summary>
	public static string GetPlatformURL()
	{
		string url = "Android/";
		return url;
	}

	private static string ms_keyword = "ENCODE_KEYWORD_PLACEHOLDER";		//!< hackに耐えるための工夫

	
	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		enabled = false;
	}

	/// <summary>
	/// エンコード
	/// </summary>
	/// <param name="str">source endoces 'str'</param>
	public static byte[] Encode( string str )
	{
		byte[] buf = Encoding.UTF8.GetBytes(str);		// UTF8文字列の作成
		byte[] ret = new byte[ 0 ];
		byte[] key = new byte[ buf.Length ];

		while( ret.Length < buf.Length ) {
			string key_str = Encoding.UTF8.GetString(ret) + ms_keyword;
			ret = Encoding.UTF8.GetBytes(key_str);
		}

		for( int i = 0; i < buf.Length; i++ ) {
			key[i] = (byte)(buf[i] ^ ret[i]);
		}

		return key;
	}

	/// <summary>
	/// デコード
	/// </summary>
	/// <param name="src">encode to 'src'.</param>
	public static string Decode( byte[] src )
	{
		string key = SystemUtility.ByteToString(src);
		byte[] encode = SystemUtility.Encode(key);

		return Encoding.UTF8.GetString(encode);
	}

	/// <summary>
	/// バイト列を文字列へ変換
	/// </summary>
	/// <param name="data">バイト列</param>
	public static string ByteToString( byte[] data ) {
		return Encoding.UTF8.GetString(data);
	}

	/// <summary>
	/// 文字列をバイト列へ変換
	/// </summary>
	/// <param name="data">文字列</param>
	public static byte[] StringToByte( string data ) {
		return Encoding.UTF8.GetBytes(data);
	}

	/// <summary>
	/// 現在時刻を取得
	/// </summary>
	public static string GetNowTime() {
		string strNow = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
		return strNow;
	}

	public static string GetTimeZone( ) {
		TimeZone tz = TimeZone.CurrentTimeZone;
		string timeZoneStr = tz.StandardName;
		return timeZoneStr;
	}

	public static TimeZoneInfo serverTimeZoneInfo {
		get{
			TimeZoneInfo sttzi = SystemUtility.s_ServerTimeZone;
			if( SystemUtility.s_ServerTimeZone == null ) {
				string standardName = "(GMT-07:00)Pacific Daylight Time";
				string shortName = "PDT";
				TimeSpan baseOffset = new TimeSpan( -7, 0, 0 );
				sttzi = TimeZoneInfo.CreateCustomTimeZone( shortName, baseOffset, standardName, shortName );
				SystemUtility.s_ServerTimeZone = sttzi;
			}
			return sttzi;
		}
	}


	/// <summary>
	/// iPhone5の解像度か
	/// true : 1136×640
	/// </summary>
	public static bool is_iPhone5_Display( ) {
		bool is_iPhone5 = false;

		#if UNITY_EDITOR
		is_iPhone5 = false;
		#elif UNITY_IPHONE
		if( UnityEngine.iOS.DeviceGeneration.iPhone5 == UnityEngine.iOS.Device.generation
		|| UnityEngine.iOS.DeviceGeneration.iPhone5C == UnityEngine.iOS.Device.generation
		|| UnityEngine.iOS.DeviceGeneration.iPhone5S == UnityEngine.iOS.Device.generation
		|| UnityEngine.iOS.DeviceGeneration.iPodTouch5Gen == UnityEngine.iOS.Device.generation
		|| UnityEngine.iOS.DeviceGeneration.iPodTouch6Gen == UnityEngine.iOS.Device.generation	)
		{
			is_iPhone5 = true;
		}
		#else
		is_iPhone5 = false;
		#endif
		return is_iPhone5;
	}

	/// <summary>
	/// 指定距離、指定方向に移動します
	/// </summary>
	/// <param name="moveVal"></param>
	public static void MovePos_Y( Transform trans, float moveVal ) {
		Vector3 v3 = trans.localPosition;
		v3.y += moveVal;
		trans.localPosition = v3;
	}

	/// <summary>
	/// 指定座標に移動します
	/// </summary>
	/// <param name="pos_y"></param>
	public static void SetPos_Y( Transform trans, float pos_y ) {
		Vector3 v3 = trans.localPosition;
		v3.y = pos_y;
		trans.localPosition = v3;
	}

	/// <summary>
	/// Ｙスケール
	/// </summary>
	/// <param name="scale_y"></param>
	public static void SetScal_Y( Transform trans, float scale_y ) {
		Vector3 v3 = trans.localScale;
		v3.y = scale_y;
		trans.localScale = v3;
		
	}
	/// <summary>
	/// テクスチャを一個に纏める
	/// </summary>
	public static void TexturePacked( ref Rect[] uvs, ref Texture2D packedTex, Texture2D[] source ) {
		// 詰込み
		uvs = packedTex.PackTextures(source, 0, packedTex.width );
	}
	
	/// <summary>
	/// テクスチャを切り出す
	/// </summary>
	/// <param name="source">ソース. フォーマットは RGB24 / ARGB32 / RGBA32 </param>
	/// <param name="area">範囲</param>
	public static Texture2D TexturePickUp( Texture2D source, Rect area ) {
		
		int x = Mathf.FloorToInt(area.x);
		int y = Mathf.FloorToInt(area.y);
		int width = Mathf.FloorToInt(area.width);
		int height = Mathf.FloorToInt(area.height);
		
		switch( source.format ) {
		case TextureFormat.Alpha8:
		case TextureFormat.RGB24:
		case TextureFormat.RGBA32:
		case TextureFormat.ARGB32:
		case TextureFormat.DXT1:
		case TextureFormat.DXT5:
			break;
		}
		
		Texture2D work01 = new Texture2D( width, height, TextureFormat.RGBA32, false );
		work01.SetPixels( source.GetPixels( x, source.height - y - height, width, height ) );
		work01.Apply();
		
		return work01;
	}
	
	
	/// <summary>
	/// Pngを書き出し
	/// </summary>
	public static void CreatePngFile(Texture2D tex){

		string filePath = Application.dataPath + "/Acquire/Temp.png";
		CreatePngFile( tex, filePath );
	}
	
	public static void CreatePngFile(Texture2D tex, string filePath){
		
		#if UNITY_EDITOR
		byte[] pngData=tex.EncodeToPNG();
		if(pngData!=null){
			File.WriteAllBytes(filePath, pngData);
		}
		#endif
	}

	public static void CreatePngFile(Texture2D tex, string filePath, string fileName){
		
		#if UNITY_EDITOR
		byte[] pngData=tex.EncodeToPNG();
		if(pngData!=null){
			File.WriteAllBytes( filePath + "/" + fileName, pngData);
		}
		#endif
	}
}
