/*
 * On scene start, locates the tagged multiplayer manager and enables either the cop group (for
 * SWAT) or the robber group (for ROBBER) of mission, UI and settings objects. The group for the
 * other team is not changed, and any other team value enables no group.
 */
using UnityEngine;

public class CoopMuseum : MonoBehaviour
{
    public MultiplayerManager multiplayerManager;

    public GameObject copMission;
    public GameObject robberMission;
    public GameObject copsUI;
    public GameObject robbersUI;
    public GameObject copSettings;
    public GameObject robberSettings;

    void Start()
    {
        multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
        if (multiplayerManager.team == Teams.SWAT)
        {
            copMission.SetActive(true);
            copsUI.SetActive(true);
            copSettings.SetActive(true);
        }
        if (multiplayerManager.team == Teams.ROBBER)
        {
            robberMission.SetActive(true);
            robbersUI.SetActive(true);
            robberSettings.SetActive(true);
        }
    }

}
