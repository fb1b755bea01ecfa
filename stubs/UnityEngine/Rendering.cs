// Stand-in for the Unity engine: renderers, materials, shaders, meshes. They store what is set and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField]
		bool m_Enabled = true;
		[SerializeField]
		Material[] m_Materials = new Material[0];

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get; set; }
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		/// <summary>
		/// The getter hands back the stored material itself, not the per-renderer copy Unity makes
		/// on first access, so material, sharedMaterial and materials[0] are one object here.
		/// </summary>
		public Material material { get { return First(); } set { SetFirst(value); } }

		public Material sharedMaterial { get { return material; } }

		// All the materials, the first of them the one material gives.
		public Material[] materials
		{
			get
			{
				First();
				return (Material[])m_Materials.Clone();
			}
		}

		// The first material; a default one is made when there is none.
		Material First()
		{
			if (m_Materials.Length == 0) m_Materials = new Material[1];
			if (m_Materials[0] == null) m_Materials[0] = new Material((Shader)null);
			return m_Materials[0];
		}

		void SetFirst(Material m)
		{
			if (m_Materials.Length == 0) m_Materials = new Material[1];
			m_Materials[0] = m;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Shader : Object
	{
		// Any name gives a shader of that name.
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		/// <summary>
		/// The shader argument is ignored and no shader is kept, whereas Unity's material renders
		/// with the shader it is given.
		/// </summary>
		public Material(Shader shader)
		{
			m_Properties["_Color"] = Color.white;
			m_Properties["_MainTex"] = null;
			mainTextureScale = Vector2.one;
		}

		public Material(Material source)
		{
			name = source.name;
			foreach (KeyValuePair<string, object> p in source.m_Properties) m_Properties[p.Key] = p.Value;
			mainTextureOffset = source.mainTextureOffset;
			mainTextureScale = source.mainTextureScale;
		}

		internal override Object CloneObject() { return new Material(this); }

		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; }

		public Color color { set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public bool HasProperty(string propertyName) { return m_Properties.ContainsKey(propertyName); }

		public void SetFloat(string propertyName, float value) { m_Properties[propertyName] = value; }
		public void SetColor(string propertyName, Color color) { m_Properties[propertyName] = color; }
		public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }

		public Texture GetTexture(string propertyName) { object v; return m_Properties.TryGetValue(propertyName, out v) ? v as Texture : null; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			colors = new Color[0];
		}

		/// <summary>
		/// Both bodies are empty, whereas Unity's Optimize reorders the mesh data and its
		/// RecalculateBounds recomputes the bounding box from the vertices.
		/// </summary>
		public void Optimize() { }
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		[SerializeField]
		Mesh m_Mesh;

		// The mesh; one is made when there is none.
		public Mesh mesh
		{
			get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; }
			set { m_Mesh = value; }
		}
	}
}
