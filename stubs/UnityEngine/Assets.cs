// Stand-in for the Unity engine (not Unity's code): renderers, textures, movies, text and sound.
// Nothing is drawn or played: renderers and sounds keep the state the host prints.
namespace UnityEngine
{
	public class Material
	{
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class Texture : Object
	{
		public Texture() { }
		public Texture(string name) { this.name = name; }
	}

	public enum TextureFormat { ARGB32 }

	public class Texture2D : Texture
	{
		public Color pixel = Color.white;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { name = "Texture2D"; }
		public void SetPixel(int x, int y, Color color) { pixel = color; }
		public void Apply() { }
	}

	/// <summary>Plays for its duration in seconds; a blank movie has none.</summary>
	public class MovieTexture : Texture
	{
		public float duration;
		float startTime = -1f;
		public void Play() { startTime = Time.time; }
		public bool isPlaying { get { return startTime >= 0f && Time.time - startTime < duration; } }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>A channel: the host prints each clip that starts or stops on it.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		float startTime = -1f;

		public bool isPlaying {
			get { return startTime >= 0f && clip != null && (loop || Time.time - startTime < clip.length); }
		}

		public void Play()
		{
			startTime = Time.time;
			Host.Print(string.Format("sound: play {0} on {1}{2} volume {3:0.00}", clip == null ? "(none)" : clip.name, gameObject.name, loop ? " loop" : "", volume));
		}

		public void Stop()
		{
			if (isPlaying) Host.Print(string.Format("sound: stop {0} on {1}", clip.name, gameObject.name));
			startTime = -1f;
		}
	}
}
