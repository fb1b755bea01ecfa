/*
 * Stacks num_01 onto chase damage by reading the current value and setting the sum.
 */
using UnityEngine;

/// <summary>
/// 追撃ダメージ[指定率]倍アップ
/// パラメータ(倍率)
/// </summary>
public class AcceEnhanceChaseDamage : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.SetChaseDamageUp(ae.chaseDamageEnhance + m_AcceMaster.num_01);
	}
}
