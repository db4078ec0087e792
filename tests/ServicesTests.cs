/*
 * Drives the game's premium locks, parental gate, shop, purchasing, ads and notifications through
 * a test host that starts scenes, steps frames, taps objects by hierarchy path and records log
 * lines. The helpers at the top wrap those lookups. Correct reads the gate's multiplication
 * question and finds the matching button, so a test can pass or fail the gate on purpose. Each
 * test sets outside conditions itself, such as MobileAds.TestFailureMessage, StandInStore
 * deliveries, Application.platform or installerName, then checks the scene, PlayerPrefs and the
 * recorded lines.
 */
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>Premium locks, the parental gate, the shop, purchasing, ads, notifications.</summary>
public class ServicesTests : GameTest
{
    /// <summary>
    /// Full is the product id that unlocks everything when delivered; Gate and ShopPanel are
    /// hierarchy paths shared by many assertions.
    /// </summary>
    const string Full = "fullversion", Gate = "WindowManager/ParentalControl/Panel", ShopPanel = "WindowManager/Shop/Panel";

    /// <summary>
    /// Resolves a key through the live localization, so assertions compare against the text the
    /// player sees rather than the key.
    /// </summary>
    static string L(string key) => LocalizationManager.instance.GetLocalizedValue(key);
    static bool Noted(string key) => Said("log: Notification: " + L(key));
    /// <summary>
    /// Counts every notification logged so far, which lets a test prove a notice appeared exactly
    /// once or not at all.
    /// </summary>
    static int Notices() => Host.Lines.Count(l => l.StartsWith("log: Notification: "));
    /// <summary>
    /// The three extra frames let the new scene's objects finish start-up before a test inspects
    /// them.
    /// </summary>
    static void Open(int scene) { Host.Start(scene); Host.Step(3); }
    /// <summary>
    /// activeInHierarchy is false when any parent is inactive, so a hidden window reads as inactive
    /// even if the child itself is on.
    /// </summary>
    static bool Active(string path) => Find(path).activeInHierarchy;
    /// <summary>
    /// Tests presence rather than activity, so windows that are removed on close read as false.
    /// </summary>
    static bool Exists(string path) => GameSetup.Find(path) != null;
    static string Sprite(string path) => Get<Image>(path).sprite?.name;
    /// <summary>
    /// Two frames after the tap let the click handler and anything it starts run before the next
    /// assertion.
    /// </summary>
    static void Press(string path) { Tap(path); Host.Step(2); }

    /// <summary>Waits for the gate's question; the index of the answer that is the product of the Drill's factors.</summary>
    static int Correct()
    {
        // Gives the gate up to 20 frames to appear; the loop stops there whether or not it has.
        for (int i = 0; i < 20 && !Active(Gate); i++) Host.Step();
        // The drill reads "a x b =", as the gate test checks, so the factors sit at indices 0 and
        // 2; "7 x 8 =" gives "56".
        var f = Get<Text>(Gate + "/Drill").text.Split(' ');
        string product = (int.Parse(f[0]) * int.Parse(f[2])).ToString();
        var labels = Enumerable.Range(0, 4).Select(k => Get<Text>(Gate + "/Answer" + k + "/Label").text).ToList();
        // Requiring exactly one matching label makes the returned index unambiguous.
        Assert.Single(labels, product);
        return labels.IndexOf(product);
    }

    static void Answer(bool right = true)
    {
        int c = Correct();
        // A wrong answer takes the next button round; because only one label matches, (c + 1) % 4
        // always misses, e.g. c = 3 presses Answer0.
        Press(Gate + "/Answer" + (right ? c : (c + 1) % 4));
    }

    // ---------------------------------------------------------------- jobs

