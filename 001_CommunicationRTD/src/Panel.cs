using UnityEngine;

/// <summary>
/// The data of one route panel: its class (which units attack with it in battle) and its way,
/// the route the party walks on the field. WayIndex picks one of the route shapes, whose
/// sprites SelectPanel names; -1 means the way was set directly (boss approach, stairs).
/// Routes start on the cell the party stands on and step forward (Right, +Y) or aside (Up -X,
/// Down +X); the entry side is Left, the exit side the last step.
/// </summary>
public class Panel
{
	private const PanelWay.WayType R = PanelWay.WayType.WayTypeRight;
	private const PanelWay.WayType U = PanelWay.WayType.WayTypeUp;
	private const PanelWay.WayType D = PanelWay.WayType.WayTypeDown;

	/// <summary>Steps of each way index, in the order of SelectPanel's panel sprites.</summary>
	private static readonly PanelWay.WayType[][] WAY_STEPS = new PanelWay.WayType[][] {
		new PanelWay.WayType[] { R },			// panel_two
		new PanelWay.WayType[] { R, R },		// panel_three_a
		new PanelWay.WayType[] { R, U },		// panel_three_b_01
		new PanelWay.WayType[] { R, D },		// panel_three_b_02
		new PanelWay.WayType[] { R, R, R },		// panel_four_a
		new PanelWay.WayType[] { R, R, U },		// panel_four_c_01
		new PanelWay.WayType[] { R, R, D },		// panel_four_c_02
		new PanelWay.WayType[] { R, U, R },		// panel_four_b_01
		new PanelWay.WayType[] { R, U, U },		// panel_four_d_01
		new PanelWay.WayType[] { R, D, R },		// panel_four_b_02
		new PanelWay.WayType[] { R, D, D },		// panel_four_d_02
	};

	/// <summary>The straight routes, the only ones the first new-player tutorial deals.</summary>
	private static readonly int[] TUTO01_WAYS = { 0, 1, 4 };

	public GlobalDefines.PANEL_ACTION_CLASS CharacterClass;
	public PanelWay Way;
	public int WayIndex = -1;

	/// <summary>Tutorial lock: the panel cannot be used until the turn count reaches LockCancelTurn.</summary>
	public bool Lock;
	public int LockCancelTurn;

	public Panel()
	{
		Way.Clear();
	}

	public Panel( Panel src )
	{
		CharacterClass	= src.CharacterClass;
		Way.Copy( src.Way );
		WayIndex		= src.WayIndex;
		Lock			= src.Lock;
		LockCancelTurn	= src.LockCancelTurn;
	}

	/// <summary>Sets the route of a way index; an index outside the shapes clears the way.</summary>
	public void SetWayIndex( int index )
	{
		WayIndex = index;
		Way.WayBit = CreateWayBit( index );
	}

	/// <summary>
	/// Packs a route as PanelWay expects it: entry side in bits 0-3, exit side in bits 4-7 and
	/// the steps from bit 8 on. Example: way 2 (Right, Up) gives 0x2821.
	/// </summary>
	public static PanelWay.WayType CreateWayBit( int index )
	{
		if( index < 0 || index >= WAY_STEPS.Length )
		{
			return PanelWay.WayType.WayTypeNone;
		}
		PanelWay.WayType[] steps = WAY_STEPS[ index ];

		int bits = (int)PanelWay.WayType.WayTypeLeft;
		bits |= (int)steps[ steps.Length - 1 ] << (int)PanelWay.WayType.WayTypeMaskBitSize;
		for( int i = 0; i < steps.Length; i++ )
		{
			int shift = (int)PanelWay.WayType.WayTypeNextBitStart + i * (int)PanelWay.WayType.WayTypeNextBitSize;
			bits |= (int)steps[i] << shift;
		}
		return (PanelWay.WayType)bits;
	}

	/// <summary>A way index for the first tutorial: one of the straight routes, at random.</summary>
	public static int GetNewTuto01_WayID()
	{
		return TUTO01_WAYS[ Random.Range( 0, TUTO01_WAYS.Length ) ];
	}
}
