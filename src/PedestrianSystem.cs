using UnityEngine;

public class PedestrianSystem : MonoBehaviour
{
	public static PedestrianSystem instance;

	[HideInInspector]
	public Transform PlayerCar;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Saves the drive's stats that GameManager keeps: its revenue goes to the cash, its km to the
	/// total.
	/// </summary>
	public void statsSave()
	{
		ZPlayerPrefs.SetInt("Cash", GameSettingsInstanceOrg.GetCash() + (int)GameManager.instance.revenueCoin);
		ZPlayerPrefs.SetFloat("KM", ZPlayerPrefs.GetFloat("KM") + GameManager.instance.KM);
	}
}
