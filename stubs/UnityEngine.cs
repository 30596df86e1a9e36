// Stand-in for the Unity engine, the host of these scripts, which is not rebuilt: only the part of
// its API that src/, the example and the tests call, behaving as Unity does where the scripts rely
// on it. Host, the player loop's entry (scenes, keys, frames), is the stand-in's own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Routine> routines = new List<Routine>();
		internal static bool building;
		internal static string sceneName = "", nextScene;
		internal static KeyCode pressed, down;
		internal static int frameCount;
		internal static float clock;

		// The builder makes the scene's objects, as its scene file would hold them
		public static void Register(string _name, Action _build)
		{
			scenes[_name] = _build;
		}

		// The key is down in the next frame
		public static void Press(KeyCode _key)
		{
			pressed = _key;
		}

		// One frame of 1/60 s: a pending scene load, Start, Update, then the coroutines
		public static void Frame()
		{
			if (nextScene != null)
			{
				Load();
			}
			frameCount++;
			down = pressed;
			pressed = KeyCode.None;
			Time.deltaTime = Time.timeScale / 60f;
			clock += Time.deltaTime;
			foreach (MonoBehaviour _b in Live().Where(_b => !_b.started))
			{
				_b.started = true;
				_b.Call("Start");
			}
			foreach (MonoBehaviour _b in Live())
			{
				_b.Call("Update");
			}
			foreach (Routine _r in routines.ToList())
			{
				if (routines.Contains(_r) && _r.frame < frameCount && clock >= _r.wake)
				{
					_r.Step();
				}
			}
			down = KeyCode.None;
		}

		// A fresh start of the player, as for a new process
		public static void Reset()
		{
			objects.ToList().ForEach(Object.Destroy);
			routines.Clear();
			nextScene = null;
			SceneManager.sceneLoaded = null;
			PlayerPrefs.DeleteAll();
			Time.timeScale = 1;
			AudioListener.volume = 1;
			QualitySettings.SetQualityLevel(0);
		}

		static List<MonoBehaviour> Live()
		{
			return objects.Where(_go => _go.activeInHierarchy).SelectMany(_go => _go.components).OfType<MonoBehaviour>().Where(_b => _b.enabled).ToList();
		}

		static void Load()
		{
			objects.Where(_go => !_go.kept).ToList().ForEach(Object.Destroy);
			sceneName = nextScene;
			nextScene = null;
			int _first = objects.Count;
			building = true;
			if (scenes.ContainsKey(sceneName))
			{
				scenes[sceneName]();
			}
			building = false;
			objects.Skip(_first).ToList().ForEach(_go => _go.Awaken());
			SceneManager.sceneLoaded?.Invoke(SceneManager.GetActiveScene(), LoadSceneMode.Single);
		}
	}

	internal class Routine
	{
		internal MonoBehaviour owner;
		internal IEnumerator body;
		internal int frame;
		internal float wake;

		internal void Step()
		{
			if (owner.destroyed || !body.MoveNext())
			{
				Host.routines.Remove(this);
				return;
			}
			WaitForSeconds _wait = body.Current as WaitForSeconds;
			frame = Host.frameCount;
			wake = Host.clock + (_wait == null ? 0 : _wait.seconds);
		}
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		// A destroyed object equals null, as in Unity
		public static bool operator ==(Object _a, Object _b)
		{
			return (object)_a == _b || Dead(_a) && Dead(_b);
		}

		public static bool operator !=(Object _a, Object _b)
		{
			return !(_a == _b);
		}

		static bool Dead(Object _o)
		{
			return (object)_o == null || _o.destroyed;
		}

		public override bool Equals(object _o)
		{
			return base.Equals(_o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		// A copy of the prefab and its components enters the scene and is awakened at once
		public static GameObject Instantiate(GameObject _original)
		{
			GameObject _copy = new GameObject(_original.name + "(Clone)");
			_copy.SetActive(_original.activeSelf);
			// Only the root's components are copied and child objects are left behind, unlike
			// Unity, which clones the whole hierarchy.
			foreach (Component _c in _original.components.Skip(1))
			{
				Component _clone = (Component)_c.MemberwiseClone();
				_clone.gameObject = _copy;
				_copy.components.Add(_clone);
			}
			Host.objects.Add(_copy);
			_copy.Awaken();
			return _copy;
		}

		public static void Destroy(GameObject _go)
		{
			// Destruction takes effect at once here, unlike Unity, which completes it after the
			// current frame's updates.
			_go.destroyed = true;
			_go.components.ForEach(_c => _c.destroyed = true);
			Host.objects.Remove(_go);
			_go.transform.children.ForEach(_c => Destroy(_c.gameObject));
		}

		public static void DontDestroyOnLoad(Object _o)
		{
			((_o as Component)?.gameObject ?? (GameObject)_o).kept = true;
		}

		// Active objects of the scene, and the components on them, of that type
		public static Object[] FindObjectsOfType(Type _type)
		{
			return Host.objects.Where(_go => _go.activeInHierarchy).SelectMany(_go => _go.components.Prepend<Object>(_go)).Where(_type.IsInstanceOfType).ToArray();
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool kept;

		public GameObject(string _name)
		{
			name = _name;
			AddComponent<Transform>();
			// Objects made while no scene is being built stay out of the scene, unlike Unity,
			// where a new GameObject joins the active scene.
			if (Host.building)
			{
				Host.objects.Add(this);
			}
		}

		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
		}

		public void SetActive(bool _value)
		{
			// Only the flag changes, so an object that was inactive at load never gets Awake.
			// Unity calls Awake on first activation.
			activeSelf = _value;
		}

		public T AddComponent<T>() where T : Component, new()
		{
			// Awake does not run here, unlike Unity, which calls it during AddComponent on an
			// active object.
			T _c = new T();
			_c.gameObject = this;
			components.Add(_c);
			return _c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		internal void Awaken()
		{
			foreach (MonoBehaviour _b in components.OfType<MonoBehaviour>().ToList())
			{
				if (activeInHierarchy && !_b.awakened)
				{
					_b.awakened = true;
					_b.Call("Awake");
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		public Vector3 position;
		public Vector3 localPosition;

		public Transform parent { get; private set; }

		public void SetParent(Transform _parent)
		{
			// The old parent keeps this child in its list, unlike Unity, which moves the child.
			parent = _parent;
			_parent.children.Add(this);
		}

		public Transform Find(string _name)
		{
			// Only direct children match here, while Unity's Find also accepts a path.
			return children.FirstOrDefault(_c => _c.gameObject.name == _name);
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int _index)
		{
			return children[_index];
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awakened, started;

		internal void Call(string _method)
		{
			GetType().GetMethod(_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		// Runs to the first yield at once
		public void StartCoroutine(IEnumerator _routine)
		{
			Routine _r = new Routine { owner = this, body = _routine };
			Host.routines.Add(_r);
			_r.Step();
		}

		public void StopCoroutine(IEnumerator _routine)
		{
			Host.routines.RemoveAll(_r => _r.body == _routine);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float _seconds)
		{
			seconds = _seconds;
		}
	}

	// A real HTTP GET; error holds why it failed and is empty on success
	public class WWW : IDisposable
	{
		public string error = "";
		HttpResponseMessage response;

		public WWW(string _url)
		{
			try
			{
				// The request completes inside the constructor, unlike Unity's WWW, which
				// downloads in the background.
				response = new HttpClient().Send(new HttpRequestMessage(HttpMethod.Get, _url));
				if (!response.IsSuccessStatusCode)
				{
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception _e)
			{
				error = _e.Message;
			}
		}

		public void Dispose()
		{
			response?.Dispose();
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public static Vector3 zero = new Vector3();

		public Vector3(float _x, float _y, float _z = 0)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t)
		{
			_t = Math.Clamp(_t, 0, 1);
			return new Vector3(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float _r, float _g, float _b, float _a = 1)
		{
			r = _r;
			g = _g;
			b = _b;
			a = _a;
		}

		public static Color red
		{
			get { return new Color(1, 0, 0); }
		}

		public static Color white
		{
			get { return new Color(1, 1, 1); }
		}

		public static implicit operator Color(Color32 _c)
		{
			return new Color(_c.r / 255f, _c.g / 255f, _c.b / 255f, _c.a / 255f);
		}

		public static implicit operator Color32(Color _c)
		{
			return new Color32((byte)Math.Round(_c.r * 255), (byte)Math.Round(_c.g * 255), (byte)Math.Round(_c.b * 255), (byte)Math.Round(_c.a * 255));
		}

		public override string ToString()
		{
			// Channels print as bytes from 0 to 255, unlike Unity's Color, which prints floats.
			return ((Color32)this).ToString();
		}
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32(byte _r, byte _g, byte _b, byte _a)
		{
			r = _r;
			g = _g;
			b = _b;
			a = _a;
		}

		public override string ToString()
		{
			return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
		}
	}

	public class Material : Object
	{
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetColor(string _property, Color _color)
		{
			colors[_property] = _color;
		}

		public Color GetColor(string _property)
		{
			return colors.GetValueOrDefault(_property);
		}
	}

	public class MeshRenderer : Component
	{
		public Material material = new Material();
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Sprite : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
		}
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public static class QualitySettings
	{
		static int level;

		public static int GetQualityLevel()
		{
			return level;
		}

		public static void SetQualityLevel(int _index)
		{
			level = _index;
		}
	}

	public static class Time
	{
		public static float timeScale = 1;

		// The frame's time, scaled
		public static float deltaTime { get; internal set; }
	}

	public enum KeyCode { None, Escape = 27 }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode _key)
		{
			return Host.down == _key;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();

		static T Get<T>(string _key, T _default)
		{
			return values.TryGetValue(_key, out object _value) && _value is T _t ? _t : _default;
		}

		public static int GetInt(string _key, int _default = 0)
		{
			return Get(_key, _default);
		}

		public static float GetFloat(string _key, float _default = 0)
		{
			return Get(_key, _default);
		}

		public static string GetString(string _key, string _default = "")
		{
			return Get(_key, _default);
		}

		public static void SetInt(string _key, int _value)
		{
			values[_key] = _value;
		}

		public static void SetFloat(string _key, float _value)
		{
			values[_key] = _value;
		}

		public static void SetString(string _key, string _value)
		{
			values[_key] = _value;
		}

		/// <summary>
		/// Values stay in memory and nothing is written, unlike Unity, which stores them on disk.
		/// </summary>
		public static void Save()
		{
		}

		public static void DeleteAll()
		{
			values.Clear();
		}
	}

	public static class Mathf
	{
		public static int Abs(int _value)
		{
			return Math.Abs(_value);
		}
	}

	public static class Random
	{
		static System.Random generator = new System.Random();

		// The maximum is excluded
		public static int Range(int _min, int _max)
		{
			return generator.Next(_min, _max);
		}
	}

	public static class Debug
	{
		public static void Log(object _message)
		{
			Console.WriteLine(_message);
		}
	}

	public class HideInInspector : Attribute
	{
	}

	public class SpaceAttribute : Attribute
	{
	}

	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string _header)
		{
		}
	}

	public class RangeAttribute : Attribute
	{
		public RangeAttribute(float _min, float _max)
		{
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		public static Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return new Scene { name = Host.sceneName };
		}

		// Completes at the next frame
		public static void LoadScene(string _name)
		{
			// An unregistered name still clears the scene and becomes active, unlike Unity, which
			// refuses a scene not in the build.
			Host.nextScene = _name;
		}
	}
}

// Only imported by the scripts
namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
	}
}
