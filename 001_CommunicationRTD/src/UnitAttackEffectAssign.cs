/// <summary>
/// Built-in unit attack effect table, used when no EffectAssignUtil XML is shipped. Row n is
/// motion assign id n and its m_EffectIndex is the unit master kind it serves; the effect names
/// are those listed in EffectData. Units take turns over the four weapon families (blade,
/// spear, arrow, magic) and step through each family's variants. No sub effect is set, which
/// ParticleManager reads as "none".
/// </summary>
public static class UnitAttackEffectAssign
{
	private static readonly string[] WEAPON_NAME	= { "blade", "spear", "arrow", "magic" };
	private static readonly int[]	 VARIANT_NUM	= { 10, 10, 10, 7 };

	public static readonly EffectData.EnemyEffectAssign[] m_EffectList = CreateList();

	private static EffectData.EnemyEffectAssign[] CreateList()
	{
		EffectData.EnemyEffectAssign[] list = new EffectData.EnemyEffectAssign[ MotionAssign.UNIT_ASSIGN_NUM ];
		for( int i = 0; i < list.Length; i++ )
		{
			// Example: kind 9 gives family 9 % 4 = 1 (spear) and variant 9 / 4 + 1 = 3, "ef_atk_spear_03".
			int weapon = i % WEAPON_NAME.Length;
			int variant = ( i / WEAPON_NAME.Length ) % VARIANT_NUM[ weapon ] + 1;
			string mainName = "ef_atk_" + WEAPON_NAME[ weapon ] + "_" + variant.ToString( "D2" );
			list[i] = new EffectData.EnemyEffectAssign( (short)i, mainName, null );
		}
		return list;
	}
}
