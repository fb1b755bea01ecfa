using UnityEngine;

/// <summary>
/// クエスト開始時のソウル[指定数]アップ
/// パラメータ(ソウル数)
/// </summary>
public class AcceInitialSoulUpgrade : AccessoryBase
{
	public override void CalcFixedParams(AccessoryEquipment ae)
	{
		// Builds on the current value, so several of this kind add up. AccessoryParty.OnQuestStart
		// hands the party's total out when a new quest begins.
		ae.SetInitialSoulUp(ae.initialSoulUp + m_AcceMaster.num_01);
	}
}
