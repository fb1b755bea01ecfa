/*
 * A collection-screen cell. SetupZukan builds a level-1 unit record from a collection master row
 * and reads the player's collection status to set the instance id, the unit id and the new flag.
 * UpdatePanel then draws the icon, name and NEW! label from that record. ClearNewFlag clears the
 * saved new bit keyed by the row's g_id, so SetupZukan must have run first.
 */
using UnityEngine;

[System.Serializable]
public class UIYTLibraryUnit : LongPressButton {

	public enum FUNC {
		NONE = 0,
		SELECT,
		SELECT_DETAIL,
		DETAIL_LONG,
		DETAIL_TOUCH,
		DETAIL,
	};
	public FUNC func = FUNC.DETAIL_LONG;

	/// <summary>
	/// Values match the raw status stored in collection data, which SetupZukan casts straight to
	/// this type; any other status value matches none of its cases and changes nothing.
	/// </summary>
	public enum ENTRY_STATE{
		UNKNOWN = 0,// 不明
		ENTRY = 10 * 10,// 登録
		ENTRY_SUB = 10,// 子供
		MAX = ENTRY_SUB + 1
	}

	public static bool m_DebugForcing = false;
	private static string textNo;

	public	bool							m_NewFlag;
	public	MasterDataRTD.UnitData			m_UnitData;
	private MasterDataRTD.SpiritsCollectionMaster	m_CollectMaster = null;
	public	UISprite		m_UnitIcon;
	public	UILabel			m_UnitName;
	public	UILabel			m_UnitNew;

	[SerializeField] private	ENTRY_STATE		e_State;

	// 初期化
	public void Clear()
	{
		Singleton< UnitIconManager >.Instance.SetUpUnitIconSprite( m_UnitIcon, "icon_empty" );
		m_UnitName.enabled  = false;
		m_UnitNew.enabled   = false;

		// 参照の解放
		m_UnitData     = null;
		m_CollectMaster = null;
	}
	// 図鑑設定
	public void SetupZukan( MasterDataRTD.SpiritsCollectionMaster CollectMaster,bool newFlag )
	{
		m_CollectMaster = CollectMaster;

		// ユニットデータを作る
		m_UnitData = new MasterDataRTD.UnitData();
		m_UnitData.SetLevelData( 0, 1 );
		m_UnitData.master = ClientData.GetUnitMasterRecord( (int)m_CollectMaster.unit_id );

        func = FUNC.DETAIL;

        // 図鑑データ
        YorishiroTreeData	YTData;
		YTData	= YorishiroTreeData.GetInstance();
		// Without tree data the method returns before UpdatePanel, so the cell keeps its previous
		// drawing and new flag.
		if( YTData == null ){
			return;
		}

        // 登録、子供有無になおす
		MasterDataRTD.SpiritsCollection  CollectData = YTData.GetYorishiroCollectData((uint)m_UnitData.master.id);
		ENTRY_STATE EntryState = ENTRY_STATE.MAX;
		if( CollectData != null ){
			EntryState = (ENTRY_STATE)CollectData.status;
		}else{
			EntryState = ENTRY_STATE.UNKNOWN;
		}
		switch( EntryState )
		{
		// 未発見
		case ENTRY_STATE.UNKNOWN:
			m_UnitData.instance_id = 0;
			m_NewFlag              = false;
			break;
		// 登録
		case ENTRY_STATE.ENTRY:
			// ENTRY is the only case that copies the master id into unit_id, which UpdatePanel
			// needs before it shows the unit's own icon instead of the locked one.
			m_UnitData.instance_id = 1;
			m_UnitData.unit_id     = m_UnitData.master.id;
			m_NewFlag              = newFlag;
			break;
		// 子供
		case ENTRY_STATE.ENTRY_SUB:
			m_UnitData.instance_id = 1;
			m_NewFlag              = newFlag;
			break;
		}

		// 再描写
		UpdatePanel();
	}

	// 更新
	public void UpdatePanel()
	{
		// 初期化されていなければ落とす
		if( m_UnitData == null   )
		{
			Clear();
			return;
		}

		// ロックIDが無いならロック画像を
		if( m_UnitData.unit_id == 0 || m_UnitData.master == null )
		{
			Singleton< UnitIconManager >.Instance.SetUpUnitIconSprite( m_UnitIcon, "icon_locked" );
		}else{
			Singleton< UnitIconManager >.Instance.SetUpUnitIconSprite( m_UnitIcon, m_UnitData.master.icon_name );
		}

		// ユニット名
		if( m_UnitName != null ){
			m_UnitName.text = m_UnitData.master.name;
		}
		//ちみシロ図鑑ではカラー変更しない
		m_UnitIcon.color = Color.white;

		// ユニット情報
		if( textNo == null ){
			textNo = GameText.Get( "UT_NO" );
		}

		if( m_UnitNew != null )
		{
			if( m_NewFlag ){
				m_UnitNew.color = GlobalDefines.UnitPanelInfo_New;
				m_UnitNew.text  = "NEW!";
				m_UnitNew.enabled = true;
			}else{
				m_UnitNew.enabled = false;
			}
		}
	}

	// 新規表示を切る
	public void ClearNewFlag()
	{
		// The in-memory flag is dropped only while the NEW! label is showing, but the saved bit is
		// checked either way and written, with a save, only when it is still set.
		if( m_UnitNew != null && m_UnitNew.enabled == true )
		{
			m_NewFlag = false;
		}

		// セーブデータの方を消す
		var NewFlag = SaveDataManager.m_YorishiroNewFlag.GetBit( m_CollectMaster.g_id );
		if( NewFlag == true ){
			SaveDataManager.m_YorishiroNewFlag.SetBit( m_CollectMaster.g_id, false );
			SaveDataManager.Save();
		}
	}
}
