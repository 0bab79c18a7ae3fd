/*
 * Reports this server's status to a master-server web script and tracks consecutive failed
 * reports. Update keeps serverOffline true while three or more reports in a row have failed.
 * SendServerPulse is a coroutine, so it must be started with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MasterServerTools : MonoBehaviour
{
    public MultiplayerManager multiplayerManager;
    int masterServerFails;
    public bool serverOffline;

    // Use this for initialization
    void Start()
    {
        multiplayerManager = GetComponent<MultiplayerManager>();
        masterServerFails = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (masterServerFails >= 3)
        {
            serverOffline = true;
        }
        else
        {
            serverOffline = false;
        }
    }

    public IEnumerator SendServerPulse(int serverId, int status, int players)
    {
        string url = multiplayerManager.playerSettings.db_Address + "masterserver.php?action=pulse" + "&serverid=" + serverId + "&status=" + status + "&players=" + players;
        WWW www = new WWW(url);
        yield return www;
        // Any reply other than this exact text counts as one failure, and a single matching reply
        // resets the streak to zero.
        if (www.text != "1succes")
        {
            masterServerFails = masterServerFails + 1;
        }
        else
        {
            masterServerFails = 0;
        }
    }
}
