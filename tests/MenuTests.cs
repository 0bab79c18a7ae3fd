using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void LogoFadesInAndOutThenLoadsTheMainMenu()
	{
		Play.Boot(System.IO.Path.GetTempFileName());
		GUIStyle style = Play.Get<logo>().logoStyle;
		Engine.Run(1);
		Assert.Contains(Engine.GuiDraws, d => d.text == "DraroRel Games");
		float early = style.normal.textColor.a;
		Engine.Run(3);
		Assert.True(style.normal.textColor.a > early);
		Engine.Run(1.5f);
		Assert.True(style.normal.textColor.a < 1);
		Play.Until(() => Application.loadedLevel == Scenes.MainMenu, 3);
		Assert.NotNull(Play.Get<MainMenu>());
	}

	[Fact]
	public void SettingsChangedInTheMenuComeBackAfterARestart()
	{
		string prefs = Play.ToMainMenu();
		MainMenu menu = Play.Get<MainMenu>();
		menu.UpdateMenu(3);
		menu.UpdateGraphics(1);
		menu.lookSlider.value = 0.9f;
		menu.resSlider.value = 1.4f;
		menu.musicToggle.isOn = false;
		menu.UpdateMenu(6);
		Assert.Equal(new Color(1, 0, 0), menu.hardButton.color);

		Play.ToMainMenu(prefs);
		PlayerSettings settings = Play.Get<PlayerSettings>();
		Assert.Equal(3, settings.difficulty);
		Assert.Equal(1, settings.graphicsLevel);
		Assert.Equal(0.9f, settings.lookSensitivity);
		Assert.Equal(1.4f, settings.GUIResolution);
		Assert.False(settings.musicEnabled);
		Assert.True(settings.sfxEnabled);
		Assert.False(Play.Get<MainMenu>().musicToggle.isOn);

		Play.Get<MainMenu>().DefaultSettings();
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
		loading.showLoading = true;
		Engine.Frame();
		Assert.True(loading.loadingSc2.activeSelf);
		Assert.Contains(Engine.GuiDraws, d => d.texture == loading.loadingSc1.name);
		loading.showLoading = false;
		Engine.Frame();
		Assert.False(loading.loadingSc2.activeSelf);
		Assert.Empty(Engine.GuiDraws);
	}

	[Fact]
	public void TouchCameraPansWithOneFingerAndZoomsWithTwo()
	{
		Play.ToMainMenu();
		Camera camera = Play.Get<Camera>();
		Engine.touches.Add(new Touch { position = new Vector2(400, 240) });
		Engine.Frame();
		Engine.touches[0] = new Touch { position = new Vector2(300, 240) };
		Engine.Frame();
		Assert.True(camera.transform.position.x > 0);

		Engine.touches.Clear();
		Engine.Frame();
		Engine.touches.Add(new Touch { position = new Vector2(300, 240) });
		Engine.touches.Add(new Touch { position = new Vector2(500, 240) });
		Engine.Frame();
		float size = camera.orthographicSize;
		Engine.touches[0] = new Touch { position = new Vector2(200, 240) };
		Engine.touches[1] = new Touch { position = new Vector2(600, 240) };
		Engine.Frame();
		Assert.Equal(size / 2, camera.orthographicSize, 3);
	}
}
