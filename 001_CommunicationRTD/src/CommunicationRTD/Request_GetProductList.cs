/*
 * Defines the request and response message shapes for store purchases and master-data downloads.
 * Each request class passes its retry count and token to RequestCommon, which also stamps a fixed
 * client version string. Each response extends ResponseCommon, either directly or through
 * ResponseGetMaster, and adds a typed result field. Purchase messages come in App Store and Google
 * Play pairs of a begin request and a point request, and their responses report the player's stone
 * balances through UserQuartzInfo. For master data, RequestGetMaster sends one hash per master
 * type, ResponseGetMaster_Hash carries a changed flag per type, and a per-type subclass of
 * ResponseGetMaster exposes that master's rows through GetMaster, which reads the first entry's
 * data_list.
 */
using System;
namespace CommunicationRTD
{
	/// <summary>
	/// Snapshot of the player's stone balances. The begin responses carry it as an array and the
	/// point responses as a single object, so readers must handle both shapes.
	/// </summary>
	public class UserQuartzInfo
	{
		public int		total_paid_point;
		public int		paid_point;
		public int		free_paid_point;
		public int		payment_total;
	}

	// プロダクトリスト取得
	public class RequestGetProductList : RequestCommon
	{
		public uint		platform;

		/// <summary>
		/// Leaves platform at 1, which the existing comment marks as the iOS default. The
		/// constructor takes no platform argument, so a caller needing another value must assign
		/// the field after construction.
		/// </summary>
		public RequestGetProductList(int  retryCount, string requestToken)
			: base( retryCount, requestToken )
		{
			//iOSがデフォルト
			platform 	= 1;
		}
	}

	public class ResponseGetProductList : ResponseCommon
	{
		public Result result;

		/// <summary>
		/// Result is a struct, so ResponseGetProductList.result is never null. When the payload
		/// does not fill it in, get_product_list and error stay null and sv_now_utc_date keeps
		/// DateTime's default value.
		/// </summary>
		public struct Result
		{
			public DateTime		sv_now_utc_date;	// サーバーの現在日時(UTC)
			public ProductData[] get_product_list;
			public String error;// エラーメッセージ
		}
	}

	/// <summary>
	/// The constructor sets only the common fields. product_id stays null and product_event_id
	/// stays 0 until the caller assigns them.
	/// </summary>
	public class RequestAppStorePurchaseBegin : RequestCommon
	{
		public String product_id;
		public uint product_event_id;

		public RequestAppStorePurchaseBegin(int  retry, String token )
			: base( retry, token)
		{
		}
	}

	/// <summary>
	/// Unlike ResponseAppStorePurchasePoint, which carries one UserQuartzInfo, this response types
	/// result as an array, so callers must check its length before reading an element.
	/// </summary>
	public class ResponseAppStorePurchaseBegin : ResponseCommon
	{
		public UserQuartzInfo[] result;// 現在の無償石/有償石の情報
	}

	public class RequestAppStorePurchasePoint : RequestCommon
	{
		public String encoded_receipt;	// AppleのAPIから受け取った領収書の文字列
		public String price;	    // 実際に支払った金額(円)
		public RequestAppStorePurchasePoint(int  retry, String token )
			: base( retry, token)
		{
		}

		/// <summary>
		/// Stores the amount as its decimal string, for example 480 becomes "480", because price is
		/// declared as a string. The value is not checked, so 0 or a negative number is sent as
		/// given.
		/// </summary>
		public void SetPrice( int price ){
			this.price = price.ToString();
		}
	}

	public class ResponseAppStorePurchasePoint : ResponseCommon
	{
		public UserQuartzInfo	result;		// 現在の無償石/有償石の情報

	}

	/// <summary>
	/// Mirrors RequestAppStorePurchaseBegin field for field, and likewise leaves product_id null
	/// and product_event_id 0 until the caller sets them.
	/// </summary>
	public class RequestGooglePlayBillBegin : RequestCommon
	{
		public String product_id;
		public uint product_event_id;

		public RequestGooglePlayBillBegin(int  retry, String token )
			: base( retry, token)
		{
		}
	}

		public class ResponseGooglePlayBillBegin : ResponseCommon
	{
		public UserQuartzInfo[] result;// 現在の無償石/有償石の情報
	}

	/// <summary>
	/// signedData and signature are held as opaque strings that nothing here parses. The
	/// constructor leaves both null, so they must be assigned before the request is sent.
	/// </summary>
	public class RequestGooglePlayBillPoint : RequestCommon
	{
		public String	signedData;
		public String	signature;