    [Fact]
    public void PremiumLockFollowsAdsAndItsClickLeadsToShopOrVideoAndReward()
    {
        // With every ad load failing for no fill, neither premium character can be unlocked by an
        // ad, so tapping one goes through the gate to the shop.
        MobileAds.TestFailureMessage = "No fill";
        Open(3);
        const string c5 = "Canvas/Screen/Album/Character5", c6 = "Canvas/Screen/Album/Character6";
        Assert.Equal("lockIconPremium", Sprite(c5 + "/Lock"));
        Assert.Equal("lockIconPremium", Sprite(c6 + "/Lock"));
        Press(c6);
        Answer();
        Assert.True(Exists("WindowManager/Shop"));
        Press(ShopPanel + "/Close");

        // The first retry comes 30 seconds after a failure, as the retry test shows, so a 31
        // second wait covers one refill.
        MobileAds.TestFailureMessage = null;
        Host.Wait(31);   // the failed loads are retried and fill
        Assert.Equal("lockIconVideo", Sprite(c5 + "/Lock"));
        Assert.Equal("lockIconInterstitial", Sprite(c6 + "/Lock"));
        // Character5 now carries the video lock: the rewarded video plays, and once it ends the
        // reward stores index 5 and loads gameplay scene 4.
        Press(c5);
        Assert.True(Said("ad: rewarded video shown"));
        Host.Wait(1.5f);
        Assert.Equal(5, PlayerPrefs.GetInt("character index", 0));
        Assert.True(Said("scene: GamePlay (4) loaded"));
        NoErrors();
    }

    [Fact]
    public void ParentalGateAsksAProductAndOnlyTheRightAnswerRunsTheAction()
    {
        Open(2);
        Press("Canvas/Screen/ForParents");
        Assert.Matches(@"^[1-9] x [1-9] =$", Get<Text>(Gate + "/Drill").text);
        // A wrong answer must close the gate, disable the ParentalControl backdrop image and play
        // the wrong sound without running the action.
        Answer(false);
        Assert.False(Active(Gate));
        Assert.False(Get<Image>("WindowManager/ParentalControl").enabled);
        Assert.True(Said("sound: Wrong Answer"));
        Assert.False(Exists("WindowManager/ForParents"));

        Press("Canvas/Screen/ForParents");
        Answer();
        Assert.False(Active(Gate));
        Assert.True(Exists("WindowManager/ForParents"));
        // The count staying at 1 shows the right answer played no wrong sound.
        Assert.Equal(1, Count("sound: Wrong Answer"));
        NoErrors();
    }

    [Fact]
    public void ShopBuysRestoresClosesAndHidesTheFullPackButtonWhileOpen()
    {
        // Restore only acts on iPhone, as the purchase test shows, so the platform is set before
        // the shop opens.
        Application.platform = RuntimePlatform.IPhonePlayer;
        Open(2);
        const string button = "Canvas/Screen/fullPackButton";
        Press(button);
        Answer();
        Assert.True(Exists("WindowManager/Shop"));
        // The full pack button hides while the shop is open and comes back on close.
        Assert.False(Active(button));
        Press(ShopPanel + "/Buy");
        Assert.True(Noted("payment_declined"));
        Press(ShopPanel + "/Restore");
        Assert.True(Noted("restore_was_failed"));
        Press(ShopPanel + "/Close");
        Assert.False(Exists("WindowManager/Shop"));
        Assert.True(Active(button));

        Press(button);
        Answer();
        // A delivery while the shop is open closes it, and the button stays hidden because the
        // pack is now owned.
        StandInStore.Deliver(Full);
        Host.Step(2);
        Assert.False(Exists("WindowManager/Shop"));
        Assert.False(Active(button));
        NoErrors();
    }

    [Fact]
    public void PurchaseIsDeclinedByTheStoreAndADeliveredOneUnlocksEverything()
    {
        Open(3);
        Press("Canvas/Screen/fullPackButton");
        Answer();
        Press(ShopPanel + "/Buy");
        Assert.True(Noted("payment_declined"));
        Press(ShopPanel + "/Restore");   // Android: restore is Apple's only
        // Still one notice: the decline is the only one, since the Android restore did nothing.
        Assert.Equal(1, Notices());
        Application.platform = RuntimePlatform.IPhonePlayer;
        Press(ShopPanel + "/Restore");
        Assert.True(Noted("restore_was_failed"));
        Press(ShopPanel + "/Close");
        Assert.True(AdsManager.instance.BannerView.IsShown);

        // A delivery outside a Buy counts as a restore; it stores purchase = 1, hides the full
        // pack button and both premium locks, and takes the banner down.
        StandInStore.Deliver(Full);
        Host.Step(2);
        Assert.True(Noted("restore_was_successful"));
        Assert.Equal(1, PlayerPrefs.GetInt("purchase", 0));
        Assert.False(Active("Canvas/Screen/fullPackButton"));
        Assert.False(Active("Canvas/Screen/Album/Character5/Lock"));
        Assert.False(Active("Canvas/Screen/Album/Character6/Lock"));
        Assert.False(AdsManager.instance.BannerView.IsShown);
        NoErrors();
    }

