using UnityEngine;

/// <summary>
/// 次のドラゴンの攻撃力が[指定割合]増える代わりに
/// 水準は1 ダウン
/// </summary>
public class AcceAttackEnhanceKnockDown : AccessoryBase
{
	/// <summary>
	/// Contributes nothing to the fixed parameters.
	/// </summary>
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
	}
}
