/*
 * Declares the serializable request and response shapes exchanged with the game server, covering
 * master data downloads, accessory and unit conversion, quest flags, save-data transfer, talk
 * dialogs, map events, tutorial units, gacha banners, the Yorishiro tree and field crash data.
 * Every request derives from RequestCommon, directly or through RequestLoginYorishiroTree, and
 * forwards a retry count and request token to its constructor. Most responses derive from
 * ResponseCommon or ResponseGetMaster and add a typed result field. Master responses wrap rows in
 * a MasterData array whose first entry GetMaster returns. Yorishiro requests send the client's
 * tree state, and their responses share one result base returning the server's.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CommunicationRTD
{
	/// <summary>
	/// Stands apart from ResponseGetMaster: it declares its own code and session_id, and it carries
	/// quest clear, new and challenge state alongside the unit talk rows.
	/// </summary>
	[System.Serializable]
	public class ResponseGetMaster_UnitTalkMaster
	{
		/// <summary>
		/// Per-table block holding type, hash and changed next to the rows in data_list; the other
		/// master responses below repeat this same shape.
		/// </summary>
		[System.Serializable]
		public class MasterData
		{
			public int	type;
			public string hash;
			public bool	changed;
			public MasterDataRTD.UnitTalkMaster[] data_list;
		};
		public int	code;
		public MasterData[]	result;
		public string session_id;
		public byte[]	quest_clear_flags;
		public byte[]	quest_new_flags;
		public List<QuestChallengeState> quest_challenge_state;
		public List<QuestChallengeRewardState> quest_challenge_reward_state;

		/// <summary>
		/// Preallocates the two flag buffers at 1024 bytes each and starts both state lists empty,
		/// so a newly constructed instance holds no null in these four fields.
		/// </summary>
		public ResponseGetMaster_UnitTalkMaster()
		{
			quest_clear_flags = new byte[1024];
			quest_new_flags = new byte[1024];
			quest_challenge_state = new List<QuestChallengeState>();
			quest_challenge_reward_state = new List<QuestChallengeRewardState>();
		}

		/// <summary>
		/// Returns the rows of the first block only. result must be non-null and hold at least one
		/// entry; otherwise the index throws NullReferenceException or IndexOutOfRangeException.
		/// Any later blocks are ignored.
		/// </summary>
		public MasterDataRTD.UnitTalkMaster[] GetMaster()
		{
			return result[0].data_list;
		}
	}

	/// <summary>
	/// Same wrapper shape as the unit talk response, but code and the other common fields come from
	/// ResponseGetMaster; GetMaster again reads only result[0].
	/// </summary>
	[System.Serializable]
	public class ResponseGetMaster_GlobalParamMaster : ResponseGetMaster
	{
		[System.Serializable]
		public class MasterData
		{
			public int	type;
			public string hash;
			public bool	changed;
			public MasterDataRTD.GlobalParamsMaster[] data_list;
		};
		public MasterData[]	result;

		public MasterDataRTD.GlobalParamsMaster[] GetMaster()
		{
			return result[0].data_list;
		}
	}

	[System.Serializable]
	public class ResponseGetMaster_SpEventMaster : ResponseGetMaster
	{
		[System.Serializable]
		public class MasterData
		{
			public int	type;
			public string hash;
			public bool	changed;
			public MasterDataRTD.SpEventMaster[] data_list;
		};
		public MasterData[]	result;

		public MasterDataRTD.SpEventMaster[] GetMaster()
		{
			return result[0].data_list;
		}
	}

	// アクセサリー化リクエスト用クラス.
	[System.Serializable]
	public class RequestConvertUnitToAccessory : RequestCommon
	{
		public ulong	instance_id;
		public Dictionary<string, string> hashes;

		/// <summary>
		/// Passes the retry count and request token straight to RequestCommon. instance_id and
		/// hashes keep their defaults of 0 and null until the caller fills them.
		/// </summary>
		public RequestConvertUnitToAccessory (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}

	// アクセサリー化レスポンス用クラス.
	[System.Serializable]
	public class ResponseConvertUnitToAccessory : ResponseCommon
	{
		[System.Serializable]
		public class ConvUnitToAcceResult
		{
			public MasterDataRTD.AccessoryData	conv_acce;
		}
		/// <summary>
		/// Carries the accessory produced by the conversion; the reverse response below carries the
		/// resulting unit instead.
		/// </summary>
		public ConvUnitToAcceResult	result;
	}

	// ユニット化リクエスト用クラス.
	[System.Serializable]
	public class RequestConvertAccessoryToUnit : RequestCommon
	{
		public ulong	instance_id;
		public Dictionary<string, string> hashes;

		public RequestConvertAccessoryToUnit (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}

	// ユニット化レスポンス用クラス.
	[System.Serializable]
	public class ResponseConvertAccessoryToUnit : ResponseCommon
	{
		[System.Serializable]
		public class ConvAcceToUnitResult
		{
			public MasterDataRTD.UnitData	conv_unit;
		}
		public ConvAcceToUnitResult	result;
	}

	/// <summary>
	/// The equip and unequip requests carry the same pair of ids: one for the unit instance and one
	/// for the accessory instance.
	/// </summary>
	[System.Serializable]
	public class RequestEquipAccessory : RequestCommon
	{
		public ulong	unit_instance_id;
		public ulong	acce_instance_id;

		public RequestEquipAccessory (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}
	[System.Serializable]
	public class RequestUnEquipAccessory : RequestCommon
	{
		public ulong	unit_instance_id;
		public ulong	acce_instance_id;

		public RequestUnEquipAccessory (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}
	/// <summary>
	/// Its payload is only a string array; ResponseSimple, ResponseDefault, ResponseMoveSaveData
	/// and several others share this shape.
	/// </summary>
	public class ResponseSaveLocalFlags : ResponseCommon
	{
		public string[]	result;
	}

	[System.Serializable]
	public class ResponseGetMaster_ChallengeMaster : ResponseGetMaster
	{
		[System.Serializable]
    	public class MasterData
    	{
    		public int	type;
			public string hash;
			public bool	changed;
			public MasterDataRTD.QuestChallengeMaster[]  data_list;
		};
		public MasterData[]	result;

		public MasterDataRTD.QuestChallengeMaster[] GetMaster()
		{
			return result[0].data_list;
		}
	}

	[System.Serializable]
	public class ResponseGetMaster_ChallengeRewardMaster : ResponseGetMaster
	{
		[System.Serializable]
    	public class MasterData
    	{
    		public int	type;
			public string hash;
			public bool	changed;
			public MasterDataRTD.QuestChallengeRewardMaster[]  data_list;
		};
		public MasterData[]	result;

		public MasterDataRTD.QuestChallengeRewardMaster[] GetMaster()
		{
			return result[0].data_list;
		}
	}
	/// <summary>
	/// Holds the fields every master block carries, so ResponseGetMaster_Common&lt;T&gt; only has
	/// to declare its row array.
	/// </summary>
	[System.Serializable]
	public class MasterDataCommon
	{
		public int	type;
		public string hash;
		public bool	changed;
	}

	/// <summary>
	/// Generic form of the hand-written master responses. For a row type T it has the same fields,
	/// with type, hash and changed inherited from MasterDataCommon instead of redeclared.
	/// </summary>
	[System.Serializable]
	public class ResponseGetMaster_Common<T> : ResponseGetMaster
	{
		[System.Serializable]
    	public class MasterData : MasterDataCommon
    	{
			public T[]  data_list;
		};
		public MasterData[]	result;

		/// <summary>
		/// Follows the same rule as the other GetMaster methods: it reads result[0] only, so a null
		/// or empty result throws.
		/// </summary>
		public T[] GetMaster()
		{
			return result[0].data_list;
		}
	}


	// クエスト
	[System.Serializable]
	public class RequestPostQuestChallengeReward : RequestCommon
	{
		public string	reward_id;
		public Dictionary<string, string> hashes;

		public RequestPostQuestChallengeReward (int retryCount, string requestToken)
			: base(retryCount, requestToken) {}
	}

	/// <summary>
	/// Not derived from ResponseCommon, so code and session_id are declared here directly. Result
	/// is one object with a reward id, a present type and two present parameters.
	/// </summary>
	[System.Serializable]
	public class ResponsePostQuestChallengeReward
	{
		public class Result
		{
		    public int	reward_id;
		    public int 	present_type;
		    public int 	present_param_0;
		    public int 	present_param_1;
		}

    	public int code;			// 戻り値 不定.
    	public string session_id;	// セッションID
    	public Result result;
	}


	// ボーナス受け取り.
	public class RequestPostBonus : RequestCommon
	{
		public uint	bit;
		public RequestPostBonus (int retryCount, string requestToken)
			: base(retryCount, requestToken) {}
	}

	public class ResponsePostBonus
	{
		public class Result
		{
			public byte[]	bonus_flags;
		}
    	public int code;			// 戻り値 不定.
    	public string session_id;	// セッションID
    	public Result result;
	}


	// データ引継ぎ
	// パスワード作成
	public class RequestMakePassword : RequestCommon
	{
		public RequestMakePassword (int retryCount, string requestToken)
			: base(retryCount, requestToken) {}
	}

	public class ResponseMakePassword : ResponseCommon
	{
		public struct PasswordInfo
		{
			public string	password;
		}

		public PasswordInfo	result;
	}

	// 引き継ぎ実行
	public class RequestMoveSaveData : RequestCommon
	{
		public	uint	move_user_id;
		public	string	password;

		/// <summary>
		/// Starts with user id 0 and an empty password, so the request never holds a null password
		/// even if the caller sets only the id.
		/// </summary>
		public RequestMoveSaveData (int retryCount, string requestToken)
			: base(retryCount, requestToken)
		{
			move_user_id = 0;
			password = string.Empty;
		}
	}

	public class ResponseMoveSaveData : ResponseCommon
	{
		public string[]	result;
	}


	// クエスト情報
	[System.Serializable]
	public class ResponseGetQuestMaster
	{
    	public int code;			// 戻り値 不定.
    	/// <summary>
    	/// Unlike most responses here, result is a single ServerQuestInfo object rather than an
    	/// array.
    	/// </summary>
    	public ServerQuestInfo result;
    	public string session_id;	// セッションID
	}

	/// <summary>
	/// Groups the enemy table, the enemy unit list and the level data for the one quest named by
	/// quest_id.
	/// </summary>
	[System.Serializable]
	public class ServerQuestInfo
	{
		public string quest_id;
		public MasterDataRTD.EnemyTableMaster	enemy_table_master;
		public MasterDataRTD.EnemyUnitMaster[]	enemy_unit_master_list;
		public MasterDataRTD.LevelDataMaster	level_data_master;
	}


	[System.Serializable]
	public class RequestSaveUnitFavoriteFlags : RequestCommon
	{
		/// <summary>
		/// Has one entry per unit instance: its instance id and the int flag value to store for it.
		/// </summary>
		[System.Serializable]
		public struct UnitInstanceFavoriteInfo
		{
			public ulong	instance_id;
			public int	flag;
		}
		public UnitInstanceFavoriteInfo[]	flags;

		public RequestSaveUnitFavoriteFlags(int retryCount, string requestToken)
			: base (retryCount, requestToken) { }
	}


	[System.Serializable]
	public class ResponseSaveUnitFavoriteFlags : ResponseCommon
	{
	}


	// ユーザーネームを変更する
	public class RequestChangeUserName : RequestCommon
	{
		public	string	user_name;

		public RequestChangeUserName (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}

	public class ResponseChangeUserName : ResponseCommon
	{
		public	string[]	result;
	}

	// クエスト
	public class RequestSaveQuestNewFlags : RequestCommon
	{
		/// <summary>
		/// Pairs a quest id with its flag value; the request sends an array of these in flags.
		/// </summary>
		public struct QuestNewFlagsInfo
		{
			public int	quest_id;
			public int	flag;
		}
		public	QuestNewFlagsInfo[]	flags;

		public RequestSaveQuestNewFlags (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}

	public class ResponseSaveQuestNewFlags : ResponseCommon
	{
		public string[]	result;
	}

	public class ResponseSimple : ResponseCommon
	{
		public string[]	result;
	}

	[System.Serializable]
	public class RequestPushSetting : RequestCommon
	{
		public	int		enable_flag;

		public RequestPushSetting (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}

	public class ResponsePushSetting : ResponseCommon
	{
	}

	[System.Serializable]
	public class ResponseGetMaster_TalkDialogMaster : ResponseGetMaster
	{
		[System.Serializable]
    	public class MasterData
    	{
    		public int	type;
			public string hash;
			public bool	changed;
			public MasterDataRTD.TalkDialogHeaderMaster[]  data_list;
		};
		public MasterData[]	result;

		public MasterDataRTD.TalkDialogHeaderMaster[] GetMaster()
		{
			return result[0].data_list;
		}
	}

	[System.Serializable]
	public class RequestGetTalkDialog : RequestCommon
	{
		public	uint	talk_id;
		public Dictionary<string, string> hashes;

		/// <summary>
		/// Unlike most constructors here, this one also takes the talk id and stores it. hashes
		/// stays null until set.
		/// </summary>
		public RequestGetTalkDialog (int retryCount, uint talkID, string requestToken)
			: base (retryCount, requestToken)
		{
			talk_id = talkID;
		}
	}

	[System.Serializable]
	public class ResponseGetTalkDialog : ResponseCommon
	{
		public MasterDataRTD.TalkDialogData	result;
	}

	[System.Serializable]
	public class RequestReadTalkDialog : RequestCommon
	{
		public	uint	talk_id;
		public	System.Byte	flag;
		/// <summary>
		/// flag is fixed to 1 at construction, so the request sends 1 unless the caller overwrites
		/// it.
		/// </summary>
		public RequestReadTalkDialog (int retryCount, uint talkID, string requestToken)
			: base (retryCount, requestToken)
		{
			talk_id = talkID;
			flag = 1;
		}
	}

	[System.Serializable]
	public class ResponseReadTalkDialog : ResponseCommon
	{
		public	string[]	result;
	}

	[System.Serializable]
	public class RequestQuestAreaNewFlag : RequestCommon
	{
		/// <summary>
		/// Each entry holds an area id and a one-byte flag. RequestQuestFieldNewFlag below uses the
		/// same layout keyed by field id.
		/// </summary>
		public	param[] flags;
		public struct	param
		{
		    public uint area_id;
		    public System.Byte flag;
		}

		public RequestQuestAreaNewFlag (int retryCount, string requestToken)
			: base (retryCount, requestToken)
		{
		}
	}

	[System.Serializable]
	public class RequestQuestFieldNewFlag : RequestCommon
	{
		public	param[] flags;
		public struct	param
		{
		    public uint field_id;
		    public System.Byte flag;
		}

		public RequestQuestFieldNewFlag (int retryCount, string requestToken)
			: base (retryCount, requestToken)
		{
		}
	}

	public class ResponseDefault : ResponseCommon
	{
		public	string[]	result;
	}

	[System.Serializable]
	public class RequestGetMapEventReward : RequestCommon
	{
		public uint	event_id;
		public string	date;
		public Dictionary<string, string> hashes;

		/// <summary>
		/// Stores the event id and date string exactly as given; the date is not parsed or checked
		/// here.
		/// </summary>
		public RequestGetMapEventReward (int retryCount, uint _event_id, string _date, string requestToken)
			: base (retryCount, requestToken)
		{
			event_id = _event_id;
			date = _date;
		}
	}

	[System.Serializable]
	public class ResponseGetMapEventReward : ResponseCommon
	{
		public	string[]	result;
		/// <summary>
		/// Sent beside the plain string result, this array carries the map event counts.
		/// </summary>
		public	MapEventCount[]	map_event_count;
	}

	[System.Serializable]
	public class RequestGetTutorialUnit : RequestCommon
	{
		public uint unit_no;
		public RequestGetTutorialUnit (int retryCount, uint unit_No, string requestToken)
			: base (retryCount, requestToken)
		{
			unit_no = unit_No;
		}
	}

	[System.Serializable]
	public class ResponseGetTutorialUnit : ResponseCommon
	{
		/// <summary>
		/// Holds the units granted by the tutorial request together with the resulting party.
		/// </summary>
		public class Result_GetTutorialUnit
		{
			public UnitInfo[] get_units;
			public MasterDataRTD.PartyInfo party;
		}
		public Result_GetTutorialUnit result;
	}

	[System.Serializable]
	public class RequestGetGachaBanner : RequestCommon
	{
		public RequestGetGachaBanner (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}

	[System.Serializable]
	public class ResponseGetGachaBanner : ResponseCommon
	{
		public struct Result
		{
			public MasterDataRTD.GachaBanner[] get_gacha_banner;
		}

		public Result result;
	}


	// ヨリシロの木
	public class	ResultBase_YorishiroTree
	{
		/// <summary>
		/// Shared payload of every Yorishiro tree response: spirits, tree state, placed and held
		/// nuts, collection and a server timestamp. Each response's Result class below derives from
		/// it.
		/// </summary>
		public	MasterDataRTD.Spirits[]		spirits;		// ヨリシロ
		public	MasterDataRTD.SpiritsTree	tree;			// 木の状態
		public	MasterDataRTD.SpiritsPutNuts[]	put_nuts;		// おいてあるドングリ
		public	MasterDataRTD.SpiritsNuts[]		nuts;			// 持ってるどんぐり
		public	MasterDataRTD.SpiritsCollection[]	collection;	// 図鑑
		public	ulong			timestamp;
	};

	/// <summary>
	/// Base of the Yorishiro requests. Besides menu_id, it uploads the client's spirits, tree
	/// state, placed nuts, platform, model, local time, time zone, version and client timestamp.
	/// Each derived action request therefore sends this whole local state along with its own
	/// fields.
	/// </summary>
	[System.Serializable]
	public class RequestLoginYorishiroTree : RequestCommon
	{
		public	byte	menu_id;
		public	MasterDataRTD.Spirits[]		spirits;		// ヨリシロ
		public	byte	platform;		// プラットフォーム
		public	string	model_name;		// 機種名
		public	string	now;			// 端末側の時刻
		public	string	time_zone;
		public	string	client_ver;		// 端末側のバージョン
		public	_SpiritsTree	tree;		// 木の状態
		public	MasterDataRTD.SpiritsPutNuts[]	put_nuts;		// おいたドングリ
		public	ulong	cl_timestamp;
		
		/// <summary>
		/// Client-side tree state sent to the server as a ushort create_nuts_index and a ulong
		/// last_create_date. The server replies with tree state in its own SpiritsTree type
		/// instead.
		/// </summary>
		public struct _SpiritsTree
		{
			public	ushort	create_nuts_index;
			public	ulong	last_create_date;
		}

		public RequestLoginYorishiroTree (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}

	[System.Serializable]
	public class ResponseLoginYorishiroTree : ResponseCommon
	{
		public class Result : ResultBase_YorishiroTree
		{
			/// <summary>
			/// Only the login response adds this byte beyond the shared tree payload.
			/// </summary>
			public byte		is_tutorial;
		}

		public Result result;
	}

	/// <summary>
	/// Adds the id of the spirit to add on top of the full login payload.
	/// </summary>
	[System.Serializable]
	public class RequestAddSpirits : RequestLoginYorishiroTree
	{
		public uint		spirits_add_id;
		public RequestAddSpirits (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}
	
	[System.Serializable]
	public class ResponseAddSpirits : ResponseCommon
	{
		public class Result : ResultBase_YorishiroTree
		{
			public ulong add_spirits_instance_id;
		}

		public Result result;
	}
	
	[System.Serializable]
	public class RequestConvertSpirits : RequestLoginYorishiroTree
	{
		public ulong		convert_unit_id;
		public MasterDataRTD.Spirits	convert_spirits;
		public RequestConvertSpirits (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}
	
	[System.Serializable]
	public class ResponseConvertSpirits : ResponseCommon
	{
		public class Result : ResultBase_YorishiroTree
		{
			public uint unit_id;
		}

		public Result result;
	}
	
	[System.Serializable]
	public class RequestGetNuts : RequestLoginYorishiroTree
	{
		public struct	Nuts
		{
			public uint		pos_id;
			public uint		nuts_id;
			public uint		num;
		}
		
		/// <summary>
		/// Each entry gives a position id, a nut id and a count.
		/// </summary>
		public Nuts[]		add_nuts;
		public RequestGetNuts (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}

	[System.Serializable]
	public class ResponseGetNuts : ResponseCommon
	{
		/// <summary>
		/// An empty subclass: the get-nuts, level-up, command and dead responses return only the
		/// shared tree payload.
		/// </summary>
		public class Result : ResultBase_YorishiroTree
		{
		};

		public Result result;
	}
	
	[System.Serializable]
	public class RequestLevelupTree : RequestLoginYorishiroTree
	{
		public ushort	level;
		/// <summary>
		/// The instance ids are sent along with the target level.
		/// </summary>
		public ulong[]	instance_ids;
		public RequestLevelupTree (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}

	[System.Serializable]
	public class ResponseLevelupTree : ResponseCommon
	{
		public class Result : ResultBase_YorishiroTree
		{
		};

		public Result result;
	}
	
	[System.Serializable]
	public class RequestSpiritsCommand : RequestLoginYorishiroTree
	{
		public ulong	instance_id;
		public uint		action_id;
		public RequestSpiritsCommand (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}
	
	[System.Serializable]
	public class ResponseSpiritsCommand : ResponseCommon
	{
		public class Result : ResultBase_YorishiroTree
		{
		};

		public Result result;
	}
	
	[System.Serializable]
	public class RequestSpiritsDead : RequestLoginYorishiroTree
	{
		public ulong	instance_id;
		public RequestSpiritsDead (int retryCount, string requestToken)
			: base (retryCount, requestToken) {}
	}
	
	[System.Serializable]
	public class ResponseSpiritsDead : ResponseCommon
	{
		public class Result : ResultBase_YorishiroTree
		{
		};

		public Result result;
	}

	/// <summary>
	/// 砂埃の出現条件を取得
	/// </summary>
	public class RequestGetFieldCrashMaster : RequestCommon
	{
		public int field_crash_id;
		/// <summary>
		/// Sends the id of the field crash entry whose conditions are requested.
		/// </summary>
		public RequestGetFieldCrashMaster (int retryCount, string requestToken) : base(retryCount, requestToken) { }
	}
	public class ResponseGetFieldCrashMaster : ResponseCommon
	{
		public struct Result
		{
			/// <summary>
			/// The data comes back as an array of MapGimmickManager.FCEventData.
			/// </summary>
			public MapGimmickManager.FCEventData[] fc_event_data;
		}

		public Result result;
	}
	
	public class RequestGetStatus : RequestCommon
	{
		public RequestGetStatus (int retryCount, string requestToken)
			: base(retryCount, requestToken) { }
	}

	public class ResponseGetStatus : ResponseCommon
	{
		public struct Result
		{
			/// <summary>
			/// The whole status payload is this single int.
			/// </summary>
			public int draw_info;
		}
		public Result result;
	}
};