    [Fact]
    public void AdsShowTheBannerWithTheLayoutShiftPlayTheInterstitialAndStayOffOncePurchased()
    {
        Open(2);
        const string parents = "Canvas/Screen/ForParents";
        var banner = AdsManager.instance.BannerView;
        Assert.True(banner.IsShown);
        // While a banner shows, the ForParents button sits 150 below its banner-free height of
        // 860, the value checked after relaunch.
        Assert.Equal(860 - 150, Find(parents).transform.localPosition.y, 1);
        Press("Canvas/Screen/MoreGamesButton");
        // The MoreGames window hides the banner, and closing it shows the banner again.
        Assert.False(banner.IsShown);
        Press("WindowManager/MoreGames/Close");
        Assert.True(banner.IsShown);

        Tap("Canvas/Screen/Play");
        Host.Wait(1.5f);
        Assert.Equal(860 - 150, Find("Canvas/Screen/Back").transform.localPosition.y, 1);
        Press("Canvas/Screen/Album/Character6");
        Assert.True(Said("ad: interstitial shown"));
        Host.Wait(1.5f);
        Assert.Equal(6, PlayerPrefs.GetInt("character index", 0));
        // Only two interstitial loads means no other interstitial request was made.
        Assert.Equal(2, Count("ad: interstitial loaded"));   // one new request after the close

        StandInStore.Deliver(Full);
        Host.Step(2);
        Assert.False(banner.IsShown);
        // After relaunch the stored purchase keeps ads off entirely: no line starting "ad:" is
        // logged.
        Relaunch();
        Open(2);
        Host.Wait(1);
        Assert.DoesNotContain(Host.Lines, l => l.StartsWith("ad:"));
        Assert.Equal(860, Find(parents).transform.localPosition.y, 1);
        AdsManager.instance.SyncBannerViewDebug();   // no banner was made: the layout stays without one
        Assert.Equal(860, Find(parents).transform.localPosition.y, 1);
        NoErrors();
    }

    [Fact]
    public void MoreGamesListsPromoGamesLaunchesOrLinksThemAndFloatsItsHeader()
    {
        Open(2);
        Assert.StartsWith("promo_", Sprite("Canvas/Screen/MoreGamesButton"));
        Press("Canvas/Screen/MoreGamesButton");
        const string content = "WindowManager/MoreGames/Scroll View/Content";
        // Content holds one child more than the four promo entries.
        Assert.Equal(1 + 4, Find(content).transform.childCount);
        Assert.Equal(L("get_free"), Get<Text>(content + "/#2/GetFree/Label").text);

        // Registering the package and then pausing and resuming makes the list recheck installs,
        // so within 0.2 s the entry switches to play_now with the btPlayNow sprite.
        Host.InstalledPackages.Add("com.kidsgames.example.puddlepets");
        Host.Pause(true);
        Host.Pause(false);
        Host.Wait(0.2f);
        Assert.Equal(L("play_now"), Get<Text>(content + "/#2/GetFree/Label").text);
        Assert.Equal("btPlayNow", Sprite(content + "/#2/GetFree"));
        Press(content + "/#2");
        Assert.True(Said("app: launched com.kidsgames.example.puddlepets"));
        // A game that is not installed asks the gate before opening its store link.
        Press(content + "/#1");
        Answer();
        Assert.True(Said("url: market://details?id=com.kidsgames.example.muffinmeadow"));

        // Dragging from y 500 to 800 makes the floating header appear; the ForParents test shows
        // the reverse drag removes it.
        Drag(new Vector2(540, 500), new Vector2(540, 800));
        Assert.True(Exists("WindowManager/MoreGames/Scroll View/Header"));
        Press("WindowManager/MoreGames/Scroll View/Header/Close");
        Assert.False(Exists("WindowManager/MoreGames"));
        NoErrors();
    }

