/*
 * Awake stores this component in the static instance, where other code sets playerCar.
 */
using UnityEngine;

public class CarCamera : MonoBehaviour
{
	public static CarCamera instance;

	[HideInInspector]
	public Transform playerCar;

	void Awake()
	{
		instance = this;
	}
}
