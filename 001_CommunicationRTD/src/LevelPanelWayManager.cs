using UnityEngine;

/// <summary>
/// Lays the road of a route panel on the level map: every cell the route passes gets the side
/// bits of the step that enters it and the step that leaves it, the same bits
/// LevelCellManager.ConnectToCurrent uses, so the way walked stays drawn on the field.
/// </summary>
public class LevelPanelWayManager : MonoBehaviour
{
	/// <summary>Most steps a route can hold (PanelWay packs 4-bit steps from bit 8).</summary>
	private const int STEP_MAX = 6;

	/// <summary>Lays panel's road starting on cell (x, y), the cell the party stands on.</summary>
	public void Create( int x, int y, Panel panel )
	{
		LevelCellManager cells = Singleton<LevelCellManager>.Instance;
		LevelPanelManager panels = Singleton<LevelPanelManager>.Instance;
		if( cells == null || panel == null )
		{
			return;
		}

		int cx = x;
		int cy = y;
		for( int i = 0; i <= STEP_MAX; i++ )
		{
			MarkRoad( cells.GetLevelCell( cx, cy ), panel, i );
			if( panels != null )
			{
				panels.UpdateLevelCell( panel, cx, cy, i );
			}

			if( i >= STEP_MAX )
			{
				break;
			}
			PanelWay.WayType step = panel.Way.GetNextWay( i );
			if( step == PanelWay.WayType.WayTypeNone )
			{
				break;
			}
			// Same moves as LevelPanelManager.SetNextWay; a Left step stays on the cell.
			switch( step )
			{
			case PanelWay.WayType.WayTypeUp:
				cx -= 1;
				break;
			case PanelWay.WayType.WayTypeDown:
				cx += 1;
				break;
			case PanelWay.WayType.WayTypeRight:
				cy += 1;
				break;
			}
			cells.AlignLevelCell( ref cx, ref cy );
		}
	}

	/// <summary>
	/// Adds to cell the sides of step wayIndex of panel's route: the side it is entered from (the
	/// route's entry side for the first cell, the mirror of the previous step after that) and the
	/// side of the step leaving it. Example: the second cell of (Right, Up) gets Left and Up.
	/// </summary>
	public static void MarkRoad( LevelCell cell, Panel panel, int wayIndex )
	{
		if( cell == null || panel == null )
		{
			return;
		}
		PanelWay.WayType sides;
		if( wayIndex <= 0 )
		{
			sides = panel.Way.GetFirstWay();
		}
		else
		{
			sides = panel.Way.GetConnectWay( wayIndex - 1 );
		}
		if( wayIndex < STEP_MAX )
		{
			sides |= panel.Way.GetNextWay( wayIndex );
		}
		cell.Way.AddFirstWay( sides & PanelWay.WayType.WayTypeMask );
	}
}
