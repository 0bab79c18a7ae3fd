// The single-player mission scenes, under the names MainMenu loads. Each holds both team scripts, off, each on its side's
// object with that side's player, team mate and bots; the scene's controller (in the two banks, the builder) switches on
// the side of the team the player chose. Positions follow what the scripts test: their safes, stairs and checkpoints.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using static SceneKit;

public static partial class Scenes
{
	public const int BankRobbery = 3, CasinoRobbery = 4, CityRobbery = 5, MuseumRobbery = 6, BankRobbery2 = 7, BetRobbery = 8;

	/// <summary>
	/// Pairs each mission id with the name it is registered under and the builder that lays that
	/// scene out.
	/// </summary>
	static void RegisterMissions()
	{
		Engine.RegisterScene(BankRobbery, "Bank Robbery", BuildBankRobbery);
		Engine.RegisterScene(CasinoRobbery, "Casino Robbery", BuildCasinoRobbery);
		Engine.RegisterScene(CityRobbery, "City Robbery", BuildCityRobbery);
		Engine.RegisterScene(MuseumRobbery, "Museum Robbery", BuildMuseumRobbery);
		Engine.RegisterScene(BankRobbery2, "Bank Robbery 2", BuildBankRobbery2);
		Engine.RegisterScene(BetRobbery, "Bet Robbery", BuildBetRobbery);
	}

