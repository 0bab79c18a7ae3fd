// The host: does Unity's part for the game's scripts. It builds the scenes, runs the engine stand-in's loop,
// prints what the screen shows and turns typed commands into what a player's fingers do.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		// Settings are read before any scene is registered or started, so PlayerPrefs.path is set
		// before a scene's script can use PlayerPrefs.
		HostSettings.Read(args);
		Scenes.Register();
		ScreenPrinter printer = new ScreenPrinter(Console.Out);
		Engine.Start(0);
		Engine.Run(0.02f);
		// The first scene's screen is printed before any command is read.
		printer.Print();
		// Typed lines come in on a thread of their own: while this peer is on the network the loop runs on in real
		// time between them; disconnected, it waits for the next one.
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string typed;
			while ((typed = Console.ReadLine()) != null)
				lines.Add(typed);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		while (!Engine.quit)
		{
			string line;
			if (Network.peerType == NetworkPeerType.Disconnected)
			{
				// With Timeout.Infinite, TryTake fails only once input has ended and every typed
				// line is taken, so the end of input stops the host.
				if (!lines.TryTake(out line, Timeout.Infinite))
					break;
			}
			else if (!lines.TryTake(out line))
			{
				// Online, the host stops at the end of input only once no typed line is left;
				// until then it runs one frame per pass without waiting.
				if (lines.IsCompleted)
					break;
				Engine.Frame();
				printer.Print();
				continue;
			}
			string reply = Commands.Run(line, printer);
			if (reply != null)
				Console.WriteLine(reply);
			printer.Print();
		}
		return 0;
	}
}

// What the host takes from the command line: where PlayerPrefs live, where the master server is, and the port and the
// master server's id of a server hosted from the menu.
public static class HostSettings
{
	public static string prefsFile = "game.prefs";
	public static string masterServer = "http://127.0.0.1:8080/";
	public static int port = 25000;
	public static int serverId = 1;

	public static void Read(string[] args)
	{
		// Arguments go in flag and value pairs: an unknown flag is skipped with its value, and a
		// last flag with no value is ignored. int.Parse throws on a port or id that is not a whole
		// number.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--prefs")
				prefsFile = args[i + 1];
			if (args[i] == "--master")
				masterServer = args[i + 1];
			if (args[i] == "--port")
				port = int.Parse(args[i + 1]);
			if (args[i] == "--server-id")
				serverId = int.Parse(args[i + 1]);
		}
		// Resolved once, against the working directory at start, so a relative --prefs path does
		// not follow later directory changes.
		PlayerPrefs.path = Path.GetFullPath(prefsFile);
	}
}

// Typed commands: what a player's fingers do.
public static class Commands
{
	public const string Help = "commands: press Component.Method [arg] | click <button object> | tap <gui button text> | type <object> <text> | touch x y [x y] | release | key <KeyCode> | join <ip> <port> | throw <1 frag|2 stun> <x> <z> | move <x> <z> | shoot <bot> | wait <seconds> | show | quit";

