/*
 * One row of the server list: it holds the displayed host, player count and type, and joins the
 * stored address and port through the Multiplayer Manager found by tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerInfo : MonoBehaviour {

	public Text Host;
	public Text Players;
	public Text Type;
	public string ipAddress;
	public int port;
	public PlayerSettings playerSettings;
	private MultiplayerManager multiplayerManager;

	public void DestroyServerRow()
	{
		Destroy(gameObject);
	}

	// Called by the row's button
	public void JoinServer()
	{
		multiplayerManager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
		multiplayerManager.JoinServer(ipAddress, port);
	}
}
