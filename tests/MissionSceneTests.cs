/*
 * Checks that every mission scene is reached through the main menu as a player would reach it, and
 * that it runs the intro for the chosen team. StartMission presses the menu's own buttons. The
 * names and scripts tables are indexed by mission - 1. In a scripts row, team - 4 picks the chosen
 * team's script and 5 - team picks the other team's. errors is static and is filled by the
 * Engine.Log handler, which is added once when the class first loads. StartMission clears errors,
 * so each test checks only what was logged after its own menu was reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionSceneTests
{
	/// <summary>
	/// Listed in menu order: mission n is n - 1 MissionSelect(2) presses past the first.
	/// </summary>
	static readonly string[] names = { "Bank Robbery", "Casino Robbery", "City Robbery", "Museum Robbery", "Bank Robbery 2", "Bet Robbery" };
	/// <summary>
	/// Each row is cop then robber, so team 4 gives index 0 and team 5 gives index 1.
	/// </summary>
	static readonly Type[][] scripts =
	{
		new[] { typeof(BankRobberyCop), typeof(BankRobberyRobber) },
		new[] { typeof(CasinoRobberyCop), typeof(CasinoRobberyRobber) },
		new[] { typeof(CityRobberyCop), typeof(CityRobberyRobber) },
		new[] { typeof(MuseumRobberyCop), typeof(MuseumRobberyRobber) },
		new[] { typeof(BankRobberyCop2), typeof(BankRobberyRobber2) },
		new[] { typeof(BetRobberyCop), typeof(BetRobberyRobber) },
	};

	static readonly List<string> errors = new List<string>();

	static MissionSceneTests()
	{
		Engine.Log += line =>
		{
			// Only log lines beginning with "error" are kept.
			if (line.StartsWith("error"))
				errors.Add(line);
		};
	}

	public static IEnumerable<object[]> MissionsAndTeams()
	{
		// Six missions times teams 4 and 5 give twelve cases.
		for (int mission = 1; mission <= 6; mission++)
			for (int team = 4; team <= 5; team++)
				yield return new object[] { mission, team };
	}

	// Through the menu as a player goes (team 4 cop, 5 robber); the intro runs and Skip brings the player in.
	[Theory, MemberData(nameof(MissionsAndTeams))]
	public void AMissionStartsWithTheChosenTeamsIntro(int mission, int team)
	{
		StartMission(mission, team);

		Assert.Equal(names[mission - 1], Application.loadedLevelName);
		// The mission scenes are expected to follow Scenes.BankRobbery in order; mission 3 is
		// BankRobbery + 2.
		Assert.Equal(Scenes.BankRobbery + mission - 1, Application.loadedLevel);
		Assert.True(Script(scripts[mission - 1][team - 4]).enabled);
		// For example, mission 2 with team 5 needs CasinoRobberyRobber enabled and
		// CasinoRobberyCop disabled.
		Assert.False(Script(scripts[mission - 1][5 - team]).enabled);
		Assert.Contains(Engine.GuiDraws, d => d.kind == "button" && d.text == "Skip");
		Assert.Contains(Engine.GuiDraws, d => d.kind == "label" && d.text.StartsWith("Objective:"));
		// No object is tagged Player until the intro is skipped.
		Assert.Null(GameObject.FindGameObjectWithTag("Player"));

		Engine.TapButton("Skip");
		Play.Until(() => GameObject.FindGameObjectWithTag("Player") != null, 3);
		Engine.Run(1);
		Assert.DoesNotContain(Engine.GuiDraws, d => d.text == "Skip");
		// After Skip, exactly one player must exist.
		Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
		Assert.Empty(errors);
	}

	// The jewelry store: the steal button follows the jewels one by one, each click taking one.
	[Fact]
	public void CityRobbersStealTheJewelsOneButtonAtATime()
	{
		StartMission(3, 5);
		CityRobberyRobber robber = Play.Get<CityRobberyRobber>();
		Engine.TapButton("Skip");
		Play.Until(() => robber.Player.activeSelf, 3);
		// The spot (10, 0, -80) must switch robbing on within one frame.
		robber.Player.transform.position = new Vector3(10, 0, -80);
		Engine.Frame();
		Assert.True(robber.robbing);

		GameObject first = robber.stealButtonId;
		Assert.Equal(robber.jewelry[0].transform.position.x, first.transform.position.x);
		first.GetComponent<JewelryPrompt>().theButton.onClick.Invoke();
		Engine.Frame();
		// Unity's overloaded == treats destroyed objects as null, while Assert.Null would not.
		Assert.True(robber.jewelry[0] == null);
		Assert.True(first == null);
		// The steal button moves on to the next jewel.
		Assert.Equal(robber.jewelry[1].transform.position.z, robber.stealButtonId.transform.position.z);

		// the last jewel taken, the SWAT trucks drive in
		Assert.False(robber.swatTrucks[0].activeSelf);
		// Starting at 1, the loop takes the remaining Length - 1 jewels; one more frame then lets
		// the trucks appear.
		for (int i = 1; i < robber.jewelry.Length; i++)
		{
			robber.stealButtonId.GetComponent<JewelryPrompt>().theButton.onClick.Invoke();
			Engine.Frame();
		}
		Engine.Frame();
		Assert.True(robber.swatTrucks[0].activeSelf);
		float x = robber.swatTrucks[0].transform.position.x;
		Engine.Run(0.5f);
		// The trucks drive toward lower x.
		Assert.True(robber.swatTrucks[0].transform.position.x < x);
		Assert.Empty(errors);
	}

	// The bet center: at the glass door the crack button shows; cracking it breaks the door and the partner leaves to work the safe.
	[Fact]
	public void BetRobbersCrackTheGlassDoorAndThePartnerGoesToTheSafe()
	{
		StartMission(6, 5);
		BetRobberyRobber robber = Play.Get<BetRobberyRobber>();
		Engine.TapButton("Skip");
		Play.Until(() => robber.Player.activeSelf, 3);
		Assert.False(robber.crackButton.activeSelf);
		// The player is placed 2 m from the door along z, which must bring up the crack button.
		robber.Player.transform.position = robber.firstDoor.transform.position + new Vector3(0, 0, 2);
		Engine.Frame();
		Assert.True(robber.crackButton.activeSelf);

		robber.crackButton.GetComponent<DoorPrompt>().theButton.onClick.Invoke();
		Engine.Frame();
		Assert.True(robber.firstDoorBroken.activeSelf);
		Assert.False(robber.firstDoor.activeSelf);
		AI partner = robber.Player.GetComponent<PlayerController>().teamAI;
		Assert.Same(partner, robber.TEAMAI);
		Assert.True(partner.inactive);
		Assert.Empty(errors);
	}

	// Team 4 (cop) or 5 (robber) and the mission's place in the menu's list; errors holds what is logged from then on.
	static void StartMission(int mission, int team)
	{
		Play.ToMainMenu();
		// Cleared only after the menu is reached, so anything logged at boot is not counted.
		errors.Clear();
		MainMenu menu = Play.Get<MainMenu>();
		menu.UpdateMenu(team);
		// Mission 1 needs no presses.
		for (int i = 1; i < mission; i++)
			menu.MissionSelect(2);
		menu.StartMission();
		Play.Until(() => Application.loadedLevel != Scenes.MainMenu, 3);
		// The intro gets half a second to draw its Skip button and objective label.
		Engine.Run(0.5f);
	}

	static MonoBehaviour Script(Type type)
	{
		// Single throws when no script of exactly that type exists, or when more than one does, so
		// uniqueness is checked too; subclasses do not match.
		return Engine.Objects.SelectMany(go => go.GetComponents<MonoBehaviour>()).Single(mb => mb.GetType() == type);
	}
}