	public static string Run(string line, ScreenPrinter printer)
	{
		line = line.Trim();
		// Blank lines and lines starting with # do nothing, not even a frame, so a file of
		// commands can hold notes.
		if (line.Length == 0 || line.StartsWith("#"))
			return null;
		// Only the first space splits, so rest keeps its inner spaces and typed text may hold
		// them.
		string[] words = line.Split(new[] { ' ' }, 2);
		string rest = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "press":
				return Press(rest);
			case "click":
				Button button = Find<Button>(rest);
				if (button == null)
					return "no button " + rest;
				button.onClick.Invoke();
				// click, type, touch, release, key, join, throw and move end at the frame below,
				// so their effects reach the screen before it is printed.
				break;
			case "tap":
				Engine.TapButton(rest);
				Engine.Frame();
				return null;
			case "type":
				string[] target = rest.Split(new[] { ' ' }, 2);
				string text = target.Length > 1 ? target[1] : "";
				// The object's name is the first word and the text is all the rest. The object is
				// tried as an input field, then a label, a slider and a toggle; a toggle goes on
				// only for exactly "on".
				InputField field = Find<InputField>(target[0]);
				Text label = Find<Text>(target[0]);
				Slider slider = Find<Slider>(target[0]);
				Toggle toggle = Find<Toggle>(target[0]);
				if (field != null)
					field.text = text;
				else if (label != null)
					label.text = text;
				else if (slider != null)
					slider.value = Number(text);
				else if (toggle != null)
					toggle.isOn = text == "on";
				else
					return "no text field " + target[0];
				break;
			case "touch":
				// Each touch replaces every finger held before. The fingers stay down across
				// frames until release or the next touch, and an odd last number is dropped.
				Engine.touches.Clear();
				string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i + 1 < xy.Length; i += 2)
					Engine.touches.Add(new Touch { position = new Vector2(Number(xy[i]), Number(xy[i + 1])) });
				break;
			case "release":
				Engine.touches.Clear();
				break;
			case "key":
				// Enum.Parse is case-sensitive here and throws on a name KeyCode does not have.
				Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest));
				break;
			case "join":
				string[] address = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (address.Length != 2)
					return Help;
				// join needs a Multiplayer Manager in the current scene.
				GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>().JoinServer(address[0], int.Parse(address[1]));
				break;
			case "throw":
				// the grenade button of the player's weapon (not in this code): the level's grenade to x, z (a networked one
				// while on the network)
				string[] to = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				MultiplayerManager manager = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
				bool online = Network.peerType != NetworkPeerType.Disconnected;
				foreach (GameObject go in Engine.Objects)
				{
					Grenade grenade = go.GetComponent<Grenade>();
					// The inactive grenades the level keeps serve as templates: the first one
					// whose type and multiplayer flag match this peer's state is copied. With
					// other than three words nothing is thrown, but the frame still runs.
					if (to.Length == 3 && grenade != null && grenade.multiplayer == online && !go.activeInHierarchy && grenade.type == int.Parse(to[0]))
					{
						Vector3 at = new Vector3(Number(to[1]), 0, Number(to[2]));
						// Type 1 goes to the manager's grenade group and any other type to its
						// stun group.
						if (online)
							Network.Instantiate(grenade, at, Quaternion.identity, grenade.type == 1 ? manager.grenadeGroup : manager.stunGroup);
						else
							UnityEngine.Object.Instantiate(grenade, at, Quaternion.identity);
						break;
					}
				}
				break;
			case "move":
				// the joystick (the player's controller is not in this code): this peer's player to x, z
				string[] xz = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				GameObject body = null;
				// The last player that has no NetworkView, or whose view is this peer's, is the
				// one moved.
				foreach (GameObject player in GameObject.FindGameObjectsWithTag("Player"))
					if (player.GetComponent<NetworkView>() == null || player.GetComponent<NetworkView>().isMine)
						body = player;
				if (body == null || xz.Length != 2)
					return "no player";
				// The height is kept; only x and z change.
				body.transform.position = new Vector3(Number(xz[0]), body.transform.position.y, Number(xz[1]));
				break;
			case "shoot":
				if (Network.peerType == NetworkPeerType.Disconnected)
					return ShootInMission(rest);
				// the fire button aimed at a co-op bot that is in play (the weapon is not in this code): the hit here and on
				// the other peers, as the grenade does
				MultiplayerManager coop = GameObject.FindGameObjectWithTag("Multiplayer Manager").GetComponent<MultiplayerManager>();
				MPAI bot = int.TryParse(rest, out int id) && id >= 0 && id < coop.mpAI.Length ? coop.mpAI[id] : null;
				if (bot == null || !bot.isActive || bot.health <= 0)
					return "no bot " + rest;
				// The bot is hit here first, and then the same id and damage go to the other
				// peers. One frame runs before the kills are read.
				bot.GetHit(100, 0);
				coop.nView.RPC("DamageAI", RPCMode.Others, id, 100f, 0f);
				Engine.Frame();
				return "kills: " + coop.coopKills;
			case "wait":
				// game time keeps to the clock, as on a device, so downloads and the network answer within it
				System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
				// Steps of 0.02 s of game time. The 0.001 slack stops float drift from adding a
				// frame, so "wait 1" runs 50 frames and "wait 0.05" runs 3 (at 0, 0.02 and 0.04).
				// A value that is not a number throws.
				for (float waited = 0; waited < Number(rest) - 0.001f && !Engine.quit; waited += 0.02f)
				{
					Engine.Frame();
					printer.Print();
					// Game time at this step minus clock time, in ms. The loop sleeps only while
					// it is ahead; when behind, frames run back to back until the clock is caught.
					int ahead = (int)(waited * 1000 - clock.ElapsedMilliseconds);
					if (ahead > 0)
						Thread.Sleep(ahead);
				}
				return null;
			case "show":
				// Everything printed is forgotten, so the next Print shows the whole screen again.
				printer.Reset();
				return null;
			case "quit":
				Engine.quit = true;
				return null;
			default:
				return Help;
		}
		Engine.Frame();
		return null;
	}

	// The fire button in a single-player mission, aimed at a bot of the other team that is in play: the mission script's
	// RobberAI (as the cops) or SWATAI (as the robbers), 0 up, in the order the script holds them. The kills are printed.
	static string ShootInMission(string rest)
	{
		Teams team = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>().team;
		foreach (GameObject go in Engine.Objects)
		{
			if (!go.activeInHierarchy)
				continue;
			foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
			{
				// The first enabled script on an active object that has this field holding an AI[]
				// decides. An id outside its range ends the search with no bot.
				AI[] bots = script.enabled ? script.GetType().GetField(team == Teams.COP ? "RobberAI" : "SWATAI")?.GetValue(script) as AI[] : null;
				if (bots == null)
					continue;
				AI bot = int.TryParse(rest, out int id) && id >= 0 && id < bots.Length ? bots[id] : null;
				if (bot == null || !bot.gameObject.activeInHierarchy || bot.health <= 0)
					return "no bot " + rest;
				bot.GetHit(100, 0);
				Engine.Frame();
				return null;
			}
		}
		return "no bot " + rest;
	}

	// Calls a component's public handler with its argument, as Unity's button wiring does.
	static string Press(string rest)
	{
		string[] words = rest.Split(new[] { ' ' }, 2);
		string[] names = words[0].Split('.');
		if (names.Length != 2)
			return Help;
		foreach (GameObject go in Engine.Objects)
		{
			if (!go.activeInHierarchy)
				continue;
			foreach (Component component in go.GetComponents<Component>())
			{
				if (component.GetType().Name != names[0])
					continue;
				// Matched by the type's short name, on the first active object that has it.
				// GetMethod throws when the name is overloaded. Only a method with one parameter
				// gets the typed word, converted with the invariant culture; a missing word
				// becomes "", which number types reject.
				MethodInfo method = component.GetType().GetMethod(names[1], BindingFlags.Public | BindingFlags.Instance);
				if (method == null)
					return "no method " + words[0];
				object[] args = new object[method.GetParameters().Length];
				if (args.Length == 1)
					args[0] = Convert.ChangeType(words.Length > 1 ? words[1] : "", method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture);
				method.Invoke(component, args);
				Engine.Frame();
				return null;
			}
		}
		return "no active " + names[0];
	}

	static T Find<T>(string name) where T : Component
	{
		foreach (GameObject go in Engine.Objects)
			if (go.name == name && go.activeInHierarchy && go.GetComponent<T>() != null)
				return go.GetComponent<T>();
		return null;
	}

	static float Number(string text)
	{
		// Invariant culture, so 0.5 reads the same under any machine locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}

// Prints what the screen shows, each thing once when it changes.
public class ScreenPrinter
{
	readonly TextWriter output;
	HashSet<string> lastDraws = new HashSet<string>();
	readonly Dictionary<GameObject, string> texts = new Dictionary<GameObject, string>();
	readonly Dictionary<GameObject, Color> colors = new Dictionary<GameObject, Color>();
	readonly Dictionary<GameObject, bool> active = new Dictionary<GameObject, bool>();
	readonly Dictionary<GameObject, string> playing = new Dictionary<GameObject, string>();
	readonly Dictionary<GameObject, int> kills = new Dictionary<GameObject, int>();
	readonly Dictionary<GameObject, string> controls = new Dictionary<GameObject, string>();
	readonly List<string> events = new List<string>();
	string lastEvent;

	public ScreenPrinter(TextWriter output)
	{
		this.output = output;
		// Log messages pile up between prints, and Print empties them.
		Engine.Log += message => events.Add(message);
	}

	public void Reset()
	{
		lastDraws.Clear();
		texts.Clear();
		colors.Clear();
		active.Clear();
		playing.Clear();
		kills.Clear();
		controls.Clear();
		lastEvent = null;
	}

	public void Print()
	{
		// a level just loaded has drawn no frame yet: its controls show what its scripts' Start puts on them
		bool loaded = events.Exists(message => message.StartsWith("level: "));
		foreach (string message in events)
			if (message != lastEvent)
				output.WriteLine("[" + (lastEvent = message) + "]");
		events.Clear();

		HashSet<string> draws = new HashSet<string>();
		foreach (GuiDraw draw in Engine.GuiDraws)
		{
			string shown = draw.kind + ": " + (draw.kind == "texture" ? draw.texture : draw.text);
			// Draws are keyed by kind and text. One that stays drawn prints once, duplicates in a
			// frame print once, and invisible ones (alpha 0) are left out, so they print again
			// when they become visible.
			if (draw.color.a > 0 && draws.Add(shown) && !lastDraws.Contains(shown))
				output.WriteLine(shown.Replace("\n", " / "));
		}
		lastDraws = draws;

		foreach (GameObject go in Engine.Objects)
		{
			bool on = go.activeSelf;
			// The first sighting of an object is only recorded. Objects with a NavMeshAgent switch
			// on and off without being printed.
			if (active.TryGetValue(go, out bool was) && was != on && go.GetComponent<UnityEngine.AI.NavMeshAgent>() == null)
				output.WriteLine((on ? "on: " : "off: ") + go.name);
			active[go] = on;
			Animation animation = go.GetComponent<Animation>();
			// Only animations on UI objects are reported.
			if (animation != null && go.transform is RectTransform)
			{
				if (animation.playing != null && (!playing.TryGetValue(go, out string shownClip) || shownClip != animation.playing))
					output.WriteLine("play: " + go.name + " " + animation.playing);
				playing[go] = animation.playing;
			}
			PlayerStats stats = go.GetComponent<PlayerStats>();
			if (stats != null && go.activeInHierarchy)
			{
				// A newly seen counter is printed only if it is above zero.
				if (kills.TryGetValue(go, out int counted) ? counted != stats.kills : stats.kills > 0)
					output.WriteLine("kills: " + stats.kills);
				kills[go] = stats.kills;
			}
			string control = Control(go);
			if (control != null && go.activeInHierarchy && !loaded && (!controls.TryGetValue(go, out string shownControl) || shownControl != control))
				output.WriteLine(control);
			if (!loaded)
				controls[go] = control;
			Text text = go.GetComponent<Text>();
			if (text == null || !go.activeInHierarchy)
				continue;
			string value = text.text ?? "";
			// A newly seen text is printed only if it is not empty; a newly seen color is never
			// printed, only its later changes.
			if (texts.TryGetValue(go, out string before) ? before != value : value.Length > 0)
				output.WriteLine("text " + go.name + ": " + value.Replace("\n", " / "));
			texts[go] = value;
			if (colors.TryGetValue(go, out Color color) && !color.Equals(text.color))
				output.WriteLine("color " + go.name + ": " + (text.color.Equals(Color.red) ? "red" : text.color.Equals(Color.white) ? "white" : text.color.ToString()));
			colors[go] = text.color;
		}
	}

	// A slider's value, a toggle's state, or the place and size of a camera that TouchCamera moves, as the screen shows it.
	static string Control(GameObject go)
	{
		Slider slider = go.GetComponent<Slider>();
		Toggle toggle = go.GetComponent<Toggle>();
		Camera camera = go.GetComponent<Camera>();
		// A slider is reported in place of a toggle on the same object, and a camera only when it
		// has TouchCamera.
		if (slider != null)
			return "value " + go.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture);
		if (toggle != null)
			return "toggle " + go.name + ": " + (toggle.isOn ? "on" : "off");
		if (camera != null && go.GetComponent<TouchCamera>() != null)
			return "camera " + go.name + ": " + go.transform.position + " size " + camera.orthographicSize.ToString("0.##", CultureInfo.InvariantCulture);
		return null;
	}
}
