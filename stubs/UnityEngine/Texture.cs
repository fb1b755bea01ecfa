// Stand-in for the Unity engine: textures. A Texture2D keeps its size, format and pixels; LoadImage reads the size
// from a PNG or JPEG header (the pixels are not decoded).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		DXT1 = 10,
		DXT5 = 12,
		ATF_RGB_JPG = 39,
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
		public Vector2 texelSize { get { return new Vector2(m_Width == 0 ? 0f : 1f / m_Width, m_Height == 0 ? 0f : 1f / m_Height); } }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

		/// <summary>
		/// The mipmap and linear arguments are ignored in this stub, while Unity uses them to build
		/// a mipmap chain and to choose linear or sRGB sampling.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[m_Width * m_Height];
				return m_Pixels;
			}
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] all = Pixels;
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					int sx = x + i;
					int sy = y + j;
					if (sx >= 0 && sy >= 0 && sx < m_Width && sy < m_Height) block[j * blockWidth + i] = all[sy * m_Width + sx];
				}
			}
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			Color[] all = Pixels;
			Array.Copy(colors, all, Math.Min(colors.Length, all.Length));
		}

		/// <summary>
		/// Apply does nothing in this stub, while Unity uploads the changed pixels to the graphics
		/// card.
		/// </summary>
		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ReadImageSize(data, out w, out h)) return false;
			m_Width = w;
			m_Height = h;
			m_Pixels = null;
			return true;
		}

		static bool ReadImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int p = 2;
				while (p + 9 < d.Length)
				{
					if (d[p] != 0xFF) return false;
					int marker = d[p + 1];
					int length = (d[p + 2] << 8) | d[p + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (d[p + 5] << 8) | d[p + 6];
						width = (d[p + 7] << 8) | d[p + 8];
						return true;
					}
					p += 2 + length;
				}
			}
			return false;
		}

		// Places the textures in rows (left to right, bottom to top) within maximumAtlasSize, resizes this texture to
		// hold them and returns each one's place in 0..1 coordinates.
		public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
		{
			// No pixels are copied into the atlas here, and textures too large for
			// maximumAtlasSize are not scaled down to fit. Unity does both.
			List<Rect> places = new List<Rect>();
			float x = 0f, y = 0f, rowHeight = 0f, usedWidth = 0f;
			foreach (Texture2D t in textures)
			{
				if (x > 0f && x + t.width > maximumAtlasSize)
				{
					x = 0f;
					y += rowHeight + padding;
					rowHeight = 0f;
				}
				places.Add(new Rect(x, y, t.width, t.height));
				x += t.width + padding;
				usedWidth = Math.Max(usedWidth, x - padding);
				rowHeight = Math.Max(rowHeight, t.height);
			}
			int w = Math.Min(maximumAtlasSize, PowerOfTwo((int)usedWidth));
			int h = Math.Min(maximumAtlasSize, PowerOfTwo((int)(y + rowHeight)));
			m_Width = w;
			m_Height = h;
			m_Pixels = null;
			Rect[] uvs = new Rect[places.Count];
			for (int i = 0; i < uvs.Length; i++)
			{
				Rect r = places[i];
				uvs[i] = new Rect(r.x / w, r.y / h, r.width / w, r.height / h);
			}
			return uvs;
		}

		static int PowerOfTwo(int n)
		{
			int p = 1;
			while (p < n) p <<= 1;
			return p;
		}
	}
}
