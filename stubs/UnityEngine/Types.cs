// Stand-in for the Unity engine: values, time, input, random numbers, prefs, GUI, sound and animation.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// A point or direction in 3D.
	/// </summary>
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 right => new Vector3(1, 0, 0);

		public float this[int axis]
		{
			get => axis == 0 ? x : axis == 1 ? y : z;
			set {
				if (axis == 0) x = value;
				else if (axis == 1) y = value;
				else z = value;
			}
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
	}

	/// <summary>
	/// A point on the screen.
	/// </summary>
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// A rotation, kept as Euler angles; nothing here turns a translation by it.
	/// </summary>
	public struct Quaternion
	{
		public Vector3 eulerAngles;
		public static Quaternion identity => new Quaternion();
	}

	/// <summary>
	/// A screen rectangle, top left 0,0.
	/// </summary>
	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Time
	{
		public static float deltaTime, time, timeScale = 1;
	}

	public static class Application
	{
		public static int targetFrameRate;
	}

	public static class Screen
	{
		public static int width = 960, height = 640;
	}

	/// <summary>
	/// Keys, tilt and touches; the host sets them before each frame.
	/// </summary>
	public static class Input
	{
		public static HashSet<string> keys = new HashSet<string>(), keysDown = new HashSet<string>();
		public static Vector3 acceleration;
		public static Touch[] touches = new Touch[0];
		public static int touchCount => touches.Length;
		public static bool GetKey(string key) => keys.Contains(key);
		public static bool GetKeyDown(string key) => keysDown.Contains(key);
	}

	public struct Touch
	{
		public TouchPhase phase;
		public Vector2 position;
	}

	public enum TouchPhase { Began }

	/// <summary>
	/// Random numbers from a fixed seed, reset when a scene is loaded.
	/// </summary>
	public static class Random
	{
		internal static System.Random generator = new System.Random(1);
		public static int Range(int min, int max) => generator.Next(min, max);
		public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
	}

	public static class Mathf
	{
		public static int Min(int a, int b) => System.Math.Min(a, b);
		public static float Abs(float f) => System.Math.Abs(f);
	}

	/// <summary>
	/// Saved integers, kept as key=value lines in PlayerPrefs.txt in the working folder.
	/// </summary>
	public static class PlayerPrefs
	{
		const string path = "PlayerPrefs.txt";
		internal static Dictionary<string, int> values;

		static Dictionary<string, int> Values => values ??= File.Exists(path)
			? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
			: new Dictionary<string, int>();

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static int GetInt(string key) => Values.GetValueOrDefault(key);
		public static void SetInt(string key, int value) => Values[key] = value;
		public static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
	}

	/// <summary>
	/// Immediate-mode GUI: records what is drawn, and a button is pressed by the host's click inside it.
	/// </summary>
	public static class GUI
	{
		public static Vector2? click;
		public static List<string> drawn = new List<string>();

		static void Draw(string kind, Rect r, string text, GUIStyle style) =>
			drawn.Add(System.FormattableString.Invariant($"{kind} {style.name} ({r.x},{r.y},{r.width},{r.height}) \"{text}\""));

		public static bool Button(Rect r, string text, GUIStyle style)
		{
			Draw("Button", r, text, style);
			bool pressed = click is Vector2 p && p.x >= r.x && p.x < r.x + r.width && p.y >= r.y && p.y < r.y + r.height;
			if (pressed)
				click = null;
			return pressed;
		}

		public static void Box(Rect r, string text, GUIStyle style) => Draw("Box", r, text, style);
		public static void Label(Rect r, string text, GUIStyle style) => Draw("Label", r, text, style);
	}

	public class GUIStyle
	{
		public string name;
		public int fontSize;
	}

	public class GUIText : Component
	{
		public string text;
		public int fontSize;
	}

	/// <summary>
	/// No sound device: a source keeps the state the scripts set.
	/// </summary>
	public class AudioSource : Component
	{
		public bool isPlaying;
		public float pitch = 1;
		public void Play() => isPlaying = true;
		public void Pause() => isPlaying = false;
		public void Stop() => isPlaying = false;
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class AudioClip : Object { }

	public static class AudioListener
	{
		public static bool pause;
	}

	/// <summary>
	/// No animator: remembers the clip last played.
	/// </summary>
	public class Animation : Component
	{
		public string clip;
		public void Play(string name) => clip = name;
		public void CrossFade(string name) => clip = name;
	}

	public class WaitForSeconds
	{
		public float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}
}

namespace UnityScript.Lang
{
	/// <summary>
	/// The scripts' untyped list.
	/// </summary>
	public class Array : System.Collections.ArrayList
	{
		public Array slice(int start) {
			Array part = new Array();
			part.AddRange(GetRange(start, Count - start));
			return part;
		}
	}
}
