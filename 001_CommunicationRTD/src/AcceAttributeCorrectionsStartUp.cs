/*
 * Empty override, so this accessory contributes no fixed parameters at all.
 */
using UnityEngine;

/// <summary>
/// 属性補正開始水準
/// </summary>
public class AcceAttributeCorrectionsStartUp : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
	}
}
