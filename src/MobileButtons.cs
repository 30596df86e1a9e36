using UnityEngine;

public class MobileButtons : MonoBehaviour
{
	public static MobileButtons instance;

	// The XP popup; its first child holds the Text
	public GameObject AddXPText;

	[HideInInspector]
	public Transform CurrentVehicle;

	void Awake()
	{
		instance = this;
	}
}
