using System;

/// <summary>
/// A promoted game: its art, title, ribbon (a localization key), store packages and whether it is
/// installed on the device.
/// </summary>
[Serializable]
public class GameParam
{
    public string gameTitle;
    public string ribbonTitle;
    public string promoImagePath;
    public string bannerImagePath;
    public string googlePlayPackage;
    public string amazonAppsPackage;
    [NonSerialized]
    public bool isInstalled;
}
