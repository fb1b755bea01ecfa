/// <summary>
/// Built-in enemy attack effect table, indexed by the enemy's attack effect id. Entry 0 is the
/// plain hit, whose "ef_damage" name ParticleManager leaves to its damage effects; entry 1 is
/// the fire breath (damage plus a fire effect placed on the party); the rest follow the enemy
/// attack effects of EffectData in their listed order. A null sub name means no sub effect.
/// </summary>
public static class EnemyAttackEffectAssign
{
	/// <summary>
	/// The order here fixes the ids: entry i becomes attack effect id i + 2 in m_DataList, so
	/// inserting or removing an entry moves the id of every effect after it.
	/// </summary>
	private static readonly EffectData.EffectID[] ENEMY_EFFECTS = {
		EffectData.EffectID.ENEMY_ATK_TENTACLE_1,
		EffectData.EffectID.ENEMY_ATK_BEAM_1,
		EffectData.EffectID.ENEMY_ATK_ARROW_1,
		EffectData.EffectID.ENEMY_ATK_ARROW_2,
		EffectData.EffectID.ENEMY_ATK_ARROW_3,
		EffectData.EffectID.ENEMY_ATK_ARROW_4,
		EffectData.EffectID.ENEMY_ATK_BLADE_1,
		EffectData.EffectID.ENEMY_ATK_BLADE_2,
		EffectData.EffectID.ENEMY_ATK_BLADE_3,
		EffectData.EffectID.ENEMY_ATK_BLADE_4,
		EffectData.EffectID.ENEMY_ATK_BLADE_5,
		EffectData.EffectID.ENEMY_ATK_MAGIC_1,
		EffectData.EffectID.ENEMY_ATK_MAGIC_3,
		EffectData.EffectID.ENEMY_ATK_MAGIC_4,
		EffectData.EffectID.ENEMY_ATK_SPEAR_1,
		EffectData.EffectID.ENEMY_ATK_SPEAR_2,
		EffectData.EffectID.ENEMY_ATK_SPEAR_3,
		EffectData.EffectID.ENEMY_ATK_SPEAR_4,
		EffectData.EffectID.ENEMY_ATK_SPEAR_5,
		EffectData.EffectID.ENEMY_ATK_SPEAR_6,
		EffectData.EffectID.ENEMY_ATK_WALL_1,
		EffectData.EffectID.ENEMY_ATK_THUNDER_1,
		EffectData.EffectID.ENEMY_ATK_HURRICANE_1,
		EffectData.EffectID.ENEMY_ATK_METEO_1,
		EffectData.EffectID.ENEMY_ATK_ARROW_5,
		EffectData.EffectID.ENEMY_ATK_BLADE_6,
		EffectData.EffectID.ENEMY_ATK_SPEAR_7,
		EffectData.EffectID.ENEMY_ATK_ARROW_6,
		EffectData.EffectID.ENEMY_ATK_MAGIC_5,
		EffectData.EffectID.ENEMY_ATK_IMPACT_1,
		EffectData.EffectID.ENEMY_ATK_POISON_1,
		EffectData.EffectID.ENEMY_ATK_BLIZZARD_1,
		EffectData.EffectID.ENEMY_ATK_FLAME_1,
		EffectData.EffectID.ENEMY_ATK_BEAM_2,
		EffectData.EffectID.ENEMY_ATK_SPARKLE,
		EffectData.EffectID.ENEMY_ATK_METEO_2,
		EffectData.EffectID.ENEMY_ATK_BLADE_7,
		EffectData.EffectID.ENEMY_ATK_SPEAR_8,
		EffectData.EffectID.ENEMY_ATK_BLADE_8,
		EffectData.EffectID.ENEMY_ATK_ARROW_7,
		EffectData.EffectID.ENEMY_ATK_BLADE_9,
		EffectData.EffectID.ENEMY_ATK_BREATH_2,
		EffectData.EffectID.ENEMY_ATK_BREATH_3,
		EffectData.EffectID.ENEMY_ATK_SPARKLE_2,
		EffectData.EffectID.ENEMY_ATK_SPEAR_9,
		EffectData.EffectID.ENEMY_ATK_ARROW_8,
		EffectData.EffectID.ENEMY_ATK_ARROW_9,
		EffectData.EffectID.ENEMY_ATK_ARROW_10,
		EffectData.EffectID.ENEMY_ATK_BLADE_10,
		EffectData.EffectID.ENEMY_ATK_MAGIC_6,
		EffectData.EffectID.ENEMY_ATK_MAGIC_7,
		EffectData.EffectID.ENEMY_ATK_SPEAR_10,
		EffectData.EffectID.ENEMY_ATK_BEAM_3,
		EffectData.EffectID.ENEMY_ATK_BEAM_4,
	};

	/// <summary>
	/// Built once, when the class is first used. It is indexed directly by the enemy's attack
	/// effect id, so the highest valid id is ENEMY_EFFECTS.Length + 1.
	/// </summary>
	public static readonly EffectData.EnemyEffectAssign[] m_DataList = CreateList();

	private static EffectData.EnemyEffectAssign[] CreateList()
	{
		// The two extra slots hold the fixed entries 0 and 1, which are not in ENEMY_EFFECTS.
		EffectData.EnemyEffectAssign[] list = new EffectData.EnemyEffectAssign[ ENEMY_EFFECTS.Length + 2 ];
		// The plain hit has a main effect only; its sub name is null.
		list[0] = new EffectData.EnemyEffectAssign( 0, EffectData.effectFileName[ (int)EffectData.EffectID.DAMAGE1 ], null );
		// The fire breath pairs the DAMAGE2 effect with the ATTACK_BOSS effect as its sub effect.
		list[1] = new EffectData.EnemyEffectAssign( 1, EffectData.effectFileName[ (int)EffectData.EffectID.DAMAGE2 ],
		                                            EffectData.effectFileName[ (int)EffectData.EffectID.ATTACK_BOSS ] );
		for( int i = 0; i < ENEMY_EFFECTS.Length; i++ )
		{
			// This offset keeps each entry's stored id equal to its index in the list. For
			// example, i = 0 (TENTACLE_1) gets id 2, and i = 3 (ARROW_2) gets id 5.
			short id = (short)( i + 2 );
			// The file name comes from EffectData.effectFileName, indexed by the enum's numeric
			// value. Every entry added in this loop has no sub effect.
			list[ id ] = new EffectData.EnemyEffectAssign( id, EffectData.effectFileName[ (int)ENEMY_EFFECTS[i] ], null );
		}
		return list;
	}
}
