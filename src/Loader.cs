/*
 * Creates the persistent managers. Each prefab is instantiated only while its singleton instance
 * is still null, so loading this scene again creates no duplicates.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Loader: MonoBehaviour
{
	public GameObject adsManager;
	public GameObject backgroundMusic;
	public GameObject localizationManager;
	public GameObject moreGamesManger;
	public GameObject screenLoader;
	public GameObject settingsManager;
	public GameObject oneShotSound;
	public GameObject windowManager;

	void Awake ()
	{
		// Caps the frame rate at 60 and turns off multi-touch for the whole app.
		Application.targetFrameRate = 60;

		Input.multiTouchEnabled = false;

		if (AdsManager.instance == null) {
			Instantiate (adsManager);
		}

		if (BackgroundMusic.instance == null) {
			Instantiate (backgroundMusic);
		}

		if (LocalizationManager.instance == null) {
			Instantiate (localizationManager);
		}

		if (MoreGamesManger.instance == null) {
			Instantiate (moreGamesManger);
		}

		if (ScreenLoader.instance == null) {
			Instantiate (screenLoader);
		}

		if (SettingsManager.instance == null) {
			Instantiate (settingsManager);
		}

		if (OneShotSound.instance == null) {
			Instantiate (oneShotSound);
		}

		if (WindowManager.instance == null) {
			Instantiate (windowManager);
		}
	}

	void Start ()
	{
		// At build index 0 it loads scene 1 at once; Awake has already run, so the managers exist
		// first.
		if (SceneManager.GetActiveScene ().buildIndex == 0) {
			SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex + 1);
		}
	}
}
