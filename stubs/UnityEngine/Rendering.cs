// Stand-in for the Unity engine: cameras, lights, renderers, materials, textures and drawing calls that draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
	}

	public enum RenderTextureFormat
	{
		Default = 7,
		DefaultHDR = 9,
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		/// <summary>
		/// The screen size in pixels; settable here since no screen exists.
		/// </summary>
		public int pixelWidth { get; set; } = 1280;
		public int pixelHeight { get; set; } = 720;
		public bool hdr { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }

		public float aspect { get { return (float)pixelWidth / pixelHeight; } }

		/// <summary>
		/// The first enabled camera on an active object tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject._scene)
				{
					if (g.tag == "MainCamera" && g.activeInHierarchy)
					{
						Camera camera = g.GetComponent<Camera>();
						if (camera != null && camera.enabled)
						{
							return camera;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// x and y from 0 to 1 across the view, z the distance in front of the camera (negative
		/// behind it).
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(0.5f + 0.5f * local.x / (local.z * tan * aspect), 0.5f + 0.5f * local.y / (local.z * tan), local.z);
		}

		/// <summary>
		/// The ray from the near plane through a screen point in pixels.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * tan * aspect, (position.y / pixelHeight * 2f - 1f) * tan, 1f);
			Vector3 direction = transform.rotation * local;
			return new Ray(transform.position + direction * nearClipPlane, direction);
		}
	}

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public class Renderer : Component
	{
		private Material _material;

		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }

		/// <summary>
		/// This renderer's own material: made on first use as a copy of the shared one (or a
		/// default one), so values set on it affect this renderer only.
		/// </summary>
		public Material material
		{
			get
			{
				if (_material == null)
				{
					_material = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null) { name = "Default-Material" };
					sharedMaterial = _material;
				}
				return _material;
			}
			set
			{
				_material = null;
				sharedMaterial = value;
			}
		}

		internal override Component cloneFor(GameObject target)
		{
			Renderer copy = (Renderer)base.cloneFor(target);
			copy._material = null;
			return copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		public Bounds bounds { get; set; } = new Bounds(Vector3.zero, Vector3.one);
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Shader : Object
	{
		internal Shader(string name)
		{
			this.name = name;
		}
	}

	public class Texture : Object
	{
		private readonly int _width;
		private readonly int _height;

		internal Texture(string name, int width, int height)
		{
			this.name = name;
			_width = width;
			_height = height;
		}

		public int width { get { return _width; } }
		public int height { get { return _height; } }
	}

	public class RenderTexture : Texture
	{
		private static readonly List<RenderTexture> _released = new List<RenderTexture>();
		private readonly int _depth;
		private readonly RenderTextureFormat _format;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default) : base("RenderTexture", width, height)
		{
			_depth = depth;
			_format = format;
		}

		public static RenderTexture active { get; set; }

		/// <summary>
		/// Reuses a released buffer of the same size and format, or makes a new one.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			foreach (RenderTexture t in _released)
			{
				if (t.width == width && t.height == height && t._depth == depthBuffer && t._format == format)
				{
					_released.Remove(t);
					return t;
				}
			}
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !_released.Contains(temp))
			{
				_released.Add(temp);
			}
		}
	}

	/// <summary>
	/// Keeps the values set on it; colours and vectors share one store, as in Unity.
	/// </summary>
	public class Material : Object
	{
		private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
		private readonly Dictionary<string, Matrix4x4> _matrices = new Dictionary<string, Matrix4x4>();
		private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_floats = new Dictionary<string, float>(source._floats);
			_vectors = new Dictionary<string, Vector4>(source._vectors);
			_matrices = new Dictionary<string, Matrix4x4>(source._matrices);
			_textures = new Dictionary<string, Texture>(source._textures);
		}

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetFloat(string name, float value) { _floats[name] = value; }
		public void SetVector(string name, Vector4 value) { _vectors[name] = value; }
		public void SetColor(string name, Color value) { _vectors[name] = value; }
		public void SetMatrix(string name, Matrix4x4 value) { _matrices[name] = value; }
		public void SetTexture(string name, Texture value) { _textures[name] = value; }

		public float GetFloat(string name) { return get(_floats, name); }
		public Vector4 GetVector(string name) { return get(_vectors, name); }
		public Color GetColor(string name) { return get(_vectors, name); }
		public Matrix4x4 GetMatrix(string name) { return get(_matrices, name); }
		public Texture GetTexture(string name) { return get(_textures, name); }

		/// <summary>
		/// Draws nothing; a pass is ready when the material has a shader.
		/// </summary>
		public bool SetPass(int pass)
		{
			return shader != null;
		}

		private static T get<T>(Dictionary<string, T> values, string name)
		{
			T value;
			values.TryGetValue(name, out value);
			return value;
		}
	}

	public static class Graphics
	{
		/// <summary>
		/// Draws nothing; like Unity it leaves the destination as the active target.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
			RenderTexture.active = dest;
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
		{
			RenderTexture.active = dest;
		}
	}

	/// <summary>
	/// Immediate-mode drawing calls that draw nothing.
	/// </summary>
	public static class GL
	{
		public const int QUADS = 7;

		public static void ClearWithSkybox(bool clearDepth, Camera camera) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static float fogDensity { get; set; } = 0.01f;
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
	}
}
