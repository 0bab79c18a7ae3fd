/*
 * Tests of the logo and main menu, each starting from a fresh boot of the game. Play boots or
 * restarts the game on a PlayerPrefs file. Engine runs frames in game time and records the GUI
 * draws of the last frame. Commands, with a ScreenPrinter, acts as a finger would and writes what
 * the screen shows into a StringWriter. Settings carry over only when a test hands its prefs file
 * back to ToMainMenu.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void LogoFadesInAndOutThenLoadsTheMainMenu()
	{
		// A new, empty temp file serves as the prefs file.
		Play.Boot(Path.GetTempFileName());
		// The style is taken before any frame runs, so its alpha can be read again as the logo
		// fades it.
		GUIStyle style = Play.Get<logo>().logoStyle;
		Engine.Run(1);
		Assert.Contains(Engine.GuiDraws, d => d.text == "DraroRel Games");
		// Alpha is read at 1 s, must be higher at 4 s, and must be below full again at 5.5 s.
		float early = style.normal.textColor.a;
		Engine.Run(3);
		Assert.True(style.normal.textColor.a > early);
		Engine.Run(1.5f);
		Assert.True(style.normal.textColor.a < 1);
		// The logo scene moves on to the menu by itself, within 3 s more of game time.
		Play.Until(() => Application.loadedLevel == Scenes.MainMenu, 3);
		Assert.NotNull(Play.Get<MainMenu>());
	}

	// The sliders and toggles set as a finger does, saved, and shown again after a restart.
	[Fact]
	public void SettingsChangedInTheMenuComeBackAfterARestart()
	{
		// The prefs file is kept, so the restarts below read what the menu saved.
		string prefs = Play.ToMainMenu();
		MainMenu menu = Play.Get<MainMenu>();
		menu.UpdateMenu(3);
		menu.UpdateGraphics(1);
		StringWriter screen = new StringWriter();
		ScreenPrinter printer = new ScreenPrinter(screen);
		Commands.Run("type lookSlider 0.9", printer);
		Commands.Run("type resSlider 1.4", printer);
		Commands.Run("type musicToggle off", printer);
		Commands.Run("press MainMenu.UpdateMenu 6", printer);
		Assert.Equal(new Color(1, 0, 0), menu.hardButton.color);

		// The restart builds a new menu, so the old references no longer describe the screen.
		Play.ToMainMenu(prefs);
		printer.Print();
		// The screen is emptied and the printer reset, so only the next Print's output is checked.
		screen.GetStringBuilder().Clear();
		printer.Reset();
		printer.Print();
		// Carriage returns are dropped, so the expected "\n" lines match on every platform.
		Assert.Contains("value lookSlider: 0.9\nvalue resSlider: 1.4\ntoggle musicToggle: off\ntoggle sfxToggle: on\n", screen.ToString().Replace("\r", ""));
		PlayerSettings settings = Play.Get<PlayerSettings>();
		Assert.Equal(3, settings.difficulty);
		Assert.Equal(1, settings.graphicsLevel);
		Assert.Equal(0.9f, settings.lookSensitivity);
		Assert.Equal(1.4f, settings.GUIResolution);
		Assert.False(settings.musicEnabled);
		Assert.True(settings.sfxEnabled);
		Assert.False(Play.Get<MainMenu>().musicToggle.isOn);

		Commands.Run("press MainMenu.DefaultSettings", printer);
		printer.Print();
		// The defaults are saved as well: after another restart, difficulty is back to 2 and music
		// is on.
		Assert.Contains("value lookSlider: 0.5\nvalue resSlider: 1\ntoggle musicToggle: on\n", screen.ToString().Replace("\r", ""));
		Play.ToMainMenu(prefs);
		settings = Play.Get<PlayerSettings>();
		Assert.Equal(2, settings.difficulty);
		Assert.True(settings.musicEnabled);
	}

	[Fact]
	public void StartingWithoutATeamAsksForOne()
	{
		Play.ToMainMenu();
		MainMenu menu = Play.Get<MainMenu>();
		// On fresh prefs no team is chosen, so the start button asks for one and the level stays
		// the main menu.
		menu.StartMission();
		Engine.Frame();
		Assert.Equal("Please select a team!", menu.startButton.text);
		Assert.Equal(Scenes.MainMenu, Application.loadedLevel);
	}

	[Fact]
	public void LoadingScreenShowsWhileShowLoadingIsSet()
	{
		Play.ToMainMenu();
		Loading loading = Play.Get<PlayerSettings>().loadingScreen;
		// Setting the flag alone is enough: one frame shows the second screen and draws the first
		// as a texture.
		loading.showLoading = true;
		Engine.Frame();
		Assert.True(loading.loadingSc2.activeSelf);
		Assert.Contains(Engine.GuiDraws, d => d.texture == loading.loadingSc1.name);
		loading.showLoading = false;
		Engine.Frame();
		Assert.False(loading.loadingSc2.activeSelf);
		// Once it is hidden, nothing at all is drawn in that frame.
		Assert.Empty(Engine.GuiDraws);
	}

	// The fingers on the menu camera, and the screen showing where it looks and how far.
	[Fact]
	public void TouchCameraPansWithOneFingerAndZoomsWithTwo()
	{
		Play.ToMainMenu();
		Camera camera = Play.Get<Camera>();
		StringWriter screen = new StringWriter();
		ScreenPrinter printer = new ScreenPrinter(screen);
		printer.Print();
		// One finger moving from x 400 to 300 pans the camera toward positive x.
		Commands.Run("touch 400 240", printer);
		Commands.Run("touch 300 240", printer);
		printer.Print();
		Assert.True(camera.transform.position.x > 0);
		Assert.EndsWith("camera Menu Camera: " + camera.transform.position + " size 5" + System.Environment.NewLine, screen.ToString());

		// Lifting the finger makes the next touch start a fresh two-finger pinch.
		Commands.Run("release", printer);
		Commands.Run("touch 300 240 500 240", printer);
		float size = camera.orthographicSize;
		// The fingers go from 200 apart to 400 apart; doubling the spread halves the size, from 5
		// to 2.5.
		Commands.Run("touch 200 240 600 240", printer);
		printer.Print();
		Assert.Equal(size / 2, camera.orthographicSize, 3);
		Assert.EndsWith(" size 2.5" + System.Environment.NewLine, screen.ToString());
	}
}
