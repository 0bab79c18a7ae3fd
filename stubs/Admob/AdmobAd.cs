// Stand-in for the AdMob plug-in's AdmobAd: the banner and the interstitial kept as state, no ads, no network.
using UnityEngine;

public class AdmobAd
{
	private static AdmobAd instance;

	public bool bannerShown;
	public bool interstitialLoaded;
	public bool interstitialShown;

	public static AdmobAd Instance()
	{
		if (instance == null)
			instance = new AdmobAd();
		return instance;
	}

	public void ShowBannerAd()
	{
		if (bannerShown)
			return;
		bannerShown = true;
		AdmobAdAgent.Raise(AdmobAdAgent.ReceiveAd);
		AdmobAdAgent.Raise(AdmobAdAgent.AdShown);
	}

	public void HideBannerAd()
	{
		if (!bannerShown)
			return;
		bannerShown = false;
		AdmobAdAgent.Raise(AdmobAdAgent.AdHidden);
	}

	public void LoadInterstitialAd()
	{
		interstitialLoaded = true;
		AdmobAdAgent.Raise(AdmobAdAgent.ReceiveAdInterstitial);
	}

	public void ShowInterstitialAd()
	{
		if (!interstitialLoaded)
			return;
		interstitialLoaded = false;
		interstitialShown = true;
		AdmobAdAgent.Raise(AdmobAdAgent.PresentScreenInterstitial);
	}

	public void DismissInterstitialAd()
	{
		if (!interstitialShown)
			return;
		interstitialShown = false;
		AdmobAdAgent.Raise(AdmobAdAgent.DismissScreenInterstitial);
	}
}
