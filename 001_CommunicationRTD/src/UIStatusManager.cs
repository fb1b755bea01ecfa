using UnityEngine;

/// <summary>
/// The status icons of the battle: attack, defence and heal raised or lowered, for the party and
/// for the enemy, and the enemy's reflection. Code that changes a status sets CheckPlayerUI or
/// CheckEnemyUI; on the next frame the icons are worked out again from the party (units'
/// attack and heal bonuses, the party's defence) and from the enemy in battle (its attack and
/// defence enhancements, an active reflection). Set*StatusUI turns one icon on or off directly.
/// The player side is hidden while a chain is being drawn (SetPlayerUIEnable).
/// </summary>
public class UIStatusManager : Singleton<UIStatusManager>
{
	public enum StatusIcons
	{
		ATTACK_UP,
		ATTACK_DOWN,
		DEFENSE_UP,
		DEFENSE_DOWN,
		HEAL_UP,
		HEAL_DOWN,
		REFLECT,
	}

	private const int ICON_NUM = 7;

	/// <summary>Icons by StatusIcons. Optional.</summary>
	[SerializeField]
	private UISprite[] m_PlayerIcons = new UISprite[0];
	[SerializeField]
	private UISprite[] m_EnemyIcons = new UISprite[0];
	[SerializeField]
	private GameObject m_PlayerRoot = null;
	[SerializeField]
	private GameObject m_EnemyRoot = null;

	public bool CheckPlayerUI = false;
	public bool CheckEnemyUI = false;

	private bool m_UIEnable;
	private bool m_PlayerUIEnable = true;

	public void InitUI()
	{
		for( int i = 0; i < ICON_NUM; i++ )
		{
			SetIcon( m_PlayerIcons, i, false );
			SetIcon( m_EnemyIcons, i, false );
		}
		CheckPlayerUI = false;
		CheckEnemyUI = false;
	}

	public void SetUIEnable( bool enable )
	{
		m_UIEnable = enable;
		ApplyEnable();
	}

	public void SetPlayerUIEnable( bool enable )
	{
		m_PlayerUIEnable = enable;
		ApplyEnable();
	}

	public void SetPlayerStatusUI( StatusIcons icon, bool on )
	{
		SetIcon( m_PlayerIcons, (int)icon, on );
	}

	public void SetEnemyStatusUI( StatusIcons icon, bool on )
	{
		SetIcon( m_EnemyIcons, (int)icon, on );
	}

	void Update()
	{
		if( CheckPlayerUI )
		{
			CheckPlayerUI = false;
			UpdatePlayerStatus();
		}
		if( CheckEnemyUI )
		{
			CheckEnemyUI = false;
			UpdateEnemyStatus();
		}
	}

	private void UpdatePlayerStatus()
	{
		int attack = 0;
		int heal = 0;
		Party.ForEachUnit( delegate( Character unit ) {
			if( unit == null || unit.CharaData == null )
			{
				return;
			}
			int up = unit.GetAttackUpNum();
			// The strongest change of any unit decides the icon.
			if( Mathf.Abs( up ) > Mathf.Abs( attack ) ) attack = up;
			if( Mathf.Abs( unit.CharaData.HealUp ) > Mathf.Abs( heal ) ) heal = unit.CharaData.HealUp;
		} );

		int defence = Party.DefenceUp;
		if( Singleton<ActiveSkillManager>.Instance != null )
		{
			defence += Singleton<ActiveSkillManager>.Instance.GetLimitDefenceUpNum();
		}

		SetPlayerStatusUI( StatusIcons.ATTACK_UP, attack > 0 );
		SetPlayerStatusUI( StatusIcons.ATTACK_DOWN, attack < 0 );
		SetPlayerStatusUI( StatusIcons.DEFENSE_UP, defence > 0 );
		SetPlayerStatusUI( StatusIcons.DEFENSE_DOWN, defence < 0 );
		SetPlayerStatusUI( StatusIcons.HEAL_UP, heal > 0 );
		SetPlayerStatusUI( StatusIcons.HEAL_DOWN, heal < 0 );
	}

	private void UpdateEnemyStatus()
	{
		BattleManager battle = Singleton<BattleManager>.Instance;
		Enemy enemy = ( battle != null ) ? battle.targetEnemy : null;
		if( enemy == null )
		{
			for( int i = 0; i < ICON_NUM; i++ )
			{
				SetIcon( m_EnemyIcons, i, false );
			}
			return;
		}

		// The attack icon follows the enemy's attack against its base value.
		int attack = enemy.GetAttack( true ) - enemy.GetAttackOriginal();
		int defence = enemy.DefenceEnhance;
		bool reflect = ( enemy.attackLogicManager != null &&
		                 enemy.attackLogicManager.IsAttackPatternActive( Enemy.AttackPattern.REFLECT ) );

		SetEnemyStatusUI( StatusIcons.ATTACK_UP, attack > 0 );
		SetEnemyStatusUI( StatusIcons.ATTACK_DOWN, attack < 0 );
		SetEnemyStatusUI( StatusIcons.DEFENSE_UP, defence > 0 );
		SetEnemyStatusUI( StatusIcons.DEFENSE_DOWN, defence < 0 );
		SetEnemyStatusUI( StatusIcons.REFLECT, reflect );
	}

	private static void SetIcon( UISprite[] icons, int index, bool on )
	{
		if( 0 <= index && index < icons.Length && icons[ index ] != null )
		{
			icons[ index ].enabled = on;
		}
	}

	private void ApplyEnable()
	{
		if( m_PlayerRoot != null )
		{
			m_PlayerRoot.SetActive( m_UIEnable && m_PlayerUIEnable );
		}
		if( m_EnemyRoot != null )
		{
			m_EnemyRoot.SetActive( m_UIEnable );
		}
	}
}
