using UnityEngine;

/// <summary>
/// 攻撃時 相手のゲージを
/// 強制的にチャージ中[指定水準#アップ]させる
/// </summary>
public class AcceAttackEnemyDelay : AccessoryBase
{
	/// <summary>
	/// Contributes nothing to the fixed parameters.
	/// </summary>
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
	}
}
