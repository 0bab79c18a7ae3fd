/*
 * Reads the team from the Player Settings object and enables the matching side: for COP the cop
 * mission, the BetRobberyCop script and the cops UI, for ROBBER the robber counterparts; any other
 * team enables neither.
 */
using UnityEngine;

public class BetCenter : MonoBehaviour {
	
	public PlayerSettings playerSettings;
	public BetRobberyCop betRobberyCopScript;
	public BetRobberyRobber betRobberyRobberScript;
	public GameObject copMission, robberMission;
	public GameObject copsUI, robbersUI;

	
	// Use this for initialization
	void Start () {
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
		
		if (playerSettings.team == Teams.COP)
		{
			copMission.SetActive(true);
			betRobberyCopScript.enabled = true;
			copsUI.SetActive(true);
		}
		
		if (playerSettings.team == Teams.ROBBER)
		{
			robberMission.SetActive(true);
			betRobberyRobberScript.enabled = true;
			robbersUI.SetActive(true);
		}
	}
}
