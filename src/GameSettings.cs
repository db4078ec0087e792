/*
 * Holds app configuration as a ScriptableObject asset: ad unit IDs for Android and iOS, store
 * product names, package identifiers and version, and a shop-window flag. Header and Space only
 * group the fields in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class GameSettings : ScriptableObject
{
    [Header("Ads")]
    public string androidAppId;
    public string iosAppId;
    [Space(10)]
    public string androidBannerId;
    public string iosBannerId;
    [Space(10)]
    public string androidInterstitialId;
    public string iosInterstitialId;
    [Space(10)]
    public string androidRewardVideoId;
    public string iosRewardVideoId;

    [Header("In App Purchase")]
    public string productNameGooglePlay;
    public string productNameAmazonApps;
    public string productNameApple;

    [Header("Package Info")]
    public string productName;
    public string companyName;
    public string version;
    public int bundleVersionCode;
    public string googlePlayIdentifier;
    public string appleIdentifier;

    [Header("Windows Info")]
    public bool showShopWindow;
}
