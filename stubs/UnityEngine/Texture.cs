// Stands in for the Unity engine: textures (real RGBA pixels, PNG/JPEG through the Stb packages), materials,
// shaders, meshes, renderers, fonts and text assets. Nothing is drawn: these only hold their data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
	}

	// Row 0 of the pixels is the bottom row, as in Unity.
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		int m_width, m_height;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// Format and mipmap are ignored here: pixels are always kept as Color and no mip levels
		/// exist, whereas Unity keeps the texture's format and mip chain.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width; m_height = height;
			m_pixels = new Color[width * height];
		}

		public override int width { get { return m_width; } }
		public int height { get { return m_height; } }

		public Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates are always clamped here, whereas Unity clamps or repeats
			// them according to the texture's wrap mode.
			x = Mathf.Clamp(x, 0, m_width - 1); y = Mathf.Clamp(y, 0, m_height - 1);
			return m_pixels[y * m_width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color;
		}
		public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }
		public void SetPixels(Color[] colors) { Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length)); }
		public Color GetPixelBilinear(float u, float v)
		{
			float fx = u * m_width - 0.5f, fy = v * m_height - 0.5f;
			int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
			float tx = fx - x0, ty = fy - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
			return Color.Lerp(bottom, top, ty);
		}
		/// <summary>
		/// Both Apply overloads do nothing, because nothing is uploaded; in Unity, Apply copies
		/// pixel changes to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult img;
			try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (img == null || img.Data == null) return false;
			m_width = img.Width; m_height = img.Height;
			m_pixels = new Color[m_width * m_height];
			for (int y = 0; y < m_height; y++)
				for (int x = 0; x < m_width; x++)
				{
					int i = ((m_height - 1 - y) * m_width + x) * 4;
					m_pixels[y * m_width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
				}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			var data = new byte[m_width * m_height * 4];
			for (int y = 0; y < m_height; y++)
				for (int x = 0; x < m_width; x++)
				{
					Color32 c = m_pixels[y * m_width + x];
					int i = ((m_height - 1 - y) * m_width + x) * 4;
					data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
				}
			using (var ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(data, m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
				return ms.ToArray();
			}
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name returns a new Shader here, whereas Unity's Shader.Find returns null for a
		/// shader it does not know.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name;
		}
	}

	public class Mesh : Object
	{
		List<int[]> m_triangles = new List<int[]> { new int[0] };
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];

		public int subMeshCount
		{
			get { return m_triangles.Count; }
			set { while (m_triangles.Count < value) m_triangles.Add(new int[0]); if (value > 0 && m_triangles.Count > value) m_triangles.RemoveRange(value, m_triangles.Count - value); }
		}
		public int[] triangles
		{
			get { return m_triangles.SelectMany(t => t).ToArray(); }
		}
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (subMeshCount <= submesh) subMeshCount = submesh + 1;
			m_triangles[submesh] = triangles;
		}
		public void Clear()
		{
			vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0];
			m_triangles = new List<int[]> { new int[0] };
		}
		public void Optimize() { }
		/// <summary>
		/// Bounds are never computed here, unlike Unity, which fits them to the vertices.
		/// </summary>
		public void RecalculateBounds() { }
		public void RecalculateNormals()
		{
			var n = new Vector3[vertices.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 face = Vector3.Cross(vertices[tris[i + 1]] - vertices[tris[i]], vertices[tris[i + 2]] - vertices[tris[i]]);
				n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
			}
			normals = n.Select(v => v.normalized).ToArray();
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh;
		public Mesh mesh { get { return m_mesh ?? (m_mesh = new Mesh()); } }
	}

	public class Renderer : Component
	{
		Material m_material;
		public Material material { get { return m_material ?? (m_material = new Material(Shader.Find("Diffuse"))); } set { m_material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public struct CharacterInfo
	{
		public int advance;
	}

	// No glyphs are rasterised: a narrow advance for Latin text, a full em for wide (CJK) characters.
	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			info = new CharacterInfo { advance = ch < 0x2E80 ? (int)Math.Round(size * 0.55) : size };
			return true;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset(byte[] bytes) { m_bytes = bytes; }
		public byte[] bytes { get { return m_bytes; } }
		public string text
		{
			get { using (var r = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true)) return r.ReadToEnd(); }
		}
	}
}