    [Fact]
    public void ForParentsRestoresRatesByInstallerLinksThePolicyAndFloatsItsHeader()
    {
        Open(2);
        Press("Canvas/Screen/ForParents");
        Answer();
        const string content = "WindowManager/ForParents/Scroll View/Content";
        Press(content + "/Rate");
        Assert.True(Said("url: market://details?id=com.kidsgames.example.hairsalon"));
        Application.installerName = "com.amazon.venezia";
        Press(content + "/Rate");
        Assert.True(Said("url: amzn://apps/android?p=com.kidsgames.example.hairsalon"));
        Press(content + "/Privacy");
        Assert.True(Said("url: https://www.kidsgames.example/privacy-policy"));
        Application.platform = RuntimePlatform.IPhonePlayer;
        Press(content + "/Restore");
        Assert.True(Noted("restore_was_failed"));

        Drag(new Vector2(540, 500), new Vector2(540, 800));
        Assert.True(Exists("WindowManager/ForParents/Scroll View/Header"));
        Drag(new Vector2(540, 800), new Vector2(540, 500));
        Assert.False(Exists("WindowManager/ForParents/Scroll View/Header"));
        Press("WindowManager/ForParents/Close");
        Assert.False(Exists("WindowManager/ForParents"));
        NoErrors();
    }

    [Fact]
    public void NotificationPopsUpClosesAfterThreeSecondsAndShowsAgain()
    {
        Open(2);
        Press("Canvas/Screen/fullPackButton");
        Answer();
        const string note = "WindowManager/Notification";
        // Two rounds show that the notice can open again after it has closed itself.
        for (int round = 0; round < 2; round++)
        {
            Press(ShopPanel + "/Buy");
            Assert.True(Active(note));
            Assert.Equal(L("payment_declined"), Get<Text>(note + "/Window/Message").text);
            // At 2.5 s the notice is still open at full scale; by 3.7 s it has closed, so it lasts
            // about three seconds.
            Host.Wait(2.5f);
            Assert.True(Active(note));
            Assert.Equal(1f, Find(note + "/Window").transform.localScale.x, 2);
            Host.Wait(1.2f);
            Assert.False(Active(note));
        }
        NoErrors();
    }

    // ---------------------------------------------------------------- rules

    const string Strip = "Canvas/Screen/Strip/Content/";

    [Theory]
    [InlineData(null, "lockIconVideo")]
    [InlineData("No fill", "lockIconInterstitial")]
    [InlineData("Internal error", "lockIconPremium")]
    public void AVideoLockFallsBackToTheInterstitialOnlyWhenTheNextVideoHasNoFill(string failure, string icon)
    {
        Open(3);
        // The failure is set after Open, so the first video has loaded and only the load after
        // watching it sees the failure.
        MobileAds.TestFailureMessage = failure;
        Press("Canvas/Screen/Album/Character5");   // the video is watched, the next one loads or fails
        Host.Wait(1.5f);
        // Fill keeps the video lock, no fill falls back to the interstitial lock, and any other
        // error shows premium; Panel5 and Panel9 do not depend on the failure.
        Assert.Equal(icon, Sprite(Strip + "Panel4/spray_4_01/Lock"));
        Assert.Equal("lockIconInterstitial", Sprite(Strip + "Panel5/spray_5_01/Lock"));
        Assert.Equal("lockIconPremium", Sprite(Strip + "Panel9/01/Lock"));
    }

    [Fact]
    public void ARewardUnlocksThePanelWhoseLocksStayOffWhenTheNextVideoLoads()
    {
        Open(4);
        Press("Canvas/Screen/Categories");
        Press("WindowManager/Categories/Panel/Grid/#4");
        Host.Wait(1);
        Assert.Equal(2, Count("ad: rewarded video loaded"));   // the next video has loaded
        // All six Panel4 locks stay off even after the next video loaded, while Panel13 stays
        // locked.
        Assert.All(Enumerable.Range(1, 6), k => Assert.False(Active(Strip + $"Panel4/spray_4_{k:00}/Lock")));
        Assert.True(Active(Strip + "Panel13/01/Lock"));
    }

    [Theory]
    [InlineData(PurchaseFailureReason.PurchasingUnavailable, "in_app_purchases_disabled")]
    [InlineData(PurchaseFailureReason.ExistingPurchasePending, "in_middle_another_transaction")]
    [InlineData(PurchaseFailureReason.ProductUnavailable, "product_not_found")]
    [InlineData(PurchaseFailureReason.SignatureInvalid, "unknown_failed")]
    [InlineData(PurchaseFailureReason.UserCancelled, null)]
    [InlineData(PurchaseFailureReason.PaymentDeclined, "payment_declined")]
    [InlineData(PurchaseFailureReason.DuplicateTransaction, "product_already_purchased")]
    [InlineData(PurchaseFailureReason.Unknown, "unknown_failed")]
    public void AFailedPurchaseGivesTheNoticeOfItsReason(PurchaseFailureReason reason, string key)
    {
        Open(2);
        // The failure arrives without the shop open, and its notice still shows.
        StandInStore.Fail(reason);
        Host.Step(2);
        // UserCancelled gives no notice; SignatureInvalid and Unknown share unknown_failed.
        Assert.Equal(key == null ? 0 : 1, Notices());
        if (key != null) Assert.Equal(L(key), Get<Text>("WindowManager/Notification/Window/Message").text);
    }

