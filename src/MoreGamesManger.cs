using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps one persistent instance with the promoted games to show, read from the more-games ids, and
/// whether each one is installed on the device.
/// </summary>
public class MoreGamesManger : MonoBehaviour
{
    public static MoreGamesManger instance;

    [SerializeField]
    private GameID_PromoGmae promoGames;

    public List<GameParam> ActivePromoGames { get; private set; }

    /// <summary>
    /// The more-games popup is on when the ids list any game for it.
    /// </summary>
    public bool showPopApp;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        MoreGamesData moreGamesData = JsonUtility.FromJson<MoreGamesData>(Resources.Load<TextAsset>("model/MoreGamesData").text);
        ActivePromoGames = moreGamesData.Games.list.Select(id => promoGames[id]).ToList();
        showPopApp = moreGamesData.Games.show_popapp.Length > 0;
        CheckInstalledGames();
    }

    /// <summary>
    /// A game may have been installed while the app was away, so the states are asked again on
    /// resume, before WideBanner refreshes its button.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            CheckInstalledGames();
        }
    }

    /// <summary>
    /// A game is installed when the package manager has a launch intent for the package WideBanner
    /// would use with this app's installer.
    /// </summary>
    void CheckInstalledGames()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        bool isAmazon = Application.installerName == "com.amazon.venezia" || Application.installerName == "Amazon App Store";
        foreach (GameParam game in ActivePromoGames)
        {
            string package = isAmazon ? game.amazonAppsPackage : game.googlePlayPackage;
            game.isInstalled = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", package) != null;
        }
    }
}
