/*
 * Keeps a fixed-size list of chosen units, plus an optional base unit, and computes prices and
 * points over that list. SetupFromPanels or SetupFromUnits sets total, baseUnit and the units
 * array, which the add, delete, lookup and total methods then read. An add with a negative index
 * fills the first empty slot, a delete shifts later entries forward, and each change recounts the
 * non-null entries among the first total slots.
 */
using UnityEngine;

[System.Serializable]
public class UnitSelector
{
	public int total;			// 最大
	/// <summary>
	/// Recomputed by UpdateParams from the first total slots.
	/// </summary>
	public int count;			// 現在
	public MasterDataRTD.UnitData baseUnit;	// 「進化させる」ならその元になるユニット
	/// <summary>
	/// Units are compared by reference throughout, so a unit is found again only through the same
	/// data object.
	/// </summary>
	public MasterDataRTD.UnitData[] units;	// 次々に上書きされていくユニットリスト


	public UnitSelector()
	{ }

	// 内容を初期化
	public void Clear()
	{
		total = 0;
		count = 0;
		baseUnit = null;
		units = null;
	}

	/**
	 * 選択されているUnitDataのinstanceIdを配列にして取得
	 */
	public ulong[] GetSelectedInstances()
	{
		int num = 0;
		for (int i = 0; i < this.units.Length; ++i)
		{
			if (this.units[i] != null) ++num;
		}

		// Returns null rather than an empty array when nothing is chosen; ids follow slot order,
		// so slots [A, null, B] give [A id, B id].
		if (num == 0)
		{
			return null;
		}

		ulong[] ids = new ulong[num];
		num = 0;
		for (int i = 0; i < this.units.Length; ++i)
		{
			if (this.units[i] != null) ids[num++] = this.units[i].instance_id;
		}

		return ids;
	}


	//---------------------------------------------------------
	// 効率化関数
	//---------------------------------------------------------

	// UnitPanelの配列から初期化
	public void SetupFromPanels( int _total, MasterDataRTD.UnitData _baseUnit, UnitPanel[] _panels ){
		MasterDataRTD.UnitData[] units = new MasterDataRTD.UnitData[ _panels.Length ];
		for( int i=0; i<units.Length; i++ ){
			// A null panel leaves a null slot, so each panel index stays equal to its slot index.
			if( _panels[i] != null ){
				units[i] = _panels[i].unit;
			}
		}
		SetupFromUnits( _total, _baseUnit, units );
	}

	// 本体の実初期化関数
	public void SetupFromUnits( int _total, MasterDataRTD.UnitData _baseUnit, MasterDataRTD.UnitData[] _units ) {
		// 数
		this.total = _total;
		
		// ベースユニットが設定されているか
		if( _baseUnit != baseUnit ){
			baseUnit = _baseUnit;
		}

		// ユニットが渡されていたら
		if( _units != null ){
			units = _units;
		}
		
		UpdateParams();
	}
	
	// 変更されたパラメータを更新します
	private void UpdateParams() {
		count = 0;
		// Only indices below total are counted, so slots at or above total are ignored.
		for( int i=0; i<total; i++ ){
			// ちゃんとユニットが定義されていたら
			if( units[ i ] != null ){
				count ++;
			}
		}
	}

	//------------------
	// 素材リストかどうかの判定
	//------------------
	public bool IsMaterialUnit( UnitPanel panel ){
		// Rejects a null panel, a selected unit, the base unit, a favorite, and any unit whose
		// instance_id is among the first three member ids of any party.
		if( panel == null ){
			return false;
		}
		if( panel.selected ){
			return false;
		}

		// ベースと同じ
		if( panel.unit == baseUnit ) {
			return false;
		}
		
		// お気に入りフラグがオンだったらだめぽ
		if( panel.favoriteFlag ){
			return false;
		}
		
		// いずれかのユニットと同じかどうか
		for( int i=0; i<ClientData.m_PartyInfo.party.Length; i++ ){
			for( int j=0; j<3; j++ ){
				if( ClientData.m_PartyInfo.party[i].instanceIds[j] == panel.unit.instance_id ){
					return false;
				}
			}
		}
		return true;
	}

	// セレクトにあるやつか？
	public bool IsSelectedPanel( UnitPanel panel ){
		int i;
		for( i=0; i<units.Length; i++ ){
			if( units[i] == panel.unit ){
				return true;
			}
		}
		return false;
	}
	