		public RequestGooglePlayBillPoint(int  retry, String token )
			: base( retry, token)
		{
		}
	}
	/// <summary>
	/// Carries a single UserQuartzInfo like the App Store point response, whereas the Google Play
	/// begin response carries an array.
	/// </summary>
	public class ResponseGooglePlayBillPoint : ResponseCommon
	{
		public UserQuartzInfo result;
	}

	/// <summary>
	/// Base of every request class shown here. Its single constructor forces each subclass to
	/// supply a retry count and a token.
	/// </summary>
	public abstract class RequestCommon
	{
		public String ver;						//!< クライアントのバージョン文字列 ex "RTD:0.0.1"
		public int retry;						// リトライ回数
		public String token;					//!< プギゲータのトークン

		/// <summary>
		/// Assigns ver from a constant rather than a parameter, so every request reports the same
		/// client version and changing it means editing this line. retry and token are copied from
		/// the arguments without checks.
		/// </summary>
		public RequestCommon ( int retryCount, String requestToken )
		{
			ver = "6.0.2";
			retry = retryCount;						//!< リトライ回数
			token = requestToken;					//!< プギゲータのトークン
		}
	}
	
	/// <summary>
	/// Holds the fields every reply shares, the result code and the session id. Subclasses add a
	/// result field whose type differs per request, so the base has no result member.
	/// </summary>
	public abstract class ResponseCommon
	{
		public int code;
		public string session_id;

	}
	
	/// <summary>
	/// Adds the quest progress fields that every master response shares. It has no result field, so
	/// each per-type subclass declares its own.
	/// </summary>
	public abstract class ResponseGetMaster : ResponseCommon
	{

		/// <summary>
		/// Both flag arrays start as 1024 zero bytes instead of null, so code that reads them
		/// before anything assigns them sees cleared flags rather than a null reference.
		/// </summary>
		public byte[] quest_clear_flags = new byte[1024];		// クリアしたクエストのフラグ
		public byte[] quest_new_flags = new byte[1024];		// クリアしたクエストのNewフラグ
		public QuestChallengeState[] quest_challenge_state;			// ミッションの達成度
		public QuestChallengeRewardState[] quest_challenge_reward_state;	// ミッション報酬の獲得状況
		public string[] ver_folder;
	}	
	
	[Serializable]
	public class RequestGetMaster : RequestCommon
	{
		public String session_id;   // サーバーに渡すセッションID
		public bool compare_hash_only;	// true: ハッシュ値の比較結果だけを返す
		//全マスターを要求するための値が入ってる
		public ClientMaster[] get_data_list;

		/// <summary>
		/// Starts true while compare_hash_only starts false, so a freshly built request asks for
		/// full master bodies rather than a hash comparison alone.
		/// </summary>
		public bool response_use_json = true; // true:マスター本体をJsonに変換して返却

		public RequestGetMaster(int  retryCount, String requestToken )
			: base( retryCount, requestToken )
		{

		}
		
		/// <summary>
		/// One entry per master type the client holds. type selects the master and hash is the
		/// client's copy of its hash.
		/// </summary>
		[Serializable]
		public class ClientMaster
		{
		    public int type;                // ClientData.MasterType 値と一致させること
		    public String hash;             // 保持しているマスターのハッシュ値
		}
		
	}
	
	/// <summary>
	/// Unlike RequestGetMaster, get_level_list is a single HashList rather than an array, so one
	/// request names one level data id and its hash, with pt_pid and help_pid sent alongside.
	/// </summary>
	[Serializable]
	public class RequestGetLevelDataMaster : RequestCommon
	{
		public String session_id;   // サーバーに渡すセッションID
		public HashList get_level_list;   // 保持しているレベルデータのハッシュ情報
		public uint[] pt_pid; 		// PtのPID
		public uint help_pid;		// ヘルプユニットのPID
		public bool response_use_json = true; // true:マスター本体をJsonに変換して返却

		public RequestGetLevelDataMaster(int  retryCount, String requestToken )
			: base( retryCount, requestToken )
		{

		}
		
		[Serializable]
		public class HashList
		{
		    public String level_data_id;   // レベルデータID
		    public String hash;                // 保持しているマスターのハッシュ値
		}
		
	}
	

	
	/// <summary>
	/// Master response whose entries carry only a type, a hash and a changed flag, with no master
	/// rows.
	/// </summary>
	[Serializable]
	public class ResponseGetMaster_Hash : ResponseGetMaster
	{
		public HashList[] result;
		