    [Theory]
    [InlineData(true, Full, "receipt_verify_was_failed")]
    [InlineData(false, "coins", "product_not_found")]
    public void AForgedReceiptOrAnUnknownProductUnlocksNothing(bool forged, string product, string key)
    {
        Open(3);
        // A forged receipt for the real product and a genuine receipt for an unknown product each
        // give one notice and leave purchase at 0 with the locks and button in place.
        if (forged) StandInStore.DeliverForged(product); else StandInStore.Deliver(product);
        Host.Step(2);
        Assert.True(Noted(key));
        Assert.Equal(1, Notices());
        Assert.Equal(0, PlayerPrefs.GetInt("purchase", 0));
        Assert.True(Active("Canvas/Screen/Album/Character5/Lock"));
        Assert.True(Active("Canvas/Screen/fullPackButton"));
    }

    [Fact]
    public void ADeliveryDuringABuyGivesThePurchaseNoticeNotTheRestoreOne()
    {
        Open(2);
        Press("Canvas/Screen/fullPackButton");
        Answer();
        // Press holds the pointer, Later queues the delivery and Release completes the tap, so the
        // delivery lands during the Buy and counts as a purchase.
        Host.Press(Centre(ShopPanel + "/Buy"));
        Host.Later(() => StandInStore.Deliver(Full));   // the store takes the payment as Buy is tapped
        Host.Release();
        Host.Step(2);
        Assert.True(Noted("purchase_was_successful"));
        Assert.False(Noted("restore_was_successful"));
    }

    [Fact]
    public void FailedAdLoadsAreRetriedAfter30Then60Then90Seconds()
    {
        MobileAds.TestFailureMessage = "Internal error";
        Open(2);
        var fails = new[] { "banner", "interstitial", "rewarded video" }.Select(k => "ad: " + k + " failed to load: Internal error").ToArray();
        // Each list is seeded with the time of the first failure, already logged during Open, so
        // its length tracks the failure count.
        var times = fails.Select(l => new System.Collections.Generic.List<float> { Time.time }).ToArray();
        // Failures at 0, 30, 90 and 180 s give gaps of 30, 60 and 90; ending at 185 s keeps a
        // later retry out, so four entries means exactly three retries.
        while (Time.time < 185)
        {
            Host.Step();
            for (int k = 0; k < 3; k++) if (Count(fails[k]) > times[k].Count) times[k].Add(Time.time);
        }
        foreach (var t in times)
        {
            Assert.Equal(4, t.Count);
            for (int n = 1; n <= 3; n++) Assert.InRange(t[n] - t[n - 1], 30 * n - 0.1f, 30 * n + 0.1f);
        }
    }

    [Fact]
    public void NoFillIsNotedUntilAVideoFills()
    {
        MobileAds.TestFailureMessage = "No fill";
        Open(2);
        // The no-fill flag is set while videos fail for no fill and clears once the 30 second
        // retry fills.
        Assert.True(AdsManager.instance.IsRewardedVideoNoFill);
        MobileAds.TestFailureMessage = null;
        Host.Wait(31);
        Assert.False(AdsManager.instance.IsRewardedVideoNoFill);
    }

    [Fact]
    public void EachGateRunsOnlyItsOwnActionOnce()
    {
        Open(2);
        int opened = 0, wrong = 0, last = -1;
        for (int round = 0; round < 4; round++)
        {
            Press("Canvas/Screen/ForParents");
            // Each round presses the button that was right last round, so it opens the window only
            // when the new question puts its answer there too.
            int correct = Correct(), k = last < 0 ? correct : last;   // the button that was right last time
            Press(Gate + "/Answer" + k);
            if (k == correct) opened++; else wrong++;
            // The counts must match exactly, so each answer fires only its own gate's action once
            // and earlier gates never run again.
            Assert.Equal(opened, Count("sound: Window Open"));
            Assert.Equal(wrong, Count("sound: Wrong Answer"));
            // The window is closed only when it opened, so the next round starts from the main
            // screen.
            if (k == correct) Press("WindowManager/ForParents/Close");
            last = correct;
        }
    }
}
