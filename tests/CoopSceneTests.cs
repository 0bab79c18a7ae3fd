/*
 * Loads each co-op mission's level and the TDM level in this process and checks what the level
 * hands the MultiplayerManager: the side script it registers, spawn places, player prefab, bots
 * and UI. Engine log lines that begin with "error" are gathered in one static list by a handler
 * attached once in the static constructor, and each test instance empties it, so every test ends
 * by asserting that its own run logged none. ToCoopLevel sets mission and team before the load and
 * runs a short while so the level can register. Registered then reads the per-side field by
 * reflection, using a name built from the scripts array.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CoopSceneTests
{
	/// <summary>
	/// Indexed by mission minus one, so mission 4 gives "museumRobbery" and mission 5 gives
	/// "bankRobbery2".
	/// </summary>
	static readonly string[] scripts = { "bankRobbery", "casinoRobbery", "cityRobbery", "museumRobbery", "bankRobbery2", "betRobbery" };
	/// <summary>
	/// Static because the log handler is static; the instance constructor clears it before each
	/// test.
	/// </summary>
	static readonly List<string> errors = new List<string>();

	static CoopSceneTests()
	{
		// A static constructor runs once per type, so the handler is not added again for every
		// test instance.
		Engine.Log += line =>
		{
			if (line.StartsWith("error"))
				errors.Add(line);
		};
	}

	public CoopSceneTests()
	{
		// xUnit builds a new instance for each test, so this empties the list before every one.
		errors.Clear();
	}

	public static IEnumerable<object[]> MissionsAndTeams()
	{
		// Six missions times two teams gives twelve cases.
		for (int mission = 1; mission <= 6; mission++)
		{
			yield return new object[] { mission, Teams.SWAT };
			yield return new object[] { mission, Teams.ROBBER };
		}
	}

	// As MultiplayerManager will: the mission and team set, the level loaded by its build index.
	static MultiplayerManager ToCoopLevel(int mission, Teams team)
	{
		Play.ToMainMenu();
		MultiplayerManager manager = Play.Get<MultiplayerManager>();
		// Mission and team are set before LoadLevel so that the level's scripts see them when they
		// start.
		manager.mission = mission;
		manager.team = team;
		Application.LoadLevel(Scenes.CoopLevel(mission));
		// A short run of engine time lets the loaded level start and fill the manager's fields
		// before the asserts.
		Engine.Run(0.04f);
		return manager;
	}

	// The level script a side registers on the manager (e.g. bankRobberyCop), or null.
	static MonoBehaviour Registered(MultiplayerManager manager, int mission, Teams team)
	{
		// For example, mission 4 with ROBBER gives "museumRobbery" + "Robber" =
		// "museumRobberyRobber". A name with no matching public field makes GetField return null,
		// and GetValue then throws.
		string field = scripts[mission - 1] + (team == Teams.ROBBER ? "Robber" : "Cop");
		return (MonoBehaviour)typeof(MultiplayerManager).GetField(field).GetValue(manager);
	}

	// Disconnected, each intro waits for the other players, and at its end (unconnected) goes to the main menu with a warning.
	[Theory, MemberData(nameof(MissionsAndTeams))]
	public void ACoopLevelSwitchesOnTheSideOfTheManagersTeam(int mission, Teams team)
	{
		MultiplayerManager manager = ToCoopLevel(mission, team);

		MonoBehaviour script = Registered(manager, mission, team);
		Assert.True(script != null && script.gameObject.activeInHierarchy);
		// Only the manager's team side registers; the other side's field must stay null.
		Assert.Null(Registered(manager, mission, team == Teams.ROBBER ? Teams.SWAT : Teams.ROBBER));
		LevelSettings settings = Play.Get<LevelSettings>();
		Assert.Equal(4, manager.spawnLocations.Length);
		Assert.All(manager.spawnLocations, spawn => Assert.Equal(settings.spawnTag, spawn.tag));
		Assert.Same(settings.mpPlayer, manager.playerPrefab);
		Assert.Equal("Player", manager.playerPrefab.tag);
		// A script without the mates field yields an empty array, so Assert.All passes with
		// nothing to check.
		MPAI[] mates = (MPAI[])script.GetType().GetField(team == Teams.ROBBER ? "RobberAI" : "SWATAI")?.GetValue(script) ?? new MPAI[0];
		Assert.All(mates, Assert.NotNull);

		Assert.Contains(Engine.GuiDraws, d => d.kind == "label" && d.text == "Please wait for all players");
		// With nobody connected, the intro has to end by itself and return to the main menu within
		// the limit of 9.
		Play.Until(() => Application.loadedLevel == Scenes.MainMenu, 9);
		Assert.True(manager.mpUiWarnings.warnings[1].activeSelf);
		Assert.Empty(errors);
	}

	[Fact]
	public void TheTdmLevelHandsTheManagerBothTeamsSpawnsAndPlayers()
	{
		Play.ToMainMenu();
		MultiplayerManager manager = Play.Get<MultiplayerManager>();
		Application.LoadLevel(Scenes.Tdm);
		Engine.Run(0.04f);

		TDMLevel tdm = Play.Get<TDMLevel>();
		Assert.Same(tdm, manager.tdmLevel);
		for (int team = 0; team < 2; team++)
		{
			Assert.Equal(4, manager.tdmSpawnLocations[team].Length);
			Assert.All(manager.tdmSpawnLocations[team], spawn => Assert.Equal(tdm.spawnTags[team], spawn.tag));
			Assert.Equal("Player", manager.tdmPlayerPrefabs[team].tag);
		}
		// Each team needs its own prefab, not one object shared by both.
		Assert.NotSame(manager.tdmPlayerPrefabs[0], manager.tdmPlayerPrefabs[1]);
		Assert.False(tdm.pausePanel.activeSelf);

		// Invokes the button's listeners directly, as a click would.
		tdm.robbersTeamButton.onClick.Invoke();
		Assert.Equal(Teams.ROBBER, manager.team);
		Assert.Equal("Team selected successfully!", tdm.selectTeamText.text);
		Assert.Empty(errors);
	}

	// The server makes a bot for each place: each takes the next free one, all 33 of the museum's SWAT places, and the
	// last ones the script brings in stand at theirs, see the robbers' spawn and walk on to their checkpoints.
	[Fact]
	public void EveryBotTheServerMakesTakesTheNextFreePlace()
	{
		MultiplayerManager manager = ToCoopLevel(4, Teams.ROBBER);
		MPMuseumRobberyROBBER robber = manager.museumRobberyRobber;
		// All 33 bots are created at the same spot; the frame after that lets each of them take a
		// place.
		for (int i = 0; i < 33; i++)
			Object.Instantiate(Play.Get<LevelSettings>().mpEnemy, new Vector3(-20, 0, 0), Quaternion.Euler(0, 30, 0));
		Engine.Frame();
		for (int i = 0; i < 33; i++)
		{
			// The i-th bot sits under the i-th place and is the i-th entry in mpAI, so places are
			// filled in the order the bots were created.
			Assert.Same(robber.SWATS[i], robber.SWATAI[i].transform.parent);
			Assert.Same(robber.SWATAI[i], manager.mpAI[i]);
		}

		// After EnableAI(1008), the bot at the last place (index 32) is expected to be active and
		// standing at its place.
		robber.EnableAI(1008);
		MPAI bot = robber.SWATAI[32];
		Assert.True(bot.isActive);
		Assert.Equal(robber.SWATS[32].position, bot.transform.position);
		Transform player = Object.Instantiate(manager.playerPrefab, manager.spawnLocations[0].transform.position, Quaternion.identity);
		// The ray starts 1.7 above the bot's feet and aims 0.5 above the player's position. It is
		// capped at shootingDistance, so the player must be in range and the first thing hit.
		Vector3 eye = bot.transform.position + new Vector3(0, 1.7f, 0);
		RaycastHit hit;
		Assert.True(Physics.Raycast(eye, player.position + new Vector3(0, 0.5f, 0) - eye, out hit, bot.shootingDistance));
		Assert.Same(player, hit.transform);

		bot.GoToCheckpoint();
		// Four seconds of engine time to walk; it must end within 0.5 of its checkpoint.
		Engine.Run(4);
		Assert.True(Vector3.Distance(bot.transform.position, bot.navCheckpoint.position) < 0.5f);
		Assert.Empty(errors);
	}
}
