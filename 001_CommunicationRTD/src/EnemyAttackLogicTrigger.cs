/*
 * Chooses which entry of an enemy's logic group is in force and installs that entry's actions into
 * the enemy's AtkLogicManager. Setup must run first to store the group, the enemy and its starting
 * life. Execute then tests a trigger type, and on a match clears the manager and adds the entry's
 * actions. Restore reinstalls a saved entry index directly, and GetLogicDataIndex exposes the last
 * installed index for saving.
 */
using EnemyAttackLogicManager;

public class EnemyAttackLogicTrigger
{
	#region TriggerType

	public enum eTriggerType
	{
		BATTLE_START = 1,
		LIFE_REDUCE  = 2,
	}

	#endregion


	
	/// <summary>
	/// Messages are picked by the chosen entry index, so only indices 0 to 7 play one.
	/// </summary>
	private readonly CommentManager.Message_Name[] m_CommentTable = new CommentManager.Message_Name[]
	{
		CommentManager.Message_Name.LAST_QUEST_MSG_1,
		CommentManager.Message_Name.LAST_QUEST_MSG_2,
		CommentManager.Message_Name.LAST_QUEST_MSG_3,
		CommentManager.Message_Name.LAST_QUEST_MSG_4,
		CommentManager.Message_Name.LAST_QUEST_MSG_5,
		CommentManager.Message_Name.LAST_QUEST_MSG_6,
		CommentManager.Message_Name.LAST_QUEST_MSG_7,
		CommentManager.Message_Name.LAST_QUEST_MSG_8,
	};

	private MasterDataRTD.LogicGroupData m_Data;
	private MasterDataRTD.LogicData[] m_DataArray;
	private Enemy m_Enemy;
	/// <summary>
	/// -1 means no entry has been installed yet.
	/// </summary>
	private int m_LogicDataIndex = -1;
	/// <summary>
	/// Life at the previous life check. Comparing it with current life makes a threshold fire only
	/// on the check where it is crossed.
	/// </summary>
	private int m_EnemyLifePrev;	// バフ掛けられた時の連携丸め誤差防止


	public EnemyAttackLogicTrigger(){}

	public void Setup( MasterDataRTD.LogicGroupData data, Enemy enemy )
	{
		this.m_Data = data;
		this.m_DataArray = (null != data) ? data.logic_data : null;
		this.m_Enemy = enemy;
		this.m_LogicDataIndex = -1;

		this.m_EnemyLifePrev = enemy.Life;
	}

	public void Restore( int index )
	{
		// An out-of-range index returns without touching the current logic. Unlike Execute, a
		// restore runs no OnStartLogic, message or UI refresh.
		if (null == this.m_DataArray || null == this.m_Enemy ||
		    this.m_DataArray.Length <= index) {
			return;
		}

		this.m_Enemy.attackLogicManager.ClearAtkLogics();
		SetupLogicData (this.m_Enemy, this.m_DataArray [index]);
		this.m_LogicDataIndex = index;

		// Resetting the previous life here stops the next life check from firing a threshold that
		// was already passed before the restore.
		this.m_EnemyLifePrev = this.m_Enemy.Life;
	}

	public int GetLogicDataIndex()
	{
		return this.m_LogicDataIndex;
	}

	public void Execute( eTriggerType checkType , bool onStartLogic)
	{
		int dataIx = this.CheckTrigger( checkType );
		if ( -1 < dataIx ) {
			this.m_Enemy.attackLogicManager.ClearAtkLogics();
			SetupLogicData (this.m_Enemy, this.m_DataArray [dataIx]);
			this.m_LogicDataIndex = dataIx;

			// OnStartLogic and the message run only when onStartLogic is true, but the UI flags
			// below are set on every match.
			if( onStartLogic ) {
				m_Enemy.attackLogicManager.ExecOnStartLogic();

				if (dataIx < this.m_CommentTable.Length && null != CommentManager.Instance) {
					CommentManager.Instance.PlayMessage( this.m_CommentTable[ dataIx ] );
				}
			}

			UIStatusManager.Instance.CheckPlayerUI = true;
			UIStatusManager.Instance.CheckEnemyUI = true;
		}
	}


	//////////////////////////////////////////////////////////////////////////////////


	private void SetupLogicData( Enemy enemy, MasterDataRTD.LogicData logic )
	{
		MasterDataRTD.ActionData[] actionAry = logic.action_data;
		// At most two actions per entry are installed, and any extra are ignored.
		int count = UnityEngine.Mathf.Min(actionAry.Length, 2);	// 1.7時点で2個超えのデータはない
		for( int ix = 0; ix < count; ++ix )
		{
			MasterDataRTD.ActionData action = actionAry[ix];
			if (null == action) continue;

			int atkPattern = action.action_type;
			int param0 = (int) action.action_param_0;
			int param1 = (int) action.action_param_1;
			// Type 0 is skipped here, and AddAtkLogic would add nothing for it anyway.
			if (0 == atkPattern) continue;


            // Adds to m_Enemy's manager, the same manager that Execute and Restore cleared.
            this.m_Enemy.attackLogicManager.AddAtkLogic(this.m_Enemy, atkPattern, param0, param1);
            
		}
	}
	

	private int CheckTrigger( eTriggerType type )
	{
		switch (type) {
		case eTriggerType.BATTLE_START:
			return this.Check_BattleStart();
		case eTriggerType.LIFE_REDUCE:
			return this.Check_LifeReduce();
		default:
			return -1;
		}
	}

	private int Check_BattleStart()
	{
		int dataCount = (null == this.m_DataArray) ? 0 : this.m_DataArray.Length;
		int indexMax = -1;
		eTriggerType typeBattleStart = eTriggerType.BATTLE_START;

		for (int dataIx = 0; dataIx < dataCount; ++dataIx) {
			MasterDataRTD.LogicData data = this.m_DataArray[dataIx];
			if (null == data) continue;

			if ( (int)typeBattleStart != data.trigger_type ) {
				continue;
			}

			// Overwritten on each match, so the last BATTLE_START entry in the array wins. Returns
			// -1 when there is none.
			indexMax = dataIx;
		}
		return indexMax;
	}

	private int Check_LifeReduce()
	{
		int dataCount = (null == this.m_DataArray) ? 0 : this.m_DataArray.Length;
		int indexMax = -1;
		eTriggerType typeLifeReduce = eTriggerType.LIFE_REDUCE;
		// Both lives become percentages of MaxLife so they can be compared with trigger_param.
		float lifePrev = ((float)this.m_EnemyLifePrev / this.m_Enemy.MaxLife) * 100.0f;
		float lifeNow = ((float)this.m_Enemy.Life / this.m_Enemy.MaxLife) * 100.0f;

		for (int dataIx = 0; dataIx < dataCount; ++dataIx) {
			MasterDataRTD.LogicData data = this.m_DataArray[dataIx];
			if (null == data) continue;


			if ( (int)typeLifeReduce != data.trigger_type ) {
				continue;
			}

			float param = (float)data.trigger_param;
			// Matches when the threshold was crossed since the last check: lifeNow <= param <
			// lifePrev. With MaxLife 1000, previous life 600 (60%) and current life 450 (45%),
			// param 50 matches and param 40 does not. If one hit crosses several thresholds, the
			// last matching entry wins.
			if (param < lifePrev && lifeNow <= param ) {
				indexMax = dataIx;
			}
		}

		// Updated on every call, whether or not anything matched.
		this.m_EnemyLifePrev = this.m_Enemy.Life;
		return indexMax;
	}



}
