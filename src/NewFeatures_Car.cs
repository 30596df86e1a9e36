/*
 * Holds references to a car's lights, signals and sensors, and lets other code read its speed or
 * switch its driving components on and off together. Start collects those components once, so
 * toggling before Start runs acts on an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewFeatures_Car : MonoBehaviour
{
    [Header("Ön Işıklar")]
    public GameObject FrontLights;

    [Header("Arka Fren Işıkları")]
    public GameObject BackBrakeLights;

    [Header("Sinyaller")]
    public GameObject Front_RightSignal;
    public GameObject Front_LeftSignal;
    public GameObject Back_RightSignal;
    public GameObject Back_LeftSignal;

    public Transform FrontSensor;
    public Transform BackSensor;

    List<Behaviour> _scripts = new List<Behaviour>();
    

    public void Start()
    {
        _scripts = GetScripts();
    }
    public float GetSpeed()
    {
        // Looks up Drivetrain on every call instead of using the cached list.
        return GetComponent<Drivetrain>().speed;
    }

    public void ActiveOrDeacriveControls(bool _status)
    {
        foreach (var item in _scripts)
        {
            item.enabled = _status;
        }
    }

    List<Behaviour> GetScripts()
    {
        return new List<Behaviour>() {
        GetComponent<Drivetrain>(),
        GetComponent<AerodynamicResistance>(),
        GetComponent<SoundController>(),
        GetComponent<Axles>(),
        GetComponent<AxisCarController>(),GetComponent<BrakeLights>()

        };
    }
}
