/*
 * Keeps the player's options and session state on one object that survives level loads. Options
 * are read from PlayerPrefs on Awake and written back only by SavePlayerSettings or ResetSettings.
 * The banner and interstitial methods record what was asked for and pass the request to the
 * AdmobAd singleton.
 */
using UnityEngine;

public class PlayerSettings : MonoBehaviour {

	/// <summary>
	/// AI.Fire divides its hit-odds range by this, so a higher value makes bot shots land more
	/// often.
	/// </summary>
	public int difficulty = 2;
	public int graphicsLevel = 2;
	public float lookSensitivity = 0.5f;
	public float GUIResolution = 1f;
	public bool musicEnabled = true;
	public bool sfxEnabled = true;
	public string multiplayerName = "";
	public string db_Address = "http://127.0.0.1:8080/";

	public bool isServer;
	public bool gamePaused;
	public Teams team;
	public Loading loadingScreen;

	public bool showBanner;
	public bool allowBanner = true;
	public bool interstitialReady;
	public bool isPlaying;

	void Awake ()
	{
		// Kept across level loads; AI and PlayerStats look it up by its tag.
		DontDestroyOnLoad(transform.gameObject);
		if(loadingScreen == null)
			loadingScreen = GetComponent<Loading>();
		LoadPlayerSettings();
	}

	void OnLevelWasLoaded(int level)
	{
		// 0 logo, 1 main menu, 2 lobby: every other level is a mission
		isPlaying = level > 2;
		// the interstitial comes in during the mission and waits for the lobby
		if(isPlaying)
			CreateInterstitialAd();
	}

	public void ShowAdmobBanner()
	{
		showBanner = true;
		AdmobAd.Instance().ShowBannerAd();
	}

	public void HideAdmobBanner()
	{
		showBanner = false;
		AdmobAd.Instance().HideBannerAd();
	}

	public void CreateInterstitialAd()
	{
		// Marked not ready before each new request.
		interstitialReady = false;
		AdmobAd.Instance().LoadInterstitialAd();
	}

	public void LoadPlayerSettings()
	{
		difficulty = PlayerPrefs.GetInt("difficulty", 2);
		graphicsLevel = PlayerPrefs.GetInt("graphicsLevel", 2);
		lookSensitivity = PlayerPrefs.GetFloat("lookSensitivity", 0.5f);
		GUIResolution = PlayerPrefs.GetFloat("GUIResolution", 1f);
		// Flags are stored as ints: 1 reads as true, and any other value as false.
		musicEnabled = PlayerPrefs.GetInt("musicEnabled", 1) == 1;
		sfxEnabled = PlayerPrefs.GetInt("sfxEnabled", 1) == 1;
		multiplayerName = PlayerPrefs.GetString("multiplayerName", "");
	}

	public void SavePlayerSettings()
	{
		PlayerPrefs.SetInt("difficulty", difficulty);
		PlayerPrefs.SetInt("graphicsLevel", graphicsLevel);
		PlayerPrefs.SetFloat("lookSensitivity", lookSensitivity);
		PlayerPrefs.SetFloat("GUIResolution", GUIResolution);
		PlayerPrefs.SetInt("musicEnabled", musicEnabled ? 1 : 0);
		PlayerPrefs.SetInt("sfxEnabled", sfxEnabled ? 1 : 0);
		PlayerPrefs.SetString("multiplayerName", multiplayerName);
		PlayerPrefs.Save();
	}

	public void ResetSettings()
	{
		difficulty = 2;
		graphicsLevel = 2;
		lookSensitivity = 0.5f;
		GUIResolution = 1f;
		musicEnabled = true;
		sfxEnabled = true;
		multiplayerName = "";
		// These defaults match the fallbacks in LoadPlayerSettings and are written to PlayerPrefs
		// at once.
		SavePlayerSettings();
	}
}
