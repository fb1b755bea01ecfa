/*
 * Singleton that coordinates battle critical cut-ins and quest event cut-ins. Callers mark party
 * slots with SetCriticalFlag; StartCutinAnimation then lays out and staggers the CutInAnimation
 * panels. It installs an UpdateHandler chain: wait, replay the animations, CutInClose, then
 * InitMember, which clears the flags and hides the panels once playback stops. Separately,
 * SetUpEvent stores a level's step-to-event table and loads its icons, and CheckCutinEvent shows
 * each step's events once. Update re-posts them while looping is flagged and no event panel is
 * visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class CutInDirector : Singleton<CutInDirector>
{
	public enum E_CUTIN_TYPE
	{
		NORMAL = 0 ,
		CRITICAL ,
		SUPER_CRITICAL ,
		MAX,
	}

	public int SprtiteHeight;
	public float m_Modify_6;

	/// <summary>
	/// One byte per party slot holding an E_CUTIN_TYPE value, sized in Awake from the party size.
	/// </summary>
	private byte[] CriticalFlg;
    public bool EndFlg;
	public bool SlotZeroFlg;

	public Handler UpdateHandler = delegate(){};  //カット生成中Update処理
	/// <summary>
	/// Aliased to m_CutIn_Other in Awake, so both names refer to the same array.
	/// </summary>
	public CutInAnimation[] m_MainCutInObj;

	public CutInAnimation m_CutIn_Leader;
	public CutInAnimation[] m_CutIn_Other;
	/// <summary>
	/// Shared with CutInAnimation, which increments it and wraps it to 0 above 3.
	/// </summary>
	public int m_EffectCount;
	private int m_CutinCount;

	private UIPanel[] m_CutinPanels;
	private Texture2D m_StarDustTex;
	Rect[] m_StarDustRect;

	[SerializeField]
	private float m_EventTime_4 = 1.2f;
	[SerializeField]
	private float m_EventTime_6 = 2.2f;
	[SerializeField]
	private float m_LeaderPos_Z = -150.0f;
	[SerializeField]
	private float[] m_Delay_6 = new float[5];

	//--------------------------------
	// クエスト中イベントカットイン
	//--------------------------------
	protected MasterDataRTD.QuestMaster.E_QUEST_KIND m_QuestKind;
	/// <summary>
	/// Set from the triggering event's flag in CheckCutinEvent; while true, Update keeps re-posting
	/// the events.
	/// </summary>
	private bool mb_EventRoop = false;

	//--------------------------------
	// EventInfo
	//--------------------------------

	// 条件マッチング用のIDテーブル
	// KEY : 内部ステップ数
	// Value : レベルデータ内配列キー
	private Dictionary< int , int > m_EventPointTable = null;
	//　設定されているデータ配列
	private MasterDataRTD.EventCutinMaster[] m_EventData = null;
	[SerializeField]
	private MasterDataRTD.EventCutinMaster.CutinMaster[] m_SampleData = null;
	public int m_CurEveFlag = 0;
	//--------------------------------
	// Event
	//--------------------------------
	private List< MasterDataRTD.EventCutinMaster.CutinMaster > m_EventDataList = new List<MasterDataRTD.EventCutinMaster.CutinMaster>( 10 );

	/// <summary>
	/// Parallel to m_EventCutIn, with one Y value per draw slot.
	/// </summary>
	[SerializeField]
	private float[] m_EventCutInPos = new float[ 6 ];
	[SerializeField]
	private EventCutIn[] m_EventCutIn = new EventCutIn[ 6 ];

	protected override void Awake()
	{
		base.Awake();
		m_QuestKind = ClientData.m_SelectedQuest.GetCurQuestType();
		CriticalFlg = new byte[ ClientData.m_SelectedQuest.PT_NUM ];
		m_CutIn_Leader.gameObject.active = false;
		m_MainCutInObj = m_CutIn_Other;
		for (int i = 0; i < m_MainCutInObj.Length; i++)
		{
			m_MainCutInObj[i].gameObject.active = false;
		}
	}

	/// <summary>
	/// Runs the current cut-in state delegate every frame.
	/// </summary>
	void Update (){
		UpdateHandler();

		// ※Debug 表示テスト
		if( Input.GetKeyDown( KeyCode.RightControl ) )
		{
			SamplePlay();
		}

		// イベントカットインループ
		// ループがあるときのみイベント更新
		if( mb_EventRoop && 0 < m_EventDataList.Count )
		{
			// 最後の一枚(イベント終了判定用)が放置
			if( LastEvent() == false ){
				for( int i=0; i<m_EventDataList.Count; i++ )
				{
					SetEventCutIn( m_EventDataList[i] );
				}
			}
		}
	}

	public void StartCutinAnimation(){
		Singleton<CutInDirector>.Instance.EndFlg = false;

		//フラグを入れたキャラクターの表示(レフトから順にセット)
		int critical_num = 0;
		// Counts the flagged slots; this count chooses the layout below.
		for( int i=0; i < CriticalFlg.Length; i++ ){
			if( 0 < CriticalFlg[i] )
			{
				critical_num++;
			}
		}

		m_CutinCount = critical_num;
		int normal_cutin_num =  critical_num;
		// With more than 4, the first flagged unit goes to the leader panel. For example, 6
		// flagged units use the leader plus 5 normal panels.
		if( critical_num > 4 ){
			m_CutIn_Leader.gameObject.active = true;
			m_CutIn_Leader.transform.localScale = Vector3.one;
			normal_cutin_num--;
		}

		for( int i=0; i<normal_cutin_num; i++)
		{
			m_MainCutInObj[i].gameObject.active = true;
			m_MainCutInObj[i].transform.localScale = Vector3.one;
		}
		
		int CutinNumber = 0;
        int roopCount = 0;
		CutInAnimation targetCutIn = null;
		// roopCount counts the units visited, so it indexes CriticalFlg in the order ForEachUnit
		// visits them.
		Party.ForEachUnit( (Character unit)=>{
			if (0 < CriticalFlg[ roopCount ])
			{
				if( critical_num > 4 )
				{
					if( CutinNumber == 0 )
					{
						targetCutIn = m_CutIn_Leader;
						// In large groups the stored types are overwritten: the leader gets 2 and
						// the rest get 1.
						CriticalFlg[ roopCount ] = 2;
					}
					else
					{
						targetCutIn = m_MainCutInObj[ CutinNumber-1];
						CriticalFlg[ roopCount ] = 1;
					}
				}
				else
				{
					targetCutIn = m_MainCutInObj[ CutinNumber ];
				}	

				if(SlotZeroFlg)
				{
					// SlotZeroFlg overrides every unit with state 3. The last argument is true for
					// 4 or fewer units.
					targetCutIn.Init( unit.CharaData , 3 , critical_num < 5 );
				}
				else{
					targetCutIn.Init( unit.CharaData , CriticalFlg[ roopCount ] ,  critical_num < 5 );
				}
				targetCutIn.transform.position = this.transform.position;
				CutinNumber++;
			}
			roopCount++;
		});
			
		//配置と再生設定

        //上限位置(中心が0、下限を-1とした場合、1つだけ差分で0.5にする)
		//1.0/(CutInNumber -1)
		//n > 4の場合はLeaderのみ別個で配置
		Vector3 pos = Vector3.zero;

		float adjustY = 0;
		if( critical_num < 5 ){
			//通常カットイン配置
			adjustY = 0.5f * SprtiteHeight * (CutinNumber - 1);
			for (int i = 0; i < CutinNumber; i++)
			{
				pos = m_MainCutInObj[i].gameObject.transform.localPosition;
				pos.y = adjustY;
				m_MainCutInObj[i].transform.localPosition = pos;
				adjustY -= SprtiteHeight;
			}
		}else{

			//4以上の場合はリーダーが立ち絵が大きいため配置を別個で調整を行う
			pos = m_CutIn_Leader.transform.localPosition;
			pos.y = pos.y - m_Modify_6;;
			m_CutIn_Leader.transform.localPosition = pos;

			// Starts two heights up and skips one extra height before index 2. With a height of
			// 100, a zero m_Modify_6 and 5 panels, Y is 200, 100, -100, -200 and -300, leaving 0
			// free.
			adjustY = 0.5f * SprtiteHeight* 4 - m_Modify_6;

			for (int i = 0; i < normal_cutin_num; i++)
			{
				if( i == 2 )
				{
					adjustY -=  SprtiteHeight;
				}

				pos = m_MainCutInObj[i].gameObject.transform.localPosition;
				pos.y = adjustY;
				m_MainCutInObj[i].transform.localPosition = pos;
				adjustY -= SprtiteHeight;
			}
		}

		if( critical_num > 4 ){
			m_CutIn_Leader.gameObject.SetActiveRecursively(true);
			m_CutIn_Leader.gameObject.active = true;
			m_CutIn_Leader.SetAnimationDelay( 0 );
		}

		for (int i = 0; i < normal_cutin_num; i++)
		{
			// Children are hidden while the root stays active, so Update runs and
			// SetAnimationDelay can reveal the panel later.
			m_MainCutInObj[i].gameObject.SetActiveRecursively(false);
			m_MainCutInObj[i].gameObject.active = true;

			float delay = 0;
			if( critical_num < 5 )
			{
				// Small groups are staggered by 0.066 s per panel; large groups use the serialized
				// table.
				delay = i * 0.066f;
			}else{
				delay = m_Delay_6[i];
			}

			m_MainCutInObj[i].SetAnimationDelay( delay );
		}

		float lastTime = 0f;
		if( critical_num < 5 ){
			lastTime = m_EventTime_4;
		}else{
			lastTime = m_EventTime_6;
		}
		// Counts down the group's show time, then replays each panel's animation and moves to
		// CutInClose on the next frame. EndFlg is set only inside the panel loop, so it stays
		// false when there are no normal panels.
		UpdateHandler = delegate()
		{
			lastTime -= Time.deltaTime;
			if (lastTime < 0)
			{
				if( critical_num > 4 ){
					m_CutIn_Leader.animation.Play();
				}

                for (int i = 0; i < normal_cutin_num; i++)
				{
					m_MainCutInObj[i].animation.Play();
                    EndFlg = true;
				}
				UpdateHandler = CutInClose;
			}

			// The leader's Z is reapplied every frame while this handler is active.
			if(critical_num > 4)
			{
				var position = m_CutIn_Leader.transform.localPosition;
				position.z = m_LeaderPos_Z;
				m_CutIn_Leader.transform.localPosition = position;
			}
		};

	}

	/// <summary>
	/// Plays every panel's animation once more and hands over to InitMember.
	/// </summary>
	public void CutInClose(){
		if (m_CutIn_Leader != null)
		{
			m_CutIn_Leader.animation.Play();
		}
		for (int i = 0; i < m_MainCutInObj.Length; i++)
		{
			if (m_MainCutInObj[i] != null)
			{
				m_MainCutInObj[i].animation.Play();
			}
		}
        UpdateHandler = InitMember;
	}

	/// <summary>
	/// Polls the first normal panel only. When its animation stops, all flags are cleared, the
	/// panels are parked at world x -1000 and hidden, and the handler becomes a no-op.
	/// </summary>
	public void InitMember(){
		Vector3 pos = new Vector3( -1000 , 0 , 0 );
		if (m_MainCutInObj[0].animation.isPlaying != true)
		{
		   	for(int i = 0;i < CriticalFlg.Length;i++)
            {
				CriticalFlg[i] = 0;
            }

			if( m_CutIn_Leader != null )
			{
				m_CutIn_Leader.transform.localScale = Vector3.one;
				m_CutIn_Leader.transform.position = pos;
				m_CutIn_Leader.gameObject.active = false;
			}
			for (int i = 0; i < m_MainCutInObj.Length ; i++)
			{
				if (m_MainCutInObj[i] != null)
				{
					m_MainCutInObj[i].transform.localScale = Vector3.one;
					m_MainCutInObj[i].transform.position = pos;
					m_MainCutInObj[i].gameObject.active = false;
				}
			}
			UpdateHandler = delegate(){};
		}
	}

	public void SetCriticalFlag( int unitNum , E_CUTIN_TYPE type ){
		// Out-of-range slots are ignored.
		if( 0 <= unitNum && unitNum < CriticalFlg.Length )
		{
			CriticalFlg[ unitNum ] = ( byte )type;
		}
	}

	public E_CUTIN_TYPE GetCriticalFlag( int unitNum )
	{
		if( 0 <= unitNum && unitNum < CriticalFlg.Length )
		{
			return ( E_CUTIN_TYPE )CriticalFlg[ unitNum ];

		}
		// Out-of-range slots read as NORMAL.
		return E_CUTIN_TYPE.NORMAL;
	}

	public bool IsLeaderCutIn( CutInAnimation cutin ){
		bool isLeader = false;
		if( m_CutIn_Leader == cutin ){
			isLeader = true;
		}

		return isLeader;
	}

	public int GetCutInCount{ get{ return m_CutinCount;} }

	public void SetEventCutIn( MasterDataRTD.EventCutinMaster.CutinMaster data ){
		int pos = data.draw_pos;

		// A draw_pos of 0 picks a random slot; otherwise it is 1-based, so a draw_pos of 3 uses
		// slot 2.
		if( data.draw_pos == 0 )
		{
			pos = UnityEngine.Random.Range( 0 , m_EventCutInPos.Length );
			Debug.LogWarning( ">Random : " + pos.ToString() );
		}else{
			pos = data.draw_pos - 1;
		}

		float posY = m_EventCutInPos[ pos ];
		m_EventCutIn[ pos ].SetEvent( data );
		m_EventCutIn[ pos].pos_y = posY;
	}

	// クエストイベントのYのポジションを返す
	public float GetEventCutinPos_Y( int id ){

		// 上下端対応
		if( id < 0 )
		{
			id = 0;
		}else if( id >= m_EventCutInPos.Length )
		{
			id = m_EventCutInPos.Length - 1;
		}

		return m_EventCutInPos[ id ];
	}

	public void SetUpEvent( ref MasterDataRTD.LevelDataMaster level_data ){


		Debug.LogWarning( ">Call SetUpEvent" );

		// 条件テーブルを取得
		Dictionary< int , int > eventTable = level_data.GetEventDataMatchTable();

		// When the table is null, the previous table and data are kept.
		if( eventTable != null )
		{
			m_EventPointTable = eventTable;

			// Iconの名前を検出
			List<string> iconList = new List<string>( 10 );
			// Collects each distinct icon name across all entries, so every texture is requested
			// once.
			for( int i=0; i<level_data.event_cutin_master.Length ; i++ )
			{
				for( int j=0; j<level_data.event_cutin_master[ i ].cutin_master.Length; j++ )
				{
					string iconName = level_data.event_cutin_master[ i ].cutin_master[ j ].icon;
					if( iconList.Contains( iconName ) == false ){
						Debug.LogWarning( ">Add IconName : " + iconName );
						iconList.Add( iconName );
					}
				}
				
			}

			// アイコンを読み込み
			Singleton<ResidentManager>.Instance.CreateEventCutinTexture( iconList.ToArray() );

			// イベントカットイン情報を確保
			m_EventData = level_data.event_cutin_master;
		}
	}

	//--------------------------------
	// Event アップデート
	// 移動時に呼び出される
	//--------------------------------
	public void CheckCutinEvent(){

		// データが存在する時のみ更新
		if( m_EventPointTable != null  )
		{
			// 現在のカット
			int step_num = Singleton<LevelPanelManager>.Instance.GetCenterY();

			// Only steps listed in the table trigger anything; the displayed events are cleared
			// first.
			if( m_EventPointTable.ContainsKey( step_num ) )
			{
				// 更新時に表示中のイベントカットを削除
				m_EventDataList.Clear();

				for( int cut_count=0; cut_count<m_EventCutIn.Length; cut_count++ )
				{
					m_EventCutIn[ cut_count ].EventEnd();
				}
				int index = m_EventPointTable[ step_num ];
				// When CHK_BIT reports bit 4 of cutin_flag, nothing new is shown, though the
				// previous panels were already ended above.
				if( Util.CHK_BIT( m_EventData[ index ].cutin_flag , 4 ) == false ){

					// イベントカットイン
					for( int count=0; count<m_EventData[ index ].cutin_master.Length; count++ )
					{
						SetEventCutIn( m_EventData[ index ].cutin_master[ count ] );
						m_EventDataList.Add( m_EventData[ index ].cutin_master[ count ] );
					}
					
					// フラグが立っている場合のみループ
					mb_EventRoop = Util.CHK_BIT( m_EventData[ index ].cutin_flag , 2 );

				}


				// テーブルから削除し管理を軽微にする
				m_EventPointTable.Remove( step_num );
			}
		}
	}

	public void SamplePlay()
	{
	}

	//-----------------------------
	// 終了判定
	//-----------------------------
	public bool PlayingEvent()
	{
		Debug.LogWarning( ">LastEvent : " + LastEvent() );
		Debug.LogWarning( ">Rooping : " + mb_EventRoop );
		// True while any event panel is visible or looping is on.
		return LastEvent() || mb_EventRoop;
	}

	//-----------------------------
	// 最後のイベントの表示中か判定
	//-----------------------------
	private bool LastEvent()
	{
		// True as soon as any event panel object is active.
		bool playFlag = false;

		for( int i=0; i<m_EventCutIn.Length; i++ )
		{
			if( m_EventCutIn[ i ].gameObject.activeSelf )
			{
				playFlag = true;
				break;
			}
		}

		return playFlag;
	}
}
