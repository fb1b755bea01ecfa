using UnityEngine;

/// <summary>
/// 攻撃時 攻撃力[指定%]アップ
/// </summary>
public class AcceAttackPowerRise : AccessoryBase
{
	/// <summary>
	/// Contributes nothing to the fixed parameters.
	/// </summary>
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
	}
}
