/*
 * xUnit checks of the Play scene scripts, run on the engine from stubs. Launch saves a steer mode
 * and opens the scene that Program builds. Time is moved with Host.Frame, Program.Wait and Escape,
 * and LoadPlay reloads the scene. Assertions read scene objects, saved values, Time, AudioListener
 * and QualitySettings. Values saved through ZPlayerPrefs before Launch are what the scene finds
 * when it starts, because ZPlayerPrefs here keeps them in PlayerPrefs.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static, so tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job runs in the Play scene that the example builds, from cleared saved values
public class PlayTests
{
	/// <summary>
	/// Highlight marks the selected control on the pause panel, and White marks the others.
	/// DefaultCarColor is the main colour when no colour is saved.
	/// </summary>
	static readonly Color32 Highlight = new Color32(25, 192, 255, 255);
	static readonly Color32 White = new Color32(255, 255, 255, 255);
	static readonly Color32 DefaultCarColor = new Color32(58, 255, 182, 255);

	/// <summary>
	/// xUnit builds a new PlayTests for each test, so every test begins with this reset. Objects
	/// are destroyed, kept ones included, saved values are cleared, and timeScale, volume and
	/// quality level go back to 1, 1 and 0.
	/// </summary>
	public PlayTests()
	{
		Host.Reset();
		// Nothing listens there, so the ads check gets an error from this machine
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:9");
	}

	/// <summary>
	/// The steer mode is saved before the scene opens. 0 leaves controls unchosen and the chooser
	/// panel open, 1 gives the steering wheel and 2 the buttons, as the tests below show.
	/// </summary>
	static GameManager Launch(int _steerMode = 0)
	{
		PlayerPrefs.SetInt("SteerMode", _steerMode);
		Program.Open();
		return GameManager.instance;
	}

	static void LoadPlay()
	{
		// The load happens only in the frame that follows.
		SceneManager.LoadScene("Play");
		Host.Frame();
	}

	static void Escape()
	{
		// The key is down during exactly this one frame.
		Host.Press(KeyCode.Escape);
		Host.Frame();
	}

	static Color32 ColorOf(GameObject _car, string _part)
	{
		// Find matches direct children by name. The colour is the "_Color" of the part's material.
		return _car.transform.Find(_part).GetComponent<MeshRenderer>().material.GetColor("_Color");
	}

	/// <summary>
	/// With no SelectedCar saved, taxi 0 is the player car and taxi 1 is hidden. The plate shows
	/// the saved name and XP reads as "N XP".
	/// </summary>
	[Fact]
	public void StartLoadsTheSavedDriverAndAsksForControls()
	{
		ZPlayerPrefs.SetString("PlayerName", "Ayla");
		ZPlayerPrefs.SetInt("XP", 120);
		GameManager _gm = Launch();

		GameObject _car = _gm.Vehicles[0];
		Assert.True(_car.activeSelf);
		Assert.False(_gm.Vehicles[1].activeSelf);
		Assert.Same(_car, _gm.PlayerCar);
		Assert.Same(_car.transform, CarCamera.instance.playerCar);
		Assert.Same(_car.transform, _gm.PS.PlayerCar);
		Assert.Same(_car.transform, MobileButtons.instance.CurrentVehicle);
		Assert.Equal("Ayla", _car.GetComponent<CarPlate>().PlateText.text);
		Assert.Equal(DefaultCarColor, ColorOf(_car, "Body"));
		Assert.Equal(DefaultCarColor, ColorOf(_car, "Taxi_Logo"));
		// The comparison uses the overloaded == so that a destroyed instance also fails, which
		// Assert.NotNull would not catch.
		Assert.False(GameSettingsInstanceOrg.instance == null);
		Assert.True(_gm.FirstSelectSteerPanel.activeSelf);
		Assert.False(_gm.PausePanel.activeSelf);
		Assert.Equal("120 XP", _gm.XPText.text);
	}

	/// <summary>
	/// SelectedCar 1 selects taxi 1, and its colour is read from the key Color_Car1. "Color3"
	/// paints both parts (0, 170, 255), language 3 shows the German welcome, and steer mode 2 skips
	/// the chooser and shows the buttons.
	/// </summary>
	[Fact]
	public void StartPaintsTheSavedCarAndShowsTheSavedLanguageAndControls()
	{
		ZPlayerPrefs.SetInt("SelectedCar", 1);
		ZPlayerPrefs.SetString("Color_Car1", "Color3");
		ZPlayerPrefs.SetInt("language", 3);
		GameManager _gm = Launch(2);

		Assert.False(_gm.Vehicles[0].activeSelf);
		Assert.Same(_gm.Vehicles[1], _gm.PlayerCar);
		Assert.Equal(new Color32(0, 170, 255, 255), ColorOf(_gm.Vehicles[1], "Body"));
		Assert.Equal(new Color32(0, 170, 255, 255), ColorOf(_gm.Vehicles[1], "Taxi_Logo"));
		Assert.Equal("Fahr vorsichtig!", _gm.FirstDiaglog.transform.GetChild(0).GetComponent<Text>().text);
		Assert.False(_gm.FirstSelectSteerPanel.activeSelf);
		Assert.True(_gm.Control_Right.activeSelf);
		Assert.False(_gm.Control_SteeringWheel.activeSelf);

		// A name not in the palette paints the car white
		ZPlayerPrefs.SetString("Color_Car1", "Purple");
		// The reload destroys _gm, so the new GameManager is reached through instance.
		LoadPlay();
		Assert.Equal(White, ColorOf(GameManager.instance.Vehicles[1], "Body"));
	}

	/// <summary>
	/// SelectControl saves the choice through ZPlayerPrefs, and here that lands in the same
	/// PlayerPrefs store the assertion reads.
	/// </summary>
	[Fact]
	public void ChoosingControlsTheFirstTimeAppliesThemAndOpensTheFirstDialog()
	{
		GameManager _gm = Launch();
		_gm.SelectControl("steer");

		Assert.Equal(1, PlayerPrefs.GetInt("SteerMode"));
		Assert.True(_gm.Control_SteeringWheel.activeSelf);
		Assert.True(_gm.Control_Handbrake.activeSelf);
		Assert.False(_gm.Control_Right.activeSelf);
		Assert.False(_gm.FirstSelectSteerPanel.activeSelf);
		Assert.True(_gm.FirstDiaglog.activeSelf);
	}

	/// <summary>
	/// Escape and Pause both do nothing while the control chooser is open, and again while the
	/// first dialog is open. Only after the dialog's okay button does Escape open the pause panel.
	/// </summary>
	[Fact]
	public void PauseWaitsUntilTheChooserAndTheFirstDialogAreClosed()
	{
		GameManager _gm = Launch();
		Escape();
		Assert.False(_gm.PausePanel.activeSelf);

		_gm.SelectControl("button");
		_gm.Pause();
		Assert.False(_gm.PausePanel.activeSelf);

		_gm.ButtonEvents("FirstDiaglog_okay");
		Assert.False(_gm.FirstDiaglog.activeSelf);
		Escape();
		Assert.True(_gm.PausePanel.activeSelf);
	}

	/// <summary>
	/// Pausing sets timeScale to 0 and highlights the current mode, 2. Choosing tilt while paused
	/// moves the highlight at once, but leaves the on-screen controls unchanged and opens no
	/// dialog. The change is applied on resume, showing HandbrakeLeft instead of Handbrake and
	/// Right.
	/// </summary>
	[Fact]
	public void PauseStopsTimeAndResumeAppliesAControlChosenMeanwhile()
	{
		GameManager _gm = Launch(2);
		Escape();
		Assert.True(_gm.PausePanel.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(Highlight, (Color32)_gm.Pause_Control2.color);
		Assert.Equal("On", _gm.Pause_SoundText.text);

		_gm.SelectControl("tilt");
		Assert.Equal(Highlight, (Color32)_gm.Pause_Control3.color);
		Assert.Equal(White, (Color32)_gm.Pause_Control2.color);
		Assert.True(_gm.Control_Right.activeSelf);
		Assert.False(_gm.FirstDiaglog.activeSelf);

		Escape();
		Assert.False(_gm.PausePanel.activeSelf);
		Assert.Equal(1, Time.timeScale);
		Assert.True(_gm.Control_HandbrakeLeft.activeSelf);
		Assert.False(_gm.Control_Handbrake.activeSelf);
		Assert.False(_gm.Control_Right.activeSelf);
	}

	/// <summary>
	/// With language 1 saved, the sound label is in Turkish. Turning sound off sets the volume to 0
	/// with a red tint, and the second press restores 1.
	/// </summary>
	[Fact]
	public void SoundTogglesTheVolumeWithALabelInTheCurrentLanguage()
	{
		ZPlayerPrefs.SetInt("language", 1);
		GameManager _gm = Launch(1);

		_gm.ButtonEvents("PauseSound");
		Assert.Equal("Kapalı", _gm.Pause_SoundText.text);
		Assert.Equal(new Color32(255, 43, 43, 255), (Color32)_gm.Pause_Sound.color);
		Assert.Equal(0, AudioListener.volume);

		_gm.ButtonEvents("PauseSound");
		Assert.Equal("Açık", _gm.Pause_SoundText.text);
		Assert.Equal(1, AudioListener.volume);
	}

	[Fact]
	public void MainMenuSavesTheDriveAndTheGarageReplacesPlay()
	{
		// These saved totals take the drive's values: Cash becomes 100 + 25 = 125 and KM becomes 2
		// + 3.5 = 5.5.
		ZPlayerPrefs.SetInt("Cash", 100);
		ZPlayerPrefs.SetFloat("KM", 2);
		GameManager _gm = Launch();
		_gm.SelectControl("steer");
		GameSettingsInstanceOrg _settings = GameSettingsInstanceOrg.instance;
		_gm.revenueCoin = 25;
		_gm.KM = 3.5f;
		// Left from the pause panel
		_gm.ButtonEvents("FirstDiaglog_okay");
		Escape();

		// MainMenu shows the loading menu and saves at once, but the scene change waits for the
		// next frame.
		_gm.ButtonEvents("MainMenu");
		Assert.True(_gm.LoadingMenu.activeSelf);
		Assert.Equal(125, ZPlayerPrefs.GetInt("Cash"));
		Assert.Equal(5.5f, ZPlayerPrefs.GetFloat("KM"));

		// Garage has no registered builder, so after this frame only objects marked kept remain:
		// the settings object. timeScale is back to 1 although the game was paused.
		Host.Frame();
		Assert.Equal("Garage", SceneManager.GetActiveScene().name);
		Assert.Equal(1, Time.timeScale);
		Assert.True(_gm == null);
		// The settings object is the only GameObject still in the scene.
		Assert.Equal(new Object[] { _settings.gameObject }, Object.FindObjectsOfType(typeof(GameObject)));

		// Loading Play again brings no second settings instance. The saved steer mode 1 keeps the
		// chooser closed.
		LoadPlay();
		Assert.Same(_settings, Assert.Single(Object.FindObjectsOfType(typeof(GameSettingsInstanceOrg))));
		Assert.False(GameManager.instance.FirstSelectSteerPanel.activeSelf);
	}

	/// <summary>
	/// XP starts at 0 and +30 gives "30 XP" in white. One second later, -50 would make -20, yet XP
	/// reads and saves 0. The hide timer restarts with each popup: 1.5 s after the last one the
	/// popup is still shown, and 2.1 s after it the popup is hidden.
	/// </summary>
	[Fact]
	public void XPPopupShowsTheChangeAndHidesTwoSecondsAfterTheLastOne()
	{
		GameManager _gm = Launch(1);
		GameObject _popup = MobileButtons.instance.AddXPText;
		Text _text = _popup.transform.GetChild(0).GetComponent<Text>();

		_gm.DisplayAddXP(30, "Passenger");
		Assert.True(_popup.activeSelf);
		Assert.Equal("+30 XP\nPassenger", _text.text);
		Assert.Equal(Color.white, _text.color);
		Assert.Equal("30 XP", _gm.XPText.text);

		Program.Wait(1);
		_gm.DisplayAddXP(-50, "Crash");
		Assert.Equal("-50 XP\nCrash", _text.text);
		Assert.Equal(Color.red, _text.color);
		Assert.Equal("0 XP", _gm.XPText.text);
		Assert.Equal(0, ZPlayerPrefs.GetInt("XP"));
		Program.Wait(1.5f);
		Assert.True(_popup.activeSelf);
		Program.Wait(0.6f);
		Assert.False(_popup.activeSelf);

		// Paused, the popup stays
		_gm.Pause();
		_gm.DisplayAddXP(5, "Tip");
		Program.Wait(3);
		Assert.True(_popup.activeSelf);
	}

	[Fact]
	public void PedestrianChatAsksThenAnswersAndANewChatStopsTheRunningOne()
	{
		ZPlayerPrefs.SetString("PlayerName", "Ayla");
		GameManager _gm = Launch(1);
		// The questions are rewritten so the text shows the player's name where "*" stood and ends
		// with the pair number.
		for (int i = 1; i <= 15; i++)
		{
			typeof(GameManager).GetField("Question" + i).SetValue(_gm, "* asks " + i);
		}

		_gm.OnGetPedestrian(2);
		Assert.True(_gm.PedestrianDialog.gameObject.activeSelf);
		Assert.Same(_gm.PedestrianAvatarSprite3, _gm.PedestrianImage.sprite);
		Assert.StartsWith("Ayla asks ", _gm.PedestrianText.text);
		// "Ayla asks " is ten characters long, so Substring(10) leaves the pair number. The test
		// accepts pairs 1 to 14.
		int _pair = int.Parse(_gm.PedestrianText.text.Substring(10));
		Assert.InRange(_pair, 1, 14);
		// Four seconds later the player's avatar shows the matching answer and the dialog sits at
		// (524, 292). After three more seconds it is hidden.
		Program.Wait(4);
		Assert.Same(_gm.PedestrianAvatarSpritePlayer, _gm.PedestrianImage.sprite);
		Assert.Equal("Answer " + _pair, _gm.PedestrianText.text);
		Assert.Equal(new Vector3(524, 292), _gm.PedestrianDialog.localPosition);
		Program.Wait(3);
		Assert.False(_gm.PedestrianDialog.gameObject.activeSelf);

		_gm.OnGetPedestrian(0);
		Program.Wait(3.2f);
		// The second chat starts 3.2 s after the first, and starting it stops the first one's
		// timing.
		_gm.OnGetPedestrian(7);
		Assert.Same(_gm.PedestrianAvatarSprite4, _gm.PedestrianImage.sprite);
		// By now the first chat would have hidden the dialog
		Program.Wait(4);
		Assert.True(_gm.PedestrianDialog.gameObject.activeSelf);
		Assert.Same(_gm.PedestrianAvatarSpritePlayer, _gm.PedestrianImage.sprite);
	}

	/// <summary>
	/// OnChangedGear(true) sets parking_isForward to false, and false sets it back to true.
	/// </summary>
	[Fact]
	public void GearSetsTheParkingDirectionTheOtherWay()
	{
		GameManager _gm = Launch(1);
		_gm.OnChangedGear(true);
		Assert.False(NewFeatures.instance.parking_isForward);
		_gm.OnChangedGear(false);
		Assert.True(NewFeatures.instance.parking_isForward);
	}

	/// <summary>
	/// Low sets quality level 2 and High sets 0. The level is saved as a lowercase name. An unknown
	/// saved name reads as Medium and is saved again as "medium".
	/// </summary>
	[Fact]
	public void GraphicLevelIsSavedAppliedAndReadAsMediumWhenUnknown()
	{
		Launch(1);
		GameSettingsInstanceOrg _settings = GameSettingsInstanceOrg.instance;
		_settings.ChangeGraphicLevel(GraphicType.Low);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(GraphicType.Low, _settings.GetGraphicLevel());
		_settings.ChangeGraphicLevel(GraphicType.High);
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Equal("high", ZPlayerPrefs.GetString("Graphic"));

		ZPlayerPrefs.SetString("Graphic", "ultra");
		Assert.Equal(GraphicType.Medium, _settings.GetGraphicLevel());
		Assert.Equal("medium", ZPlayerPrefs.GetString("Graphic"));

		// A new settings instance applies the saved level when it starts
		Host.Reset();
		ZPlayerPrefs.SetString("Graphic", "low");
		Launch(1);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
	}

	/// <summary>
	/// At load, Low enables TrafficSystemJalteNia and Medium enables TrafficSystemReady. Each time,
	/// the other one is turned off.
	/// </summary>
	[Fact]
	public void TrafficFollowsTheGraphicLevelWhenPlayLoads()
	{
		ZPlayerPrefs.SetString("Graphic", "low");
		GameManager _gm = Launch(1);
		Assert.True(_gm.TrafficSystemJalteNia.activeSelf);
		Assert.False(_gm.TrafficSystemReady.activeSelf);

		GameSettingsInstanceOrg.instance.ChangeGraphicLevel(GraphicType.Medium);
		LoadPlay();
		Assert.False(GameManager.instance.TrafficSystemJalteNia.activeSelf);
		Assert.True(GameManager.instance.TrafficSystemReady.activeSelf);
	}

	[Fact]
	public void SettingsInstanceStaysSingleAndServesCashColourAndSound()
	{
		ZPlayerPrefs.SetInt("Cash", 250);
		GameManager _gm = Launch(1);
		GameSettingsInstanceOrg _settings = GameSettingsInstanceOrg.instance;

		// Instantiate awakens the copy at once. With an instance already present, the copy is
		// destroyed, so it compares equal to null and instance is unchanged.
		GameObject _second = Object.Instantiate(_gm.Test_GameSettingsInstancePrefab);
		Assert.True(_second == null);
		Assert.Same(_settings, GameSettingsInstanceOrg.instance);

		// GetCash returns the saved Cash. PlayButtonSound plays the AudioSource on the settings
		// object.
		Assert.Equal(250, GameSettingsInstanceOrg.GetCash());
		Assert.Equal(DefaultCarColor, _settings.GetMainColor());
		_settings.PlayButtonSound();
		Assert.True(_settings.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void AdsCheckSavesOneOnSuccessAndZeroOnAnError()
	{
		// Port 0 lets the system pick a free port. All requests made through HttpClient's default
		// proxy reach this listener whatever their URL.
		TcpListener _server = new TcpListener(IPAddress.Loopback, 0);
		_server.Start();
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)_server.LocalEndpoint).Port);
		Task.Run(() =>
		{
			// The first request gets 200 and the second 404. Headers are read up to the blank line
			// before the reply is written.
			foreach (string _status in new string[] { "200 OK", "404 Not Found" })
			{
				using (TcpClient _client = _server.AcceptTcpClient())
				{
					StreamReader _request = new StreamReader(_client.GetStream());
					while (!string.IsNullOrEmpty(_request.ReadLine()))
					{
					}
					_client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + _status + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"));
				}
			}
		});

		Launch(1);
		// The saved result appears only after one frame beyond Launch.
		Host.Frame();
		Assert.Equal(1, PlayerPrefs.GetInt("AdsCheck"));

		// The second load makes the second request, which gets the 404.
		LoadPlay();
		Host.Frame();
		Assert.Equal(0, PlayerPrefs.GetInt("AdsCheck"));
		_server.Stop();
	}

	/// <summary>
	/// GetSpeed returns the Drivetrain's speed. ActiveOrDeacriveControls sets enabled on all six
	/// control components together.
	/// </summary>
	[Fact]
	public void CarGivesItsSpeedAndTurnsItsControlsOffAndOn()
	{
		GameObject _car = Launch(1).PlayerCar;
		NewFeatures_Car _features = _car.GetComponent<NewFeatures_Car>();
		_car.GetComponent<Drivetrain>().speed = 42;
		Assert.Equal(42, _features.GetSpeed());

		Behaviour[] _controls = { _car.GetComponent<Drivetrain>(), _car.GetComponent<AerodynamicResistance>(), _car.GetComponent<SoundController>(), _car.GetComponent<Axles>(), _car.GetComponent<AxisCarController>(), _car.GetComponent<BrakeLights>() };
		_features.ActiveOrDeacriveControls(false);
		Assert.All(_controls, _c => Assert.False(_c.enabled));
		_features.ActiveOrDeacriveControls(true);
		Assert.All(_controls, _c => Assert.True(_c.enabled));
	}
}
