// Stand-in for the AdMob plug-in's AdmobAd: the banner and the interstitial kept as state and told to the log (the
// screen's ad), no ads, no network.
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
		Debug.Log("ad: banner shown");
		AdmobAdAgent.Raise(AdmobAdAgent.ReceiveAd);
		AdmobAdAgent.Raise(AdmobAdAgent.AdShown);
	}

	public void HideBannerAd()
	{
		if (!bannerShown)
			return;
		bannerShown = false;
		Debug.Log("ad: banner hidden");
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
		Debug.Log("ad: interstitial shown");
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
