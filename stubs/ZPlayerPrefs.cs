// Stand-in for ZPlayerPrefs, the outside package that keeps saved values behind a password and
// salt: this plain replacement keeps them in PlayerPrefs as they are.
using UnityEngine;

public static class ZPlayerPrefs
{
	public static void Initialize(string _password, string _salt)
	{
	}

	public static int GetInt(string _key)
	{
		return PlayerPrefs.GetInt(_key);
	}

	public static float GetFloat(string _key)
	{
		return PlayerPrefs.GetFloat(_key);
	}

	public static string GetString(string _key)
	{
		return PlayerPrefs.GetString(_key);
	}

	public static void SetInt(string _key, int _value)
	{
		PlayerPrefs.SetInt(_key, _value);
	}

	public static void SetFloat(string _key, float _value)
	{
		PlayerPrefs.SetFloat(_key, _value);
	}

	public static void SetString(string _key, string _value)
	{
		PlayerPrefs.SetString(_key, _value);
	}
}
