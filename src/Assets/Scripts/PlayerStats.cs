/*
 * Tracks the player's health and kills and ends the mission. Zero health fails it; the passed flag
 * or reaching maxKills passes it. Three seconds after the mission ends, level 1, the main menu, is
 * loaded.
 */
using UnityEngine;

public class PlayerStats : MonoBehaviour {

	public float health = 100f;
	public int kills;
	public int maxKills;
	public bool missionPassed;
	public PlayerController playerController;

	float missionEnd = -1f;

	void Awake ()
	{
		// the mission is loaded: the main menu's loading screen goes
		GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>().loadingScreen.showLoading = false;
	}

	void Update ()
	{
		if(missionEnd == -1f)
		{
			// After EndMission, missionEnd is no longer -1, so the mission ends only once. A
			// maxKills of 0 sets no kill target.
			if(health <= 0)
				EndMission("Mission Failed");
			else if(missionPassed || (maxKills > 0 && kills >= maxKills))
				EndMission("Mission Passed");
		}
		else if(Time.time - missionEnd > 3f)
		{
			Application.LoadLevel(1);
		}
	}

	void EndMission (string message)
	{
		missionEnd = Time.time;
		playerController.playerHud.bigInfo = message;
		playerController.playerHud.bigInfoT = 3f;
	}

	public void GetHit(float damage)
	{
		health -= damage;
	}
}