		/// <summary>
		/// Copies each entry's changed flag into a new array in the same order, so ret[i] belongs
		/// to result[i].type and is not indexed by master type. For example, entries with changed
		/// false and true give [false, true]. An empty result returns null rather than an empty
		/// array, and a null result throws.
		/// </summary>
		public bool[] GetMasterChangedFlag()
		{
	        int num =result.Length;

	        if ( num == 0) {
	            return null;
	        }

	        bool[] ret = new bool[num];

	        for ( int i = 0; i < num; i++ ) {
	            ret[i] = result[i].changed;
	        }

	        return ret;
		}
		
		[Serializable]
		public class HashList
		{
		    public int type;     		//ClientData.MasterType
		    public String hash;      	// 保持しているマスターのハッシュ値
		    public bool changed;   		// true:サーバーのマスターは異なる値である、false:同じ 
		}
	}

	/// <summary>
	/// Derives from ResponseCommon rather than ResponseGetMaster, so it has none of the quest flag
	/// fields and holds a single LevelDataMaster instead of a MasterData array.
	/// </summary>
	[Serializable]
	public class ResponseGetLevelDataMaster : ResponseCommon
	{
		public MasterDataRTD.LevelDataMaster result;
	}
		
	/// <summary>
	/// Each ResponseGetMaster_* class from here on follows one pattern: result is an array of
	/// MasterData whose data_list holds the rows of one master type, and GetMaster returns the rows
	/// of the first entry.
	/// </summary>
	[Serializable]
	public class ResponseGetMaster_UserRankMaster : ResponseGetMaster
	{
		public MasterData[] result;
		
		/// <summary>
		/// Reads only result[0], so any further entries are ignored. A null or empty result throws
		/// instead of returning null.
		/// </summary>
		public MasterDataRTD.UserRankMaster[] GetMaster()
		{
	        return result[0].data_list;
		}
		
		/// <summary>
		/// Each typed response declares its own nested MasterData that differs only in the element
		/// type of data_list, so adding a master type means copying both the outer class and this
		/// nested type.
		/// </summary>
		[Serializable]
		public class MasterData
		{
		    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
		    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
		    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
		    public MasterDataRTD.UserRankMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}
	}
	
	/// <summary>
	/// Unit rows through the same pattern. GetMaster indexes result[0] without a length check.
	/// </summary>
	[Serializable]
	public class ResponseGetMaster_UnitMaster : ResponseGetMaster
	{
		public MasterData[] result;
		
		public MasterDataRTD.UnitMaster[] GetMaster()
		{
	        return result[0].data_list;
		}
		
		[Serializable]
		public class MasterData
		{
		    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
		    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
		    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
		    public MasterDataRTD.UnitMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}
	}
		
