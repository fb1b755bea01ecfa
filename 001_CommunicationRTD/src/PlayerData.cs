using UnityEngine;

//==================================================================
/*!
 @class  PlayerData
 @brief  プレイヤーの情報
*/
//==================================================================
public static class PlayerData
{		
	//ゲーム開始時にクリアする
	static int Money;		//!<お金

	public static int ContinueCount;	//!<コンティニュー回数
	
	static int SpEventPoint;						//!<特別なイベントに使うポイント
	public static int[] AttributeExp = new int[5];	//!<属性毎の人気度
	static int Exp;							//!<軍団人気度
	
	/*! @brief  お金を増やす
		@param  money	もらうお金
	*/
	public static void AddMoney(int money)
	{
		// Only the top is clamped, so 999990 + 50 ends at 999999. A negative argument lowers the
		// balance.
		Money += money;
		if (Money >= 999999) 
		{
			Money = 999999;
		}
	}
	
	
	/*! @brief  お金を減らす
		@param  money	使うお金
	*/
	public static void SubMoney(int money)
	{
		// Nothing stops the balance from dropping below zero.
		Money -= money;
	}
	
	/*! @brief  お金を初期化
	*/
	public static void InitMoney()
	{
		Money = 0;
	}
	
	/*! @brief  お金を取得する
		@return お金を返す
	*/
	public static int	GetMoney()
	{
		return Money;
	}

	
	/*! @brief  ポイントを増やす
		@param  point	もらうポイント
	*/
	public static void AddEventPoint(int point)
	{
		SpEventPoint += point;
		if (SpEventPoint >= 999) 
		{
			SpEventPoint = 999;
		}
	}
	
	/*! @brief  ポイントを取得する
		@return ポイントを返す
	*/
	public static int	GetEventPoint()
	{
		return SpEventPoint;
	}
	
	/*! @brief  attributeの人気度を積む
		@param  attribute	attribute属性
		@param	exp			属性ポイント
	*/
	public static void AddAttributeExp(int attribute, int exp)
	{
		// Out-of-range attribute indices are ignored without error. Valid indices are 0 to 4 for
		// the five-entry array.
		if (attribute < 0 || attribute >= PlayerData.AttributeExp.Length)
		{
			return;
		}
		AttributeExp[attribute] += exp;
		if (AttributeExp[attribute] >= 999999) 
		{
			AttributeExp[attribute] = 999999;
		}
	}

	/*! @brief  attributeの人気度を取得する
		@param  attribute	attribute属性
	*/
	public static int	GetAttributeExp(int attribute)
	{
		// No range check here, so an index outside 0 to 4 throws IndexOutOfRangeException.
		return AttributeExp[attribute];
	}

	
	
	/*! @brief  軍団人気度を上げる
		@param  exp		軍団人気度
	*/
	public static void AddUnitExp(int exp)
	{
		Exp += exp;
		if (Exp >= 999999) 
		{
			Exp = 999999;
		}
	}

	/*! @brief  軍団人気度を下げる
		@param  exp		さげる
	*/
	public static void SubUnitExp(int exp)
	{
		// As with money, only AddUnitExp clamps, and this can go negative.
		Exp -= exp;
	}

	/*! @brief  軍団人気度を取得
		@return 軍団人気度を返す
	*/
	public static int	GetUnitExp()
	{
		return Exp;
	}
	
	/*! @brief  ゲーム開始時にクリアする
	*/
	public static void StartInit()
	{
		Money = 0;

		ContinueCount = 0;
	
		SpEventPoint = 0;
		Exp = 0;
		
		//イベント用属性人気度初期化
		for(int i = 0; i < AttributeExp.Length; i++)
		{
			AttributeExp[i] = 0;
		}
				
	}
		
	/*! @brief  ゲーム終了時にクリアする
	*/
	public static void EndInit()
	{
		//お金とイベントポイントは一回限り
		Money = 0;
		// ContinueCount, Exp and AttributeExp survive game end; only StartInit clears them.
		SpEventPoint = 0;
	}
	
};
