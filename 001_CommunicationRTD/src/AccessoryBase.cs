using UnityEngine;

/// <summary>
/// アクセサリー基底クラス
/// </summary>
public class AccessoryBase
{
	/// <summary>
	/// マスターデータレコード
	/// </summary>
	public MasterDataRTD.AccessoryMaster m_AcceMaster;
	
	/// <summary>
	/// 多重装備の打ち消し
	/// </summary>
	private bool m_IsMultiple;

	#region プロパティーメソッド

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Init(MasterDataRTD.AccessoryMaster master)
	{
		// Keeps the master record so the derived classes can read their values from it in
		// CalcFixedParams.
		this.m_AcceMaster = master;
	}

	public virtual void InitSecond(AccessoryEquipment ae)
	{
	}

	/// <summary>
	/// 開放
	/// </summary>
	public virtual void Release()
	{
		// Clearing the record makes any later CalcFixedParams or CheckMultiple on this instance
		// fail on a null record, so call Release only once it is no longer equipped.
		this.m_AcceMaster = null;
	}

	/// <summary>
	/// アクセサリーの多重効果が打ち消されているかどうか
	/// </summary>
	public bool IsMultiple()
	{
		return this.m_IsMultiple;
	}

	/// <summary>
	/// アクセサリーの多重効果の打ち消し設定
	/// </summary>
	public void SetMultiple(bool isMultiple)
	{
		this.m_IsMultiple = isMultiple;
	}

	#endregion
	#region 派生クラス用メソッド

	/// <summary>
	/// パラメーター計算
	/// </summary>
	/// <param name="ae">参照元のアクセサリー装備データ</param>
	public virtual void CalcFixedParams(AccessoryEquipment ae)
	{
	}

	#endregion

	#region 静的メソッド

	/// <summary>
	/// アクセサリー多重効果の打ち消し確認
	/// </summary>
	public static void CheckMultiple(AccessoryBase acce0, AccessoryBase acce1)
	{
		// Comparing an accessory with itself must not cancel its own effect.
		if (ReferenceEquals(acce0, acce1)){
			return;
		}
		// An empty slot cancels nothing.
		if (acce0 == null || acce1 == null){
			return;
		}
		// Only accessories of the same kind can cancel each other.
		if (acce0.m_AcceMaster.type != acce1.m_AcceMaster.type){
			return;
		}

		// A positive result keeps acce0 and cancels acce1, a negative one does the reverse, and
		// zero keeps both.
		int ret = acce0.Compare(acce1);
		if (0 < ret){
			acce1.SetMultiple(true);
		}
		else if (ret < 0){
			acce0.SetMultiple(true);
		}
	}

	/// <summary>
	/// 多重効果対象のアクセサリー比較処理
	/// </summary>
	/// <returns>0 両方 1 自身 -1 相手</returns>
	public virtual int Compare(AccessoryBase acce)
	{
		// By default this accessory wins, so of two of the same kind the one passed first to
		// CheckMultiple keeps its effect.
		return 1;
	}

	#endregion
}
