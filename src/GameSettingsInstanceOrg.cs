/*
 * Persistent singleton that holds car tuning data and default car colours, plays a button sound,
 * and manages the graphics quality setting. The setting is saved with ZPlayerPrefs under "Graphic"
 * as a lowercase name. That name maps to quality level 0 for high, 1 for medium and 2 for low.
 * Start applies the saved level, ChangeGraphicLevel sets and saves it, and GetGraphicLevel reads
 * it. In scenes whose name contains "play", one of two traffic objects is switched on according to
 * that level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.SceneManagement;

public enum GraphicType { High, Medium, Low };

public class GameSettingsInstanceOrg:MonoBehaviour 
{
	AudioSource _audioSource;
	static GameSettingsInstanceOrg _instance;
	public static GameSettingsInstanceOrg instance {
		get {
			return _instance;
		}
	}
	public List<Car_Features> Cars=new List<Car_Features> ();
	[System.Serializable ()]
	public class Car_Features
	{
		public int id;
		public int Power;
		public int Weight;
		public int MaxSpeed;
		public int Price;
		public int MaxDriveForce;
		[Range(0.0f,1.0f)]public float AntiRoll;
		[Range(0.0f,3.0f)]public float TireFriction;
		public int MaxBrakeForce;
	}
	public Color ReflectionColor=new Color32(255, 184, 30, 255);
	public Color SpecularColor=new Color32(255, 184, 30, 255);
	public Color Default_CarColor=new Color32(58, 255, 182, 255);


	public Color32 GetMainColor()
	{
		return  Default_CarColor;
	}



	public void PlayButtonSound()
	{
		// Relies on Start having fetched the AudioSource; before Start runs, _audioSource is still
		// null.
		_audioSource.Play ();
	}

	void Start()
	{
		string GraphicValue = ZPlayerPrefs.GetString ("Graphic");

		_audioSource = GetComponent<AudioSource> ();
		// An empty or unrecognised saved value leaves the current quality level unchanged.
		if(GraphicValue=="low"){ 
			if (QualitySettings.GetQualityLevel () != 2) {
				QualitySettings.SetQualityLevel (2);
			}
		}
		else if(GraphicValue=="medium"){
			if (QualitySettings.GetQualityLevel () != 1) {
				QualitySettings.SetQualityLevel (1);
			}
		}
		else if(GraphicValue=="high"){
			if (QualitySettings.GetQualityLevel () != 0) {
				QualitySettings.SetQualityLevel (0);
			}
		}
	}

	public static int GetCash()
	{
		return ZPlayerPrefs.GetInt ("Cash");
	}

	public void ChangeGraphicLevel(GraphicType GT)
	{
		if(GT==GraphicType.High){
				QualitySettings.SetQualityLevel (0);
		}
		else if (GT == GraphicType.Medium) {
			QualitySettings.SetQualityLevel (1);
		} else if (GT == GraphicType.Low) {
			QualitySettings.SetQualityLevel (2);
		}	
		// For example, GraphicType.Medium is saved as "medium", which is the string that Start and
		// GetGraphicLevel compare against.
		ZPlayerPrefs.SetString ("Graphic", GT.ToString().ToLower());
		
	}
	public GraphicType GetGraphicLevel()
	{
		string GraphicValue = ZPlayerPrefs.GetString ("Graphic");
				
		if (GraphicValue == "low") {
			return GraphicType.Low;
		} else if (GraphicValue == "medium") {
			return GraphicType.Medium;
		} else if (GraphicValue == "high") {
			return GraphicType.High;
		} else {
			// A missing or unknown value is replaced with "medium", so the recursive call then
			// returns Medium.
			ZPlayerPrefs.SetString ("Graphic", GraphicType.Medium.ToString ().ToLower ());
			return GetGraphicLevel ();
		}
	}
	void Awake()
	{
		// A later copy destroys itself and returns before subscribing, so the sceneLoaded handler
		// is registered only once.
		if(_instance==null)
		{
			_instance=this;
			DontDestroyOnLoad (this.transform);		
		}else if(_instance!=this)
		{
			Destroy (this.gameObject);
			return;
		}

		SceneManager.sceneLoaded += delegate(Scene _scene, LoadSceneMode _mode) {
			//After load scene
			if(_scene.name.ToLower().Contains("play"))
			{
				if(GetGraphicLevel() == GraphicType.Low)
				{
					GameManager.instance.TrafficSystemReady.SetActive(false);
					GameManager.instance.TrafficSystemJalteNia.SetActive(true);
				}else{
					GameManager.instance.TrafficSystemReady.SetActive(true);
					GameManager.instance.TrafficSystemJalteNia.SetActive(false);
				}
			}
		};

	}

}
