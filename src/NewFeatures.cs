/*
 * Awake publishes this component as instance, and parking_isForward starts true.
 */
using UnityEngine;

public class NewFeatures : MonoBehaviour
{
	public static NewFeatures instance;

	[HideInInspector]
	public bool parking_isForward = true;

	void Awake()
	{
		instance = this;
	}
}
