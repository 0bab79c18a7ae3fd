// The co-op levels of missions 1..6 and the team deathmatch level, which MultiplayerManager loads by build index. Each co-op
// level holds both teams' sides, off: the mission object (the team's MP script, its team mates of the intro, the spawn
// points the server's bots take), the UI and the LevelSettings with the players' spawn points; beside them the "Chat" object
// and the level's Coop* controller, which switches on the side of the manager's team. Positions follow what the scripts test: their safes, stairs and checkpoints.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
	/// <summary>
	/// This comes right after the co-op levels: CoopLevel maps missions 1..6 to build indices
	/// 9..14.
	/// </summary>
	public const int Tdm = 15;

	// The co-op level of a mission (1 bank, 2 casino, 3 city, 4 museum, 5 bank 2, 6 bet center).
	public static int CoopLevel(int mission) => 8 + mission;

	static void RegisterCoop()
	{
		Engine.RegisterScene(CoopLevel(1), "MP Bank Robbery", BuildCoopBankRobbery);
		Engine.RegisterScene(CoopLevel(2), "MP Casino Robbery", BuildCoopCasinoRobbery);
		Engine.RegisterScene(CoopLevel(3), "MP City Robbery", BuildCoopCityRobbery);
		Engine.RegisterScene(CoopLevel(4), "MP Museum Robbery", BuildCoopMuseumRobbery);
		Engine.RegisterScene(CoopLevel(5), "MP Bank Robbery 2", BuildCoopBankRobbery2);
		Engine.RegisterScene(CoopLevel(6), "MP Bet Robbery", BuildCoopBetRobbery);
		Engine.RegisterScene(Tdm, "TDM", BuildTdm);
	}

	// The robbers' safe: x 5..20, z -27.4..-7.4.
	static void BuildCoopBankRobbery()
	{
		// Each side is named by its own team and given the team it fights. The cops' side spawns
		// Robber Bots at the Robbers spawn points and has the SWATS as team mates; the robbers'
		// side is the mirror.
		CoopSide cops = new CoopSide("cop", Teams.ROBBER, Vector3.zero, 0f);
		MPBankRobberyCOP cop = cops.Script<MPBankRobberyCOP>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-1.5f, 0, 4), new Vector3(1.5f, 0, 4)),
			cops.Spawns("Robbers", 15, new Vector3(0, 0, 15), new Vector3(0, 0, 30)));
		cop.stairs = cops.Spot("stairs", new Vector3(0, 0, 20));
		Finish(cop);

		CoopSide robbers = new CoopSide("robber", Teams.COP, Vector3.zero, 0f);
		MPBankRobberyROBBER robber = robbers.Script<MPBankRobberyROBBER>(robbers.Spawns("SWATS", 15, new Vector3(0, 0, 15), new Vector3(0, 0, 30)),
			robbers.Bots("Robbers", 5, Teams.ROBBER, new Vector3(-4, 0, 3), new Vector3(4, 0, 3)));
		robber.stairs = robbers.Spot("stairs", new Vector3(0, 0, 10));
		Finish(robber);

		Controller<CoopBank>(cops, robbers);
	}

	// The robbers' safe: x 5.8..29, z 17.5..34.5; the stairs beyond it.
	static void BuildCoopBankRobbery2()
	{
		CoopSide cops = new CoopSide("cop", Teams.ROBBER, Vector3.zero, 0f);
		MPBankRobbery2COP cop = cops.Script<MPBankRobbery2COP>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-1.5f, 0, 4), new Vector3(1.5f, 0, 4)),
			cops.Spawns("Robbers", 17, new Vector3(0, 0, 15), new Vector3(0, 0, 30)));
		cop.stairs = cops.Spot("stairs", new Vector3(0, 0, 20));
		Finish(cop);

		CoopSide robbers = new CoopSide("robber", Teams.COP, Vector3.zero, 0f);
		// Here the robbers' SWATS come in from -z, behind their start.
		MPBankRobbery2ROBBER robber = robbers.Script<MPBankRobbery2ROBBER>(robbers.Spawns("SWATS", 18, new Vector3(0, 0, -15), new Vector3(0, 0, -30)),
			robbers.Bots("Robbers", 5, Teams.ROBBER, new Vector3(-4, 0, 3), new Vector3(4, 0, 3)));
		robber.stairs = robbers.Spot("stairs", new Vector3(17, 0, 38));
		Finish(robber);

		Controller<CoopBank>(cops, robbers);
	}

	// The robbers start short of their safe (x 10.5..31, z 73..88.5); the SWATS come in behind them.
	static void BuildCoopCasinoRobbery()
	{
		CoopSide cops = new CoopSide("cop", Teams.ROBBER, Vector3.zero, 0f);
		MPCasinoRobberyCOP cop = cops.Script<MPCasinoRobberyCOP>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-1.5f, 0, 4), new Vector3(1.5f, 0, 4)),
			cops.Spawns("Robbers", 15, new Vector3(0, 0, 15), new Vector3(0, 0, 30)));
		cop.stairs = cops.Spot("stairs", new Vector3(0, 0, 25));
		Finish(cop);

		Vector3 start = new Vector3(20, 0, 60);
		CoopSide robbers = new CoopSide("robber", Teams.COP, start, 0f);
		MPCasinoRobberyROBBER robber = robbers.Script<MPCasinoRobberyROBBER>(robbers.Spawns("SWATS", 15, new Vector3(20, 0, 45), new Vector3(20, 0, 30)),
			robbers.Bots("Robbers", 5, Teams.ROBBER, start + new Vector3(-4, 0, 3), start + new Vector3(4, 0, 3)));
		robber.stairs = robbers.Spot("stairs", new Vector3(20, 0, 50));
		Finish(robber);

		Controller<CoopCasino>(cops, robbers);
	}

	// A street along x: the cops come down it from x 100 toward the jewelry store (x 3.05..17.81, z -105.96..-71.534),
	// the robbers start at the store's door and flee up it to their car, past the SWAT trucks.
	static void BuildCoopCityRobbery()
	{
		Vector3 copStart = new Vector3(100, 0, -60);
		CoopSide cops = new CoopSide("cop", Teams.ROBBER, copStart, 270f);
		MPCityRobberyCOP cop = cops.Script<MPCityRobberyCOP>(cops.Bots("SWATS", 2, Teams.COP, copStart + new Vector3(-3, 0, 2), copStart + new Vector3(-3, 0, -2)),
			cops.Spawns("Robbers", 15, new Vector3(85, 0, -60), new Vector3(30, 0, -75)));
		Finish(cop);

		Vector3 start = new Vector3(10, 0, -62);
		CoopSide robbers = new CoopSide("robber", Teams.COP, start, 180f);
		// No robber team mates here, so Script sets neither Robbers nor RobberAI.
		MPCityRobberyROBBER robber = robbers.Script<MPCityRobberyROBBER>(robbers.Spawns("SWATS", 15, new Vector3(30, 0, -58), new Vector3(105, 0, -56)), null);
		robber.Civilians = Clips(Make("Civilians", robbers.mission.transform), "handsup 1", 1f).gameObject;
		JewelryStore(robber, robbers.mission.transform);
		robber.swatTrucks = robbers.Trucks(3, new Vector3(130, 0, -53.7f), new Vector3(20, 0, 0), 270f);
		robber.checkpoint1 = robbers.Spot("checkpoint1", new Vector3(25, 0, -65));
		Finish(robber);
		// Set after Finish, whose Fill would otherwise leave a placeholder in it.
		robber.stealButtonId = null;

		Controller<CoopCity>(cops, robbers);
	}

	// The cops go in west (-x) from the door; the robbers start by their safe (x -90.5..-72.5, z -9.5..10) and are
	// out at x > -3. The checkpoints mark the rooms and corridors the scripts test the player's way through.
	static void BuildCoopMuseumRobbery()
	{
		CoopSide cops = new CoopSide("cop", Teams.ROBBER, Vector3.zero, 270f);
		MPMuseumRobberyCOP cop = cops.Script<MPMuseumRobberyCOP>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-3, 0, -1.5f), new Vector3(-3, 0, 1.5f)),
			cops.Spawns("Robbers", 15, new Vector3(-15, 0, 0), new Vector3(-30, 0, 0)));
		cop.checkpoints = cops.Spots("checkpoints", new Vector3(0, 0, -4), new Vector3(0, 0, 4), new Vector3(-6, 0, 0),
			new Vector3(-20, 0, -8), new Vector3(-20, 0, 8), new Vector3(-30, 0, 0));
		Finish(cop);

		// SWATAI goes up to 32 and MPAI fills up to 33 spawn points: the scene's arrays are that long.
		Vector3 start = new Vector3(-60, 0, 0);
		CoopSide robbers = new CoopSide("robber", Teams.COP, start, 270f);
		MPMuseumRobberyROBBER robber = robbers.Script<MPMuseumRobberyROBBER>(robbers.Spawns("SWATS", 33, new Vector3(-45, 0, 0), new Vector3(-30, 0, 0)),
			robbers.Bots("Robbers", 5, Teams.ROBBER, start + new Vector3(-2, 0, -3), start + new Vector3(-2, 0, 3)));
		robber.checkpoints = robbers.Spots("checkpoints", new Vector3(-50, 0, -10), new Vector3(-50, 0, 10), new Vector3(-50, 0, -5),
			new Vector3(-30, 0, 5), new Vector3(-25, 0, 3), new Vector3(-25, 0, -3), new Vector3(-20, 0, 5), new Vector3(-20, 0, -5));
		Finish(robber);

		Controller<CoopMuseum>(cops, robbers);
	}

	// The bet center's doors serve both scripts. The robbers crack the glass door near the start; their partner opens the
	// second door (at -12.7, -1.7, -24.6) and the safe (x -20.0..-15.6, z -27.1..-21.7); the way out is +x.
	static void BuildCoopBetRobbery()
	{
		// The doors are built once, and the same objects go to both scripts.
		GameObject[] doors = BetDoors();

		CoopSide cops = new CoopSide("cop", Teams.ROBBER, Vector3.zero, 0f);
		MPBetRobberyCOP cop = cops.Script<MPBetRobberyCOP>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-1.5f, 0, 4), new Vector3(1.5f, 0, 4)),
			cops.Spawns("Robbers", 15, new Vector3(-15, 0, -5), new Vector3(-30, 0, -20)));
		cop.checkpoint1 = cops.Spot("checkpoint1", new Vector3(-10, 0, 0));
		SetBetDoors(cop, doors);
		Finish(cop);

		CoopSide robbers = new CoopSide("robber", Teams.COP, Vector3.zero, 0f);
		MPBetRobberyROBBER robber = robbers.Script<MPBetRobberyROBBER>(robbers.Spawns("SWATS", 15, new Vector3(15, 0, 5), new Vector3(30, 0, 5)), null);
		robber.crackButton = robbers.Prompt("crackButton");
		robber.hackButton = robbers.Prompt("hackButton");
		SetBetDoors(robber, doors);
		robber.alarm = Make<AudioSource>("alarm").gameObject;
		robber.checkpoint1 = robbers.Spot("checkpoint1", new Vector3(0, 0, -5));
		robber.checkpoint2 = robbers.Spot("checkpoint2", new Vector3(10, 0, 0));
		robber.checkpoint3 = robbers.Spot("checkpoint3", new Vector3(25, 0, 0));
		robber.swatTrucks = robbers.Trucks(4, new Vector3(-49.6f, 0, 40), new Vector3(73.1f, 0, 0), 180f);
		Finish(robber);

		Controller<CoopBet>(cops, robbers);
	}

	// Two teams' spawn points 40 m apart across open ground, the player prefab of each, the menu panels off, the grenades.
	static void BuildTdm()
	{
		BuildChat();
		TDMLevel tdm = Make<TDMLevel>("TDM Level");
		tdm.spawnTags = new[] { "Cops Spawn", "Robbers Spawn" };
		// Four spawn points per team, at x -4.5, -1.5, 1.5 and 4.5. The robbers' points at z 20
		// are turned 180° to face the cops' points at z -20.
		for (int i = 0; i < 4; i++)
		{
			Make(tdm.spawnTags[0] + " " + i, tag: tdm.spawnTags[0]).transform.position = new Vector3(i * 3 - 4.5f, 0, -20);
			GameObject robberSpawn = Make(tdm.spawnTags[1] + " " + i, tag: tdm.spawnTags[1]);
			robberSpawn.transform.position = new Vector3(i * 3 - 4.5f, 0, 20);
			robberSpawn.transform.eulerAngles = new Vector3(0, 180, 0);
		}
		tdm.copsPlayer = PlayerPrefab("Cop Player");
		tdm.robbersPlayer = PlayerPrefab("Robber Player");

		tdm.pausePanel = Make("pausePanel", tdm.transform, false);
		tdm.resumeButton = Make<Button>("resumeButton", tdm.pausePanel.transform);
		tdm.disconnectButton = Make<Button>("disconnectButton", tdm.pausePanel.transform);
		tdm.mainPanel = Make("mainPanel", tdm.transform, false);
		tdm.copsTeamButton = Make<Button>("copsTeamButton", tdm.mainPanel.transform);
		// Listeners run in the order added, so the team (1 cops, 2 robbers) is chosen before
		// UpdateInactivity runs.
		tdm.copsTeamButton.onClick.AddListener(() => tdm.SelectTeam(1));
		tdm.copsTeamButton.onClick.AddListener(tdm.UpdateInactivity);
		tdm.copsTeamButtonText = Make<Text>("copsTeamButtonText", tdm.copsTeamButton.transform);
		tdm.copsTeamButtonText.text = "Cops";
		tdm.robbersTeamButton = Make<Button>("robbersTeamButton", tdm.mainPanel.transform);
		tdm.robbersTeamButton.onClick.AddListener(() => tdm.SelectTeam(2));
		tdm.robbersTeamButton.onClick.AddListener(tdm.UpdateInactivity);
		tdm.robbersTeamButtonText = Make<Text>("robbersTeamButtonText", tdm.robbersTeamButton.transform);
		tdm.robbersTeamButtonText.text = "Robbers";
		tdm.selectTeamText = Make<Text>("selectTeamText", tdm.mainPanel.transform);
		tdm.copsPlayers = Make<Text>("copsPlayers", tdm.mainPanel.transform);
		tdm.robbersPlayers = Make<Text>("robbersPlayers", tdm.mainPanel.transform);
		for (int i = 0; i < tdm.infoMessages.Length; i++)
			tdm.infoMessages[i] = Make<Text>("infoMessages " + i, tdm.mainPanel.transform);
		tdm.copsWonPanel = Make("copsWonPanel", tdm.transform, false);
		tdm.copBestName = Make<Text>("copBestName", tdm.copsWonPanel.transform);
		tdm.robbersWonPanel = Make("robbersWonPanel", tdm.transform, false);
		tdm.robberBestName = Make<Text>("robberBestName", tdm.robbersWonPanel.transform);
		tdm.timeOutPanel = Make("timeOutPanel", tdm.transform, false);
		tdm.startMessage = Make("startMessage", tdm.transform, false);
		Fill(tdm);
		// These are the throw command's networked grenades: type 1 frag and type 2 stun.
		Grenade("MP Grenade", 1, true);
		Grenade("MP Stun Grenade", 2, true);
	}

	// The level's controller, handed both sides, and the "Chat" object.
	static void Controller<T>(CoopSide cops, CoopSide robbers) where T : MonoBehaviour
	{
		BuildChat();
		T controller = Make<T>(typeof(T).Name);
		SetField(controller, "copMission", cops.mission);
		SetField(controller, "copsUI", cops.ui);
		SetField(controller, "copSettings", cops.settings);
		SetField(controller, "robberMission", robbers.mission);
		SetField(controller, "robbersUI", robbers.ui);
		SetField(controller, "robberSettings", robbers.settings);
	}

	// Placeholders for the rest of a level script's art; the player it follows is the one MultiplayerManager spawns.
	static void Finish(MonoBehaviour script)
	{
		Fill(script);
		// Player is cleared after Fill, so the script follows the player MultiplayerManager spawns
		// and not a placeholder.
		SetField(script, "Player", null);
	}

	// The networked player: a body the bots' rays hit, its NetworkView and health, its controller and HUD.
	static Transform PlayerPrefab(string name)
	{
		GameObject player = Engine.Prefab(name);
		player.tag = "Player";
		player.AddComponent<NetworkView>();
		player.AddComponent<MPPlayerSettings>();
		PlayerController controller = player.AddComponent<PlayerController>();
		controller.playerHud = Make<PlayerHud>("playerHud", player.transform);
		controller.playerHud.bigInfoText = Make<Text>("bigInfoText", controller.playerHud.transform);
		Body(player);
		player.AddComponent<AudioSource>();
		// Fill runs last, after the HUD and its text are set.
		Fill(controller);
		return player.transform;
	}

	// A networked bot of a team: MPAI with its clips, voice, agent and body.
	static MPAI CoopBot(GameObject go, Teams team)
	{
		go.tag = "Enemy";
		MPAI mpai = go.AddComponent<MPAI>();
		mpai.Team = team;
		go.AddComponent<NetworkView>();
		mpai.animation = Clips(go, "BOT_Idle", 2f, "BOT_Run", 0.8f, "BOT_Fire", 0.2f, "BOT_Hit", 0.4f, "BOT_Die", 1.2f);
		mpai.audio = go.AddComponent<AudioSource>();
		mpai.navAgent = go.AddComponent<NavMeshAgent>();
		Body(go);
		Fill(mpai);
		// found in play: Fill would hand them placeholders
		mpai.Enemy = null;
		mpai.navCheckpoint = null;
		// Four empty slots for the enemies found in play.
		mpai.Enemies = new GameObject[4];
		return mpai;
	}

	// One team's side of a co-op level: the mission object, the UI and the settings object, all off until the controller
	// switches them on. The settings hold the LevelSettings, the players' spawn points and the two prefabs.
	class CoopSide : SceneSide
	{
		public readonly GameObject mission, ui, settings;
		readonly LevelSettings levelSettings;
		readonly Vector3 start;

		public CoopSide(string team, Teams enemy, Vector3 start, float yaw)
		{
			this.start = start;
			mission = holder = Make(team + "Mission", active: false);
			ui = Make(team + "sUI", active: false);
			settings = Make(team + "Settings", active: false);
			levelSettings = settings.AddComponent<LevelSettings>();
			levelSettings.spawnTag = team == "cop" ? "Cops Spawn" : "Robbers Spawn";
			// Each side builds its own player prefab and its own prefab of the enemy bot.
			levelSettings.mpPlayer = PlayerPrefab(team == "cop" ? "Cop Player" : "Robber Player");
			levelSettings.mpEnemy = CoopBot(Engine.Prefab(enemy == Teams.COP ? "SWAT Bot" : "Robber Bot"), enemy).transform;
			Quaternion facing = Quaternion.Euler(0, yaw, 0);
			for (int i = 0; i < 4; i++)
			{
				GameObject spawn = Make(levelSettings.spawnTag + " " + i, settings.transform, tag: levelSettings.spawnTag);
				// The spawn points sit two by two around the start, turned by yaw: (±1.5, 0) and
				// then (±1.5, -2). -i / 2 truncates toward zero, so i = 1 gives 0, and i = 2 and 3
				// give -1.
				spawn.transform.position = start + facing * new Vector3(i % 2 * 3 - 1.5f, 0, -i / 2 * 2);
				spawn.transform.rotation = facing;
			}
		}

		// The team script on the mission object, with the fields every level script has by name: the level settings, both
		// teams' transforms and the AI arrays Start and MPAI fill, the blood effect, what the intro's gunfire sounds from and
		// the pause and end panels (off) under the team's UI.
		public T Script<T>(Transform[] swats, Transform[] robbers) where T : MonoBehaviour
		{
			T script = mission.AddComponent<T>();
			SetField(script, "levelSettings", levelSettings);
			SetField(script, "SWATS", swats);
			// SWATAI always has the length of SWATS; Robbers and RobberAI are set only when
			// robbers are given.
			SetField(script, "SWATAI", new MPAI[swats.Length]);
			if (robbers != null)
			{
				SetField(script, "Robbers", robbers);
				SetField(script, "RobberAI", new MPAI[robbers.Length]);
			}
			// Only public fields are matched. A "blood" field gets a new blood prefab, and each
			// field starting with shootingSounds gets its own AudioSource under the mission.
			foreach (FieldInfo field in typeof(T).GetFields())
			{
				if (field.Name == "blood")
					field.SetValue(script, Engine.Prefab("blood").AddComponent<destroyBlood>().transform);
				if (field.Name.StartsWith("shootingSounds"))
					field.SetValue(script, Make<AudioSource>(field.Name, mission.transform).gameObject);
			}
			GameObject pausePanel = Make("pausePanel", ui.transform, false);
			SetField(script, "pausePanel", pausePanel);
			SetField(script, "resumeButton", Make<Button>("resumeButton", pausePanel.transform));
			SetField(script, "disconnectButton", Make<Button>("disconnectButton", pausePanel.transform));
			SetField(script, "gameOverPanel", Make("gameOverPanel", ui.transform, false));
			SetField(script, "missionPassedPanel", Make("missionPassedPanel", ui.transform, false));
			return script;
		}

		// The team mates of the intro, in a row from one point to another, facing the side's start.
		public Transform[] Bots(string field, int count, Teams team, Vector3 from, Vector3 to)
		{
			Transform[] bots = Row(field, count, from, to);
			foreach (Transform bot in bots)
				CoopBot(bot.gameObject, team);
			return bots;
		}

		// The places the server's bots of the other team take (MPAI's Start, first free one first), in a row from one
		// point to another in the order the script brings them in, staggered across the row, each facing the side's start
		// with its checkpoint on the way there (halfway, at most 8 m on).
		public Transform[] Spawns(string field, int count, Vector3 from, Vector3 to)
		{
			Transform[] spawns = Row(field, count, from, to);
			foreach (Transform spawn in spawns)
			{
				MPAISPAWN place = spawn.gameObject.AddComponent<MPAISPAWN>();
				// For example, a spawn point 30 m from the start gets its checkpoint 8 m on; one
				// 10 m away gets it 5 m on.
				Transform checkpoint = Spot(spawn.name + " checkpoint", Vector3.MoveTowards(spawn.position, start, Math.Min(8f, Vector3.Distance(spawn.position, start) / 2)));
				checkpoint.rotation = spawn.rotation;
				place.checkpoint = checkpoint.gameObject;
			}
			return spawns;
		}

		Transform[] Row(string field, int count, Vector3 from, Vector3 to)
		{
			Transform[] row = new Transform[count];
			Vector3 across = Vector3.Cross(Vector3.up, to - from).normalized * 2f;
			for (int i = 0; i < count; i++)
			{
				// Points are spread evenly along the row, and a row of one stands at from. The
				// offset across is 2 m sideways, and i % 3 - 1 gives -2, 0 and +2 m in turn; 15
				// points from z 15 to z 30 stand 15/14 m apart.
				row[i] = Spot(field + " " + i, Vector3.Lerp(from, to, count > 1 ? i / (count - 1f) : 0f) + across * (i % 3 - 1));
				// The direction is flattened, so each point turns only about y to face the start.
				row[i].rotation = Quaternion.LookRotation(new Vector3(start.x - row[i].position.x, 0, start.z - row[i].position.z));
			}
			return row;
		}

		// A world-space prompt with its button, off until the script shows it.
		public GameObject Prompt(string name)
		{
			DoorPrompt prompt = Make<DoorPrompt>(name, mission.transform, false);
			prompt.theButton = Make<Button>("theButton", prompt.transform);
			return prompt.gameObject;
		}
	}
}
