using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using LitJson;
using CommunicationRTD;
using ServerDataDefine;





public partial class ComManager : Singleton<ComManager> {
	public	enum	COMQ	{
		MASTER,
		LEVEL,
		SESSION,
		LOGIN,
		UNIT,
		FRIEND,
		PRESENT,
		SEND_FLAGS,
		SEND_FAVORITE,
		SEND_QUESTNEWFLAGS,
	}

	public enum PHP {
		NONE,
		ADRS_CREATE_USER,
		ADRS_AUTH_USER,
		ADRS_LOGIN,
		ADRS_GET_FRIENDS,
		ADRS_SEND_FRIEND_REQUEST,
		ADRS_ACCEPT_FRIEND_REQUEST,
		ADRS_DELETE_FRIEND,
		ADRS_GET_MASTER,
		ADRS_GET_HELPERS,
		ADRS_ORDER_QUEST,
		ADRS_CLEAR_QUEST,
		ADRS_CONTINUE_QUEST,
		ADRS_GET_UNITS,
		ADRS_FORM_UNIT,
		ADRS_COMPOSE_UNIT,
		ADRS_EVOLVE_UNIT,
		ADRS_SALE_UNIT,
		ADRS_GET_SHOP_LIST,
		ADRS_BUY_ACTION_POINT,
		ADRS_BUY_MAX_UNIT,
		ADRS_BUY_MAX_FRIEND,
		ADRS_BUY_GACHA,
		ADRS_GET_PRESENTS,
		ADRS_SEND_PRESENT,
		ADRS_OPEN_PRESENT,
		ADRS_APP_STORE_PURCHASE_POINT,
		ADRS_SAVE_TUTORIAL_FLAGS,
		ADRS_ACCEPT_INVITE_USERCODE,
		ADRS_SELECT_USER_CODE,
		ADRS_GET_LEVEL_DATA_MASTER,
		ADRS_GET_QUEST_INFO,
		ADRS_APP_STORE_PURCHASE_BEGIN,
		ADRS_GOOGLE_PLAY_BILL_BEGIN,
		ADRS_GOOGLE_PLAY_BILL_POINT,		
		ADRS_POST_REVIEW_PRESENT,
		ADRS_SP_COMPOSE_UNIT,			// 猫魂
		ADRS_SAVE_LOCAL_FLAGS,
		ADRS_POST_QUEST_CHALLENGE_REWARD,
		ADRS_CLEAR_QUEST2,
		ADRS_MAKE_PASSWORD,
		ADRS_MOVE_SAVE_DATA,
		ADRS_SAVE_UNIT_FAVORITE_FLAGS,
		ADRS_CHANGE_USER_NAME,
		ADRS_ULTIMATE_EVOLVE,
		ADRS_SAVE_QUEST_NEW_FLAGS,
		ADRS_POST_BONUS,
		ADRS_BUY_GACHA_SPECIAL,
		ADRS_NOTIFY_TUTORIAL_PROGRESS,
		ADRS_NOTIFY_GAMEOVER_RETIRE,
		ADRS_CONVERT_UNIT_TO_ACCESSORY,
		ADRS_CONVERT_ACCESSORY_TO_UNIT,
		ADRS_EQUIP_ACCESSORY,
		ADRS_UNEQUIP_ACCESSORY,
		ADRS_BUY_MAX_ACCESSORY,
		ADRS_PURCHASE_CANCEL,		///< キャンセルAPI
		ADRS_PUSH_SETTING,	//!< プッシュ通知ON/OFF設定
		ADRS_GET_TALK_DATA,
		ADRS_READ_TALK_DIALOG,
		ADRS_CLEAR_QUEST3,
		ADRS_GET_TUTORIAL_UNIT,
		ADRS_SEND_AREA_NEW_FLAGS,
		ADRS_SEND_FIELD_NEW_FLAGS,
		ADRS_GET_GACHA_BANNER,
		ADRS_GET_MAPEVENT_REWARD,
		ADRS_FAVORITE_FRIEND,
		ADRS_YORISHIRO_TREE_LOGIN,
		ADRS_YORISHIRO_TREE_ADD,
		ADRS_YORISHIRO_TREE_CONVERT,
		ADRS_YORISHIRO_TREE_ADD_NUTS,
		ADRS_YORISHIRO_TREE_LEVELUP,
		ADRS_YORISHIRO_TREE_COMMAND,
		ADRS_YORISHIRO_TREE_DEAD,
		ADRS_GET_PRODUCT_LIST,
		ADRS_GET_FIELD_CRASH_MASTER,	//!< 野良キャラマスタ
		ADRS_GET_STATUS,				//!< ステータス情報の問い合わせ (SSL)
	};

