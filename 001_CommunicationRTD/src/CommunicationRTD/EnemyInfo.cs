using System;
namespace CommunicationRTD
{
	/// <summary>
	/// One enemy of the ordered quest as the server decided it: its cell, what it drops and what
	/// it gives. The boss and the death enemy have no fixed cell, so they are told apart by
	/// enemy_type and matched by enemy_id or by order instead of by x and y. The array is also
	/// saved and restored through JSON (SaveDataManager), so everything it needs is a field.
	/// </summary>
	[Serializable]
	public class EnemyInfo
	{
		public enum ENEMY_TYPE
		{
			NORMAL	= 0,		// マップ上の敵
			BOSS	= 1,		// ボス
			DEATH	= 2,		// 死神
		}

		public int     enemy_type;       //!< ENEMY_TYPE
		public int     enemy_id;         //!< 敵ID
		public int     x;                //!< セル位置
		public int     y;
		public bool    flag;             //!< false: 倒し済み
		public int     drop_unit_id;     //!< ドロップするユニット (0: なし)
		public int     drop_unit_level;
		public int     unit_exp;         //!< ユニット経験値
		public int     add_attribute_exp;	//!< 属性経験値
		public int     sp_event_point;   //!< イベントポイント

		public bool IsBoss()
		{
			return enemy_type == (int)ENEMY_TYPE.BOSS;
		}

		public bool IsDeath()
		{
			return enemy_type == (int)ENEMY_TYPE.DEATH;
		}
	}
}
