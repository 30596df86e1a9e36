// The start: a short example that does the Unity editor's part and no more. It builds the Play
// scene in code, with the objects, references and inspector values that its scene file would hold,
// loads it and runs frames of 1/60 s. Then it reads one command a line and passes it on as a key,
// a click or another script would, and prints the screen after each:
//   key Escape | wait SECONDS | load SCENE | Type.Member [args…]
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Open and Wait are public so that the tests can build the scene and pass time the same way Main
/// does.
/// </summary>
public static class Program
{
	/// <summary>
	/// This object is made outside scene building, so it never joins the scene's object list. It is
	/// not found, printed, awakened or updated, and GameManager receives it as
	/// Test_GameSettingsInstancePrefab.
	/// </summary>
	static GameObject settingsPrefab;

	static void Main()
	{
		Open();
		Print();
		string _line;
		// The loop runs until standard input ends and ReadLine gives null. The screen is printed
		// once at start and again after every line, even an empty or failing one.
		while ((_line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + _line);
			try
			{
				Command(_line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception _e)
			{
				// A failing command, such as one missing an argument or holding an unparsable
				// number, is reported by exception type and message, and the loop goes on.
				Console.WriteLine(_e.GetType().Name + ": " + _e.Message);
			}
			Print();
		}
	}

	// Registers the Play scene, loads it and runs its first frame, as pressing Play does
	public static void Open()
	{
		// The prefab must exist before the scene is built, because BuildPlay hands it to
		// GameManager.
		settingsPrefab = new GameObject("GameSettingsInstance");
		settingsPrefab.AddComponent<AudioSource>();
		settingsPrefab.AddComponent<GameSettingsInstanceOrg>();
		Host.Register("Play", BuildPlay);
		// LoadScene only records the pending name. The Frame call then builds the scene, awakens
		// its objects in creation order and runs Start and the first Update.
		SceneManager.LoadScene("Play");
		Host.Frame();
	}

	public static void Wait(float _seconds)
	{
		// One frame runs per 1/60 s, rounded: 1.5 s gives 90 frames and 0.6 s gives 36. At
		// timeScale 0 the frames still run, but the scaled clock stands still, so coroutine waits
		// do not advance.
		for (int i = 0; i < Math.Round(_seconds * 60); i++)
		{
			Host.Frame();
		}
	}

	/// <summary>
	/// Host calls this during the load, so every object made here joins the scene. No Awake runs
	/// until the builder returns.
	/// </summary>
	static void BuildPlay()
	{
		Make("Main Camera").AddComponent<CarCamera>();
		GameObject _canvas = Make("Canvas");
		MobileButtons _buttons = Make("MobileButtons", _canvas).AddComponent<MobileButtons>();
		_buttons.AddXPText = Make("AddXPText", _buttons.gameObject);
		// The popup is hidden at load, and its Text child stays reachable through GetChild(0).
		_buttons.AddXPText.SetActive(false);
		Make("Text", _buttons.AddXPText).AddComponent<Text>();
		Make("NewFeatures").AddComponent<NewFeatures>();
		PedestrianSystem _pedestrians = Make("PedestrianSystem").AddComponent<PedestrianSystem>();
		LanguageManager _language = Make("LanguageManager").AddComponent<LanguageManager>();
		Make("AdsCheck").AddComponent<AdsCheck>();

		// Both taxis get the same parts. Which taxi stays active is left to GameManager, as the
		// tests show with SelectedCar.
		GameObject[] _cars = new GameObject[2];
		for (int i = 0; i < _cars.Length; i++)
		{
			_cars[i] = Make("Taxi" + i);
			_cars[i].AddComponent<NewFeatures_Car>();
			_cars[i].AddComponent<Drivetrain>();
			_cars[i].AddComponent<AerodynamicResistance>();
			_cars[i].AddComponent<SoundController>();
			_cars[i].AddComponent<Axles>();
			_cars[i].AddComponent<AxisCarController>();
			_cars[i].AddComponent<BrakeLights>();
			// CarPlate.SetPlateText writes the plate into this child TextMesh.
			_cars[i].AddComponent<CarPlate>().PlateText = Make("Plate", _cars[i]).AddComponent<TextMesh>();
			Make("Body", _cars[i]).AddComponent<MeshRenderer>();
			// The tests find Body and Taxi_Logo by name to read the colour on their materials.
			Make("Taxi_Logo", _cars[i]).AddComponent<MeshRenderer>();
		}

		// Created last, so the classes it reaches through instance are awake before it
		GameManager _gm = Make("GameManager").AddComponent<GameManager>();
		_gm.Vehicles = _cars;
		_gm.PS = _pedestrians;
		_gm.MB = _buttons;
		_gm.Test_GameSettingsInstancePrefab = settingsPrefab;
		_gm.TrafficSystemJalteNia = Make("TrafficSystemJalteNia");
		_gm.TrafficSystemReady = Make("TrafficSystemReady");
		_gm.XPText = Make("XPText", _canvas).AddComponent<Text>();

		_gm.Controls = Make("Controls", _canvas);
		_gm.Control_Right = Make("Control_Right", _gm.Controls);
		_gm.Control_Left = Make("Control_Left", _gm.Controls);
		_gm.Control_Handbrake = Make("Control_Handbrake", _gm.Controls);
		_gm.Control_HandbrakeLeft = Make("Control_HandbrakeLeft", _gm.Controls);
		_gm.Control_SteeringWheel = Make("Control_SteeringWheel", _gm.Controls);

		_gm.FirstSelectSteerPanel = Make("FirstSelectSteerPanel", _canvas);
		_gm.FirstDiaglog = Make("FirstDiaglog", _canvas);
		// This is the only translated text. Its words are indexed by CurLanguage, so the four
		// entries follow that 0 to 3 order.
		LanguageManager.TranslatedText _welcome = new LanguageManager.TranslatedText();
		_welcome.text = Make("Text", _gm.FirstDiaglog).AddComponent<Text>();
		_welcome.words = new string[] { "Drive safely!", "Dikkatli sür!", "Езжай осторожно!", "Fahr vorsichtig!" };
		_language.Texts.Add(_welcome);

		_gm.PausePanel = Make("PausePanel", _canvas);
		_gm.Pause_Control1 = Make("Pause_Control1", _gm.PausePanel).AddComponent<Image>();
		_gm.Pause_Control2 = Make("Pause_Control2", _gm.PausePanel).AddComponent<Image>();
		_gm.Pause_Control3 = Make("Pause_Control3", _gm.PausePanel).AddComponent<Image>();
		_gm.Pause_Sound = Make("Pause_Sound", _gm.PausePanel).AddComponent<Image>();
		_gm.Pause_SoundText = Make("Pause_SoundText", _gm.PausePanel).AddComponent<Text>();

		_gm.LoadingMenu = Make("LoadingMenu", _canvas);
		_gm.LoadingMenu.SetActive(false);

		// Placeholder chat lines and blank avatars
		_gm.PedestrianDialog = Make("PedestrianDialog", _canvas).transform;
		_gm.PedestrianImage = Make("Avatar", _gm.PedestrianDialog.gameObject).AddComponent<Image>();
		_gm.PedestrianText = Make("Text", _gm.PedestrianDialog.gameObject).AddComponent<Text>();
		// The fields Question1 to Question15 and Answer1 to Answer15 are filled by name, and a
		// missing field makes GetField give null so the build throws. For example, i = 4 gives
		// "Question 4, *?" and i = 3 gives "Question 3?".
		for (int i = 1; i <= 15; i++)
		{
			typeof(GameManager).GetField("Question" + i).SetValue(_gm, "Question " + i + (i % 2 == 0 ? ", *?" : "?"));
			typeof(GameManager).GetField("Answer" + i).SetValue(_gm, "Answer " + i);
		}
		_gm.PedestrianAvatarSprite1 = new Sprite { name = "Pedestrian1" };
		_gm.PedestrianAvatarSprite2 = new Sprite { name = "Pedestrian2" };
		_gm.PedestrianAvatarSprite3 = new Sprite { name = "Pedestrian3" };
		_gm.PedestrianAvatarSprite4 = new Sprite { name = "Pedestrian4" };
		_gm.PedestrianAvatarSpritePlayer = new Sprite { name = "Player" };
	}

	/// <summary>
	/// SetParent also lists the child on its parent, and both Print and Transform.Find walk that
	/// list.
	/// </summary>
	static GameObject Make(string _name, GameObject _parent = null)
	{
		GameObject _go = new GameObject(_name);
		if (_parent != null)
		{
			_go.transform.SetParent(_parent.transform);
		}
		return _go;
	}

	static void Command(string[] _words)
	{
		// An empty line does nothing, though Main still prints the screen.
		if (_words.Length == 0)
		{
		}
		else if (_words[0] == "key")
		{
			// Enum.Parse takes the name as written or its number.
			Host.Press(Enum.Parse<KeyCode>(_words[1]));
			Host.Frame();
		}
		else if (_words[0] == "wait")
		{
			// The invariant culture makes "0.5" parse the same on any locale.
			Wait(float.Parse(_words[1], CultureInfo.InvariantCulture));
		}
		else if (_words[0] == "load")
		{
			// The frame performs the load. An unregistered name still clears every object not
			// kept.
			SceneManager.LoadScene(_words[1]);
			Host.Frame();
		}
		else
		{
			Call(_words);
		}
	}

	// Type.Member args: what a UI button or another script does
	static void Call(string[] _words)
	{
		// "GameManager.SelectControl steer" splits into GameManager and SelectControl. A name with
		// no dot, or with more than one, is refused.
		string[] _names = _words[0].Split('.');
		// The type is matched by simple name among the scripts' assembly types, and the first
		// match wins.
		Type _type = typeof(GameManager).Assembly.GetTypes().FirstOrDefault(_t => _t.Name == _names[0]);
		if (_names.Length != 2 || _type == null)
		{
			Console.WriteLine("unknown command or type: " + _words[0]);
			return;
		}
		// A method must match both the name and the number of words after it. Among equal
		// overloads the first from GetMethods wins, and a method beats a field of the same name.
		MethodInfo _method = _type.GetMethods().FirstOrDefault(_m => _m.Name == _names[1] && _m.GetParameters().Length == _words.Length - 1);
		FieldInfo _field = _type.GetField(_names[1]);
		if (_method == null && _field == null)
		{
			Console.WriteLine("unknown member: " + _words[0] + " with " + (_words.Length - 1) + " arguments");
			return;
		}

		object _target = null;
		// Instance members act on the first active object or component of that type. Members of
		// inactive objects cannot be reached.
		if (!(_method != null ? _method.IsStatic : _field.IsStatic))
		{
			_target = UnityEngine.Object.FindObjectsOfType(_type).FirstOrDefault();
			if (_target == null)
			{
				Console.WriteLine("no active " + _type.Name);
				return;
			}
		}

		if (_method != null)
		{
			// Each word is converted to its parameter's type, so "GameManager.SelectControl steer"
			// calls SelectControl("steer"). Arguments cannot contain spaces, because the line was
			// split on them.
			object[] _args = _method.GetParameters().Select((_p, i) => Parse(_words[i + 1], _p.ParameterType)).ToArray();
			// The member's own exception reaches Main instead of a TargetInvocationException.
			object _result = _method.Invoke(_target, BindingFlags.DoNotWrapExceptions, null, _args, null);
			if (_method.ReturnType != typeof(void))
			{
				Console.WriteLine(_words[0] + " = " + _result);
			}
		}
		else if (_words.Length > 1)
		{
			// A field takes only the first word, and any further words are ignored.
			_field.SetValue(_target, Parse(_words[1], _field.FieldType));
		}
		else
		{
			Console.WriteLine(_words[0] + " = " + _field.GetValue(_target));
		}
	}

	static object Parse(string _text, Type _type)
	{
		// Enums parse by member name or number. Other values go through Convert.ChangeType, so a
		// type that is not IConvertible, such as GameObject, throws InvalidCastException.
		return _type.IsEnum ? Enum.Parse(_type, _text) : Convert.ChangeType(_text, _type, CultureInfo.InvariantCulture);
	}

	// The scene, then each active object with what it shows
	static void Print()
	{
		Console.WriteLine("scene " + SceneManager.GetActiveScene().name + ", timeScale " + Time.timeScale + ", volume " + AudioListener.volume + ", quality " + QualitySettings.GetQualityLevel());
		// FindObjectsOfType returns active objects, kept ones included, so inactive roots are left
		// out.
		foreach (GameObject _go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
		{
			if (_go.transform.parent == null)
			{
				Print(_go, "  ");
			}
		}
	}

	static void Print(GameObject _go, string _indent)
	{
		string _line = _indent + _go.name;
		Text _text = _go.GetComponent<Text>();
		TextMesh _mesh = _go.GetComponent<TextMesh>();
		Image _image = _go.GetComponent<Image>();
		MeshRenderer _renderer = _go.GetComponent<MeshRenderer>();
		if (_text != null)
		{
			// Newlines are escaped to keep one object per line, and colours print as RGBA bytes.
			_line += ": \"" + _text.text.Replace("\n", "\\n") + "\" " + _text.color;
		}
		if (_mesh != null)
		{
			_line += ": \"" + _mesh.text + "\"";
		}
		if (_image != null)
		{
			_line += ": " + _image.color + (_image.sprite != null ? " " + _image.sprite.name : "");
		}
		if (_renderer != null)
		{
			// An unset _Color prints as RGBA(0, 0, 0, 0).
			_line += ": " + _renderer.material.GetColor("_Color");
		}
		Console.WriteLine(_line);
		for (int i = 0; i < _go.transform.childCount; i++)
		{
			// An inactive child is skipped together with its whole subtree.
			if (_go.transform.GetChild(i).gameObject.activeSelf)
			{
				Print(_go.transform.GetChild(i).gameObject, _indent + "  ");
			}
		}
	}
}
