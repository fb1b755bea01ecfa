using UnityEngine;

/// <summary>
/// The combo display of a party attack. It comes up once the attack's hits (BattleManager's
/// TotalComboCount) reach two and counts them; End takes it down, and it stays down until new
/// hits are added.
/// </summary>
public class Combo : MonoBehaviour
{
	public static bool isActive = false;

	[SerializeField]
	private UILabel m_Label = null;

	private int m_EndCount;

	void Update()
	{
		BattleManager battle = Singleton<BattleManager>.Instance;
		if( battle == null )
		{
			return;
		}
		int count = battle.TotalComboCount;
		// A new turn resets the count, so a lower value starts the next combo from there.
		if( count < m_EndCount )
		{
			m_EndCount = count;
		}
		if( count > m_EndCount && count >= 2 )
		{
			isActive = true;
			if( m_Label != null )
			{
				m_Label.text = count.ToString();
				m_Label.enabled = true;
			}
		}
	}

	public void End()
	{
		isActive = false;
		BattleManager battle = Singleton<BattleManager>.Instance;
		m_EndCount = ( battle != null ) ? battle.TotalComboCount : 0;
		if( m_Label != null )
		{
			m_Label.enabled = false;
		}
	}

	void OnDestroy()
	{
		isActive = false;
	}
}
