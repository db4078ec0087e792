/*
 * Loads and shows AdMob banner, interstitial and rewarded video ads from one persistent object,
 * and turns them off once a purchase is recorded. SDK handlers only set flags. Update then turns
 * those flags into reloads, user callbacks, static load events and retries that wait longer after
 * each failure. Banner visibility is decided per scene: SyncBannerView asks the active scene's
 * GameScene whether it wants a banner, and tells it whether to make room for one. Start must run
 * the Init methods before the Request methods, because each request uses the ad object its Init
 * method creates.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;

public class AdsManager: MonoBehaviour
{
	/// <summary>
	/// Callbacks passed to ShowRewardVideo and ShowInterstitial; only the latest one of each is
	/// kept.
	/// </summary>
	private UnityEvent onCompleteVideo;
	private UnityEvent onCloseInterstitial;
	/// <summary>
	/// Set from focus and pause events; while true, Update leaves every pending flag untouched
	/// until the app resumes.
	/// </summary>
	private bool isAppPause;
	/// <summary>
	/// Cleared by a stored purchase in Start or by a purchase event; once it is false, Update does
	/// nothing.
	/// </summary>
	private bool isAdsEnabled = true;
	/// <summary>
	/// The flags from here to isFailedLoadingVideo are set by SDK handlers, then read and reset by
	/// Update.
	/// </summary>
	private bool isVideoClosed;
	private bool isVideoReward;
	private bool isInterstitialClosed;
	private bool needSyncVideoAfterLoad;
	private bool needSyncInterstitialAfterLoad;
	private bool needSyncBannerAfterLoad;
	private bool isFailedLoadingBannner;
	private bool isFailedLoadingInterstitial;
	private bool isFailedLoadingVideo;
	/// <summary>
	/// True only when the banner's latest load succeeded; SyncBannerView uses it to decide whether
	/// the scene should reserve space.
	/// </summary>
	private bool bannerIsLoaded;
	/// <summary>
	/// Toggled by SyncBannerViewDebug and independent of the scene's own banner preference.
	/// </summary>
	private bool display = true;

	public static AdsManager instance = null;
	public BannerView BannerView { get; private set; }
	public InterstitialAd Interstitial { get; private set; }
	public RewardBasedVideoAd RewardBasedVideo { get; private set; }

	public delegate void RewardedVideoLoadSuccess ();
	/// <summary>
	/// Raised after a video loads and after one closes, so subscribers can check again whether a
	/// video is ready.
	/// </summary>
	public static event RewardedVideoLoadSuccess RewardedVideoLoadStateHandler;

	public delegate void InterstitialLoadSuccess ();
	/// <summary>
	/// Raised after an interstitial loads and after one closes.
	/// </summary>
	public static event InterstitialLoadSuccess InterstitialLoadStateHandler;

	/// <summary>
	/// True after a load failed with the message "No fill"; cleared by the next successful load.
	/// </summary>
	public bool IsRewardedVideoNoFill { get; private set; }

	/// <summary>
	/// Failure counts for each ad type, kept static and only ever increased; each retry waits count
	/// × 30 seconds.
	/// </summary>
	private static float bannner_failed_loading_count;
	private static int interstitial_failed_loading_count;
	private static int rewarded_failed_loading_count;

	void Awake ()
	{
		// The first instance is kept, and any later copy destroys its own game object.
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy (gameObject);
		}

		Purchaser.PurchaseSuccessHandler += OnPurchaseSuccess;

		// Keeps the object across scene loads so the ad objects and their state survive scene
		// changes.
		DontDestroyOnLoad (gameObject);
	}

	void OnPurchaseSuccess ()
	{
		DisableAds ();
	}

	void DisableAds ()
	{
		// After this, Update stops acting, and SyncBannerView hides the banner and tells the scene
		// not to reserve space.
		isAdsEnabled = false;

		SyncBannerView ();
	}

	void Start ()
	{
		// With a stored purchase the SDK is never initialised and no ad objects are created, so
		// BannerView, Interstitial and RewardBasedVideo stay null.
		if (PlayerPrefs.GetInt ("purchase", 0) == 1) {
			isAdsEnabled = false;
		}

		if (isAdsEnabled) {

			string appId = SettingsManager.s.androidAppId;
			MobileAds.Initialize (appId);

			InitBanner ();
			InitInterstitial ();
			InitRewardBasedVideo ();

			RequestBanner ();
			RequestRewardBasedVideo ();
			RequestInterstitial ();

			// Every later scene load runs SyncBannerView, so each new scene gets the right banner
			// state.
			SceneManager.sceneLoaded += OnSceneLoaded;
		}
	}

	void OnApplicationFocus (bool hasFocus)
	{
		isAppPause = !hasFocus;
	}

	void OnApplicationPause (bool pauseStatus)
	{
		isAppPause = pauseStatus;
	}

	/// <summary>
	/// Runs SDK events inside the frame loop. When an interstitial closes, the next one is
	/// requested, the stored callback runs and the load event is raised. When a video closes, the
	/// next video is requested before the reward callback runs.
	/// </summary>
	void Update ()
	{
		if (isAdsEnabled) {
			if (!isAppPause) {
				if (isInterstitialClosed) {
					isInterstitialClosed = false;
					RequestInterstitial ();

					if (onCloseInterstitial != null) {
						onCloseInterstitial.Invoke ();
					}

					if (InterstitialLoadStateHandler != null) {
						InterstitialLoadStateHandler ();
					}
				}

				if (isVideoClosed) {
					isVideoClosed = false;
					RequestRewardBasedVideo ();

					if (RewardedVideoLoadStateHandler != null) {
						RewardedVideoLoadStateHandler ();
					}
				}

				// The completion callback runs only after a reward event; a video closed early
				// sets only isVideoClosed.
				if (isVideoReward) {
					isVideoReward = false;

					if (onCompleteVideo != null) {
						onCompleteVideo.Invoke ();
					}
				}

				if (needSyncVideoAfterLoad) {
					needSyncVideoAfterLoad = false;

					if (RewardedVideoLoadStateHandler != null) {
						RewardedVideoLoadStateHandler ();
					}
				}

				if (needSyncInterstitialAfterLoad) {
					needSyncInterstitialAfterLoad = false;

					if (InterstitialLoadStateHandler != null) {
						InterstitialLoadStateHandler ();
					}
				}

				if (needSyncBannerAfterLoad) {
					needSyncBannerAfterLoad = false;

					SyncBannerView ();
				}

				// The retry delay grows by 30 seconds per failure: the first banner failure
				// retries after 30 s, the third after 90 s. Invoke finds the method by its name
				// string, so renaming RequestBanner breaks this.
				if (isFailedLoadingBannner) {
					isFailedLoadingBannner = false;

					bannner_failed_loading_count += 1;
					float delay = bannner_failed_loading_count * 30;
					Invoke ("RequestBanner", delay);
				}

				if (isFailedLoadingInterstitial) {
					isFailedLoadingInterstitial = false;

					interstitial_failed_loading_count += 1;
					float delay = interstitial_failed_loading_count * 30;
					Invoke ("RequestInterstitial", delay);
				}

				if (isFailedLoadingVideo) {
					isFailedLoadingVideo = false;

					rewarded_failed_loading_count += 1;
					float delay = rewarded_failed_loading_count * 30;
					Invoke ("RequestRewardBasedVideo", delay);
				}
			}
		}
	}

	/// <summary>
	/// Every request is tagged for child-directed treatment and capped at content rating G.
	/// </summary>
	private AdRequest GetDefaultAdRequest ()
	{
		AdRequest request = new AdRequest.Builder ()
			.TagForChildDirectedTreatment (true)
			.AddExtra ("max_ad_content_rating", "G")
			.Build ();

		return request;
	}

	private void OnSceneLoaded (Scene scene, LoadSceneMode mode)
	{
		SyncBannerView ();
	}

	/// <summary>
	/// Example: the scene wants a banner that has not loaded yet, so Show is called but
	/// PrepareForBannerView gets false. When the load succeeds, Update calls this again and the
	/// scene gets true. With no tagged GameScene, nothing changes.
	/// </summary>
	public void SyncBannerView ()
	{
		GameScene currentScene = GetCurrentScene ();

		if (currentScene) {
			bool bannerShouldShow = currentScene.NeedToDisplayBanner ();

			if (!isAdsEnabled) {
				bannerShouldShow = false;
			}

			if (bannerShouldShow) {
				if (BannerView != null) {
					BannerView.Show ();
				}
			} else {
				if (BannerView != null) {
					BannerView.Hide ();
				}
			}

			// A banner that exists but has not loaded takes no room in the scene layout, even
			// though Show was called.
			if (BannerView != null) {
	            if (!bannerIsLoaded) {
	                bannerShouldShow = false;
	            }
	        }

			currentScene.PrepareForBannerView (bannerShouldShow);
		}
	}

	/// <summary>
	/// Flips display on every call and forces it off while ads are disabled; it ignores
	/// NeedToDisplayBanner and the load state.
	/// </summary>
	public void SyncBannerViewDebug ()
	{
		display = !display;

		GameScene currentScene = GetCurrentScene ();

		if (!isAdsEnabled) {
			display = false;
		}

		if (currentScene) {
			if (display) {
				if (BannerView != null) {
					BannerView.Show ();
				}
			} else {
				if (BannerView != null) {
					BannerView.Hide ();
				}
			}

			currentScene.PrepareForBannerView (display);
		}
	}

	/// <summary>
	/// Returns the GameScene on the first root object tagged SceneManager in the active scene, or
	/// null when no root object has that tag.
	/// </summary>
	private static GameScene GetCurrentScene ()
	{
		GameObject[] rootGameObjects = SceneManager.GetActiveScene ().GetRootGameObjects ();
		GameScene gameScene = null;

		foreach (var rootGameObject in rootGameObjects) {
			if (rootGameObject.CompareTag ("SceneManager")) {
				gameScene = rootGameObject.GetComponent<GameScene> ();
				break;
			}
		}

		return gameScene;
	}

	/// <summary>
	/// Scales the banner's pixel size into the space of the Canvas root's first child. Example: a
	/// rect 1080 wide on a 2160-pixel screen gives 0.5, so a 2160-pixel banner reports 1080. With
	/// no Canvas root the size is zero.
	/// </summary>
	public Vector2 GetBannerViewSize ()
	{
		Rect currentScreenRect = GetCurrentScreenRect ();

		float koefWidth = currentScreenRect.width / Screen.width;
		float koefHeight = currentScreenRect.height / Screen.height;

		return new Vector2 (BannerView.GetWidthInPixels () * koefWidth, BannerView.GetHeightInPixels () * koefHeight);
	}

	private Rect GetCurrentScreenRect ()
	{
		Scene currentScene = SceneManager.GetActiveScene ();
		GameObject[] rootObjects = currentScene.GetRootGameObjects ();

		for (int i = 0; i < rootObjects.Length; i++) {
			if (rootObjects [i].name == "Canvas") {
				return rootObjects [i].transform.GetChild (0).GetComponent<RectTransform> ().rect;
			}
		}

		return Rect.zero;
	}

	private void InitBanner ()
	{
		string idBannerAd = SettingsManager.s.androidBannerId;
		BannerView = new BannerView (idBannerAd, AdSize.SmartBanner, AdPosition.Top);


		BannerView.OnAdLoaded += HandleOnBannerAdLoaded;
		BannerView.OnAdFailedToLoad += HandleOnBannerAdFailedToLoad;
	}

	/// <summary>
	/// Hidden right after loading, so a loaded banner only appears through SyncBannerView or
	/// ShowBanner.
	/// </summary>
	private void RequestBanner ()
	{
		BannerView.LoadAd (GetDefaultAdRequest ());
		BannerView.Hide ();
	}

	/// <summary>
	/// Only sets flags; Update then syncs the banner with the scene again.
	/// </summary>
	public void HandleOnBannerAdLoaded (object sender, System.EventArgs args)
	{
		Debug.Log ("HandleAdLoaded event received");
		bannerIsLoaded = true;

		needSyncBannerAfterLoad = true;
	}

	public void HandleOnBannerAdFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log ("HandleFailedToReceiveAd event received with message: " + args.Message);
		bannerIsLoaded = false;

		isFailedLoadingBannner = true;
	}

	/// <summary>
	/// Acts only when the active scene asks for a banner; other scenes are left as they are.
	/// </summary>
	public void HideBanner ()
	{
		if (BannerView == null) {
			return;
		}

		GameScene currentScene = GetCurrentScene ();

		if (currentScene && currentScene.NeedToDisplayBanner ()) {
			BannerView.Hide ();
		}
	}

	/// <summary>
	/// Shows the banner only if ads are enabled and the active scene wants one.
	/// </summary>
	public void ShowBanner ()
	{
		if (!isAdsEnabled) {
			return;
		}

		if (BannerView == null) {
			return;
		}

		GameScene currentScene = GetCurrentScene ();

		if (currentScene && currentScene.NeedToDisplayBanner ()) {
			BannerView.Show ();
		}
	}

	private void InitInterstitial ()
	{
		string idInterstitial = SettingsManager.s.androidInterstitialId;

		Interstitial = new InterstitialAd (idInterstitial);

		Interstitial.OnAdClosed += HandleOnInterstitialClosed;
		Interstitial.OnAdLoaded += HandleOnInterstitialLoaded;
		Interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
	}

	private void RequestInterstitial ()
	{
		AdRequest request = GetDefaultAdRequest ();

		Interstitial.LoadAd (request);
	}

	/// <summary>
	/// The callback is stored before the load check and runs from Update after the ad closes; if no
	/// interstitial is loaded, nothing is shown.
	/// </summary>
	public void ShowInterstitial (UnityEvent onCloseInterstitial = null)
	{
		if (Interstitial == null) {
			return;
		}

		this.onCloseInterstitial = onCloseInterstitial;

		if (Interstitial.IsLoaded ()) {
			Interstitial.Show ();
		}
	}

	public void HandleOnInterstitialClosed (object sender, System.EventArgs args)
	{
		isInterstitialClosed = true;
	}

	public void HandleOnInterstitialLoaded (object sender, System.EventArgs args)
	{
		needSyncInterstitialAfterLoad = true;
	}

	public void HandleInterstitialFailedToLoad (object sender, System.EventArgs args)
	{
		isFailedLoadingInterstitial = true;
	}

	private void InitRewardBasedVideo ()
	{
		// Uses the SDK's shared video instance, so one set of handlers serves every request;
		// OnDestroy only unsubscribes from it.
		RewardBasedVideo = RewardBasedVideoAd.Instance;

		RewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
		RewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;

		RewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
		RewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
	}

	private void RequestRewardBasedVideo ()
	{
		// The rewarded video gets its unit id with each request, while the banner and interstitial
		// get theirs when they are constructed.
		string id = SettingsManager.s.androidRewardVideoId;

		AdRequest request = GetDefaultAdRequest ();

		RewardBasedVideo.LoadAd (request, id);
	}

	public void
		HandleRewardBasedVideoLoaded (object sender, System.EventArgs args)
	{
		IsRewardedVideoNoFill = false;
		needSyncVideoAfterLoad = true;
	}

	public void HandleRewardBasedVideoFailedToLoad (object sender, AdFailedToLoadEventArgs args)
	{
		Debug.Log ("Rewarded video ad failed to load: " + args.Message);

		// Compares the exact SDK message text; other failures leave IsRewardedVideoNoFill
		// unchanged but still schedule a retry.
		if (args.Message == "No fill") {
			IsRewardedVideoNoFill = true;
		}

		isFailedLoadingVideo = true;
	}

	public void HandleRewardBasedVideoClosed (object sender, System.EventArgs args)
	{
		isVideoClosed = true;
	}

	public void HandleRewardBasedVideoRewarded (object sender, Reward args)
	{
		string type = args.Type;
		double amount = args.Amount;

		Debug.Log ("HandleRewardBasedVideoRewarded event received for " + amount.ToString () + " " + type);

		isVideoReward = true;
	}

	public void ShowRewardVideo (UnityEvent onCompleteVideo)
	{
		if (RewardBasedVideo == null) {
			return;
		}

		this.onCompleteVideo = onCompleteVideo;

		if (RewardBasedVideo.IsLoaded ()) {
			RewardBasedVideo.Show ();
		}
	}

	/// <summary>
	/// Removes every subscription made in Awake, Start and the Init methods, and destroys the
	/// banner and interstitial objects.
	/// </summary>
	void OnDestroy ()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;

		Purchaser.PurchaseSuccessHandler -= OnPurchaseSuccess;

		if (BannerView != null) {
			BannerView.OnAdLoaded -= HandleOnBannerAdLoaded;
			BannerView.OnAdFailedToLoad -= HandleOnBannerAdFailedToLoad;
			BannerView.Destroy ();
		}

		if (Interstitial != null) {
			Interstitial.OnAdLoaded -= HandleOnInterstitialLoaded;
			Interstitial.OnAdClosed -= HandleOnInterstitialClosed;
			Interstitial.OnAdFailedToLoad -= HandleInterstitialFailedToLoad;
			Interstitial.Destroy ();
		}

		if (RewardBasedVideo != null) {
			RewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
			RewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;

			RewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
			RewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
		}
	}
}
