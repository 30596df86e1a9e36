/*
 * Runs a driving scene's session state and UI. Awake shows only the saved car, paints it, and
 * hands its transform to the pedestrian system, camera and mobile buttons; Start then applies the
 * language, the steering-control layout and the XP readout. The steering choice lives in
 * PlayerPrefs "SteerMode" (0 unset, 1 to 3 chosen) and decides which on-screen controls are shown;
 * XP lives in ZPlayerPrefs and each change shows a popup for 2 seconds. Escape or a UI button
 * toggles pause through Time.timeScale, and a pedestrian pickup starts a coroutine that plays a
 * question-and-answer exchange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms.GameCenter;

/// <summary>
/// Stored as 1, 2 and 3 under the "SteerMode" PlayerPrefs key; UpdateSteerMode maps those numbers
/// back to these values.
/// </summary>
public enum SteerMode { Steer, Button, Tilt };

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake with no duplicate check, so the most recently awoken GameManager is the one
	/// other scripts reach.
	/// </summary>
	public static GameManager instance;

	[HideInInspector]
	public GameObject PlayerCar;

	public Transform PedestrianDialog;
	public Text PedestrianText;
	public Image PedestrianImage;
	/// <summary>
	/// Holds the running dialog coroutine so a new pickup can stop it; the coroutine clears it when
	/// it finishes.
	/// </summary>
	IEnumerator PedestrianDialogFirstIE;
	public Sprite PedestrianAvatarSprite1;
	public Sprite PedestrianAvatarSprite2;
	public Sprite PedestrianAvatarSprite3;
	public Sprite PedestrianAvatarSprite4;
	public Sprite PedestrianAvatarSpritePlayer;

	[Space]
	public string Question1;
	public string Answer1;

	[Space]
	public string Question2;
	public string Answer2;

	[Space]
	public string Question3;
	public string Answer3;

	[Space]
	public string Question4;
	public string Answer4;

	[Space]
	public string Question5;
	public string Answer5;

	[Space]
	public string Question6;
	public string Answer6;

	[Space]
	public string Question7;
	public string Answer7;

	[Space]
	public string Question8;
	public string Answer8;

	[Space]
	public string Question9;
	public string Answer9;

	[Space]
	public string Question10;
	public string Answer10;

	[Space]
	public string Question11;
	public string Answer11;

	[Space]
	public string Question12;
	public string Answer12;

	[Space]
	public string Question13;
	public string Answer13;

	[Space]
	public string Question14;
	public string Answer14;

	[Space]
	public string Question15;
	public string Answer15;

	[HideInInspector]
	public float Timer = 0;

	[Space]
	public GameObject TrafficSystemJalteNia;
	public GameObject TrafficSystemReady;

	[Space]
	public GameObject Beep1;
	public GameObject Beep2;
	public GameObject Beep3;

	public GameObject GO;

	[HideInInspector]
	public bool isReverse = false;

	[HideInInspector]
	public Vector3 lastPosition = Vector3.zero;

	[HideInInspector]
	public float KM = 0.0f;

	[HideInInspector]
	public float revenueCoin = 0.0f;

	[HideInInspector]
	public string kmString = string.Empty;

	string PlayerName = string.Empty;

	public GameObject[] Vehicles;

	public GameObject LoadingMenu;
	public PedestrianSystem PS;
	public MobileButtons MB;

	public GameObject FirstSelectSteerPanel;

	public GameObject PausePanel;
	public Image Pause_Control1;
	public Image Pause_Control2;
	public Image Pause_Control3;
	public Image Pause_Sound;
	public Text Pause_SoundText;

	public Text CountdownText;
	public SteerMode _SteerMode;
	public GameObject Controls;

	public GameObject Control_Right;
	public GameObject Control_Left;
	public GameObject Control_Handbrake;
	public GameObject Control_HandbrakeLeft;
	public GameObject Control_SteeringWheel;

	public GameObject FirstDiaglog;

	public GameObject Test_GameSettingsInstancePrefab;

	/// <summary>
	/// Holds the pending popup-hide coroutine; Deactive clears it when it finishes, so only a
	/// still-running hide gets stopped.
	/// </summary>
	IEnumerator addXP_IE;
	public Text XPText;

	/// <summary>
	/// -1 means the XP total has not been read from ZPlayerPrefs yet; after the first DisplayAddXP
	/// it caches the running total.
	/// </summary>
	int lastXP = -1;

	void Awake()
	{
		instance = this;

		ZPlayerPrefs.Initialize("YOUR_PASSWORD" , "YOUR_SALT");
		PlayerName = ZPlayerPrefs.GetString("PlayerName");

		isReverse = false;

		FirstDiaglog.SetActive(false);

		// The settings prefab is created before LoadCar because LoadCar reads colors from
		// GameSettingsInstanceOrg.instance.
		if (GameSettingsInstanceOrg.instance == null) 
		{
			Instantiate(Test_GameSettingsInstancePrefab);
		}

		PedestrianDialog.gameObject.SetActive(false);

		LoadCar();
	}

	void Start()
	{
		LanguageManager.instance.CurLanguage = ZPlayerPrefs.GetInt("language");
		LanguageManager.instance.SetTexts(false);
		lastPosition = PlayerCar.transform.position;


		// GetInt returns 0 when the key was never written, so a player who has not chosen a
		// control scheme sees the selection panel first.
		if(PlayerPrefs.GetInt("SteerMode") == 0)
		{
			FirstSelectSteerPanel.SetActive(true);
		}
		else
		{
			FirstSelectSteerPanel.SetActive(false);
		}

		UpdateSteerMode();

		PausePanel.SetActive(false);

		RefreshXP();
	}

	public void OnChangedGear(bool _status)
	{
		// A true status means reverse, so forward parking is turned off.
		NewFeatures.instance.parking_isForward = !_status;
	}


	public void RefreshXP()
	{
		XPText.text = ZPlayerPrefs.GetInt("XP").ToString() + " XP";
	}


	public void DisplayAddXP(int _xp , string _comment)
	{
		// The cache is filled from storage only on the first call; later calls build on the cached
		// value.
		if(lastXP == -1)
		{
			lastXP = ZPlayerPrefs.GetInt("XP");
		}

		// The total never goes below zero. Example: lastXP 10 and _xp -25 give 10 - (-25) = 35, so
		// the else branch yields -15, which the next check raises to 0 before saving.
		if(_xp < 0 && (lastXP - _xp) < 0)
		{
			lastXP = 0;
		}
		else
		{
			lastXP = lastXP + _xp;
		}

		if(lastXP < 0)
		{
			lastXP = 0;
		}

		ZPlayerPrefs.SetInt("XP" , lastXP);


		// A popup that is still showing is hidden and its timer stopped, so the old hide cannot
		// switch off the new popup early.
		if(addXP_IE != null)
		{
			StopCoroutine(addXP_IE);
			MobileButtons.instance.AddXPText.SetActive(false);
		}



		if(_xp < 0)
		{
			MobileButtons.instance.AddXPText.transform.GetChild(0).GetComponent<Text>().color = Color.red;
			// The sign is written by hand and the magnitude comes from Mathf.Abs, so -5 shows as
			// "-5 XP" in red and +5 as "+5 XP" in white, with the comment on the next line.
			MobileButtons.instance.AddXPText.transform.GetChild(0).GetComponent<Text>().text = "-" + Mathf.Abs(_xp).ToString() + " XP" + "\n" + _comment;
		}
		else
		{
			MobileButtons.instance.AddXPText.transform.GetChild(0).GetComponent<Text>().color = Color.white;
			MobileButtons.instance.AddXPText.transform.GetChild(0).GetComponent<Text>().text = "+" + Mathf.Abs(_xp).ToString() + " XP" + "\n" + _comment;
		}

		RefreshXP();

		MobileButtons.instance.AddXPText.SetActive(true);

		addXP_IE = Deactive(MobileButtons.instance.AddXPText , 2);
		StartCoroutine(addXP_IE);
	}


	/// <summary>
	/// Hides the given object after the delay in scaled time, so the wait stops while the game is
	/// paused.
	/// </summary>
	IEnumerator Deactive(GameObject g , float time)
	{
		yield return new WaitForSeconds (time);
		g.SetActive(false);
		addXP_IE = null;
	}


	/// <summary>
	/// Unknown strings write nothing but still save and refresh. While paused, only the highlight
	/// in the pause panel changes; the control layout is applied when Pause closes the panel.
	/// </summary>
	public void SelectControl(string _cntrl)
	{
		if(_cntrl == "steer")
		{
			PlayerPrefs.SetInt("SteerMode" , 1);
		}
		else if(_cntrl == "button")
		{
			PlayerPrefs.SetInt("SteerMode" , 2);
		}
		else if(_cntrl == "tilt")
		{
			PlayerPrefs.SetInt("SteerMode" , 3);
		}

		PlayerPrefs.Save();

		if(PausePanel.activeSelf == true)
		{
			RefreshPause();
		}
		else
		{
			UpdateSteerMode();
			FirstSelectSteerPanel.SetActive(false);

			// Choosing a scheme from the first-run panel leads straight to FirstDiaglog, which
			// ButtonEvents closes with "FirstDiaglog_okay".
			FirstDiaglog.SetActive(true);
		}
	}



	public void Pause()
	{

		// Pausing is blocked while either first-run panel is open, so a timeScale of 0 cannot
		// freeze those screens.
		if(FirstDiaglog.activeSelf == true || FirstSelectSteerPanel.activeSelf == true)
		{
			return;
		}




		if(PausePanel.activeSelf == false)
		{
			PausePanel.SetActive(true);
			// A timeScale of 0 also makes Time.deltaTime 0 and stops WaitForSeconds, so the dialog
			// slides and the XP popup timer freeze until unpause.
			Time.timeScale = 0;

			RefreshPause();
		}
		else
		{
			PausePanel.SetActive(false);
			Time.timeScale = 1;

			// Reapplies the layout in case a different scheme was picked in the pause panel.
			UpdateSteerMode();
		}
	}

	void RefreshPause()
	{
		// Marks the stored scheme with the highlight color; with 0 or another value, no button
		// colors change.
		int _st = PlayerPrefs.GetInt("SteerMode");
		if(_st == 1)
		{
			Pause_Control1.color = new Color32(25,192,255,255);
			Pause_Control2.color = Color.white;
			Pause_Control3.color = Color.white;
		}
		else if(_st == 2)
		{
			Pause_Control1.color = Color.white;
			Pause_Control2.color = new Color32(25,192,255,255);
			Pause_Control3.color = Color.white;
		}
		else if(_st == 3)
		{
			Pause_Control1.color = Color.white;
			Pause_Control2.color = Color.white;
			Pause_Control3.color = new Color32(25,192,255,255);
		}


		// A value of 1 means muted. Here the stored setting is applied to AudioListener.volume as
		// well as to the label, so calling this after a toggle is what changes the sound.
		if(PlayerPrefs.GetInt("sounds") == 1)
		{
			Pause_Sound.color = new Color32(255,43,43,255);
			
			// Languages 0 to 3 have a label; any other value leaves the previous text in place.
			if(LanguageManager.instance.CurLanguage == 0)
			{
				Pause_SoundText.text = "Off";
			}
			else if(LanguageManager.instance.CurLanguage == 1)
			{
				Pause_SoundText.text = "Kapalı";
			}
			else if(LanguageManager.instance.CurLanguage == 2)
			{
				Pause_SoundText.text = "выключено";
			}
			else if(LanguageManager.instance.CurLanguage == 3)
			{
				Pause_SoundText.text = "aus";
			}

			AudioListener.volume = 0;
		}
		else
		{
			Pause_Sound.color = new Color32(9,255,42,255);
			
			if(LanguageManager.instance.CurLanguage == 0)
			{
				Pause_SoundText.text = "On";
			}
			else if(LanguageManager.instance.CurLanguage == 1)
			{
				Pause_SoundText.text = "Açık";
			}
			else if(LanguageManager.instance.CurLanguage == 2)
			{
				Pause_SoundText.text = "включен";
			}
			else if(LanguageManager.instance.CurLanguage == 3)
			{
				Pause_SoundText.text = "aktiviert";
			}

			AudioListener.volume = 1;
		}
		
	}



	void UpdateSteerMode()
	{
		// Each block shows one set of steering controls and hides the others; a stored 0 only
		// turns on the Controls root and leaves the child objects as they were.
		int _st = PlayerPrefs.GetInt("SteerMode");

		Controls.SetActive(true);
		
		if (_st == 1) 
		{
			_SteerMode = SteerMode.Steer;

			Control_Right.SetActive(false);
			Control_Left.SetActive(false);

			Control_SteeringWheel.SetActive(true);
			Control_Handbrake.SetActive(true);
			Control_HandbrakeLeft.SetActive(false);
		}
		if (_st == 2) 
		{
			_SteerMode = SteerMode.Button;

			Control_Right.SetActive(true);
			Control_Left.SetActive(true);

			Control_SteeringWheel.SetActive(false);
			Control_Handbrake.SetActive(true);
			Control_HandbrakeLeft.SetActive(false);
		}
		if (_st == 3) 
		{
			_SteerMode = SteerMode.Tilt;

			Control_Right.SetActive(false);
			Control_Left.SetActive(false);

			Control_SteeringWheel.SetActive(false);
			Control_Handbrake.SetActive(false);
			Control_HandbrakeLeft.SetActive(true);
		}
	}

	void LoadCar()
	{
		// Every vehicle is switched off first, so only the selected one ends up active when the
		// method ends.
		for (int i = 0; i < Vehicles.Length; i++)
		{
			Vehicles[i].SetActive(false);
		}

		// An unset key gives index 0, the first vehicle in the array.
		int sc = ZPlayerPrefs.GetInt("SelectedCar");

		PlayerCar = Vehicles[sc];
		PS.PlayerCar = Vehicles[sc].transform;
		CarCamera.instance.playerCar = Vehicles[sc].transform;

		Vehicles[sc].GetComponent<CarPlate>().SetPlateText(PlayerName);

		MobileButtons.instance.CurrentVehicle = Vehicles[sc].transform;

		// Reading .material gives this renderer its own material instance, so the color changes
		// here affect only this car's body and logo.
		Material _carMat = Vehicles[sc].transform.Find("Body").GetComponent<MeshRenderer>().material;
		Material _carMatLogo = Vehicles[sc].transform.Find("Taxi_Logo").GetComponent<MeshRenderer>().material;
		
		_carMat.SetColor("_ReflectColor" , GameSettingsInstanceOrg.instance.ReflectionColor);
		_carMat.SetColor("_SpecColor" , GameSettingsInstanceOrg.instance.SpecularColor);
		
		_carMatLogo.SetColor("_ReflectColor" , GameSettingsInstanceOrg.instance.ReflectionColor);
		_carMatLogo.SetColor("_SpecColor" , GameSettingsInstanceOrg.instance.SpecularColor);
		
		string _colorCar = ZPlayerPrefs.GetString("Color_Car" + sc.ToString());
		
		// Saved names "Color1" to "Color12" pick a palette entry; any other name longer than two
		// characters keeps white. An empty or shorter value uses the default car color from the
		// settings instance.
		if(_colorCar.Length > 2)
		{
			Color _c = Color.white;
			
			switch(_colorCar)
			{
				case"Color1":
					_c = Color.white;
				break;
				
				case"Color2":
					_c = new Color32(98,203,255,255);
				break;
				
				case"Color3":
					_c = new Color32(0,170,255,255);
				break;
				
				case"Color4":
					_c = new Color32(255 , 201 ,82,255);
				break;
				
				case"Color5":
					_c = new Color32(255,184,30 , 255);
				break;
				
				case"Color6":
					_c = new Color32(255,100,30 , 255);
				break;
				
				case"Color7":
					_c = new Color32(0,255,214, 255);
				break;
				
				case"Color8":
					_c = new Color32(255,26, 0, 255);
				break;
				
				case"Color9":
					_c = new Color32(255,84,84 , 255);
				break;
				
				case"Color10":
					_c = new Color32(83,255,0, 255);
				break;
				
				case"Color11":
					_c = new Color32(131,131,131,255);
				break;
				
				case"Color12":
					_c = new Color32(255,30,193 , 255);
				break;
			}
			
			_carMat.SetColor("_Color" , _c);
			_carMatLogo.SetColor("_Color" , _c);
		}
		else
		{
			_carMat.SetColor("_Color" , GameSettingsInstanceOrg.instance.Default_CarColor);
			_carMatLogo.SetColor("_Color" , GameSettingsInstanceOrg.instance.Default_CarColor);
		}

		// The car is activated only after its plate, references and materials are set up.
		Vehicles[sc].SetActive(true);
	}



	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Pause();
		}
	}



	/// <summary>
	/// Receives string events from UI buttons; unknown strings do nothing.
	/// </summary>
	public void ButtonEvents(string EVENT)
	{
		if(EVENT == "FirstDiaglog_okay")
		{
			FirstDiaglog.SetActive(false);
		}

		else if(EVENT == "PauseSound")
		{
			// Toggles the mute flag (1 muted, 0 on), and RefreshPause then applies the volume and
			// label.
			if(PlayerPrefs.GetInt("sounds") == 1)
			{
				PlayerPrefs.SetInt("sounds" , 0);
			}
			else
			{
				PlayerPrefs.SetInt("sounds" , 1);
			}

			RefreshPause();
		}
		else if(EVENT == "MainMenu")
		{
			// LoadScene completes on a later frame, so the loading screen and the stats save below
			// still run in this scene. Time runs again, as the pause panel may have stopped it.
			Time.timeScale = 1;
			SceneManager.LoadScene("Garage");
			LoadingMenu.SetActive(true);
			PedestrianSystem.instance.statsSave();
		}
	}


	public void OnGetPedestrian(int _index)
	{
		// A new pickup cuts off any dialog that is still playing; the new run places the panel at
		// restPos before sliding, so a half-finished slide does not carry over.
		if(PedestrianDialogFirstIE != null)
		{
			StopCoroutine(PedestrianDialogFirstIE);
			PedestrianDialogFirstIE = null;
		}

		PedestrianDialogFirstIE = PedestrianDialogFirst (_index);
		StartCoroutine(PedestrianDialogFirstIE);
	}



	/// <summary>
	/// The dialog slides in with the question, holds for 3 s, and slides out. After a 0.1 s gap the
	/// answer slides in with the player's avatar, holds for 3 s, slides out, and the dialog is
	/// hidden.
	/// </summary>
	IEnumerator PedestrianDialogFirst(int _index)
	{
		float slideTime = 0.17f;
		// Positions are in the parent's local space: the panel slides between restPos and
		// shownPos, changing only in y.
		Vector3 shownPos = new Vector3 (524, 292);
		Vector3 restPos = new Vector3 (524, 516);

		// The integer overload of Random.Range excludes its upper bound, so _rndm is 1 to 14.
		int _rndm = Random.Range (1, 15);

		string _question = string.Empty;
		string _answer = string.Empty;

		Sprite _pedSprite = null;

		// Indexes 0 to 3 choose an avatar; any other index falls back to the fourth sprite.
		if (_index == 0) 
		{
			_pedSprite = PedestrianAvatarSprite1;
		}
		else if (_index == 1) 
		{
			_pedSprite = PedestrianAvatarSprite2;
		}
		else if (_index == 2) 
		{
			_pedSprite = PedestrianAvatarSprite3;
		}
		else if (_index == 3) 
		{
			_pedSprite = PedestrianAvatarSprite4;
		}
		else
		{
			_pedSprite = PedestrianAvatarSprite4;
		}




		switch(_rndm)
		{
			case 1:
				_question = Question1;
				_answer = Answer1;
				break;
				
			case 2:
				_question = Question2;
				_answer = Answer2;
				break;
				
			case 3:
				_question = Question3;
				_answer = Answer3;
				break;
				
			case 4:
				_question = Question4;
				_answer = Answer4;
				break;
				
			case 5:
				_question = Question5;
				_answer = Answer5;
				break;
				
			case 6:
				_question = Question6;
				_answer = Answer6;
				break;
				
			case 7:
				_question = Question7;
				_answer = Answer7;
				break;
				
			case 8:
				_question = Question8;
				_answer = Answer8;
				break;
				
			case 9:
				_question = Question9;
				_answer = Answer9;
				break;
				
			case 10:
				_question = Question10;
				_answer = Answer10;
				break;
				
			case 11:
				_question = Question11;
				_answer = Answer11;
				break;
				
			case 12:
				_question = Question12;
				_answer = Answer12;
				break;
				
			case 13:
				_question = Question13;
				_answer = Answer13;
				break;
			
			case 14:
				_question = Question14;
				_answer = Answer14;
				break;
				
			default:
				_question = Question1;
				_answer = Answer1;
				break;
		}




		//ANI
		PedestrianDialog.localPosition = restPos;
		PedestrianDialog.gameObject.SetActive(true);
		PedestrianImage.sprite = _pedSprite;
		// Each "*" in the question is replaced with the player name read in Awake.
		PedestrianText.text = _question.Replace("*" , PlayerName);
		Vector3 currentPos0 = PedestrianDialog.localPosition;
		
		float t0 = 0.0f;
		while(t0 < 1.0f)
		{
			// Each slide takes slideTime seconds. At 60 fps that is about 11 frames (0.17 / 0.0167).
			// Lerp clamps t above 1, so the last step lands exactly on the target.
			t0 += Time.deltaTime / slideTime;
			PedestrianDialog.localPosition = Vector3.Lerp(currentPos0, shownPos, t0);
			yield return null;
		}







		//---Wait
		yield return new WaitForSeconds(3.0f);




		//ANI
		Vector3 currentPos1 = PedestrianDialog.localPosition;
		
		float t1 = 0.0f;
		while(t1 < 1.0f)
		{
			t1 += Time.deltaTime / slideTime;
			PedestrianDialog.localPosition = Vector3.Lerp(currentPos1, restPos, t1);
			yield return null;
		}
		
		
		
		//---Wait
		yield return new WaitForSeconds(0.1f);



		//ANI
		PedestrianImage.sprite = PedestrianAvatarSpritePlayer;
		// The answer text is shown as written, with no name replacement, under the player's
		// avatar.
		PedestrianText.text = _answer;
		Vector3 currentPos2 = PedestrianDialog.localPosition;
		
		float t2 = 0.0f;
		while(t2 < 1.0f)
		{
			t2 += Time.deltaTime / slideTime;
			PedestrianDialog.localPosition = Vector3.Lerp(currentPos2, shownPos, t2);
			yield return null;
		}



		//---Wait
		yield return new WaitForSeconds(3.0f);



		//ANI
		Vector3 currentPos3 = PedestrianDialog.localPosition;

		float t3 = 0.0f;
		while(t3 < 1.0f)
		{
			t3 += Time.deltaTime / slideTime;
			PedestrianDialog.localPosition = Vector3.Lerp(currentPos3, restPos, t3);
			yield return null;
		}

		// The panel is hidden at the end, and clearing the field tells OnGetPedestrian that
		// nothing needs stopping.
		PedestrianDialog.gameObject.SetActive(false);

		PedestrianDialogFirstIE = null;
	}

}
