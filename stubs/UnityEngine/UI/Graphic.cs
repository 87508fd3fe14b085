// Stand-in for the Unity engine: UnityEngine.UI graphics (Graphic, Image, RawImage, Text); they keep state and draw nothing.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		float fill = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		// no fonts here: a character is as wide as the font size, half that for ASCII
		public virtual float preferredWidth { get { return Measure(text, fontSize); } }
		public virtual float flexibleHeight { get { return -1; } }
		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings { fontSize = fontSize, generationExtents = extents };
		}
		internal static float Measure(string s, int size)
		{
			float w = 0;
			foreach (char c in s ?? "") w += c < 0x80 ? size * 0.5f : size;
			return w;
		}
	}
}

namespace UnityEngine
{
	public struct TextGenerationSettings
	{
		public int fontSize;
		public Vector2 generationExtents;
	}

	// Lays text out in lines of the extents' width (character widths as in UI.Text.preferredWidth).
	public sealed class TextGenerator
	{
		public int characterCountVisible { get; private set; }
		public bool Populate(string str, TextGenerationSettings settings)
		{
			int size = Math.Max(1, settings.fontSize), lines = Math.Max(0, (int)(settings.generationExtents.y / size));
			float lineW = 0; int count = 0, line = lines > 0 ? 1 : 0;
			foreach (char c in str ?? "")
			{
				if (line == 0) break;
				float w = UI.Text.Measure(c.ToString(), size);
				if (c == '\n' || lineW + w > settings.generationExtents.x)
				{
					if (++line > lines) break;
					lineW = c == '\n' ? 0 : w;
				}
				else lineW += w;
				count++;
			}
			characterCountVisible = count;
			return true;
		}
	}
}
