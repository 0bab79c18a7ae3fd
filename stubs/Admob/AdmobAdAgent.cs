// Stand-in for the AdMob plug-in's AdmobAdAgent: the events the ad state raises and the keeper of the listener object.
using System;
using UnityEngine;

public static class AdmobAdAgent
{
	public static event Action OnReceiveAd;
	public static event Action<string> OnFailedToReceiveAd;
	public static event Action OnPresentScreen;
	public static event Action OnDismissScreen;
	public static event Action OnLeaveApplication;
	public static event Action OnReceiveAdInterstitial;
	public static event Action<string> OnFailedToReceiveAdInterstitial;
	public static event Action OnPresentScreenInterstitial;
	public static event Action OnDismissScreenInterstitial;
	public static event Action OnLeaveApplicationInterstitial;
	public static event Action OnAdShown;
	public static event Action OnAdHidden;

	internal static Action ReceiveAd => OnReceiveAd;
	internal static Action ReceiveAdInterstitial => OnReceiveAdInterstitial;
	internal static Action PresentScreenInterstitial => OnPresentScreenInterstitial;
	internal static Action DismissScreenInterstitial => OnDismissScreenInterstitial;
	internal static Action AdShown => OnAdShown;
	internal static Action AdHidden => OnAdHidden;

	internal static void Raise(Action handlers)
	{
		if (handlers != null)
			handlers();
	}

	private static GameObject retained;

	// Keeps the first listener object across levels and destroys any later copy of it while that one lives.
	public static void RetainGameObject(ref bool instanceFound, GameObject gameObject, GameObject[] children)
	{
		if (instanceFound && retained != null)
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
		instanceFound = true;
		retained = gameObject;
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
	}
}
