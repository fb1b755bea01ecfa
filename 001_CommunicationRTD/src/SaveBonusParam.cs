/// <summary>
/// Plain holder of twelve public ClientData.SeqLoginBonus fields, one per bonus kind named by each
/// field. It has no logic of its own, and whatever fills it sets the fields directly.
/// </summary>
public class SaveBonusParam
{
	public ClientData.SeqLoginBonus m_ExtLife;
	public ClientData.SeqLoginBonus m_ExtAttack;
	public ClientData.SeqLoginBonus m_ExtHeal;
	public ClientData.SeqLoginBonus m_ExtEvo_Pt;
	public ClientData.SeqLoginBonus m_ExtSoul;
	public ClientData.SeqLoginBonus m_ExtCritical;
	public ClientData.SeqLoginBonus m_ExtRareDrop;
	public ClientData.SeqLoginBonus m_ExtMoney_Quest;
	public ClientData.SeqLoginBonus m_ExtMoney_Enemy;
	public ClientData.SeqLoginBonus m_ExtExp_Quest;
	public ClientData.SeqLoginBonus m_ExtExp_Enemy;
	public ClientData.SeqLoginBonus m_ExtFriend_Pt;
}
