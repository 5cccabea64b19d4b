// Part of the engine stand-in: stands in for Unity's rendering, text, camera, sound and asset types.
// Nothing is drawn or played: they hold their values so the host can print them.
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		bool own;
		public bool enabled = true;
		public Material sharedMaterial { get; set; }
		// Like Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!own) { sharedMaterial = sharedMaterial == null ? new Material() : sharedMaterial.Copy(); own = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; own = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1, 1), mainTextureOffset;
		public void SetTextureOffset(string propertyName, Vector2 offset) { if (propertyName == "_MainTex") mainTextureOffset = offset; }
		internal Material Copy() { var m = (Material)MemberwiseClone(); m.name = name + " (Instance)"; return m; }
	}

	public class Mesh : Object
	{
		Vector2[] _uv = { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = (Vector2[])value.Clone(); }
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;
		public Mesh mesh { get => _mesh ?? (_mesh = new Mesh()); set => _mesh = value; }
	}

	public class TextMesh : Component { public string text = ""; }

	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text = "";
		public Material material = new Material();
	}

	public class Camera : Behaviour
	{
		float? _aspect;
		public bool orthographic = true;
		public float orthographicSize = 5;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0);
		public float aspect { get => _aspect ?? (float)Screen.width / Screen.height; set => _aspect = value; }
		public void ResetAspect() { _aspect = null; }

		// First active, enabled camera tagged "MainCamera".
		public static Camera main => Engine.objects.Where(g => g.active && g.tag == "MainCamera")
			.Select(g => g.GetComponent(typeof(Camera)) as Camera).FirstOrDefault(c => c != null && c.enabled);
		public static Camera mainCamera => main;

		// Orthographic view along +z from the camera position; screen (0..width, 0..height) spans the view.
		public Ray ScreenPointToRay(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			var o = transform.position;
			return new Ray(new Vector3(o.x + (p.x / Screen.width * 2 - 1) * w, o.y + (p.y / Screen.height * 2 - 1) * h, o.z), new Vector3(0, 0, 1));
		}
		// The inverse: pixels from the bottom left; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * aspect;
			var o = transform.position;
			return new Vector3(((p.x - o.x) / w + 1) / 2 * Screen.width, ((p.y - o.y) / h + 1) / 2 * Screen.height, p.z - o.z);
		}
	}

	public class AudioSource : Behaviour
	{
		float end = -1;
		public AudioClip clip;
		public float volume = 1;
		public void Play() { end = Engine.realTime + (clip == null ? 0 : clip.length); }
		public void Stop() { end = -1; }
		public bool isPlaying => Engine.realTime < end;
	}

	public class AudioClip : Object { public float length = 1; }

	public class AnimationClip : Object { public float length = Engine.DefaultClipLength; internal Vector3? pose; }

	public class ParticleEmitter : Component
	{
		public bool emit;
		public Vector3 worldVelocity;
		public int emitCount;   // how often Emit() was called
		public void Emit() { emitCount++; }
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class TextAsset : Object { public string text = ""; }
	public class AssetBundle : Object { }

	// Never downloads: done at once, without a bundle.
	public class WWW
	{
		public WWW(string url) { error = "WWW not available in the engine stand-in: " + url; }
		public bool isDone => true;
		public string error { get; }
		public AssetBundle assetBundle => null;
	}

	public class AsyncOperation { public bool isDone { get; internal set; } }
	public class Coroutine { internal bool done; }
}
