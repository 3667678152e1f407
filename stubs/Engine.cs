// Stand-in for the rest of UnityEngine the game calls: Time, Input, Screen, Application, Debug,
// PlayerPrefs, JsonUtility, Camera, Animator, audio, particles, physics, renderers, Gizmos,
// the Android JNI classes (no Android here: they throw) and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		internal static void Advance(float dt) { deltaTime = dt; time += dt; frameCount++; }
		internal static void Reset() { time = deltaTime = 0f; frameCount = 0; }
	}

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	/// <summary>Input for the next frame is set by the host; Down/Up are worked out from the last frame.</summary>
	public static class Input
	{
		static bool held, wasHeld, heldNext;
		static Vector3 nextPosition;
		static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
		static Touch[] touchesNext = new Touch[0], touches = new Touch[0];

		public static Vector3 mousePosition { get; private set; }
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && !held && wasHeld;
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

		public static void SetMouse(Vector3 position, bool pressed) { nextPosition = position; heldNext = pressed; }
		public static void PressKey(KeyCode key) => keysNext.Add(key);
		public static void SetTouches(params Touch[] t) => touchesNext = t;

		internal static void BeginFrame()
		{
			mousePosition = nextPosition;
			held = heldNext;
			keys.UnionWith(keysNext);
			keysNext.Clear();
			touches = touchesNext;
		}

		internal static void EndFrame() { wasHeld = held; keys.Clear(); }

		internal static void Reset()
		{
			held = wasHeld = heldNext = false;
			nextPosition = mousePosition = Vector3.zero;
			keys.Clear(); keysNext.Clear();
			touches = touchesNext = new Touch[0];
		}
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	/// <summary>
	/// A 1920x1080 device held in landscape. A fixed orientation turns the screen; AutoRotation lets it
	/// follow the device (set by the host) where the autorotateTo flags allow.
	/// </summary>
	public static class Screen
	{
		static ScreenOrientation current, requested, device;
		public static bool fullScreen;
		public static bool autorotateToPortrait, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;

		public static int width => Portrait ? 1080 : 1920;
		public static int height => Portrait ? 1920 : 1080;
		static bool Portrait => current == ScreenOrientation.Portrait || current == ScreenOrientation.PortraitUpsideDown;

		public static ScreenOrientation orientation
		{
			get => current;
			set { requested = value; Follow(); }
		}

		public static ScreenOrientation deviceOrientation
		{
			get => device;
			set { device = value; Follow(); }
		}

		static void Follow()
		{
			if (requested != ScreenOrientation.AutoRotation) current = requested;
			else if (Allowed(device)) current = device;
		}

		static bool Allowed(ScreenOrientation o) =>
			o == ScreenOrientation.Portrait ? autorotateToPortrait :
			o == ScreenOrientation.PortraitUpsideDown ? autorotateToPortraitUpsideDown :
			o == ScreenOrientation.LandscapeLeft ? autorotateToLandscapeLeft :
			o == ScreenOrientation.LandscapeRight && autorotateToLandscapeRight;

		internal static void Reset()
		{
			current = requested = device = ScreenOrientation.LandscapeLeft;
			autorotateToPortrait = autorotateToPortraitUpsideDown = autorotateToLandscapeLeft = autorotateToLandscapeRight = true;
		}

		static Screen() => Reset();
	}

	public static class Application
	{
		static string dataPath;
		public static bool isPlaying => true;
		public static int targetFrameRate;

		/// <summary>The GAME_DATA_PATH setting, else ./gamedata; a host or test may point it elsewhere.</summary>
		public static string persistentDataPath
		{
			get => dataPath ?? (dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "gamedata"));
			set { Directory.CreateDirectory(value); dataPath = Path.GetFullPath(value); }
		}

		public static void Quit() { Host.QuitRequested = true; Debug.Log("Application.Quit"); }
	}

	public static class Debug
	{
		public static void Log(object message) => Host.Log.Add(message?.ToString());
		public static void LogWarning(object message) => Host.Log.Add("Warning: " + message);
		public static void LogError(object message) => Host.Log.Add("Error: " + message);
	}

	/// <summary>Preferences kept in memory and written to PlayerPrefs.json under persistentDataPath on Save.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
		public static void SetInt(string key, int value) => Values[key] = value.ToString();
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetString(string key, string value) => Values[key] = value;
		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	/// <summary>JSON of the public and [SerializeField] fields, arrays as JSON arrays.</summary>
	public static class JsonUtility
	{
		static IEnumerable<FieldInfo> Fields(Type t) =>
			t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized);

		public static string ToJson(object obj) => ToNode(obj, obj.GetType()).ToJsonString();

		public static T FromJson<T>(string json) => (T)FromNode(JsonNode.Parse(json), typeof(T));

		static JsonNode ToNode(object value, Type type)
		{
			if (value == null) return type == typeof(string) ? JsonValue.Create("") : null;
			if (type.IsArray)
				return new JsonArray(((Array)value).Cast<object>().Select(v => ToNode(v, type.GetElementType())).ToArray());
			if (type.IsPrimitive || type == typeof(string)) return JsonValue.Create(value);
			var o = new JsonObject();
			foreach (FieldInfo f in Fields(type)) o[f.Name] = ToNode(f.GetValue(value), f.FieldType);
			return o;
		}

		static object FromNode(JsonNode node, Type type)
		{
			if (node == null) return null;
			if (type.IsArray)
			{
				var items = node.AsArray();
				Array array = Array.CreateInstance(type.GetElementType(), items.Count);
				for (int i = 0; i < items.Count; i++) array.SetValue(FromNode(items[i], type.GetElementType()), i);
				return array;
			}
			if (type.IsPrimitive || type == typeof(string)) return node.Deserialize(type);
			object obj = Activator.CreateInstance(type, true);
			foreach (FieldInfo f in Fields(type))
				if (node[f.Name] != null) f.SetValue(obj, FromNode(node[f.Name], f.FieldType));
			return obj;
		}
	}

	/// <summary>Perspective camera with a vertical fieldOfView and the Screen's aspect.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		public static Camera main => Host.FindAll<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");

		float TanHalf => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
		float Aspect => (float)Screen.width / Screen.height;

		public Ray ScreenPointToRay(Vector3 screen)
		{
			float nx = 2f * screen.x / Screen.width - 1f, ny = 2f * screen.y / Screen.height - 1f;
			Vector3 local = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}

		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			return new Vector3((local.x / (local.z * TanHalf * Aspect) + 1f) / 2f, (local.y / (local.z * TanHalf) + 1f) / 2f, local.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 viewport) => new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
		public Vector3 WorldToScreenPoint(Vector3 world) => ViewportToScreenPoint(WorldToViewportPoint(world));
	}

	/// <summary>
	/// Keeps bools, triggers, the current state and speed. Clips are missing art: the host attaches to
	/// a name what its clip does (run after the clip's length), and an entry state played on activation.
	/// </summary>
	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> names = new Dictionary<int, string>();
		[NonSerialized] readonly Dictionary<string, (float length, Action<bool> effect)> clips = new Dictionary<string, (float, Action<bool>)>();
		[NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
		public float speed = 1f;
		public string entryState;
		public string state;

		public static int StringToHash(string name)
		{
			int hash = name.Aggregate(17, (h, ch) => h * 31 + ch);
			names[hash] = name;
			return hash;
		}

		public void Attach(string name, Action<bool> effect, float length = 0.25f) => clips[name] = (length, effect);

		public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
		public void SetBool(string name, bool value) { bools[name] = value; Run(name, value); }
		public void SetTrigger(string name) { triggers.Add(name); state = name; Run(name, true); }
		public void SetTrigger(int hash) => SetTrigger(names[hash]);
		public void ResetTrigger(string name) => triggers.Remove(name);
		public void ResetTrigger(int hash) => ResetTrigger(names[hash]);
		public void Play(string stateName) { state = stateName; Run(stateName, true); }

		internal override void Enabled()
		{
			if (entryState != null) Play(entryState);
		}

		void Run(string name, bool value)
		{
			if (clips.TryGetValue(name, out var clip))
				Host.Schedule(this, speed > 0f ? clip.length / speed : clip.length, () => { if (gameObject.activeInHierarchy) clip.effect(value); });
		}
	}

	/// <summary>A blank clip with a name and a length.</summary>
	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	/// <summary>Plays nothing; remembers and logs what it was asked to play.</summary>
	public class AudioSource : Behaviour
	{
		public float volume = 1f, pitch = 1f, spatialBlend;
		public bool loop;
		public AudioClip lastPlayed;

		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
		{
			lastPlayed = oneShot;
			Debug.Log("sound: " + oneShot?.name);
		}
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;
		public void Play() => isPlaying = true;
		public ShapeModule shape => new ShapeModule();
		public EmissionModule emission => new EmissionModule();

		public struct ShapeModule { public Vector3 scale { get; set; } }
		public struct EmissionModule { public MinMaxCurve rateOverTime { get; set; } }
		public struct MinMaxCurve
		{
			public float constant;
			public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
		}
	}

	public class Rigidbody : Component
	{
		public float drag;
	}

	public class Renderer : Component { }

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
		public Sprite sprite;
	}

	/// <summary>Draws nothing.</summary>
	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public struct jvalue { }

	/// <summary>No Android here: every call throws.</summary>
	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) => throw new PlatformNotSupportedException("AndroidJNI: no Android");
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => throw new PlatformNotSupportedException("AndroidJNI: no Android");
		public static string CallStringMethod(IntPtr obj, IntPtr methodID, jvalue[] args) => throw new PlatformNotSupportedException("AndroidJNI: no Android");
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature) => throw new PlatformNotSupportedException("AndroidJNI: no Android");
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) => throw new PlatformNotSupportedException("AndroidJavaObject: no Android");
		public T GetStatic<T>(string fieldName) => throw new PlatformNotSupportedException();
		public T Call<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException();
		public T CallStatic<T>(string methodName, params object[] args) => throw new PlatformNotSupportedException();
		public IntPtr GetRawObject() => throw new PlatformNotSupportedException();
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings => Host.SceneCount;
		public static Scene GetActiveScene() => new Scene { buildIndex = Host.activeScene };
		/// <summary>Loads at the end of the frame; objects marked DontDestroyOnLoad stay.</summary>
		public static void LoadScene(int sceneBuildIndex) => Host.RequestScene(sceneBuildIndex);
	}
}
