/*
 * Checks the chat, the music, the ad banner and the interstitial from the main menu. Between steps
 * it loads scenes and runs single frames so that each object's per-frame code sees the new level
 * or setting.
 */
using UnityEngine;
using Xunit;

public class KeptObjectsTests
{
	[Fact]
	public void ChatScrollsItsLinesAndDropsFilteredOnes()
	{
		Play.ToMainMenu();
		Application.LoadLevel(Scenes.Lobby);
		Engine.Frame();
		Chat chat = Play.Get<Chat>();
		chat.AddChatLine("Ann: hi", Color.white);
		chat.AddChatLine("Bob: hello", Color.red);
		// This third line is filtered out. The newest line is at index 0, so the two kept lines
		// fill indexes 0 and 1 and index 2 stays empty.
		chat.AddChatLine("Bob: you suck", Color.red);
		Assert.Equal("Bob: hello", chat.chatLines[0].text);
		Assert.Equal(Color.red, chat.chatLines[0].color);
		Assert.Equal("Ann: hi", chat.chatLines[1].text);
		Assert.Null(chat.chatLines[2].text);
	}

	[Fact]
	public void MusicPlaysInTheLobbyAndStopsWhenSwitchedOff()
	{
		Play.ToMainMenu();
		AudioSource audio = Play.Get<Music>().GetComponent<AudioSource>();
		// Silent in the main menu; one frame in the lobby starts the main music.
		Assert.False(audio.isPlaying);
		Application.LoadLevel(Scenes.Lobby);
		Engine.Frame();
		Assert.True(audio.isPlaying);
		Assert.Same(Play.Get<Music>().mainMusic, audio.clip);
		// One frame after the setting is turned off, the music stops.
		Play.Get<PlayerSettings>().musicEnabled = false;
		Engine.Frame();
		Assert.False(audio.isPlaying);
	}

	[Fact]
	public void BannerShowsAndHidesAndStaysHiddenWhenNotAllowed()
	{
		Play.ToMainMenu();
		PlayerSettings settings = Play.Get<PlayerSettings>();
		settings.ShowAdmobBanner();
		Assert.True(AdmobAd.Instance().bannerShown);
		settings.HideAdmobBanner();
		Assert.False(AdmobAd.Instance().bannerShown);
		// With banners not allowed, a later ShowAdmobBanner leaves it hidden.
		settings.allowBanner = false;
		settings.ShowAdmobBanner();
		Assert.False(AdmobAd.Instance().bannerShown);
	}

	// Asked for outside a mission the interstitial shows at once; a mission asks for one as it loads, which waits for the
	// lobby. Straight from the menu the lobby shows none.
	[Fact]
	public void InterstitialShowsAtOnceOutsideAMissionAndWaitsForTheLobbyDuringOne()
	{
		Play.ToMainMenu();
		PlayerSettings settings = Play.Get<PlayerSettings>();
		// Dismissed first so that the next assertion sees only what CreateInterstitialAd does.
		AdmobAd.Instance().DismissInterstitialAd();
		settings.CreateInterstitialAd();
		Assert.True(AdmobAd.Instance().interstitialShown);
		AdmobAd.Instance().DismissInterstitialAd();

		Application.LoadLevel(Scenes.Lobby);
		Engine.Frame();
		Assert.False(AdmobAd.Instance().interstitialShown);
		Application.LoadLevel(Scenes.CoopLevel(1));
		Engine.Frame();
		// Loading a mission only marks one ready. The next lobby load shows it and clears the
		// flag.
		Assert.True(settings.interstitialReady);
		Assert.False(AdmobAd.Instance().interstitialShown);
		Application.LoadLevel(Scenes.Lobby);
		Engine.Frame();
		Assert.True(AdmobAd.Instance().interstitialShown);
		Assert.False(settings.interstitialReady);
	}
}
