using System;
using System.Xml;
using UnityEngine;

/// <summary>
/// Looks up motion file names by motion assign id and label. Init takes the built-in
/// MotionAssign table, or the XML at PATH_MOTION_ASSIGN when one is shipped:
/// &lt;root&gt;&lt;motion_assign&gt;&lt;data&gt;&lt;id/&gt;&lt;wait/&gt;&lt;attack/&gt;...&lt;/data&gt;, one child per label named
/// like the label in lower case, "null" or missing for no motion. The getters run Init when it has
/// not run yet.
/// </summary>
public static class MotionAssignUtil
{
	private static readonly string PATH_MOTION_ASSIGN = "Graphics/Motion/MotionAssign";
	private static readonly string NODE_ROOT = "root";
	private static readonly string NODE_MOTION_ASSIGN = "motion_assign";
	private static readonly string NODE_DATA = "data";
	private static readonly string NODE_INDEX = "id";

	/// <summary>Returned for a label the set has no motion for.</summary>
	public const string NO_MOTION = "null";

	private static string[] m_MotionFileName;
	private static int[][] m_AssignTable;

	public static void Init()
	{
		m_MotionFileName = MotionAssign.MotionFileName;
		m_AssignTable = MotionAssign.AssignTable;

		// A missing or broken file keeps the built-in table.
		TextAsset asset = Resources.Load( PATH_MOTION_ASSIGN, typeof( TextAsset ) ) as TextAsset;
		if( asset != null && asset.text != null )
		{
			LoadFromXml( asset.text );
		}
	}

	private static void LoadFromXml( string text )
	{
		int labelNum = GetMotionLabelNum();
		try {
			XmlDocument document = new XmlDocument();
			document.LoadXml( text );
			XmlNodeList nodes = document.SelectSingleNode( NODE_ROOT ).SelectSingleNode( NODE_MOTION_ASSIGN ).SelectNodes( NODE_DATA );

			int maxId = -1;
			for( int i = 0; i < nodes.Count; i++ )
			{
				maxId = Mathf.Max( maxId, int.Parse( nodes[i].SelectSingleNode( NODE_INDEX ).InnerText ) );
			}
			if( maxId < 0 )
			{
				return;
			}

			System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
			int[][] table = new int[ maxId + 1 ][];
			for( int id = 0; id <= maxId; id++ )
			{
				table[id] = new int[ labelNum ];
				for( int label = 0; label < labelNum; label++ )
				{
					table[id][label] = -1;
				}
			}

			for( int i = 0; i < nodes.Count; i++ )
			{
				int id = int.Parse( nodes[i].SelectSingleNode( NODE_INDEX ).InnerText );
				for( int label = 0; label < labelNum; label++ )
				{
					XmlNode node = nodes[i].SelectSingleNode( ( (MotionAssign.MotionLabel)label ).ToString().ToLower() );
					if( node == null || string.IsNullOrEmpty( node.InnerText ) || node.InnerText == NO_MOTION )
					{
						continue;
					}
					// Sets naming the same file share its index, which HavePlayerUnitMotion relies on.
					int fileIndex = files.IndexOf( node.InnerText );
					if( fileIndex < 0 )
					{
						fileIndex = files.Count;
						files.Add( node.InnerText );
					}
					table[id][label] = fileIndex;
				}
			}

			m_MotionFileName = files.ToArray();
			m_AssignTable = table;
		}
		catch( Exception ) {
			Debug.LogWarning( ">MotionAssign xml is broken. The built-in table is used." );
		}
	}

	public static int GetMotionLabelNum()
	{
		return Enum.GetValues( typeof( MotionAssign.MotionLabel ) ).Length;
	}

	/// <summary>
	/// The motion file index of a set's label; -1 for no motion or an id outside the table.
	/// Two sets using the same motion give the same index.
	/// </summary>
	public static int GetActionAssignID( int assignId, int label )
	{
		if( m_AssignTable == null )
		{
			Init();
		}
		if( assignId < 0 || assignId >= m_AssignTable.Length )
		{
			return -1;
		}
		int[] labels = m_AssignTable[ assignId ];
		if( label < 0 || label >= labels.Length )
		{
			return -1;
		}
		return labels[ label ];
	}

	public static string GetUnitMotionName( MotionAssign.AssignID assignId, int label )
	{
		return GetMotionName( (int)assignId, label );
	}

	public static string GetEnemyMotionName( MotionAssign.AssignID assignId, int label )
	{
		return GetMotionName( (int)assignId, label );
	}

	public static string GetEnemyMotionName( int assignId, int label )
	{
		return GetMotionName( assignId, label );
	}

	private static string GetMotionName( int assignId, int label )
	{
		int fileIndex = GetActionAssignID( assignId, label );
		if( fileIndex < 0 || fileIndex >= m_MotionFileName.Length )
		{
			return NO_MOTION;
		}
		return m_MotionFileName[ fileIndex ];
	}
}
