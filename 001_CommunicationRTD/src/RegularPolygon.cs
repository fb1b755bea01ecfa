using UnityEngine;

/// <summary>
/// A regular polygon chart (the spirit status pentagon). Corner i points at
/// 90 - i * 360 / n degrees, so corner 0 is at the top and the rest follow clockwise; each
/// corner lies at its distance ratio times the size from the centre. The filled polygon and,
/// when asked for, an outline of the edge size are built into the MeshFilter's mesh with vertex
/// colours; without a MeshFilter only the corner positions are kept.
/// </summary>
public class RegularPolygon : MonoBehaviour
{
	private int m_VertexNum;
	private float m_Size;
	private bool m_UseEdge;
	private float m_EdgeSize;
	private Color m_Color;
	private Color m_EdgeColor;
	private float[] m_Distance;
	private Vector2[] m_Corners;
	private Mesh m_Mesh;

	public void CreateRegularPolygon( int vertexNum, float size, Color color, bool edge, float edgeSize, Color edgeColor )
	{
		m_VertexNum = Mathf.Max( 3, vertexNum );
		m_Size = size;
		m_Color = color;
		m_UseEdge = edge;
		m_EdgeSize = edgeSize;
		m_EdgeColor = edgeColor;

		m_Distance = new float[ m_VertexNum ];
		for( int i = 0; i < m_VertexNum; i++ )
		{
			m_Distance[i] = 1f;
		}

		MeshFilter filter = GetComponent<MeshFilter>();
		if( filter != null )
		{
			m_Mesh = filter.mesh;
		}
		Rebuild();
	}

	public void SetVisible( bool visible )
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for( int i = 0; i < renderers.Length; i++ )
		{
			renderers[i].enabled = visible;
		}
	}

	public void EditEdgeSize( float edgeSize )
	{
		m_EdgeSize = edgeSize;
		Rebuild();
	}

	public void EditPolygonColoor( Color color, Color edgeColor )
	{
		m_Color = color;
		m_EdgeColor = edgeColor;
		Rebuild();
	}

	/// <summary>
	/// Sets each corner's distance as a ratio of the size (clamped to 0..1) and returns the new
	/// corner positions. Missing ratios keep their old value.
	/// </summary>
	public Vector2[] EditVertexDistance( float[] distance )
	{
		if( m_Distance == null )
		{
			return new Vector2[0];
		}
		for( int i = 0; i < m_Distance.Length && distance != null && i < distance.Length; i++ )
		{
			m_Distance[i] = Mathf.Clamp01( distance[i] );
		}
		Rebuild();
		return (Vector2[])m_Corners.Clone();
	}

	private Vector2 GetDirection( int index )
	{
		float rad = ( 90f - index * 360f / m_VertexNum ) * Mathf.Deg2Rad;
		return new Vector2( (float)System.Math.Cos( rad ), (float)System.Math.Sin( rad ) );
	}

	private void Rebuild()
	{
		if( m_Distance == null )
		{
			return;
		}

		m_Corners = new Vector2[ m_VertexNum ];
		for( int i = 0; i < m_VertexNum; i++ )
		{
			Vector2 dir = GetDirection( i );
			m_Corners[i] = new Vector2( dir.x * m_Size * m_Distance[i], dir.y * m_Size * m_Distance[i] );
		}

		if( m_Mesh == null )
		{
			return;
		}

		// Fill: the centre and the corners, one triangle per side. Outline: an inner and an outer
		// ring, two triangles per side.
		int fillVerts = m_VertexNum + 1;
		int edgeVerts = m_UseEdge ? m_VertexNum * 2 : 0;
		Vector3[] vertices = new Vector3[ fillVerts + edgeVerts ];
		Color[] colors = new Color[ vertices.Length ];
		int[] triangles = new int[ m_VertexNum * 3 + ( m_UseEdge ? m_VertexNum * 6 : 0 ) ];

		vertices[0] = Vector3.zero;
		colors[0] = m_Color;
		for( int i = 0; i < m_VertexNum; i++ )
		{
			vertices[ i + 1 ] = new Vector3( m_Corners[i].x, m_Corners[i].y, 0f );
			colors[ i + 1 ] = m_Color;

			int next = ( i + 1 ) % m_VertexNum;
			triangles[ i * 3 ] = 0;
			triangles[ i * 3 + 1 ] = i + 1;
			triangles[ i * 3 + 2 ] = next + 1;
		}

		if( m_UseEdge )
		{
			int t = m_VertexNum * 3;
			for( int i = 0; i < m_VertexNum; i++ )
			{
				Vector2 dir = GetDirection( i );
				Vector2 outer = new Vector2( m_Corners[i].x + dir.x * m_EdgeSize, m_Corners[i].y + dir.y * m_EdgeSize );
				int inner = fillVerts + i * 2;
				vertices[ inner ] = new Vector3( m_Corners[i].x, m_Corners[i].y, 0f );
				vertices[ inner + 1 ] = new Vector3( outer.x, outer.y, 0f );
				colors[ inner ] = m_EdgeColor;
				colors[ inner + 1 ] = m_EdgeColor;

				int nextInner = fillVerts + ( ( i + 1 ) % m_VertexNum ) * 2;
				triangles[ t++ ] = inner;
				triangles[ t++ ] = inner + 1;
				triangles[ t++ ] = nextInner + 1;
				triangles[ t++ ] = inner;
				triangles[ t++ ] = nextInner + 1;
				triangles[ t++ ] = nextInner;
			}
		}

		m_Mesh.Clear();
		m_Mesh.vertices = vertices;
		m_Mesh.colors = colors;
		m_Mesh.triangles = triangles;
		m_Mesh.RecalculateBounds();
	}
}
