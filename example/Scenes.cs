// The game's scenes as the host builds them, in build order: each holds the game's own scripts and only what they
// look up or are handed, with blank placeholders for the art.
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
	/// <summary>
	/// Build indices: PlayerSettings counts any level above Lobby as a mission, and PlayerStats
	/// loads MainMenu three seconds after a mission ends.
	/// </summary>
	public const int Logo = 0, MainMenu = 1, Lobby = 2;

	public static void Register()
	{
		Engine.RegisterScene(Logo, "Logo", BuildLogo);
		Engine.RegisterScene(MainMenu, "Main Menu", BuildMainMenu);
		Engine.RegisterScene(Lobby, "Lobby", BuildLobby);
		RegisterMissions();
		RegisterCoop();
	}

	// The logo, and the objects that live across levels.
	static void BuildLogo()
	{
		Fill(Make<logo>("Logo"));

		// The tag is how AI and PlayerStats find these settings in their Awake.
		GameObject settings = Make("Player Settings", tag: "Player Settings");
		PlayerSettings playerSettings = settings.AddComponent<PlayerSettings>();
		playerSettings.db_Address = HostSettings.masterServer;
		playerSettings.loadingScreen = Fill(settings.AddComponent<Loading>());
		// This relies on Fill having put a blank object in loadingSc2 if it was empty; that object
		// starts hidden.
		playerSettings.loadingScreen.loadingSc2.SetActive(false);

		GameObject manager = Make("Multiplayer Manager", tag: "Multiplayer Manager");
		manager.AddComponent<NetworkView>();
		MPUIWarnings warnings = manager.AddComponent<MPUIWarnings>();
		// Five inactive warnings, so ShowWarning takes ids 0 to 4.
		warnings.warnings = new GameObject[5];
		for (int i = 0; i < warnings.warnings.Length; i++)
			warnings.warnings[i] = Make("Warning " + i, manager.transform, false);
		manager.AddComponent<MasterServerTools>();
		MultiplayerManager multiplayerManager = manager.AddComponent<MultiplayerManager>();
		multiplayerManager.port = HostSettings.port;
		multiplayerManager.serverId = HostSettings.serverId;

		GameObject music = Make("Music", tag: "Music");
		music.AddComponent<AudioSource>();
		Fill(music.AddComponent<Music>());

		Make<AdmobAdListener>("Admob Ad Listener");
	}

	static void BuildMainMenu()
	{
		MainMenu menu = Make<MainMenu>("Main Menu");
		// The menu arrays keep the lengths MainMenu gives them; each entry gets an Animation whose
		// show and hide clips of 0.5 s are passed to Clips as name and length pairs.
		for (int i = 0; i < menu.MenusTransform.Length; i++)
			menu.MenusTransform[i] = Clips(Make<RectTransform>("Menu " + i, menu.transform).gameObject, "MenuShow", 0.5f, "MenuHide", 0.5f).transform;
		for (int i = 0; i < menu.MPMenusTransform.Length; i++)
			menu.MPMenusTransform[i] = Clips(Make<RectTransform>("MP Menu " + i, menu.transform).gameObject, "MenuShow2", 0.5f, "MenuHide2", 0.5f).transform;
		// Fill skips a null array but fills its null elements, so when Fill(menu) runs this array
		// of six becomes blank sprites named missions0 to missions5.
		menu.missions = new Sprite[6];
		menu.loadingMsg = Make<Text>("loadingMsg", menu.transform).gameObject;
		menu.mpIName = Make<Text>("mpIName", menu.transform, false);
		menu.mpIName.text = "Please enter a name!";

		GameObject serverRow = Engine.Prefab("Server Row");
		menu.serverRow = serverRow.AddComponent<Text>();
		ServerInfo serverInfo = Fill(serverRow.AddComponent<ServerInfo>());
		// Pressing the row calls JoinServer, which finds the Multiplayer Manager by tag.
		serverRow.AddComponent<Button>().onClick.AddListener(serverInfo.JoinServer);

		GameObject topRow = Engine.Prefab("Top Player Row");
		menu.topPlayerInfo = topRow.AddComponent<Text>();
		Fill(topRow.AddComponent<TopPlayerInfo>());
		// Fill runs last, so it keeps every field set above and gives blanks only to those still
		// empty.
		Fill(menu);

		GameObject camera = Make("Menu Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<TouchCamera>();
	}

	static void BuildLobby()
	{
		Lobby lobby = Make<Lobby>("Lobby");
		lobby.missions = new Sprite[6];
		lobby.chat = BuildChat();
		// The lobby types into the same InputField the Chat holds.
		lobby.chatInput = lobby.chat.inputField;
		lobby.readyButtonText = Make<Text>("readyButtonText", lobby.transform);
		lobby.readyButtonText.text = "I'm ready";
		Fill(lobby);
	}

	// The "Chat" object of the lobby and the levels: its lines and its input.
	static Chat BuildChat()
	{
		Chat chat = Make<Chat>("Chat", tag: "Chat");
		// The line count comes from the Chat's own array length.
		for (int i = 0; i < chat.chatLines.Length; i++)
			chat.chatLines[i] = Make<Text>("Chat line " + i, chat.transform);
		chat.inputField = Make<InputField>("ChatInput", chat.transform);
		chat.ChatInput = chat.inputField.gameObject;
		return chat;
	}
}
