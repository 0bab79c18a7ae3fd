/*
 * Enables the mission object, controller script and UI for the team chosen in PlayerSettings when
 * the scene starts.
 */
using UnityEngine;

public class City : MonoBehaviour {

	public PlayerSettings playerSettings;
	
	public CityRobberyCop cityRobberyCopScript;
	public CityRobberyRobber cityRobberyRobberScript;
	
	public GameObject copMission;
	public GameObject robberMission;
	
	public GameObject copsUI;
	public GameObject robbersUI;
	
	// Use this for initialization
	void Start () {
	
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		
		// Only the chosen side's objects are switched on here; a team other than COP or ROBBER
		// leaves both missions as they were set in the scene.
		if(playerSettings.team == Teams.COP) {
			copMission.SetActive(true);
			cityRobberyCopScript.enabled = true;
			copsUI.SetActive(true);
		}
		
		if(playerSettings.team == Teams.ROBBER) {
			robberMission.SetActive(true);
			cityRobberyRobberScript.enabled = true;
			robbersUI.SetActive(true);
			
		}
	
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
