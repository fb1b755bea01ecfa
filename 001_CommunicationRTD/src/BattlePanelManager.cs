using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands the chains made on the panel board to the battle, and keeps the guide lines shown
/// while a chain is made.
/// A chain fills BattleManager.classParam: per panel class the number of panels (AttackCnt) and
/// the longest run of that class linked in a row, counted in links (AttackLinkCnt, a run of 4 is
/// 3 links). Linking two different classes costs one soul (GetSoulCount), which the chain pays
/// when it is sent. SendClassBattlePanels shows a chain still being drawn, SendClassPanels sends
/// it and starts the party attack, SendClassPanelsAdd adds panels to what was sent (a time stop
/// collecting chains, or panels dropped in by a skill) without starting the attack or costing
/// soul.
/// Guide lines run from the last panel of the chain to every neighbour it can still take: one
/// not in the chain, in reach, and either of the same class or affordable with the soul left.
/// </summary>
public class BattlePanelManager : MonoBehaviour
{
	private const int CLASS_NUM = 5;

	public struct GuideLine
	{
		public Vector3 from;
		public Vector3 to;
		public Color color;
	}

	private int m_PanelX;
	private float m_Reach;
	private bool m_LinesVisible;
	private List<GuideLine> m_Lines = new List<GuideLine>( 8 );

	public bool linesVisible
	{
		get { return m_LinesVisible; }
	}

	public List<GuideLine> lines
	{
		get { return m_Lines; }
	}

	#region Lines

	/// <summary>
	/// Sets up the lines for a board of panelX by panelY panels. A neighbour is in reach within
	/// 1.5 panel widths, the same rule as SelectPanelManager.AddSelectedPanel.
	/// </summary>
	public void CreateLines( int panelX, int panelY, float panelSize, float heightScale )
	{
		m_PanelX = panelX;
		m_Reach = panelSize * 1.5f;
		m_Lines = new List<GuideLine>( 8 );
		m_LinesVisible = false;
	}

	public void UpdateLines( SelectPanel lastPanel, SelectPanel[] rightEndPanels, int soulLeft )
	{
		m_Lines.Clear();
		if( lastPanel == null || lastPanel.PanelData == null || rightEndPanels == null )
		{
			return;
		}

		Vector3 from = lastPanel.transform.position;
		for( int row = 0; row < rightEndPanels.Length; row++ )
		{
			// Each row is walked from its right end through the Left links.
			int guard = 0;
			for( SelectPanel panel = rightEndPanels[row]; panel != null && guard < m_PanelX + 1; panel = panel.LeftPanel, guard++ )
			{
				if( panel == lastPanel || panel.isConnected || panel.PanelData == null )
				{
					continue;
				}
				Vector3 to = panel.transform.position;
				if( ( to - from ).magnitude > m_Reach )
				{
					continue;
				}

				bool sameClass = ( panel.PanelData.CharacterClass == lastPanel.PanelData.CharacterClass );
				if( !sameClass && soulLeft <= 0 )
				{
					continue;
				}

				GuideLine line = new GuideLine();
				line.from = from;
				line.to = to;
				line.color = sameClass ? GlobalDefines.SelectPanelLineConnectSameClassColor : GlobalDefines.SelectPanelLineConnectDifferentClassColor;
				m_Lines.Add( line );
			}
		}
	}

	public void ShowLines()
	{
		m_LinesVisible = true;
	}

	public void HideLines()
	{
		m_LinesVisible = false;
	}

	#endregion

	#region Chain

	/// <summary>
	/// One soul for every place where the chain changes class. Example: sword, sword, lance,
	/// sword costs 2. Free while the party's soul-free skill runs.
	/// </summary>
	public int GetSoulCount( GlobalDefines.PANEL_ACTION_CLASS[] panelArray, int num )
	{
		if( panelArray == null || Party.SoulFreeFlg )
		{
			return 0;
		}
		int count = 0;
		int len = Mathf.Min( num, panelArray.Length );
		for( int i = 1; i < len; i++ )
		{
			if( panelArray[i] != panelArray[i - 1] )
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>Shows the chain being drawn: the counts are rebuilt from this chain alone.</summary>
	public void SendClassBattlePanels( GlobalDefines.PANEL_ACTION_CLASS[] panelArray, int num )
	{
		BattleManager battle = Singleton<BattleManager>.Instance;
		if( battle == null )
		{
			return;
		}
		battle.InitPanelData();
		AddClassPanels( battle, panelArray, num );
	}

	/// <summary>Sends the finished chain: counts, soul paid and the party attack started.</summary>
	public void SendClassPanels( GlobalDefines.PANEL_ACTION_CLASS[] panelArray, int num )
	{
		BattleManager battle = Singleton<BattleManager>.Instance;
		if( battle == null )
		{
			return;
		}
		battle.InitPanelData();
		AddClassPanels( battle, panelArray, num );

		int soul = GetSoulCount( panelArray, num );
		if( soul > 0 )
		{
			Party.FluctuationSoul( soul );
		}

		battle.SelectBattlePanelLength = Mathf.Min( num, panelArray.Length );
		battle.ActionFlg = true;
	}

	public void SendClassPanelsAdd( GlobalDefines.PANEL_ACTION_CLASS[] panelArray, int num )
	{
		BattleManager battle = Singleton<BattleManager>.Instance;
		if( battle == null )
		{
			return;
		}
		AddClassPanels( battle, panelArray, num );
		battle.SelectBattlePanelLength += Mathf.Min( num, panelArray.Length );
	}

	private void AddClassPanels( BattleManager battle, GlobalDefines.PANEL_ACTION_CLASS[] panelArray, int num )
	{
		if( panelArray == null || battle.classParam == null )
		{
			return;
		}
		int len = Mathf.Min( num, panelArray.Length );
		int run = 0;
		for( int i = 0; i < len; i++ )
		{
			int cls = (int)panelArray[i];
			if( cls < 0 || cls >= CLASS_NUM || cls >= battle.classParam.Length )
			{
				run = 0;
				continue;
			}

			if( battle.classParam[cls].AttackCnt < byte.MaxValue )
			{
				battle.classParam[cls].AttackCnt++;
			}

			run = ( i > 0 && panelArray[i] == panelArray[i - 1] ) ? run + 1 : 1;
			if( battle.classParam[cls].AttackLinkCnt < run - 1 )
			{
				battle.classParam[cls].AttackLinkCnt = run - 1;
			}
		}
	}

	#endregion

	public void UnLoad()
	{
		m_Lines.Clear();
		m_LinesVisible = false;
	}
}
