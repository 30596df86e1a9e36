/*
 * On start, requests a remote file once and stores in the AdsCheck player preference whether the
 * request succeeded.
 */
using System.Collections;
using UnityEngine;

public class AdsCheck: MonoBehaviour
{
    void Start()
	{
	 StartCoroutine (Connect());
	}

    public IEnumerator Connect()
	{
	WWW www = new WWW ("http://game-studio.example/game/false.txt");
	 yield return www;

	// Any request error counts as failure and stores 0; otherwise 1.
	if (!string.IsNullOrEmpty (www.error)) 
	{
            Debug.Log("Tapmadi");
            PlayerPrefs.SetInt("AdsCheck", 0);
	}
	else{

       Debug.Log("Tapdi");
       PlayerPrefs.SetInt("AdsCheck", 1);
    
	}
	www.Dispose ();
	}

}
