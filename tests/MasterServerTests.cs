// The main menu's online lists and MasterServerTools' pulse, against the master server stand-in on a copy of its data.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MasterServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance per test and calls Dispose after it, so each test has its own server
/// and data copy.
/// </summary>
public class MasterServerTests : IDisposable
{
	/// <summary>
	/// A unique folder per instance, so a test that edits the data, as the kills file append does,
	/// leaves the others alone.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "master-" + Guid.NewGuid());
	readonly MasterServer server;
	readonly MainMenu menu;

	public MasterServerTests()
	{
		Directory.CreateDirectory(data);
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
			File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
		// The port it listens on is read back from server.Port, and only that value goes into the
		// menu's address.
		server = new MasterServer(0, data);
		Play.ToMainMenu();
		menu = Play.Get<MainMenu>();
		Play.Get<PlayerSettings>().db_Address = "http://127.0.0.1:" + server.Port + "/";
	}

	public void Dispose()
	{
		server.Stop();
		Directory.Delete(data, true);
	}

	[Fact]
	public void NewNicknameIsSavedAndShowsItsRank()
	{
		menu.mpName.text = "Sarge";
		menu.UpdateMenu(13);
		menu.MP_ShowMenu(0);
		Until(() => menu.mpInfo.text == "Nickname: Sarge\nTDM Global Rank: 3 | Kills: 361");
		Assert.Equal("Sarge", PlayerPrefs.GetString("multiplayerName"));

		// An empty name brings up the name prompt and keeps the saved name.
		menu.mpName.text = "";
		menu.UpdateMenu(13);
		Assert.True(menu.mpIName.gameObject.activeSelf);
		Assert.Equal("Sarge", Play.Get<PlayerSettings>().multiplayerName);
	}

	[Fact]
	public void ServerListShowsOnlineServersOfThisVersionAndRefreshesEverySixSeconds()
	{
		menu.MP_ShowMenu(1);
		Until(() => menu.serverInfo.Length == 2);
		Assert.Equal(new[] { "Downtown Heist", "3/8", "Coop", "127.0.0.1", "25000" }, Row(menu.serverInfo[0]));
		Assert.Equal(new[] { "TDM 24/7", "11/16", "TDM", "127.0.0.1", "25001" }, Row(menu.serverInfo[1]));
		Assert.False(menu.searching.gameObject.activeSelf);

		ServerInfo first = menu.serverInfo[0];
		// A refresh builds new row objects, so a change of reference marks the next refresh.
		Until(() => !ReferenceEquals(menu.serverInfo[0], first));
		float refreshed = Time.time;
		MasterServerTools tools = Play.Get<MasterServerTools>();
		// The pulses for servers 1 and 2 with status 0 leave the next refresh with no servers to
		// list.
		Pulse(tools, 1, 0, 0);
		Pulse(tools, 2, 0, 0);
		Until(() => menu.searching.gameObject.activeSelf);
		// Measured from the first refresh, this allows six seconds plus time for the request.
		Assert.InRange(Time.time - refreshed, 5.9f, 8f);
		Assert.Equal("ERROR: No servers found.\nPlease try again later.", menu.searching.text);
		Assert.Empty(menu.serverInfo);
	}

	[Fact]
	public void TopPlayersSwitchBetweenThisMonthAndAllTime()
	{
		// A row dated today counts this month, where Rookie ranks first; in the all-time list he
		// ranks fourth.
		File.AppendAllText(Path.Combine(data, "kills.csv"), "Rookie,300," + DateTime.Now.ToString("yyyy-MM-dd") + "\n");
		menu.MP_ShowMenu(4);
		Until(() => !menu.loadingMsg.activeSelf);
		Assert.Equal(new[] { "1", "Rookie", "300" }, Row(menu.topRow[0]));

		menu.SelectTop(2);
		Until(() => !menu.loadingMsg.activeSelf);
		// Choice 2 selects the all-time list, and its tab turns red.
		Assert.Equal(Color.red, menu.global.color);
		Assert.Equal(new[] { "1", "Viper", "622" }, Row(menu.topRow[0]));
		Assert.Equal(new[] { "4", "Rookie", "300" }, Row(menu.topRow[3]));
		Assert.Equal(new[] { "10", "Mako", "102" }, Row(menu.topRow[9]));
	}

	[Fact]
	public void MasterServerDownShowsBothErrors()
	{
		// Stopped before any request, so both the server list and the top players fail.
		server.Stop();
		menu.MP_ShowMenu(1);
		Until(() => menu.searching.text.StartsWith("ERROR: No servers found. This could be a problem"));
		menu.MP_ShowMenu(4);
		Until(() => menu.loadingMsg.GetComponent<Text>().text == "ERROR: Can't load data!");
	}

	[Fact]
	public void ThreeFailedPulsesMarkTheServerOffline()
	{
		MasterServerTools tools = Play.Get<MasterServerTools>();
		// The first pulse is answered while the server is up. After the stop, two failed pulses
		// leave the flag false and the third sets it.
		Pulse(tools, 3, 1, 4);
		server.Stop();
		Pulse(tools, 3, 1, 4);
		Pulse(tools, 3, 1, 4);
		Engine.Frame();
		Assert.False(tools.serverOffline);
		Pulse(tools, 3, 1, 4);
		Engine.Frame();
		Assert.True(tools.serverOffline);
	}

	// Frames while real time passes, as the game's WWW downloads take.
	static void Until(Func<bool> condition)
	{
		// Real time is capped at 10 s; the 5 ms sleep between frames gives background downloads
		// time to finish.
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition())
		{
			if (watch.Elapsed.TotalSeconds > 10)
				throw new TimeoutException("condition not met in 10 s");
			Thread.Sleep(5);
			Engine.Frame();
		}
	}

	// A pulse sent as the manager will, run until its answer is in.
	static void Pulse(MasterServerTools tools, int serverId, int status, int players)
	{
		bool answered = false;
		// Then sets the flag only after the pulse coroutine has run to its end.
		tools.StartCoroutine(Then(tools.SendServerPulse(serverId, status, players), () => answered = true));
		Until(() => answered);
	}

	static IEnumerator Then(IEnumerator routine, Action after)
	{
		// Each MoveNext runs the wrapped routine to its next yield. Its Current is passed on
		// unchanged, so the engine waits on the same objects the routine yields.
		while (routine.MoveNext())
			yield return routine.Current;
		after();
	}

	static string[] Row(ServerInfo row)
	{
		// The order host, players, type, address, port matches the expected arrays above.
		return new[] { row.Host.text, row.Players.text, row.Type.text, row.ipAddress, row.port.ToString() };
	}

	static string[] Row(TopPlayerInfo row)
	{
		return new[] { row.rank.text, row.name.text, row.kills.text };
	}
}
