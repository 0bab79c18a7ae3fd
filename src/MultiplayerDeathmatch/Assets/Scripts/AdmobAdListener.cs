/*
 * Keeps one AdMob callback listener alive and reacts to banner and interstitial events using the
 * shared PlayerSettings component. Awake passes the static _instanceFound flag by reference to
 * AdmobAdAgent.RetainGameObject and calls AdmobAd.Instance(). OnEnable and OnDisable add and
 * remove the same twelve handlers on AdmobAdAgent's static events. Most handlers only log when
 * debug is set. The banner handlers hide the banner according to showBanner and allowBanner, and
 * the interstitial-received handler either shows the ad at once or marks it ready, depending on
 * isPlaying.
 */
using UnityEngine;

public class AdmobAdListener : MonoBehaviour
{
	public bool						debug;
	/// <summary>
	/// Assigned in Start from the object tagged "Player Settings". Handlers that read it depend on
	/// Start having run before their event fires.
	/// </summary>
	public PlayerSettings 			playerSettings;

	/// <summary>
	/// Static, so every instance shares it, and it is passed by ref so RetainGameObject can update
	/// it.
	/// </summary>
	private static bool				_instanceFound = false;

	private void Awake()
	{
		AdmobAdAgent.RetainGameObject(ref _instanceFound, this.gameObject, null);
		
		// Called only for its side effect; the returned instance is discarded.
		AdmobAd.Instance();
	}

	private void Start()
	{
		playerSettings = GameObject.FindGameObjectWithTag("Player Settings").GetComponent<PlayerSettings>();
	}
	
	private void OnEnable()
	{
		// These subscriptions must mirror OnDisable exactly, or a static event keeps calling a
		// disabled or destroyed component.
		AdmobAdAgent.OnReceiveAd += OnReceiveAd;
		AdmobAdAgent.OnFailedToReceiveAd += OnFailedToReceiveAd;
		AdmobAdAgent.OnPresentScreen += OnPresentScreen;
		AdmobAdAgent.OnDismissScreen += OnDismissScreen;
		AdmobAdAgent.OnLeaveApplication += OnLeaveApplication;
		
		AdmobAdAgent.OnReceiveAdInterstitial += OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial += OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial += OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial += OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial += OnLeaveApplicationInterstitial;
		
		AdmobAdAgent.OnAdShown += OnAdShown;
		AdmobAdAgent.OnAdHidden += OnAdHidden;
		
		return;
	}
	
	private void OnDisable()
	{
		AdmobAdAgent.OnReceiveAd -= OnReceiveAd;
		AdmobAdAgent.OnFailedToReceiveAd -= OnFailedToReceiveAd;
		AdmobAdAgent.OnPresentScreen -= OnPresentScreen;
		AdmobAdAgent.OnDismissScreen -= OnDismissScreen;
		AdmobAdAgent.OnLeaveApplication -= OnLeaveApplication;
		
		AdmobAdAgent.OnReceiveAdInterstitial -= OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial -= OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial -= OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial -= OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial -= OnLeaveApplicationInterstitial;
		
		AdmobAdAgent.OnAdShown -= OnAdShown;
		AdmobAdAgent.OnAdHidden -= OnAdHidden;
		
		return;
	}

	private void OnReceiveAd()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnReceiveAd() Fired." );

		// A banner that arrives while showBanner is false is hidden immediately, so it does not
		// stay on screen.
		if(!playerSettings.showBanner)AdmobAd.Instance().HideBannerAd();
		
		return;
	}
	
	private void OnFailedToReceiveAd( string err )
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnFailedToReceiveAd() Fired. Error: " + err );
		
		return;
	}

	private void OnPresentScreen()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnPresentScreen() Fired." );
		
		return;
	}
	
	private void OnDismissScreen()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnDismissScreen() Fired." );
		
		return;
	}
	
	private void OnLeaveApplication()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnLeaveApplication() Fired." );
		
		return;
	}

	private void OnReceiveAdInterstitial()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnReceiveAdInterstitial() Fired." );

		// Outside a match the interstitial is shown at once and the ready flag is cleared. During
		// play it is only recorded in interstitialReady instead of interrupting the game.
		if(!playerSettings.isPlaying)
		{
			playerSettings.interstitialReady = false;
			AdmobAd.Instance().ShowInterstitialAd();
		}
		else
		{
			playerSettings.interstitialReady = true;
		}
		return;
	}
	
	private void OnFailedToReceiveAdInterstitial( string err )
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err );
		
		return;
	}
	
	private void OnPresentScreenInterstitial()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnPresentScreenInterstitial() Fired." );
		
		return;
	}
	
	private void OnDismissScreenInterstitial()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnDismissScreenInterstitial() Fired." );
		
		return;
	}
	
	private void OnLeaveApplicationInterstitial()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnLeaveApplicationInterstitial() Fired." );
		
		return;
	}
	
	private void OnAdShown()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnAdShown() Fired." );
		
		// Either flag being false hides the banner right after it appears; for example, showBanner
		// true with allowBanner false still hides it.
		if(!playerSettings.showBanner || !playerSettings.allowBanner)AdmobAd.Instance().HideBannerAd();
		return;
	}
	
	private void OnAdHidden()
	{
		if( debug == true )
			Debug.Log( this.GetType().ToString() + " - OnAdHidden() Fired." );
		
		return;
	}
}
