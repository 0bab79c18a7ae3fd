// Starts the game as the host does: its scenes, a fresh PlayerPrefs file, the loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	// From the logo on to the main menu; with no file given, a new one with no saved settings. Returns the file.
	public static string ToMainMenu(string prefsFile = null)
	{
		// A new GUID name gives each call its own file in the temp folder, so no test starts with
		// settings another one saved.
		prefsFile = prefsFile ?? Path.Combine(Path.GetTempPath(), "test-" + Guid.NewGuid() + ".prefs");
		Boot(prefsFile);
		Until(() => Application.loadedLevel == Scenes.MainMenu, 10);
		Engine.Frame();
		return prefsFile;
	}

	// The logo scene with the given PlayerPrefs file, as a fresh start of the game.
	public static void Boot(string prefsFile)
	{
		// Engine state and scenes are cleared first, and the prefs path is set before Start, so
		// the logo scene reads only this file.
		Engine.Reset();
		Engine.ClearScenes();
		Scenes.Register();
		PlayerPrefs.path = prefsFile;
		Engine.Start(Scenes.Logo);
	}

	// Runs frames until the condition holds; fails after that much game time.
	public static void Until(Func<bool> condition, float seconds)
	{
		// Each frame counts as 0.02 s, so 10 s allows about 500 frames; a condition already true
		// runs no frame at all.
		for (float t = 0; !condition(); t += 0.02f)
		{
			if (t > seconds)
				throw new TimeoutException("condition not met in " + seconds + " s");
			Engine.Frame();
		}
	}

	// The first active component of that type in the scene.
	public static T Get<T>() where T : Component
	{
		foreach (GameObject go in Engine.Objects)
			if (go.activeInHierarchy && go.GetComponent<T>() != null)
				return go.GetComponent<T>();
		return null;
	}

	// Frames until the condition holds, in real time (the loop keeps to the clock by itself only while connected).
	public static void WaitReal(Func<bool> condition, double seconds = 20)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.Elapsed.TotalSeconds > seconds)
				throw new TimeoutException("condition not met in " + seconds + " s");
			Engine.Frame();
			// Without a connection, frames run back to back, so each waits 20 ms to let the other
			// process get real time.
			if (Network.peerType == NetworkPeerType.Disconnected)
				System.Threading.Thread.Sleep(20);
		}
	}

	// Hosted from the menu on a free port, as a dedicated server: 11 co-op (the lobby), 12 team deathmatch.
	public static MultiplayerManager Host(int gameType)
	{
		ToMainMenu();
		MultiplayerManager manager = Get<MultiplayerManager>();
		// The port is set before BeginHost, so the server binds it.
		manager.port = FreePort();
		Get<MainMenu>().UpdateMenu(gameType);
		Get<MainMenu>().BeginHost();
		Engine.Frame();
		return manager;
	}

	// An RPC from a client as the server runs it.
	public static void Receive(MultiplayerManager manager, string rpc, params object[] args)
	{
		manager.nView.RPC(rpc, RPCMode.Server, args);
	}

	// A client as the server knows it (the stand-in makes them only as clients connect).
	public static NetworkPlayer Client(int index)
	{
		return (NetworkPlayer)Activator.CreateInstance(typeof(NetworkPlayer), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
			null, new object[] { index, "127.0.0.1", 50000 + index }, null);
	}

	public static int FreePort()
	{
		// Port 0 lets the system pick an unused port; it is released again before the server binds
		// it.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
}

// Another peer: one of our programs in a process of its own, driven through its stdin; keeps what it prints.
// Ends when its stdin closes.
public class PeerProcess : IDisposable
{
	readonly Process process;
	readonly List<string> lines = new List<string>();

	public PeerProcess(string assembly, params string[] args)
	{
		// DOTNET_HOST_PATH when set, else "dotnet" from the PATH.
		ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet");
		start.ArgumentList.Add(assembly);
		foreach (string arg in args)
			start.ArgumentList.Add(arg);
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		process = Process.Start(start);
		// A null line marks the end of output; the lock is needed because this runs on another
		// thread while Saw reads.
		process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
		process.BeginOutputReadLine();
	}

	public void Send(string line)
	{
		process.StandardInput.WriteLine(line);
		// Flushed so the peer gets each line at once.
		process.StandardInput.Flush();
	}

	public bool Saw(string line)
	{
		lock (lines)
			return lines.Contains(line);
	}

	public void WaitFor(string line, double seconds = 20)
	{
		Play.WaitReal(() => Saw(line), seconds);
	}

	public void Dispose()
	{
		// Closing stdin ends the peer; after 5 s it is killed.
		process.StandardInput.Close();
		if (!process.WaitForExit(5000))
			process.Kill();
		process.Dispose();
	}
}
