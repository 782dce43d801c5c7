// Stand-in for the Unity engine (not Unity's code): vectors, colours, rectangles, the GUI calls
// that the scripts make (recorded per frame for the host to print) and the maths helpers.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public override string ToString() { return string.Format("({0:0.##}, {1:0.##})", x, y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public override string ToString() { return string.Format("({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public static Quaternion identity { get { return new Quaternion { w = 1f }; } }
		public static Quaternion Euler(float x, float y, float z)
		{
			float r = Mathf.PI / 360f;
			float cx = (float)System.Math.Cos(x * r), sx = (float)System.Math.Sin(x * r);
			float cy = (float)System.Math.Cos(y * r), sy = (float)System.Math.Sin(y * r);
			float cz = (float)System.Math.Cos(z * r), sz = (float)System.Math.Sin(z * r);
			return new Quaternion {
				w = cx * cy * cz + sx * sy * sz,
				x = sx * cy * cz - cx * sy * sz,
				y = cx * sy * cz + sx * cy * sz,
				z = cx * cy * sz - sx * sy * cz
			};
		}
	}

	/// <summary>Only the 2D scale and offset part that the GUI uses.</summary>
	public struct Matrix4x4
	{
		public float sx, sy, tx, ty;
		public static Matrix4x4 identity { get { return new Matrix4x4 { sx = 1f, sy = 1f }; } }
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			// The rotation and all z parts are dropped in this stub, unlike Unity's TRS, which
			// builds a full matrix from them.
			return new Matrix4x4 { sx = s.x, sy = s.y, tx = pos.x, ty = pos.y };
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f); } }
		public static Color red { get { return new Color(1f, 0f, 0f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92f, 0.016f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f); } }
		public override string ToString() { return string.Format("({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", r, g, b, a); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public override string ToString() { return string.Format("({0:0.#}, {1:0.#}, {2:0.#}, {3:0.#})", x, y, width, height); }
	}

	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public static float Abs(float v) { return System.Math.Abs(v); }
		public static int Abs(int v) { return System.Math.Abs(v); }
		public static float Sin(float v) { return (float)System.Math.Sin(v); }
		public static float Floor(float v) { return (float)System.Math.Floor(v); }
	}

	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight }

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public FontStyle fontStyle;
		public GUIStyleState normal = new GUIStyleState();
	}

	/// <summary>One GUI call of the frame: a texture or a label with where it went.</summary>
	public class GUIDraw
	{
		public Rect rect;
		public string texture;
		public string label;
		public Color color;
		public override string ToString()
		{
			return label != null ? string.Format("label \"{0}\" at {1}", label, rect) : string.Format("texture {0} at {1} color {2}", texture, rect, color);
		}
	}

	public static class GUI
	{
		internal static readonly List<GUIDraw> draws = new List<GUIDraw>();
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;

		public static IReadOnlyList<GUIDraw> Draws { get { return draws; } }

		public static void DrawTexture(Rect rect, Texture texture)
		{
			// The rect is recorded as given, without GUI.matrix applied, whereas Unity draws it
			// through that matrix.
			draws.Add(new GUIDraw { rect = rect, texture = texture == null ? "(none)" : texture.name, color = color });
		}

		public static void Label(Rect rect, string text, GUIStyle style)
		{
			// The colour comes from the style alone here; Unity also tints label text by
			// GUI.color.
			draws.Add(new GUIDraw { rect = rect, label = text, color = style.normal.textColor });
		}
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot)
		{
			Matrix4x4 m = GUI.matrix;
			GUI.matrix = new Matrix4x4 {
				sx = m.sx * scale.x, sy = m.sy * scale.y,
				tx = m.tx + pivot.x * (1f - scale.x) * m.sx, ty = m.ty + pivot.y * (1f - scale.y) * m.sy
			};
		}
	}
}
