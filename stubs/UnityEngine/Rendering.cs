// Stand-in for the Unity engine: renderers, materials, shaders, textures, sprites, meshes, cameras and canvases (they keep their properties and draw nothing).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader in this stub, so no lookup can fail, while Unity returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { name = shader != null ? shader.name : ""; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return props.TryGetValue("_MainTex", out var t) ? (Texture)t : null; } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get; set; }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { return props.TryGetValue(name, out var c) ? (Color)c : name == "_Color" ? Color.white : Color.clear; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public void SetFloat(string name, float value) { props[name] = value; }
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public sealed class Texture2D : Texture { }

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }           // in pixels, from the rect's bottom left
		public float pixelsPerUnit { get; private set; } = 100f;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// The texture argument is ignored and the sprite keeps no texture in this stub, unlike
			// Unity, whose sprite refers to the texture it was made from.
			return new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
	}

	public sealed class MeshFilter : Component
	{
		Mesh m;
		public Mesh mesh { get { return m ?? (m = new Mesh()); } set { m = value; } }
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		// no per-renderer copies: material and sharedMaterial are the same object
		public Material material { get { return mat ?? (mat = new Material(Shader.Find("Standard"))); } set { mat = value; } }
		public Material sharedMaterial { get { return material; } set { mat = value; } }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Length) Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
	}

	public sealed class Light : Behaviour { }

	public sealed class Camera : Behaviour
	{
		static IEnumerable<Camera> Live()
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Camera>().Where(c => c.enabled);
		}
		public static Camera main { get { return Live().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); } }
		public static Camera[] allCameras { get { return Live().ToArray(); } }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		// an orthographic camera of Unity's default size 5 looking along +z
		const float Size = 5f;
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
			return new Vector3((p.x - c.x) / (2 * Size * aspect) + 0.5f, (p.y - c.y) / (2 * Size) + 0.5f, p.z - c.z);
		}
		public Ray ScreenPointToRay(Vector3 pos)
		{
			Vector3 c = transform.position;
			float w = Math.Max(1, Screen.width), h = Math.Max(1, Screen.height);
			return new Ray(new Vector3(c.x + (pos.x / w - 0.5f) * 2 * Size * w / h, c.y + (pos.y / h - 0.5f) * 2 * Size, c.z), new Vector3(0, 0, 1));
		}
	}

	public sealed class Canvas : Behaviour
	{
		public float scaleFactor { get; set; } = 1f;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool blocksRaycasts { get; set; } = true;
		public bool interactable { get; set; } = true;
	}

	// Screen space overlay: a screen point is a world point on the canvas plane.
	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 p = rect.position;
			localPoint = new Vector2(screenPoint.x - p.x, screenPoint.y - p.y);
			return true;
		}
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			return true;
		}
	}
}