		/// <summary>
		/// Party skill rows. GetMaster has the same first-entry-only read and throws on an empty
		/// result.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_PartySkillMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.PartySkillMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.PartySkillMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
}		}
	
		/// <summary>
		/// Party skill rank rows, read through the same first-entry GetMaster.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_PartySkillRankMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.PartySkillRankMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.PartySkillRankMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}
	}
		
		/// <summary>
		/// Active skill rows. Entries after the first are ignored.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_ActiveSkillMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.ActiveSkillMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.ActiveSkillMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}	}
	
		/// <summary>
		/// Active skill rank rows, with the same unchecked result[0] access.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_ActiveSkillRankMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.ActiveSkillRankMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.ActiveSkillRankMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}	}




		/// <summary>
		/// Enemy unit rows through the same pattern.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_EnemyUnitMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.EnemyUnitMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.EnemyUnitMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}	}

		/// <summary>
		/// Enemy table rows. GetMaster throws when result is null or empty.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_EnemyTableMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.EnemyTableMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.EnemyTableMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}	}

		[Serializable]
		public class ResponseGetMaster_QuestMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			/// <summary>
			/// Unlike its siblings, this GetMaster checks result first and returns null when result
			/// is null or empty, so callers of this type must handle a null array.
			/// </summary>
			public MasterDataRTD.QuestMaster[] GetMaster()
			{
				MasterDataRTD.QuestMaster[] spotObj = null;
				if (result != null && result.Length > 0){
					spotObj = result[0].data_list;
				}

	        	return spotObj;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.QuestMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}	}

		/// <summary>
		/// Map event rows, read only from the first MasterData entry.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_MapEventMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.MapEventMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.MapEventMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}	}

		/// <summary>
		/// Quest area rows through the same pattern.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_QuestAreaMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.QuestAreaMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.QuestAreaMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}	}

	/// <summary>
	/// Quest field rows. GetMaster indexes result[0] directly.
	/// </summary>
	[Serializable]
	public class ResponseGetMaster_QuestFieldMaster : ResponseGetMaster
	{
		public MasterData[] result;
		
		public MasterDataRTD.QuestFieldMaster[] GetMaster()
		{
	        return result[0].data_list;
		}
		
		[Serializable]
		public class MasterData
		{
		    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
		    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
		    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
		    public MasterDataRTD.QuestFieldMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
	}	}

		/// <summary>
		/// Quest world rows, with entries after the first ignored.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_QuestWorldMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.QuestWorldMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.QuestWorldMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}	}

		/// <summary>
		/// GetMaster returns MonthlyLoginBonusMaster rows. The sequence login bonus rows come
		/// through the separate class that follows.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_LoginBonusMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.MonthlyLoginBonusMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.MonthlyLoginBonusMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}	}

		/// <summary>
		/// Sequence login bonus rows, read through the same first-entry GetMaster.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_SequenceLoginBonusMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.SequenceLoginBonusMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.SequenceLoginBonusMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}

		/// <summary>
		/// Shop product rows. GetMaster throws on an empty result.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_ShopProductMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.ShopProductMaster[] GetMaster()
			{
		        return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.ShopProductMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}

		/// <summary>
		/// Level data list rows through the same pattern.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_LevelDataListMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.LevelDataListMaster[] GetMaster()
			{
		        return result[0].data_list;
			}

			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.LevelDataListMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}

		/// <summary>
		/// Panel skill rows, read only from result[0].
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_PanelSkillMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.PanelSkillMaster[] GetMaster()
			{
		        return result[0].data_list;
			}

			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.PanelSkillMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}

		/// <summary>
		/// Panel skill rank rows through the same pattern.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_PanelSkillRankMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.PanelSkillRankMaster[] GetMaster()
			{
		        return result[0].data_list;
			}

			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.PanelSkillRankMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}

		/// <summary>
		/// Accessory rows. GetMaster throws when result is null or empty.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_AccessoryMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.AccessoryMaster[] GetMaster()
			{
		        return result[0].data_list;
			}

			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.AccessoryMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}

		/// <summary>
		/// Limit skill rows through the same pattern.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_LimitSkillMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.LimitSkillMaster[] GetMaster()
			{
		        return result[0].data_list;
			}

			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.LimitSkillMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}

		/// <summary>
		/// Limit skill rank rows, with entries after the first ignored.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_LimitSkillRankMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.LimitSkillRankMaster[] GetMaster()
			{
		        return result[0].data_list;
			}

			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.LimitSkillRankMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}
		}

		/// <summary>
		/// Gacha item rows through the same pattern.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_GachaItemMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.GachaItemMaster[] GetMaster()
			{
				return result[0].data_list;
			}
			
			[Serializable]
			public class MasterData
			{
				public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
				public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
				public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
				public MasterDataRTD.GachaItemMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}

		/// <summary>
		/// The main and quest asset bundle responses both return AssetBundleMaster rows, so callers
		/// tell them apart only by the response class they deserialize into.
		/// </summary>
		[Serializable]
		public class ResponseGetMaster_MainAssetBundleMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.AssetBundleMaster[] GetMaster()
			{
				return result[0].data_list;
			}

			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.AssetBundleMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}
		
		[Serializable]
		public class ResponseGetMaster_QuestAssetBundleMaster : ResponseGetMaster
		{
			public MasterData[] result;
			
			public MasterDataRTD.AssetBundleMaster[] GetMaster()
			{
				return result[0].data_list;
			}

			[Serializable]
			public class MasterData
			{
			    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
			    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
			    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
			    public MasterDataRTD.AssetBundleMaster[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
			}	
		}
	
	/// <summary>
	/// Generic form of the per-type classes. T supplies the data_list element type, so this class
	/// has the same fields and the same first-entry GetMaster as a hand-written subclass.
	/// </summary>
	public class ResponseGetMaster<T> : ResponseGetMaster
	{
		public MasterData[] result;

		/// <summary>
		/// Returns result[0].data_list and throws when result is null or empty.
		/// </summary>
		public T[] GetMaster()
		{
	        return result[0].data_list;
		}

		
		[Serializable]
		public class MasterData
		{
		    public int type;     		//!< [サーバー → クライアント] [必須]microMS.Def.MASTER_TYPE 値と一致させること
		    public String hash;      	//!< [        → クライアント] [必須]保持しているマスターのハッシュ値
		    public bool changed;   		//!< [サーバー → クライアント] [必須]true:サーバーのマスターは異なる値である、false:同じ 
		    public T[] data_list; 		//<!< [サーバー → クライアント] マスター本体をJsonに変換したデータ 
		}
	}
}