	//------------------
	// 売却可能かどうかの判定（拡張試験実装版。
	//------------------
	public bool IsAbleToSell( UnitPanel panel ){
		// The same favorite and party checks as IsMaterialUnit, without the selected and base
		// checks.
		if( panel == null ){
			return false;
		}
		
			// お気に入りフラグがオンだったらだめぽ
		if( panel.favoriteFlag ){
				return false;
		}

		// いずれかのユニットと同じかどうか
		for( int i=0; i<ClientData.m_PartyInfo.party.Length; i++ ){
			for( int j=0; j<3; j++ ){
				if( ClientData.m_PartyInfo.party[i].instanceIds[j] == panel.unit.instance_id ){
					return false;
				}
			}
		}

		return true;
	}
	
	// パネル登録型の登録
	public int AddUnitFromPanel( int index, UnitPanel panel ){
		// Returns the slot used, or -1 when the unit is the base, the index is not below total,
		// the unit is already present, or no slot is free.
		if( baseUnit == panel.unit ){
			return -1;
		}
		
		// 追加可能かチェック
		if( index >= total ){
			return -1;
		}
		
		// 既に追加されていないか、チェック
		for( int i=0; i<units.Length; i++ ){
			if( units[i] == panel.unit ){
				return -1;
			}
		}

		// 追加可能なインデックスを取得する
		if( index < 0 ){
			int i;
			for( i=0; i<units.Length; i++ ){
				if( units[i] == null ){
					index = i;
					break;
				}
			}
			// いずれもなかった
			if( index < 0 ){
				return -1;
			}
		}

		units[ index ] = panel.unit;
		UpdateParams();
		return index;
	}
	// パネル登録型の削除
	public bool DeleteUnitFromPanel( UnitPanel panel ){
		// 送られたパネル→ユニットが一致したら繰り上がらせる
		for( int i=0; i<units.Length; i++ ){
			if( units[i] == panel.unit ){
				// Later entries move up one slot and the last slot becomes null, so removing B
				// from [A, B, C] gives [A, C, null].
				for( int j=i; j<units.Length-1; j++ ){
					units[j] = units[j+1];
				}
				units[ units.Length-1 ] = null;
				UpdateParams();
				return true;
			}
		}
		// count is recomputed even when nothing matched.
		UpdateParams();
		return false;
	}
	
	// ユニット数分の金額を算出
	public int GetUnitUnionPrice() {
		int num = 0;
		for( int i=0; i<units.Length; i++ ){
			if( units[i] != null ){
				num++;
			}
		}

		int cost = baseUnit.master.cost;
		// Base level times base master cost times the number of chosen units, so level 10, cost 50
		// and 3 units give 1500; baseUnit must be set.
		int price = ((baseUnit.level * cost) * num );
		return price;
	}

	// ユニット数から合体経験値を算出
	public int GetUnitUnionExp() {
		int exp = 0;
		int sum = 0;
		for( int i=0; i<units.Length; i++ ){
			if (units[i] == null) {
				continue;
			}
			// Adds the UnionPoint of each non-null unit.
			exp = units[i].UnionPoint();
			sum += exp;
		}
		return sum;
	}

	// ユニット数分の進化金額を算出
	public int GetUnitEvoPrice() {
		int num = 0;
		for (int i = 0; i < units.Length; i++) {
			if (units[i] != null) {
				num++;
			}
		}

		// The base unit's NextEvoPoint times 100, so 12 gives 1200.
		int price = baseUnit.NextEvoPoint() * 100;
		return price;
	}

	/**
	 * 合計進化経験値を計算する
	 */
	public int GetTotalEvoPoint()
	{
		int total = 0;
		for (int i = 0; i < units.Length; i++)
		{
			if (units[i] == null) {
				continue;
			}
			total += units[i].UnitEvoPoint();
		}
		
		return total;
	}

	// ユニットの売却額を算出
	public int GetUnitSellPrice() {
		int price = 0;
		int sum = 0;
		for( int i=0; i<units.Length; i++ ){
			if (units[i] == null) {
				continue;
			}
			if (units[i].master == null) {
				continue;
			}

			// Each unit adds master.sale times its level, so sale 30 at level 4 adds 120; units
			// without master data add nothing.
			price = units[i].master.sale * units[i].level;
			sum += price;
		}
		
		return sum;
	}

	// AP回復量の算出
	public int GetUnitRecoveryAP() {
		int ap = 0;
		for (int i = 0; i < units.Length; i++) {
			if (units[i] == null) {
				continue;
			}
			if (units[i].master == null) {
				continue;
			}

			// Adds ap_rec_val for each unit that has master data.
			ap += units[i].master.ap_rec_val;
		}
		return ap;
	}
}
