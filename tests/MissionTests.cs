using System.Collections.Generic;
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

	// The mission scripts set the robbers' reaction by difficulty; at 20 m a hard robber's every shot lands, an easy one's seldom.
	[Fact]
	public void DifficultySetsTheBotsReactionAndAim()
	{
		float[] lost = new float[4];
		foreach (int difficulty in new[] { 1, 3 })
		{
			BankRobberyCop cop = StartMission<BankRobberyCop>(1, Cop, difficulty, 7);
			float low = difficulty == 1 ? 0.8f : 0.2f, high = difficulty == 1 ? 1.2f : 0.5f;
			Assert.All(cop.RobberAI, ai => Assert.InRange(ai.reactionTime, low, high));

			PlayerStats player = SkipIntro(cop.Player);
			AI robber = cop.RobberAI[4];
			robber.reactionTime = 0.5f;
			player.transform.position = new Vector3(200, 0, 0);
			robber.transform.position = new Vector3(200, 0, 20);
			Engine.Run(4);
			lost[difficulty] = 100 - player.health;
		}
		Assert.True(lost[1] > 0);
		Assert.True(lost[3] >= 3 * lost[1], "easy lost " + lost[1] + ", hard lost " + lost[3]);
	}

	// In the casino the intro's gunfight kills the first two robbers: two kills, not counting the SWATS that fall, bring in the next two.
	[Fact]
	public void BotsFightAndTheirKillsBringInTheNextRobbers()
	{
		CasinoRobberyCop cop = StartMission<CasinoRobberyCop>(2, Cop, 2, 1);
		PlayerStats player = cop.Player.GetComponent<PlayerStats>();
		Assert.False(cop.Robbers[2].gameObject.activeSelf);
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
		cop.SWATAI[0].GetHit(110, 0);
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
		robber.crackButton.GetComponent<TDLBA1>().theButton.onClick.Invoke();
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
		Commands.Run("throw " + type + " " + at.x + " " + at.z, null);
		Grenade grenade = Engine.Objects.Select(go => go.GetComponent<Grenade>()).Last(g => g != null && g.gameObject.activeInHierarchy);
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
		Random.InitState(seed);
		menu.StartMission();
		Play.Until(() => Application.loadedLevel != Scenes.MainMenu, 3);
		Engine.Frame();
		return Engine.Objects.Select(go => go.GetComponent<T>()).First(script => script != null);
	}

	static PlayerStats SkipIntro(GameObject player)
	{
		Engine.TapButton("Skip");
		Play.Until(() => player.activeSelf, 3);
		return player.GetComponent<PlayerStats>();
	}
}
