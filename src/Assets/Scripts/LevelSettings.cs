/*
 * On scene start, finds the tagged multiplayer manager and gives it this level's spawn points,
 * collected by spawnTag, and the player prefab to spawn.
 */
using UnityEngine;

public class LevelSettings : MonoBehaviour
{
    public MultiplayerManager multiplayerManager;
    public Transform mpPlayer;
    public Transform mpEnemy;
    public string spawnTag;

    // Use this for initialization
    void Start()
    {
        multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
        multiplayerManager.spawnLocations = GameObject.FindGameObjectsWithTag(spawnTag);
        multiplayerManager.playerPrefab = mpPlayer;
    }
}
