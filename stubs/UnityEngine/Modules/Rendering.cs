// Stand-in for Unity's rendering types: cameras, renderers, materials, meshes and lights hold what the game sets; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public bool orthographic;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		// Normalized viewport rectangle, as Unity's Camera.rect.
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (c.enabled && c.gameObject.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return null;
			}
		}

		public int pixelWidth { get { return (int)PixelRect().width; } }
		public int pixelHeight { get { return (int)PixelRect().height; } }

		Rect PixelRect()
		{
			return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		}

		// Half extents of the view at distance z from the camera.
		void HalfExtents(float z, out float halfW, out float halfH)
		{
			Rect pr = PixelRect();
			float aspect = pr.height > 0f ? pr.width / pr.height : 1f;
			halfH = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfW = halfH * aspect;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfW, halfH;
			HalfExtents(local.z, out halfW, out halfH);
			Rect pr = PixelRect();
			float vx = halfW != 0f ? local.x / halfW : 0f;
			float vy = halfH != 0f ? local.y / halfH : 0f;
			return new Vector3(pr.x + (vx * 0.5f + 0.5f) * pr.width, pr.y + (vy * 0.5f + 0.5f) * pr.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect pr = PixelRect();
			float vx = pr.width > 0f ? ((position.x - pr.x) / pr.width - 0.5f) * 2f : 0f;
			float vy = pr.height > 0f ? ((position.y - pr.y) / pr.height - 0.5f) * 2f : 0f;
			float halfW, halfH;
			HalfExtents(position.z, out halfW, out halfH);
			Vector3 local = new Vector3(vx * halfW, vy * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Rect pr = PixelRect();
			return ScreenToWorldPoint(new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic)
			{
				return new Ray(near, transform.rotation * new Vector3(0f, 0f, 1f));
			}
			return new Ray(transform.position, near - transform.position);
		}
	}

	public class Shader : Object
	{
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
	}

	// Holds the colours, numbers and textures the game sets by property name.
	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public int renderQueue = 2000;

		/// <summary>
		/// The shader is ignored, whereas a Unity material draws with the shader it was made from.
		/// </summary>
		public Material(Shader shader)
		{
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { object v; return m_props.TryGetValue("_MainTex", out v) ? v as Texture : null; }
			set { m_props["_MainTex"] = value; }
		}

		public Vector2 mainTextureOffset
		{
			get { object v; return m_props.TryGetValue("_MainTex_ST", out v) ? (Vector2)v : new Vector2(0f, 0f); }
			set { m_props["_MainTex_ST"] = value; }
		}

		public void SetColor(string name, Color value)
		{
			m_props[name] = value;
		}

		public Color GetColor(string name)
		{
			object v;
			return m_props.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white;
		}

		public void SetFloat(string name, float value)
		{
			m_props[name] = value;
		}

		public float GetFloat(string name)
		{
			object v;
			return m_props.TryGetValue(name, out v) && v is float ? (float)v : 0f;
		}

		public void SetTexture(string name, Texture value)
		{
			m_props[name] = value;
		}
	}

	// A renderer holds its materials; `material` hands out the first one, making a blank one when there is none.
	// A renderer of a placeholder prefab stands for one whose art material is not here: it holds a blank one.
	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		public bool enabled = true;
		public int sortingOrder;
		public int sortingLayerID;

		public Material[] sharedMaterials
		{
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		public Material[] materials
		{
			// The same material objects as sharedMaterials are handed back in a new array. Unity
			// instead gives this renderer its own copies of the materials on first access.
			get { return sharedMaterials; }
			set { sharedMaterials = value; }
		}

		public Material sharedMaterial
		{
			get
			{
				if (m_materials.Length == 0 && gameObject != null && gameObject.IsPlaceholder)
				{
					m_materials = new Material[] { new Material((Shader)null) };
				}
				return m_materials.Length > 0 ? m_materials[0] : null;
			}
			set
			{
				if (m_materials.Length == 0)
				{
					m_materials = new Material[1];
				}
				m_materials[0] = value;
			}
		}

		public Material material
		{
			get
			{
				// The shared material itself is returned, so changes made through it reach every
				// renderer holding it. Unity copies the shared material for this renderer on first
				// access.
				if (sharedMaterial == null)
				{
					sharedMaterial = new Material((Shader)null);
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	// Holds the geometry the game builds; nothing is uploaded.
	public class Mesh : Object
	{
		int[][] m_triangles = { new int[0] };
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];

		public int subMeshCount
		{
			get { return m_triangles.Length; }
			set
			{
				int[][] t = new int[Math.Max(1, value)][];
				for (int i = 0; i < t.Length; i++)
				{
					t[i] = i < m_triangles.Length ? m_triangles[i] : new int[0];
				}
				m_triangles = t;
			}
		}

		public int[] triangles
		{
			get
			{
				var all = new List<int>();
				foreach (int[] t in m_triangles)
				{
					all.AddRange(t);
				}
				return all.ToArray();
			}
			set
			{
				m_triangles = new int[][] { value ?? new int[0] };
			}
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			m_triangles[submesh] = triangles ?? new int[0];
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			m_triangles = new int[][] { new int[0] };
		}

		/// <summary>
		/// Empty here: Unity computes normals from the vertices and triangles.
		/// </summary>
		public void RecalculateNormals()
		{
		}

		/// <summary>
		/// Empty here: Unity computes the bounds from the vertices.
		/// </summary>
		public void RecalculateBounds()
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
				{
					sharedMesh = new Mesh();
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}
}
