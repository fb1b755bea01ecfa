/*
 * Stacks num_01 onto counter damage by reading the current value and setting the sum.
 */
using UnityEngine;

/// <summary>
/// カウンターダメージ[指定率]倍アップ
/// パラメータ(倍率)
/// </summary>
public class AcceEnhanceCounterDamage : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		ae.SetCounterDamageUp(ae.counterDamageEnhance + m_AcceMaster.num_01);
	}
}
