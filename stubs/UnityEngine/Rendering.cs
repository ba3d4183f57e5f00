// Stand-in for the Unity engine (UnityEngine): textures, meshes, materials and renderers. They keep their
// state; drawing belongs to the renderer, which is not here, so what the GPU would draw reads back blank.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureFormat
	{
		ARGB32 = 5,
		RGB24 = 3
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Resize(width, height);
		}

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_Pixels = new Color[width * height];
			return true;
		}

		public Color GetPixel(int x, int y) { return m_Pixels[y * width + x]; }
		public void SetPixel(int x, int y, Color color) { m_Pixels[y * width + x] = color; }

		// Copies from the active render target, which holds no drawn pixels here: the area reads back blank.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			for (int y = 0; y < (int)source.height && destY + y < height; y++)
				for (int x = 0; x < (int)source.width && destX + x < width; x++)
					SetPixel(destX + x, destY + y, Color.clear);
		}

		public void Apply(bool updateMipmaps = true) { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0) { return new RenderTexture(width, height, depthBuffer); }

		public static void ReleaseTemporary(RenderTexture temp) { }

		public void DiscardContents(bool discardColor, bool discardDepth) { }
	}

	public static class Graphics
	{
		public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
	}

	public static class GL
	{
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public class Material : Object
	{
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

		public Material() { }

		// A copy of the source with settings of its own.
		public Material(Material source)
		{
			name = source.name;
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
		}

		public void SetTextureOffset(string name, Vector2 offset) { m_Offsets[name] = offset; }

		public Vector2 GetTextureOffset(string name)
		{
			Vector2 offset;
			return m_Offsets.TryGetValue(name, out offset) ? offset : Vector2.zero;
		}
	}

	public class Renderer : Component
	{
		Material[] m_SharedMaterials = new Material[1];
		[NonSerialized] bool m_OwnMaterial;

		public Material[] sharedMaterials
		{
			get { return m_SharedMaterials; }
			set { m_SharedMaterials = value; m_OwnMaterial = false; }
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!m_OwnMaterial)
				{
					sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					m_OwnMaterial = true;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public int vertexCount { get { return vertices.Length; } }

		// Each vertex takes the normalised sum of the normals of the triangles that use it.
		public void RecalculateNormals()
		{
			Vector3[] sums = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
				Vector3 normal = Vector3.Cross(b - a, c - a);
				for (int k = 0; k < 3; k++)
					sums[triangles[i + k]] += normal;
			}
			for (int i = 0; i < sums.Length; i++)
				sums[i] = sums[i].normalized;
			normals = sums;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	// Bones are not skinned here: a baked mesh is a copy of the shared mesh.
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		public void BakeMesh(Mesh mesh)
		{
			mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
			mesh.triangles = (int[])sharedMesh.triangles.Clone();
		}
	}

	public class ParticleSystem : Component
	{
		float m_Time;

		public float time { get { return m_Time; } set { m_Time = value; } }

		// Moves the system on by t seconds, or restarts it at t; with withChildren, the systems below too.
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }

		public void Simulate(float t, bool withChildren, bool restart)
		{
			m_Time = restart ? t : m_Time + t;
			if (!withChildren)
				return;
			foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>(true))
				if (child != this)
					child.Simulate(t, false, restart);
		}
	}

	public class Collider : Component
	{
	}
}
