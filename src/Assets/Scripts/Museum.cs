/*
 * Turns on the museum mission's objects, script and UI for the team stored in the player settings
 * found by tag: the cop set for Teams.COP and the robber set for Teams.ROBBER. Any other team
 * leaves both sets as they were in the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Museum : MonoBehaviour {
	
	// Player Settings Script
	public PlayerSettings playerSettings;
	
	// Mission Script
	public MuseumRobberyCop museumRobberyCopScript;
	public MuseumRobberyRobber museumRobberyRobberScript;

	public GameObject copMission;
	public GameObject robberMission;

	public GameObject copsUI;
	public GameObject robbersUI;

	// Use this for initialization
	void Start () {
		// Get Player Settings
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();

		// Cops
		if(playerSettings.team == Teams.COP) {
			copMission.SetActive(true);
			museumRobberyCopScript.enabled = true;
			copsUI.SetActive(true);
		}

		// Robbers
		if(playerSettings.team == Teams.ROBBER) {
			robberMission.SetActive(true);
			museumRobberyRobberScript.enabled = true;
			robbersUI.SetActive(true);
		}
	}	
}
