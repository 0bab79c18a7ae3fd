using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MissionTests
{
	const int Cop = 4, Robber = 5;

	static readonly List<string> log = new List<string>();

	static MissionTests()
	{
		Engine.Log += line => log.Add(line);
	}

	// Each mission, for either team, played on easy by the host's commands as the README's table has it ("shoot a..b"
	// shoots each in turn): to "Mission Passed", then the main menu.
	public static IEnumerable<object[]> PlayedThrough()
	{
		yield return new object[] { 1, Cop, "wait 0.1; move 0 -100; wait 2; shoot 0..4; wait 0.5; shoot 5..6; wait 0.5; move 0 20; wait 0.1; move 0 -100; wait 0.5; shoot 7..8; wait 0.5; shoot 9; wait 0.5; shoot 10..12; wait 0.5; shoot 13..14" };
		yield return new object[] { 1, Robber, "wait 0.1; move 12 -17; wait 40; move 0 -60; wait 3; shoot 0; shoot 1; shoot 5; wait 0.5; shoot 2..4; shoot 10; wait 0.5; move 0 10; wait 0.1; move 0 -60; wait 0.5; shoot 6..8; wait 0.5; shoot 9; wait 0.5; shoot 11..12; wait 0.5; shoot 13..14" };
		yield return new object[] { 2, Cop, "wait 1.5; shoot 0..6; move 0 10; shoot 7..14" };
		yield return new object[] { 2, Robber, "wait 0.1; move 20 80; wait 27; shoot 0..2; move 20 95; wait 1; shoot 3..10; move 20 64; shoot 11..14" };
		yield return new object[] { 3, Cop, "wait 1.2; shoot 0..3; move 93 -60; shoot 4..5; move 71 -60; move 67 -60; shoot 6..7; move 57 -60; shoot 8..9; move 35 -60; shoot 10..12; move 15 -75; shoot 13..14" };
		yield return new object[] { 3, Robber, "wait 0.1; move 10 -70; wait 2; move 10 -80; wait 2; " + string.Concat(Enumerable.Repeat("click theButton; ", 20))
			+ "shoot 0..1; wait 1.5; shoot 2..3; move 25 -65; shoot 4..5; move 35 -65; shoot 6..8; move 55 -65; shoot 9..10; move 80 -65; shoot 11..12; move 96 -65; shoot 13..14" };
		yield return new object[] { 4, Cop, "wait 2; shoot 0..1; move 0 -5; move 0 0; shoot 2..7; move -20 -8; move 0 0; shoot 8..12; move -31 0; move 0 0; shoot 13..14" };
		yield return new object[] { 4, Robber, "wait 2; move -80 0; wait 35; move 0 0" };
		yield return new object[] { 5, Cop, "wait 0.1; move 0 -100; wait 2; shoot 0..3; wait 0.5; move 0 20; wait 0.1; move 0 -100; wait 0.5; shoot 4..6; wait 0.5; shoot 7; wait 0.5; shoot 8..10; wait 0.5; shoot 11; wait 0.5; shoot 12; wait 0.5; shoot 13..16" };
		yield return new object[] { 5, Robber, "wait 0.1; move 17 26; wait 40; move 17 60; wait 3; shoot 0..3; wait 0.5; shoot 4..5; wait 0.5; shoot 6..8; wait 0.5; move 17 38; wait 0.1; move 17 60; wait 0.5; shoot 9..10; wait 0.5; shoot 11..13; wait 0.5; shoot 14; wait 0.5; shoot 15..16; wait 0.5; shoot 17" };
		yield return new object[] { 6, Cop, "wait 2; shoot 0..1; move -11 0; move 0 0; shoot 2..4; shoot 11; shoot 5..10; shoot 12..14" };
		yield return new object[] { 6, Robber, "wait 2; move -5 -8; click theButton; move -25 -25; wait 40; shoot 0..3; move -19.8 -26.8; wait 28; move -10 -20; shoot 4..5; move 11 0; move -10 -20; shoot 6..10; move 26 0; move -10 -20; shoot 11..14" };
	}

	[Theory, MemberData(nameof(PlayedThrough))]
	public void EachMissionIsPlayedThroughToMissionPassed(int mission, int team, string commands)
	{
		Play.ToMainMenu();
		StringWriter screen = new StringWriter();
		ScreenPrinter printer = new ScreenPrinter(screen);
		// Seeded before the menu commands, so the bots play out the same way on every run.
		Random.InitState(1);
		// Difficulty 1 (easy) is set before the team, then MissionSelect is pressed mission - 1
		// times.
		string menu = "press MainMenu.UpdateMenu 1; press MainMenu.UpdateMenu " + team + "; "
			+ string.Concat(Enumerable.Repeat("press MainMenu.MissionSelect 2; ", mission - 1)) + "press MainMenu.StartMission; tap Skip; ";
		// frames in game time (the host's wait keeps to the clock), printed, until that long or done
		void Frames(float seconds, System.Func<bool> done)
		{
			// Steps of 0.02 s, so "wait 0.1" is 5 frames. The 0.001 allows for the float sum
			// landing just under the target, which would otherwise add a sixth frame.
			for (float waited = 0; waited < seconds - 0.001f && !done(); waited += 0.02f)
			{
				Engine.Frame();
				printer.Print();
			}
		}
		// Commands are split on "; ". A command string must not end with that separator, or an
		// empty command gets run.
		foreach (string command in (menu + commands).Split("; "))
		{
			string[] words = command.Split(' ');
			if (words[0] == "wait")
				Frames(float.Parse(words[1]), () => false);
			else if (words[0] == "shoot" && words[1].Contains(".."))
				for (int bot = int.Parse(words[1].Split("..")[0]); bot <= int.Parse(words[1].Split("..")[1]); bot++)
					Commands.Run("shoot " + bot, printer);
			else
				Commands.Run(command, printer);
			printer.Print();
		}
		// Up to 6 s (300 frames), stopping early once the main menu is loaded.
		Frames(6, () => Application.loadedLevel == Scenes.MainMenu);
		Assert.Contains("text bigInfoText: Mission Passed", screen.ToString());
		Assert.DoesNotContain("Mission Failed", screen.ToString());
		Assert.Equal(Scenes.MainMenu, Application.loadedLevel);
	}

	// The mission scripts set the robbers' reaction by difficulty; at 20 m a hard robber's every shot lands, an easy one's seldom.
	[Fact]
	public void DifficultySetsTheBotsReactionAndAim()
	{
		// Indexed by difficulty itself. Only slots 1 and 3 are used.
		float[] lost = new float[4];
		foreach (int difficulty in new[] { 1, 3 })
		{
			BankRobberyCop cop = StartMission<BankRobberyCop>(1, Cop, difficulty, 7);
			// The ranges are 0.8–1.2 s on easy and 0.2–0.5 s on hard.
			float low = difficulty == 1 ? 0.8f : 0.2f, high = difficulty == 1 ? 1.2f : 0.5f;
			Assert.All(cop.RobberAI, ai => Assert.InRange(ai.reactionTime, low, high));

			PlayerStats player = SkipIntro(cop.Player);
			AI robber = cop.RobberAI[4];
			// Both runs get the same reaction time, so the difference in loss does not come from
			// it.
			robber.reactionTime = 0.5f;
			// At x 200 the player is away from the other robbers, with this one 20 m off.
			player.transform.position = new Vector3(200, 0, 0);
			robber.transform.position = new Vector3(200, 0, 20);
			Engine.Run(4);
			lost[difficulty] = 100 - player.health;
		}
		Assert.True(lost[1] > 0);
		// Hard must take at least three times easy's loss. For example, 5 on easy needs 15 or more
		// on hard.
		Assert.True(lost[3] >= 3 * lost[1], "easy lost " + lost[1] + ", hard lost " + lost[3]);
	}

	// In the casino the intro's gunfight kills the first two robbers: two kills, not counting the SWATS that fall, bring in the next two.
	[Fact]
	public void BotsFightAndTheirKillsBringInTheNextRobbers()
	{
		CasinoRobberyCop cop = StartMission<CasinoRobberyCop>(2, Cop, 2, 1);
		PlayerStats player = cop.Player.GetComponent<PlayerStats>();
		Assert.False(cop.Robbers[2].gameObject.activeSelf);
		// Allows up to 15 s for the intro's fight.
		Play.Until(() => cop.RobberAI[0].health <= 0 && cop.RobberAI[1].health <= 0 && cop.SWATAI[0].health <= 0, 15);
		Assert.Equal(2, player.kills);
		Play.Until(() => cop.Robbers[2].gameObject.activeSelf, 3);
		Assert.True(cop.Robbers[3].gameObject.activeSelf);
		Assert.False(cop.Robbers[4].gameObject.activeSelf);
		Engine.Run(10);
		Assert.True(cop.Robbers[0] == null);
	}

	// Bank Robbery 2 sets 17 kills to win: the seventeenth ends it with "Mission Passed", then the main menu.
	[Fact]
	public void TheMissionPassesAtTheScriptsKillCount()
	{
		BankRobberyCop2 cop = StartMission<BankRobberyCop2>(5, Cop, 2, 1);
		PlayerStats player = SkipIntro(cop.Player);
		player.transform.position = new Vector3(200, 0, 0);
		Assert.Equal(17, player.maxKills);
		// This is one short of the 17 that win. A second with no text shows that 16 does not end
		// the mission.
		player.kills = 16;
		Engine.Run(1);
		Assert.Equal("", player.playerController.playerHud.bigInfoText.text);
		cop.RobberAI[4].GetHit(110, 0);
		Engine.Frame();
		Assert.Equal("Mission Passed", player.playerController.playerHud.bigInfoText.text);
		Play.Until(() => Application.loadedLevel == Scenes.MainMenu, 4);
	}

	// Standing before the bank's robbers the player is shot down: "Mission Failed", then the main menu.
	[Fact]
	public void TheMissionFailsWhenThePlayerDies()
	{
		BankRobberyCop cop = StartMission<BankRobberyCop>(1, Cop, 3, 1);
		PlayerStats player = SkipIntro(cop.Player);
		Text info = player.playerController.playerHud.bigInfoText;
		Play.Until(() => player.health <= 0, 20);
		Engine.Frame();
		Assert.Equal("Mission Failed", info.text);
		Play.Until(() => Application.loadedLevel == Scenes.MainMenu, 4);
	}

	// In the bank's safe the money counts only while the team mate stands in it too: alone, the HUD calls for him.
	[Fact]
	public void TheMoneyCountsOnlyWhileThePlayerAndTheTeamMateStandInTheSafe()
	{
		BankRobberyRobber robber = StartMission<BankRobberyRobber>(1, Robber, 2, 1);
		PlayerStats player = SkipIntro(robber.Player);
		// The player stands at the safe while the team mate is moved 40 m off.
		player.transform.position = new Vector3(12, 0, -20);
		player.playerController.teamAI.transform.position = new Vector3(40, 0, 0);
		Engine.Run(0.1f);
		Assert.Equal("You can't steal alone. Call your teammate!", player.playerController.playerHud.bigInfoText.text);
		Assert.DoesNotContain(Engine.GuiDraws, d => d.text != null && d.text.StartsWith("$"));
		Play.Until(() => Engine.GuiDraws.Any(d => d.text != null && d.text.StartsWith("$")), 20);
		int before = Money();
		Engine.Run(0.5f);
		Assert.True(Money() > before);
	}

	static int Money()
	{
		// "$123" gives 123. Last takes the most recent such draw.
		return int.Parse(Engine.GuiDraws.Last(d => d.text != null && d.text.StartsWith("$")).text.Substring(1));
	}

	// The fire button hits a robber in play: a bot dies once, a second shot finds none; the player's own side's dead
	// never count, and a robber not yet come in can't be shot.
	[Fact]
	public void ABotDiesOnceAndOnlyTheEnemysDeadCount()
	{
		BankRobberyCop cop = StartMission<BankRobberyCop>(1, Cop, 2, 1);
		PlayerStats player = cop.Player.GetComponent<PlayerStats>();
		int kills = player.kills;
		// The SWAT killed here must not be counted: only bot 3 adds to kills.
		cop.SWATAI[0].GetHit(110, 0);
		// The first shot returns null. The same bot shot again answers "no bot 3".
		Assert.Null(Commands.Run("shoot 3", null));
		Assert.Equal("no bot 3", Commands.Run("shoot 3", null));
		Assert.Equal("no bot 14", Commands.Run("shoot 14", null));
		Assert.Equal(kills + 1, player.kills);
		Assert.Equal("BOT_Die", cop.Robbers[3].GetComponent<Animation>().playing);
	}

	// The team mate walks after the player; at the bet center's glass door it leaves, inactive, to open the inner door.
	[Fact]
	public void TheTeamMateFollowsThePlayerThenGoesToOpenTheSafe()
	{
		BetRobberyRobber robber = StartMission<BetRobberyRobber>(6, Robber, 2, 1);
		PlayerStats player = SkipIntro(robber.Player);
		AI partner = player.playerController.teamAI;
		player.transform.position = robber.firstDoor.transform.position + new Vector3(0, 0, 2);
		Play.Until(() => Vector3.Distance(partner.transform.position, player.transform.position) <= 3, 6);
		Engine.Frame();
		robber.crackButton.GetComponent<DoorPrompt>().theButton.onClick.Invoke();
		player.transform.position = new Vector3(10, 0, 0);
		Play.Until(() => Vector3.Distance(partner.transform.position, partner.navCheckpoint.position) < 0.1f, 10);
		Engine.Run(0.5f);
		Assert.True(robber.secondDoor.transform.localEulerAngles.y > 60);
		Assert.Null(partner.Enemy);
	}

	// The bank's intro spills blood where the SWATS fall: it splashes when sound effects are on, silently when off, and is gone in half a second.
	[Fact]
	public void BloodSplashesWithSoundEffectsOnAndGoesAway()
	{
		foreach (bool sfx in new[] { true, false })
		{
			Play.ToMainMenu();
			Play.Get<PlayerSettings>().sfxEnabled = sfx;
			// Not booted again, so the menu used is the one whose sfxEnabled was just set.
			BankRobberyCop cop = StartMission<BankRobberyCop>(1, Cop, 2, 1, false);
			SkipIntro(cop.Player);
			Play.Until(() => Engine.Find("blood(Clone)") != null, 2);
			GameObject blood = Engine.Find("blood(Clone)");
			Engine.Frame();
			Assert.Equal(sfx, log.Contains("sound: blood"));
			Engine.Run(0.5f);
			Assert.True(blood == null);
		}
	}

	// A frag grenade among the robbers kills those beside it and hurts the player 5 m off by 80.
	[Fact]
	public void AFragGrenadeKillsTheRobbersBesideItAndHurtsThePlayer()
	{
		BankRobberyCop cop = StartMission<BankRobberyCop>(1, Cop, 2, 1);
		PlayerStats player = SkipIntro(cop.Player);
		int kills = player.kills;
		AI[] alive = cop.RobberAI.Where(ai => ai.health > 0).ToArray();
		Assert.Contains(cop.RobberAI[2], alive);
		Assert.Contains(cop.RobberAI[4], alive);
		Throw(1, player, new Vector3(2, 0, 19), new Vector3(7, 0, 19));
		Assert.True(cop.RobberAI[2].health <= 0 && cop.RobberAI[4].health <= 0);
		Assert.Equal(kills + alive.Count(ai => ai.health <= 0), player.kills);
		// 100 health less the grenade's 80 leaves 20.
		Assert.Equal(20, player.health);
	}

	// A stun grenade before the player's eyes flashes the screen white for 8 s; the robbers it reaches stand still and hold fire.
	[Fact]
	public void AStunGrenadeFlashesThePlayerAndStunsTheRobbers()
	{
		BankRobberyCop cop = StartMission<BankRobberyCop>(1, Cop, 2, 1);
		PlayerStats player = SkipIntro(cop.Player);
		Throw(2, player, new Vector3(2, 0, 12), new Vector3(2, 0, 7));
		Assert.Contains("sound: stunSound", log);
		// The flash starts at 8 s and is read within a frame, hence 7.9–8.
		Assert.InRange(player.playerController.showFlash, 7.9f, 8f);
		Assert.Contains(Engine.GuiDraws, d => d.texture == "flashTexture" && d.color.a == 1);
		Assert.True(cop.RobberAI[2].takeABreak > 0);
		Engine.Run(3);
		Assert.Equal(100, player.health);
		Play.Until(() => player.playerController.showFlash <= 0, 6);
		Engine.Frame();
		Assert.DoesNotContain(Engine.GuiDraws, d => d.texture == "flashTexture");
	}

	// Throws the grenade of that type to a spot as the grenade button does, with the player away from the robbers' guns
	// until just before it goes off, then at his spot; returns once it has exploded.
	static void Throw(int type, PlayerStats player, Vector3 at, Vector3 playerAt)
	{
		player.transform.position = new Vector3(200, 0, 0);
		Commands.Run(System.FormattableString.Invariant($"throw {type} {at.x} {at.z}"), null);
		// The last active grenade is the one just thrown.
		Grenade grenade = Engine.Objects.Select(go => go.GetComponent<Grenade>()).Last(g => g != null && g.gameObject.activeInHierarchy);
		// The player is brought to his spot only after 3.8 s, just before the blast.
		Engine.Run(3.8f);
		player.transform.position = playerAt;
		Play.Until(() => grenade == null, 1);
	}

	// Through the menu to the mission with that team and difficulty, the random numbers seeded; returns the team's script.
	static T StartMission<T>(int mission, int team, int difficulty, int seed, bool boot = true) where T : MonoBehaviour
	{
		if (boot)
			Play.ToMainMenu();
		log.Clear();
		MainMenu menu = Play.Get<MainMenu>();
		menu.UpdateMenu(difficulty);
		menu.UpdateMenu(team);
		for (int i = 1; i < mission; i++)
			menu.MissionSelect(2);
		// Seeded right before the mission starts, so the scene's random draws repeat for a given
		// seed.
		Random.InitState(seed);
		menu.StartMission();
		Play.Until(() => Application.loadedLevel != Scenes.MainMenu, 3);
		Engine.Frame();
		// First: the first object carrying T is returned.
		return Engine.Objects.Select(go => go.GetComponent<T>()).First(script => script != null);
	}

	static PlayerStats SkipIntro(GameObject player)
	{
		Engine.TapButton("Skip");
		Play.Until(() => player.activeSelf, 3);
		return player.GetComponent<PlayerStats>();
	}
}
