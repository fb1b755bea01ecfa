using UnityEngine;

/// <summary>
/// 攻撃時 HPを[指定した%]回復する(この効果はギルドバトル有効)
/// </summary>
public class AcceAttackLifeRecover : AccessoryBase
{
	/// <summary>
	/// Contributes nothing to the fixed parameters.
	/// </summary>
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
	}
}