	//	リトライ回数の設定構造体
	private  struct	PhpSetting{
		public				int			retryLimit;					// リトライ回数
		public				string		phpAddress;					// アドレス
		public PhpSetting (int limit, string str){
			retryLimit		= limit;
			phpAddress		= str;
		}
	}

	public IEnumerator GetMapEventReward()
	{
		while( m_SeqEnd == false ) {
			yield return new WaitForSeconds(0.01f);	// 必要なのか？
		}

		m_SeqEnd				= false;
		m_CreateRequestJsonFunc = CreateRequest_MapEventReward;
		SetAddress( PHP.ADRS_GET_MAPEVENT_REWARD );
		yield return StartCoroutine( SequenceCoroutine_Common() );

		m_SeqEnd							= true;
	}

	private static void CreateRequest_MapEventReward()
	{
		System.DateTime currentTime = ClientData.GetNowTime();
		uint gotMapEventID	= ClientData.m_RequestMapEventID;	// 報酬を獲得するマップイベントのID
		string gotTime		= string.Format("{0:00}{1:00}{2:00}{3:00}{4:00}{5:00}", currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, currentTime.Minute, currentTime.Second);	// 入手時のゲーム内時間
		
		m_DelayDialogText	= GameText.Get("LD_UPDATE");

		RequestGetMapEventReward req = new RequestGetMapEventReward(ComManager.RetryCount, gotMapEventID, gotTime, m_Token);
		
		{
			req.hashes = new Dictionary<string, string>();
			
			AddHashes(ref req.hashes, MDB_HASHES_CHECK_DL_MAIN_MENU, false);
		}
		
		m_ReqJson = JsonMapper.ToJson( req );
	}


	public IEnumerator GetGachaBanner()
	{
		while( m_SeqEnd == false ) {
			yield return new WaitForSeconds(0.01f);	// 必要なのか？
		}
		
		m_SeqEnd				= false;
		m_CreateRequestJsonFunc = CreateRequest_GetGachaBanner;
		SetAddress( PHP.ADRS_GET_GACHA_BANNER );
		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd							= true;
	}

	private static void CreateRequest_GetGachaBanner()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		RequestGetGachaBanner req = new RequestGetGachaBanner(ComManager.RetryCount, m_Token);
		
