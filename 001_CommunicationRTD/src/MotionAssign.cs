/// <summary>
/// The built-in motion assign table. An assign id names one set of motions: ids below
/// UNIT_ASSIGN_NUM are the unit motion sets (the kinds of the unit attack effect table), and
/// UNIT_ASSIGN_NUM + enemy type is the set of a plain enemy. Each set gives, per motion label,
/// the index of a motion file in MotionFileName, or -1 where the set has no such motion.
/// MotionAssignUtil reads it, or a table loaded in its place.
/// </summary>
public class MotionAssign
{
	/// <summary>
	/// Values are indices into the character and enemy animation name tables, so the order
	/// follows Character.AnimationName.
	/// </summary>
	public enum MotionLabel
	{
		WAIT = 0,
		ATTACK,
		RUN,
		JUMP,
		DAMAGE,
		SKILL,
		SKILL_00,
		SKILL_01,
	}

	/// <summary>A motion set number; callers make it from table positions and enemy types.</summary>
	public enum AssignID
	{
	}

	/// <summary>ユニットのモーションセット数（以降が敵のモーションセット）</summary>
	public const int UNIT_ASSIGN_NUM = 76;

	/// <summary>モーションを持つ敵タイプの数</summary>
	public const int ENEMY_TYPE_NUM = 64;

	/// <summary>Motions every plain enemy has; the others are left out (-1).</summary>
	private static readonly MotionLabel[] ENEMY_LABELS = {
		MotionLabel.WAIT, MotionLabel.ATTACK, MotionLabel.RUN, MotionLabel.DAMAGE,
	};

	public static readonly string[] MotionFileName;
	public static readonly int[][] AssignTable;

	static MotionAssign()
	{
		int labelNum = System.Enum.GetValues( typeof( MotionLabel ) ).Length;
		int assignNum = UNIT_ASSIGN_NUM + ENEMY_TYPE_NUM;

		System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>( assignNum * labelNum );
		AssignTable = new int[ assignNum ][];

		for( int id = 0; id < assignNum; id++ )
		{
			AssignTable[id] = new int[ labelNum ];
			bool isUnit = ( id < UNIT_ASSIGN_NUM );
			for( int label = 0; label < labelNum; label++ )
			{
				if( !isUnit && System.Array.IndexOf( ENEMY_LABELS, (MotionLabel)label ) < 0 )
				{
					AssignTable[id][label] = -1;
					continue;
				}
				// Example: unit set 3 runs with "un003_run", enemy type 5 waits with "em005_wait".
				string prefix = isUnit ? "un" + id.ToString( "D3" ) : "em" + ( id - UNIT_ASSIGN_NUM ).ToString( "D3" );
				AssignTable[id][label] = files.Count;
				files.Add( prefix + "_" + ( (MotionLabel)label ).ToString().ToLower() );
			}
		}
		MotionFileName = files.ToArray();
	}

	/// <summary>
	/// The motion a boss plays when it takes the stage: its attack motion if it has one, its
	/// wait motion otherwise.
	/// </summary>
	public static int GetAnimID_from_EnemyType( int enemyType )
	{
		int assignId = UNIT_ASSIGN_NUM + enemyType;
		if( MotionAssignUtil.GetActionAssignID( assignId, (int)MotionLabel.ATTACK ) >= 0 )
		{
			return (int)MotionLabel.ATTACK;
		}
		return (int)MotionLabel.WAIT;
	}
}