	// The robbers' safe: x 5..20, z -27.4..-7.4.
	static void BuildBankRobbery()
	{
		// A side stands at the world origin facing +z unless it is given a start and a yaw. The
		// cop player's two SWAT mates flank it 4 m ahead, and the 15 robbers stand in a row from z
		// 15 to z 30.
		Side cops = new Side("copMission", Teams.COP, Vector3.zero, 0f, null);
		BankRobberyCop cop = cops.Script<BankRobberyCop>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-1.5f, 0, 4), new Vector3(1.5f, 0, 4)),
			cops.Bots("Robbers", 15, Teams.ROBBER, new Vector3(0, 0, 15), new Vector3(0, 0, 30)));
		cop.stairs = cops.Spot("stairs", new Vector3(0, 0, 20));
		Fill(cop);

		Side robbers = new Side("robberMission", Teams.ROBBER, Vector3.zero, 0f, null);
		// The robber side uses the same ground with the teams swapped: 15 SWATS from z 15 to 30,
		// and five robbers in a row 3 m ahead of the player.
		BankRobberyRobber robber = robbers.Script<BankRobberyRobber>(robbers.Bots("SWATS", 15, Teams.COP, new Vector3(0, 0, 15), new Vector3(0, 0, 30)),
			robbers.Bots("Robbers", 5, Teams.ROBBER, new Vector3(-4, 0, 3), new Vector3(4, 0, 3)));
		robber.stairs = robbers.Spot("stairs", new Vector3(0, 0, 10));
		Fill(robber);

		// The banks have no controller object, so the builder switches on the chosen side itself.
		SwitchOn(cops, cop, robbers, robber);
	}

	// The robbers' safe: x 5.8..29, z 17.5..34.5; the stairs beyond it.
	static void BuildBankRobbery2()
	{
		Side cops = new Side("copMission", Teams.COP, Vector3.zero, 0f, null);
		BankRobberyCop2 cop = cops.Script<BankRobberyCop2>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-1.5f, 0, 4), new Vector3(1.5f, 0, 4)),
			cops.Bots("Robbers", 17, Teams.ROBBER, new Vector3(0, 0, 15), new Vector3(0, 0, 30)));
		cop.stairs = cops.Spot("stairs", new Vector3(0, 0, 20));
		Fill(cop);

		Side robbers = new Side("robberMission", Teams.ROBBER, Vector3.zero, 0f, null);
		// The 18 SWATS here stand behind the player (z -15 to -30), not ahead of it.
		BankRobberyRobber2 robber = robbers.Script<BankRobberyRobber2>(robbers.Bots("SWATS", 18, Teams.COP, new Vector3(0, 0, -15), new Vector3(0, 0, -30)),
			robbers.Bots("Robbers", 5, Teams.ROBBER, new Vector3(-4, 0, 3), new Vector3(4, 0, 3)));
		// Past the safe's far edge (z 34.5) and inside its x range (5.8..29).
		robber.stairs = robbers.Spot("stairs", new Vector3(17, 0, 38));
		Fill(robber);

		SwitchOn(cops, cop, robbers, robber);
	}

	// The robbers start short of their safe (x 10.5..31, z 73..88.5); the SWATS come in behind them.
	static void BuildCasinoRobbery()
	{
		Casino casino = Make<Casino>("Casino");
		casino.copsUI = Make("copsUI", casino.transform, false);
		casino.robbersUI = Make("robbersUI", casino.transform, false);

		// Each side's HUD goes under that team's UI root, which the casino controller holds.
		Side cops = new Side("copMission", Teams.COP, Vector3.zero, 0f, casino.copsUI.transform);
		CasinoRobberyCop cop = cops.Script<CasinoRobberyCop>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-1.5f, 0, 4), new Vector3(1.5f, 0, 4)),
			cops.Bots("Robbers", 15, Teams.ROBBER, new Vector3(0, 0, 15), new Vector3(0, 0, 30)));
		cop.stairs = cops.Spot("stairs", new Vector3(0, 0, 25));
		Fill(cop);

		Vector3 start = new Vector3(20, 0, 60);
		Side robbers = new Side("robberMission", Teams.ROBBER, start, 0f, casino.robbersUI.transform);
		// The SWATS run from z 45 down to 30, farther from the safe than the robbers' start at z
		// 60.
		CasinoRobberyRobber robber = robbers.Script<CasinoRobberyRobber>(robbers.Bots("SWATS", 15, Teams.COP, new Vector3(20, 0, 45), new Vector3(20, 0, 30)),
			robbers.Bots("Robbers", 5, Teams.ROBBER, start + new Vector3(-4, 0, 3), start + new Vector3(4, 0, 3)));
		robber.stairs = robbers.Spot("stairs", new Vector3(20, 0, 50));
		Fill(robber);

		// Handed to the casino controller, which switches on the chosen side in place of SwitchOn.
		casino.copMission = cops.root;
		casino.robberMission = robbers.root;
		casino.casinoRobberyCopScript = cop;
		casino.casinoRobberyRobberScript = robber;
	}

	// A street along x: the cops come down it from x 100 toward the jewelry store (x 3.05..17.81, z -105.96..-71.534),
	// the robbers start at the store's door and flee up it to their car, past the SWAT trucks.
	static void BuildCityRobbery()
	{
		City city = Make<City>("City");
		city.copsUI = Make("copsUI", city.transform, false);
		city.robbersUI = Make("robbersUI", city.transform, false);

		Vector3 copStart = new Vector3(100, 0, -60);
		// Yaw 270 faces -x, down the street toward the store.
		Side cops = new Side("copMission", Teams.COP, copStart, 270f, city.copsUI.transform);
		// The two mates stand 3 m further along -x, 2 m to either side of the player's line.
		CityRobberyCop cop = cops.Script<CityRobberyCop>(cops.Bots("SWATS", 2, Teams.COP, copStart + new Vector3(-3, 0, 2), copStart + new Vector3(-3, 0, -2)),
			cops.Bots("Robbers", 15, Teams.ROBBER, new Vector3(85, 0, -60), new Vector3(10, 0, -80)));
		Fill(cop);

		Vector3 start = new Vector3(10, 0, -62);
		Side robbers = new Side("robberMission", Teams.ROBBER, start, 180f, city.robbersUI.transform);
		CityRobberyRobber robber = robbers.Script<CityRobberyRobber>(robbers.Bots("SWATS", 15, Teams.COP, new Vector3(30, 0, -58), new Vector3(105, 0, -56)),
			robbers.Bots("Robbers", 2, Teams.ROBBER, start + new Vector3(-2, 0, -2), start + new Vector3(2, 0, -2)));
		// The civilians play the "handsup 1" clip and exist only under the robber side.
		robber.Civilians = Clips(Make("Civilians", robbers.root.transform), "handsup 1", 1f).gameObject;
		JewelryStore(robber, robbers.root.transform);
		robber.swatTrucks = robbers.Trucks(3, new Vector3(130, 0, -53.7f), new Vector3(20, 0, 0), 270f);
		robber.checkpoint1 = robbers.Spot("checkpoint1", new Vector3(25, 0, -65));
		Fill(robber);

		city.copMission = cops.root;
		city.robberMission = robbers.root;
		city.cityRobberyCopScript = cop;
		city.cityRobberyRobberScript = robber;
	}

	// The cops go in west (-x) from the door; the robbers start by their safe (x -90.5..-72.5, z -9.5..10) and are
	// out at x > -3. The checkpoints mark the rooms and corridors the scripts test the player's way through.
	static void BuildMuseumRobbery()
	{
		Museum museum = Make<Museum>("Museum");
		museum.copsUI = Make("copsUI", museum.transform, false);
		museum.robbersUI = Make("robbersUI", museum.transform, false);

		// Yaw 270 faces -x, into the museum from the door.
		Side cops = new Side("copMission", Teams.COP, Vector3.zero, 270f, museum.copsUI.transform);
		MuseumRobberyCop cop = cops.Script<MuseumRobberyCop>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-3, 0, -1.5f), new Vector3(-3, 0, 1.5f)),
			cops.Bots("Robbers", 15, Teams.ROBBER, new Vector3(-15, 0, 0), new Vector3(-30, 0, 0)));
		cop.checkpoints = cops.Spots("checkpoints", new Vector3(0, 0, -4), new Vector3(0, 0, 4), new Vector3(-6, 0, 0),
			new Vector3(-20, 0, -8), new Vector3(-20, 0, 8), new Vector3(-30, 0, 0));
		Fill(cop);

		Vector3 start = new Vector3(-60, 0, 0);
		Side robbers = new Side("robberMission", Teams.ROBBER, start, 270f, museum.robbersUI.transform);
		// The 33 SWATS stand from x -45 to -30, between the robbers' start at x -60 and the way
		// out at x > -3.
		MuseumRobberyRobber robber = robbers.Script<MuseumRobberyRobber>(robbers.Bots("SWATS", 33, Teams.COP, new Vector3(-45, 0, 0), new Vector3(-30, 0, 0)),
			robbers.Bots("Robbers", 4, Teams.ROBBER, start + new Vector3(-2, 0, -3), start + new Vector3(-2, 0, 3)));
		robber.checkpoints = robbers.Spots("checkpoints", new Vector3(-50, 0, -10), new Vector3(-50, 0, 10), new Vector3(-50, 0, -5),
			new Vector3(-30, 0, 5), new Vector3(-25, 0, 3), new Vector3(-25, 0, -3), new Vector3(-20, 0, 5), new Vector3(-20, 0, -5));
		Fill(robber);

		museum.copMission = cops.root;
		museum.robberMission = robbers.root;
		museum.museumRobberyCopScript = cop;
		museum.museumRobberyRobberScript = robber;
	}

	// The bet center's doors serve both scripts. The robbers crack the glass door near the start; their partner opens the
	// second door (at -12.7, -1.7, -24.6) and the safe (x -20.0..-15.6, z -27.1..-21.7); the way out is +x.
	static void BuildBetRobbery()
	{
		BetCenter betCenter = Make<BetCenter>("Bet Center");
		betCenter.copsUI = Make("copsUI", betCenter.transform, false);
		betCenter.robbersUI = Make("robbersUI", betCenter.transform, false);

		// Built once and handed to both scripts, so both scripts see the same door objects.
		GameObject[] doors = BetDoors();

		Side cops = new Side("copMission", Teams.COP, Vector3.zero, 0f, betCenter.copsUI.transform);
		BetRobberyCop cop = cops.Script<BetRobberyCop>(cops.Bots("SWATS", 2, Teams.COP, new Vector3(-1.5f, 0, 4), new Vector3(1.5f, 0, 4)),
			cops.Bots("Robbers", 15, Teams.ROBBER, new Vector3(-15, 0, -5), new Vector3(-30, 0, -20)));
		cop.checkpoint1 = cops.Spot("checkpoint1", new Vector3(-10, 0, 0));
		SetBetDoors(cop, doors);
		Fill(cop);

		Side robbers = new Side("robberMission", Teams.ROBBER, Vector3.zero, 0f, betCenter.robbersUI.transform);
		// The robber player has no bot mates here. The array is empty, so RobberAI is empty and
		// maxKills counts the 15 SWATS.
		BetRobberyRobber robber = robbers.Script<BetRobberyRobber>(robbers.Bots("SWATS", 15, Teams.COP, new Vector3(15, 0, 5), new Vector3(30, 0, 5)),
			new Transform[0]);
		robber.crackButton = Make<DoorPrompt>("crackButton", robbers.root.transform, false).gameObject;
		robber.crackButton.GetComponent<DoorPrompt>().theButton = Make<Button>("theButton", robber.crackButton.transform);
		SetBetDoors(robber, doors);
		robber.alarm = Make<AudioSource>("alarm").gameObject;
		robber.checkpoint1 = robbers.Spot("checkpoint1", new Vector3(0, 0, -5));
		robber.checkpoint2 = robbers.Spot("checkpoint2", new Vector3(10, 0, 0));
		robber.checkpoint3 = robbers.Spot("checkpoint3", new Vector3(25, 0, 0));
		robber.swatTrucks = robbers.Trucks(4, new Vector3(-49.6f, 0, 40), new Vector3(73.1f, 0, 0), 180f);
		Fill(robber);

		betCenter.copMission = cops.root;
		betCenter.robberMission = robbers.root;
		betCenter.betRobberyCopScript = cop;
		betCenter.betRobberyRobberScript = robber;
	}

	// What the other scenes' controllers do in Start, done by the builder for the two banks, which have none.
	static void SwitchOn(Side cops, MonoBehaviour copScript, Side robbers, MonoBehaviour robberScript)
	{
		// The "Player Settings" object must be in the scene: FindGameObjectWithTag returns null
		// otherwise and this line throws. A team other than COP or ROBBER leaves both sides off.
		Teams team = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>().team;
		if (team == Teams.COP)
		{
			cops.root.SetActive(true);
			copScript.enabled = true;
		}
		if (team == Teams.ROBBER)
		{
			robbers.root.SetActive(true);
			robberScript.enabled = true;
		}
	}

	// The jewelry store's 20 jewels on their shelves and the steal button that goes from one to the next.
	static void JewelryStore(MonoBehaviour robber, Transform under)
	{
		GameObject[] jewelry = new GameObject[20];
		for (int i = 0; i < jewelry.Length; i++)
		{
			jewelry[i] = Make<Renderer>("jewelry " + i, under).gameObject;
			// Four columns 3.5 m apart (x 5, 8.5, 12, 15.5) and five rows 5 m apart (z -76 to -96,
			// by integer division). The first 12 jewels sit 1 m up and the last 8 at 5 m. Jewel 13
			// lands at x 8.5, y 5, z -91, inside the store's bounds.
			jewelry[i].transform.position = new Vector3(5 + i % 4 * 3.5f, i < 12 ? 1f : 5f, -76 - i / 4 * 5);
		}
		GameObject stealButton = Engine.Prefab("stealButton");
		stealButton.AddComponent<JewelryPrompt>().theButton = Make<Button>("theButton", stealButton.transform);
		// These are set by name, so the robber script's fields must be named "jewelry" and
		// "stealButton".
		SetField(robber, "jewelry", jewelry);
		SetField(robber, "stealButton", stealButton);
	}

	// The bet center's doors, which both teams' scripts share: the glass door (and its broken self), the second door
	// and the safe's door.
	static GameObject[] BetDoors()
	{
		GameObject firstDoor = Make("firstDoor");
		firstDoor.transform.position = new Vector3(-5, 0, -10);
		// Shares the glass door's position so it can be shown in the glass door's place.
		GameObject firstDoorBroken = Make("firstDoorBroken", active: false);
		firstDoorBroken.transform.position = firstDoor.transform.position;
		firstDoorBroken.AddComponent<AudioSource>();
		firstDoorBroken.AddComponent<ParticleSystem>();
		GameObject secondDoor = Make("secondDoor");
		secondDoor.transform.position = new Vector3(-12.7f, -1.7f, -24.6f);
		GameObject safeDoor = Make("safeDoor");
		safeDoor.transform.position = new Vector3(-17.8f, -2, -21.7f);
		// This order is the index contract SetBetDoors reads: 0 glass door, 1 broken glass door, 2
		// second door, 3 safe door.
		return new[] { firstDoor, firstDoorBroken, secondDoor, safeDoor };
	}

	static void SetBetDoors(MonoBehaviour script, GameObject[] doors)
	{
		SetField(script, "firstDoor", doors[0]);
		SetField(script, "firstDoorBroken", doors[1]);
		SetField(script, "secondDoor", doors[2]);
		SetField(script, "safeDoor", doors[3]);
	}

	// The blood the scripts spill, with its splash sound.
	static Transform Blood()
	{
		destroyBlood blood = Engine.Prefab("blood").AddComponent<destroyBlood>();
		blood.audio = blood.gameObject.AddComponent<AudioSource>();
		blood.audio.clip = new AudioClip { name = "blood" };
		return blood.transform;
	}

	// A grenade as the player's throw would instantiate it (type 1 frag, 2 stun), with its explosion and smoke; a networked
	// one in multiplayer.
	static void Grenade(string name, int type, bool multiplayer = false)
	{
		Grenade grenade = Engine.Prefab(name).AddComponent<Grenade>();
		grenade.type = type;
		grenade.multiplayer = multiplayer;
		// Only the multiplayer grenade gets a NetworkView.
		if (multiplayer)
			grenade.gameObject.AddComponent<NetworkView>();
		grenade.audio = grenade.gameObject.AddComponent<AudioSource>();
		grenade.explosionPrefab = Engine.Prefab(name + " explosion").transform;
		grenade.explosionPrefab.gameObject.AddComponent<AudioSource>();
		grenade.grenadeSmoke = Engine.Prefab(name + " smoke").transform;
		Fill(grenade);
	}

	// One team's side of a mission: its object, off until switched on, holding the team script, the player (with the
	// HUD under the team's UI, else under the side), the player's team mate, the bots and the places the script tests.
	class Side : SceneSide
	{
		public readonly GameObject root;
		public readonly GameObject player;
		readonly Vector3 start;
		readonly Teams team;

		public Side(string name, Teams team, Vector3 start, float yaw, Transform ui)
		{
			this.start = start;
			this.team = team;
			root = holder = Make(name, active: false);
			player = Make("Player", root.transform, tag: "Player");
			player.transform.position = start;
			player.transform.eulerAngles = new Vector3(0, yaw, 0);
			Body(player);
			player.AddComponent<AudioSource>();
			// With no team UI (the banks), the HUD goes under the side and is switched with it.
			PlayerHud hud = Make<PlayerHud>("playerHud", ui != null ? ui : root.transform);
			hud.bigInfoText = Make<Text>("bigInfoText", hud.transform);
			PlayerController controller = player.AddComponent<PlayerController>();
			controller.playerHud = hud;
			// The offset turns with the player: 2 m to its right and 1 m behind. At the city cop
			// start (100, 0, -60) with yaw 270, the mate lands at (101, 0, -58).
			controller.teamAI = Bot("teamAI", team, start + player.transform.rotation * new Vector3(2, 0, -1), true);
			PlayerStats stats = player.AddComponent<PlayerStats>();
			stats.playerController = controller;
			Fill(controller);
			Fill(stats);
			Grenade("grenade", 1);
			Grenade("stun grenade", 2);
		}

		// Bots of a team in a row from one point to another, in the order the script brings them in, staggered across
		// the row, each facing the side's start with its checkpoint on the way there.
		public Transform[] Bots(string field, int count, Teams team, Vector3 from, Vector3 to)
		{
			Transform[] bots = new Transform[count];
			// The offset runs perpendicular to the row and is 2 m long. Since i % 3 - 1 cycles -1,
			// 0, 1, the bots alternate left, centre, right. For a row from (0,0,15) to (0,0,30),
			// across is (2,0,0): bot 0 sits at x -2, bot 1 at x 0, bot 2 at x 2.
			Vector3 across = Vector3.Cross(Vector3.up, to - from).normalized * 2f;
			for (int i = 0; i < count; i++)
				bots[i] = Bot(field + " " + i, team, Vector3.Lerp(from, to, count > 1 ? i / (count - 1f) : 0f) + across * (i % 3 - 1), false).transform;
			return bots;
		}

		// The bot every mission uses: AI of its team, its clips, voice, agent and body, and the checkpoint
		// GoToCheckpoint sends it to (halfway to the side's start, at most 8 m on).
		AI Bot(string name, Teams team, Vector3 at, bool friendly)
		{
			GameObject go = Make(name, root.transform, tag: "Enemy");
			go.transform.position = at;
			// Y is zeroed so the bot faces the start on the level, not up or down.
			go.transform.rotation = Quaternion.LookRotation(new Vector3(start.x - at.x, 0, start.z - at.z));
			AI ai = go.AddComponent<AI>();
			ai.Team = team;
			ai.friendly = friendly;
			Clips(go, "BOT_Idle", 2f, "BOT_Run", 0.8f, "BOT_Fire", 0.2f, "BOT_Hit", 0.4f, "BOT_Die", 1.2f);
			go.AddComponent<AudioSource>();
			go.AddComponent<NavMeshAgent>();
			Body(go);
			// A bot at (0,0,30) with the start at the origin: half of 30 m is 15, capped at 8, so
			// its checkpoint is (0,0,22). A bot at (0,0,4) gets (0,0,2).
			ai.navCheckpoint = Spot(name + " navCheckpoint", Vector3.MoveTowards(at, start, Math.Min(8f, Vector3.Distance(at, start) / 2)));
			Fill(ai);
			ai.Enemy = null;   // the target is found in play; Fill would hand it a placeholder
			return ai;
		}

		// The team script on the side's object, off, with the fields every mission script has set by name: the player,
		// both teams' bots and the AI arrays Start fills from them, the blood effect and what the intro's gunfire sounds from.
		public T Script<T>(Transform[] swats, Transform[] robbers) where T : MonoBehaviour
		{
			T script = root.AddComponent<T>();
			// Off until the side is switched on.
			script.enabled = false;
			SetField(script, "Player", player);
			SetField(script, "SWATS", swats);
			// Empty AI arrays the size of the bot arrays, for the script's Start to fill.
			SetField(script, "SWATAI", new AI[swats.Length]);
			SetField(script, "Robbers", robbers);
			SetField(script, "RobberAI", new AI[robbers.Length]);
			// The player's kill target is the other team's head count: robbers for a cop, SWATS
			// for a robber.
			player.GetComponent<PlayerStats>().maxKills = team == Teams.COP ? robbers.Length : swats.Length;
			// GetFields sees only public fields, so blood and shootingSounds* are filled only
			// where they are public.
			foreach (FieldInfo field in typeof(T).GetFields())
			{
				if (field.Name == "blood")
					field.SetValue(script, Blood());
				// Every field whose name starts this way gets its own sound object.
				if (field.Name.StartsWith("shootingSounds"))
					field.SetValue(script, Make<AudioSource>(field.Name, root.transform).gameObject);
			}
			return script;
		}
	}
}