		m_ReqJson = JsonMapper.ToJson( req );
	}


    public static void CreateAPIToken()
    {
	    m_Token = System.Guid.NewGuid().ToString();
    }


	/// <summary>
	/// 引数で指定されたマスタのハッシュ値を辞書型のコンテナに格納する
	/// </summary>
	/// <param name="hases">引数で指定された辞書型コンテナへの参照</param>
	/// <param name="masterIds">取得したいハッシュの一覧</param>
	/// <param name="isClear">trueを設定するとハッシュは全て0になる</param>
	private static void AddHashes(ref Dictionary<string, string> hases, MasterDataRTD.MASTERDB[] masterIds, bool isClear = false)
	{
		foreach ( MasterDataRTD.MASTERDB masterId in masterIds ) {
			hases.Add((((int)masterId)).ToString(), isClear == false ? SaveDataManager.GetMasterHash(masterId) : "0");
		}
	}

	public static void StartDownloadCoroutine()
	{
		m_DelayDialogLock	= true;

		if ( Singleton<ComManager>.Instance != null ) {
			Singleton<ComManager>.Instance.m_CoroutineDownloadEnd	= false;
		}
	}

	public static void EndDownloadCoroutine()
	{
		m_DelayDialogLock = false;
	}

	private static void	SetupRequest_YorishiroTree<T>( ref T request ) where T : CommunicationRTD.RequestLoginYorishiroTree
	{
		if( request == null )
			return;

		request.spirits						= null;
		request.put_nuts					= null;

		ushort createNutsIndex				= 0;
		ulong lastCreateDate				= 0;
		
		{
			YorishiroTreeData	data	= YorishiroTreeData.GetInstance();
			if( ((UnityEngine.Object)null != data) ) {
				request.spirits				= data.GetSpirits();
				if ( data.m_Tree != null ) {
					createNutsIndex = data.m_Tree.create_nuts_index;
					lastCreateDate	= data.m_Tree.last_create_date;
				}
				if ( data.m_TreeNutsLog != null ) {
					request.put_nuts	= data.m_TreeNutsLog;
				}
				else if ( data.m_Fruits != null ){
					request.put_nuts = data.m_Fruits.ToArray();
				}
			}
		}
		{
			TreeManager treeManager	= Singleton<TreeManager>.GetInstance();
			if( ((UnityEngine.Object)null != treeManager) ) {
				lastCreateDate	= treeManager.GetLastFruitCreateTime();
			}
		}

        byte	platform			= 0;
#if (UNITY_EDITOR || UNITY_IPHONE)
        platform = 1;
#endif
#if UNITY_EDITOR
        platform = 1;
#endif
#if UNITY_ANDROID
        platform = 2;
#endif
        System.TimeSpan nowTime = ClientData.GetNowTimeUTC() - GlobalDefines.UNIX_EPOCH;

		request.menu_id						= (byte)SceneYorishiroTree.GetLoginType();
		request.platform					= platform;
		request.model_name					= SystemInfo.deviceModel;
		request.now							= "";
		request.time_zone					= "";
		request.client_ver					= "6.0.2.0";
		request.tree.create_nuts_index		= createNutsIndex;
		request.tree.last_create_date		= lastCreateDate;
		request.cl_timestamp				= (ulong)nowTime.TotalSeconds;
	}

	private static void	SetupResponse_YorishiroTree<T>( ref T result, bool isUpdate ) where T : CommunicationRTD.ResultBase_YorishiroTree
	{
		if ( result == null ) {
			return;
		}
		
		YorishiroTreeData	data	= YorishiroTreeData.GetInstance();
		if( ((UnityEngine.Object)null == data) ) {
			return;
		}

		if( result != null && ((UnityEngine.Object)null != data) ) {
			data.m_Tree				= result.tree;
			data.m_Spirits			= new List<MasterDataRTD.Spirits>(result.spirits);
			data.m_HaveFruits		= new List<MasterDataRTD.SpiritsNuts>(result.nuts);
			data.m_Fruits			= new List<MasterDataRTD.SpiritsPutNuts>(result.put_nuts);
			data.m_Collections		= new List<MasterDataRTD.SpiritsCollection>(result.collection);
			data.m_Spirits			= new List<MasterDataRTD.Spirits>(result.spirits);

			// あらゆるパラメータを反映する
			if( isUpdate ) {
				data.SyncParams();
			}

			data.m_TreeNutsLog		= null;
		}
	}


	public IEnumerator LoginYorishiroTree()
	{
		while( m_SeqEnd == false ) {
			yield return new WaitForSeconds(0.01f);	// 必要なのか？
		}

		m_SeqEnd							= false;
		m_CreateRequestJsonFunc 			= CreateRequest_LoginYorishiroTree;
		SetAddress( PHP.ADRS_YORISHIRO_TREE_LOGIN );
		yield return StartCoroutine( SequenceCoroutine_Common() );

		m_SeqEnd							= true;
	}

	private delegate	void	CreateRequestJsonFunc();

	private static void CreateRequest_LoginYorishiroTree()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		RequestLoginYorishiroTree	req	= new RequestLoginYorishiroTree(ComManager.RetryCount, m_Token);
		
		SetupRequest_YorishiroTree( ref req );
		
		m_ReqJson			= JsonMapper.ToJson( req );
	}


	public IEnumerator AddSpirits()
	{
		while( m_SeqEnd == false ) {
			yield return new WaitForSeconds(0.01f);	// 必要なのか？
		}
		
		m_SeqEnd				= false;
		m_CreateRequestJsonFunc = CreateRequest_AddSpirits;
		SetAddress( PHP.ADRS_YORISHIRO_TREE_ADD );
		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd				= true;
	}


	private static void CreateRequest_AddSpirits()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		RequestAddSpirits	req	= new RequestAddSpirits(ComManager.RetryCount, m_Token);
		
		SetupRequest_YorishiroTree( ref req );
		
		uint	spiritsID	= 0;
		YorishiroTreeData	data	= YorishiroTreeData.GetInstance();
		if( ((UnityEngine.Object)null != data) ) {
			spiritsID	= data.m_AddSpiritsIDRequest;
			data.m_AddSpiritsIDRequest = 0;
		}

		req.spirits_add_id				= spiritsID;
		
		m_ReqJson			= JsonMapper.ToJson( req );
	}

	public IEnumerator ConvertSpirits()
	{
		while( m_SeqEnd == false ) {
			yield return new WaitForSeconds(0.01f);	// 必要なのか？
		}
		
		m_SeqEnd				= false;
		m_CreateRequestJsonFunc = CreateRequest_ConvertSpirits;
		SetAddress( PHP.ADRS_YORISHIRO_TREE_CONVERT );
		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd				= true;
	}

	private static void CreateRequest_ConvertSpirits()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		RequestConvertSpirits	req	= new RequestConvertSpirits(ComManager.RetryCount, m_Token);
		
		SetupRequest_YorishiroTree( ref req );
		
		uint					unitID		= 0;
		MasterDataRTD.Spirits	spirits		= null;
		YorishiroTreeData		data		= YorishiroTreeData.GetInstance();
		if( ((UnityEngine.Object)null != data) ) {
			unitID		= data.m_ConvertRequestUnitID;
			spirits		= data.m_ConvertRequestSpirits;
		}
		
		req.convert_unit_id				= unitID;
		req.convert_spirits				= spirits;
		
		m_ReqJson			= JsonMapper.ToJson( req );
	}

	public IEnumerator GetNuts()
	{
		while( m_SeqEnd == false ) {
			yield return new WaitForSeconds(0.01f);	// 必要なのか？
		}
		
		m_SeqEnd				= false;
		m_CreateRequestJsonFunc = CreateRequest_GetNuts;
		SetAddress( PHP.ADRS_YORISHIRO_TREE_ADD_NUTS );
		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd				= true;
	}


	private static void CreateRequest_GetNuts()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		RequestGetNuts	req	= new RequestGetNuts(ComManager.RetryCount, m_Token);
		
		SetupRequest_YorishiroTree( ref req );
		
		RequestGetNuts.Nuts[]	nuts	= null;
		YorishiroTreeData	data		= YorishiroTreeData.GetInstance();
		if( ((UnityEngine.Object)null != data) ) {
			nuts	= data.GetNutsArray();
		}

		req.add_nuts						= nuts;
		
		m_ReqJson			= JsonMapper.ToJson( req );
	}


	public IEnumerator LevelupTree()
	{
		while( m_SeqEnd == false ) {
			yield return new WaitForSeconds(0.01f);	// 必要なのか？
		}
		
		m_SeqEnd				= false;
		m_CreateRequestJsonFunc = CreateRequest_LevelupTree;
		SetAddress( PHP.ADRS_YORISHIRO_TREE_LEVELUP );
		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd				= true;
	}

	private static void CreateRequest_LevelupTree()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		RequestLevelupTree	req	= new RequestLevelupTree(ComManager.RetryCount, m_Token);
		
		SetupRequest_YorishiroTree( ref req );
		
		ushort	level			= 1;
		ulong[]	instanceIDs		= null;
		YorishiroTreeData	data		= YorishiroTreeData.GetInstance();
		if( ((UnityEngine.Object)null != data) ) {
			level				= (ushort)(data.GetTreeLevel() + 1);
			instanceIDs			= data.GetTreeLevelupUnits();
		}

		req.level						= level;
		req.instance_ids				= instanceIDs;
		
		m_ReqJson			= JsonMapper.ToJson( req );
	}

	public IEnumerator SpiritsCommand()
	{
		while( m_SeqEnd == false ) {
			yield return new WaitForSeconds(0.01f);	// 必要なのか？
		}
		
		m_SeqEnd				= false;
		m_CreateRequestJsonFunc = CreateRequest_SpiritsCommand;
		SetAddress( PHP.ADRS_YORISHIRO_TREE_COMMAND );
		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd				= true;
	}

	private static void CreateRequest_SpiritsCommand()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		RequestSpiritsCommand	req	= new RequestSpiritsCommand(ComManager.RetryCount, m_Token);
		
		SetupRequest_YorishiroTree( ref req );
		
		ulong						instanceID			= 0;
		uint						uniCommandID		= 0;
		YorishiroTreeData			data				= YorishiroTreeData.GetInstance();
		if( ((UnityEngine.Object)null != data) ) {
			instanceID				= data.m_CommandSpiritsInsntanceID;
			uniCommandID			= data.m_CommandID;
		}

		req.instance_id					= instanceID;
		req.action_id					= uniCommandID;

		
		m_ReqJson			= JsonMapper.ToJson( req );
	}

	public IEnumerator SpiritsDead()
	{
		while( m_SeqEnd == false ) {
			yield return new WaitForSeconds(0.01f);	// 必要なのか？
		}
		
		m_SeqEnd				= false;
		m_CreateRequestJsonFunc = CreateRequest_SpiritsDead;
		SetAddress( PHP.ADRS_YORISHIRO_TREE_DEAD );
		yield return StartCoroutine( SequenceCoroutine_Common() );
		
		m_SeqEnd				= true;
	}

	private static void CreateRequest_SpiritsDead()
	{
		m_DelayDialogText = GameText.Get("LD_UPDATE");

		RequestSpiritsDead	req	= new RequestSpiritsDead(ComManager.RetryCount, m_Token);
		
		SetupRequest_YorishiroTree( ref req );
		
		ulong						instanceID			= 0;
		YorishiroTreeData			data				= YorishiroTreeData.GetInstance();
		if( ((UnityEngine.Object)null != data) ) {
			instanceID				= data.m_DeadSpiritsInsntanceID;
		}
		
		req.instance_id					= instanceID;

		
		m_ReqJson			= JsonMapper.ToJson( req );
	}


    // ========================================
    // ステータス情報の取得 (SSL).
    // ----------------------------------------
    public  IEnumerator  GetServerStatus()
    {
        while( m_SeqEnd == false ) {
            yield return new WaitForSeconds(0.01f);
        }
        
        m_SeqEnd = false;
        SetAddressSSL( PHP.ADRS_GET_STATUS );
        
        // クエリを作って、リクエストする
        WWWForm form = new WWWForm();
        
        // ステータス情報のリクエスト
        RequestGetStatus req = new RequestGetStatus( RetryCount, m_Token );
        string reqJson = JsonMapper.ToJson( req );
        
        form.AddField( "request", reqJson );
        
        // ヘッダー情報を追加
        var headers = form.headers;
        headers[ "User-Agent" ]      = "RTD-Client-App";
        headers[ "Accept-Encoding" ] = "gzip, deflate";
        
        // リクエスト生成
        WWW www = null;
        try {
            www = new WWW( m_Address, form.data, headers );
        }
        catch( System.Exception e ) {
            e.ToString();
        }
        
        // リクエスト実行
        isTimeOut = false;
        yield return StartCoroutine( CheckTimeOut( www, Singleton<ResidentManager>.Instance.GetApiTimeOutTime() ) );
        
        
        // --------------------
        // レスポンスの処理.
        string retError = null;
        string retText = null;
        byte[] retByte = null;
        
        // レスポンスがタイムアウトしたら, エラー応答とします.
        if( isTimeOut ) {
            retError = "time out";
        }
        else {
            // レスポンス内容を控える
            retError = www.error;
            retText = www.text;
            retByte = www.bytes;
            SetSessionID( www );
        }
        
        if( retError == null ) {
            // 通信成功時、gzipなら解凍
            byte[] DecoBuffer = GZipArchiveCall.CallDecompress( retByte );
            System.Console.WriteLine("******************** Decompression");
            string DecoText = System.Text.Encoding.UTF8.GetString( DecoBuffer );
            ChangeReturnValue( DecoText, retError );
            
        }
        else {
            // 通信エラー時はそのまま
            ChangeReturnValue( retText, retError );
        }
	
		m_SeqEnd = true;
	}
};
