/*
 * Turns on either the cop or the robber mission objects, mission script and HUD, depending on the
 * team stored in the scene's tagged PlayerSettings object.
 */
using UnityEngine;

public class Casino : MonoBehaviour
{
	public PlayerSettings playerSettings;

	public CasinoRobberyCop casinoRobberyCopScript;
	public CasinoRobberyRobber casinoRobberyRobberScript;

	public GameObject copMission;
	public GameObject robberMission;

	public GameObject copsUI;
	public GameObject robbersUI;
	void  Start ()
	{
		playerSettings = GameObject.FindGameObjectWithTag ("Player Settings").GetComponent<PlayerSettings> ();

		// The two checks are independent, so a team value that is neither COP nor ROBBER leaves
		// both missions inactive.
		if (playerSettings.team == Teams.COP) {
			copMission.SetActive (true);
			casinoRobberyCopScript.enabled = true;
			copsUI.SetActive (true);
		}

		if (playerSettings.team == Teams.ROBBER) {
			robberMission.SetActive (true);
			casinoRobberyRobberScript.enabled = true;
			robbersUI.SetActive (true);
		}
	}
	
	void Update () 
	{
	
	}
}
