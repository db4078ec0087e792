/*
 * Plays the game's front screens end to end through the test host, addressing scenes by build
 * index: 0 boot, 1 splash, 2 Home, 3 character select, 4 the play scene with the camera, and 5 the
 * snapshot. Each test starts at an index, taps objects by hierarchy path and advances frames or
 * seconds. It then asserts on the active scene, layout values, PlayerPrefs and the host's logged
 * lines, such as "sound: ", "music: ", "ad: ", "url: " and "gallery: ". Gate reads the parental
 * question from its text and taps the matching answer, which opens any guarded window. The Facts
 * follow whole user flows, while the Theories pin single rules: banner shifts, aspect breakpoints,
 * the MoreGames cycle and the rate-us conditions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 2-4, 14, 21, 23-27 (splash, Home, select, snapshot, rate us, localization, sounds, tall screens,
/// exit dialog, scene moves) and the rules under them.</summary>
public class FrontTests : GameTest
{
    /// <summary>
    /// Path of the parental gate's panel. Gate and the localization test read its Drill, Title and
    /// Answer children.
    /// </summary>
    const string GatePanel = "WindowManager/ParentalControl/Panel";
    /// <summary>
    /// Build index of the active scene. The tests compare it with 0 to 5 rather than with scene
    /// names.
    /// </summary>
    static int SceneNow => SceneManager.GetActiveScene().buildIndex;
    static bool Has(string path) => GameSetup.Find(path) != null;
    static Vector3 Pos(string path) => Find(path).transform.localPosition;
    static Vector3 Scale(string path) => Find(path).transform.localScale;
    static string Text(string path) => Get<Text>(path).text;
    /// <summary>
    /// Allows 0.01 either side because tweened and scaled values are floats that may not land
    /// exactly, e.g. want 0.9 accepts 0.89 to 0.91.
    /// </summary>
    static void Near(float want, float got) => Assert.InRange(got, want - 0.01f, want + 0.01f);
    /// <summary>
    /// Counts the host lines for one clip, using the "sound: " prefix the game logs.
    /// </summary>
    static int Sounds(string clip) => Count("sound: " + clip);

    /// <summary>Answers the parental gate right (its question is on screen) and waits for what it opens.</summary>
    static void Gate()
    {
        // A 0.3 s wait lets the gate open before its panel is checked and read.
        Host.Wait(0.3f);
        Assert.True(Find(GatePanel).activeSelf);
        // Drill shows the question as two numbers joined by " x ". For "7 x 8" the groups give 7
        // and 8, so the answer searched for is "56".
        var m = Regex.Match(Text(GatePanel + "/Drill"), @"(\d+) x (\d+)");
        var product = (int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value)).ToString();
        // Only Answer0 to Answer3 are searched. First throws if none of them shows the product,
        // which fails the test.
        Tap(Enumerable.Range(0, 4).Select(k => Find(GatePanel + "/Answer" + k)).First(a => a.GetComponentInChildren<Text>().text == product));
        // 0.6 s for the gate to close and the guarded window to open before the caller checks it.
        Host.Wait(0.6f);
    }

    /// <summary>From Home: Play, the first character, the camera: ends on the snapshot screen.</summary>
    static void PlayRound()
    {
        Tap("Canvas/Screen/Play");
        // Each 1.5 s covers a slide from one scene to the next. The camera's move is a cut, but 2
        // s also lets the snapshot scene settle.
        Host.Wait(1.5f);
        Tap("Canvas/Screen/Album/Character1");
        Host.Wait(1.5f);
        Tap("Canvas/Screen/Camera");
        Host.Wait(2f);
        Assert.Equal(5, SceneNow);
    }

    static void Purchase()
    {
        // Delivers the "fullversion" product through the test store. Two frames later the game
        // must have saved "purchase" as 1, and callers rely on this to turn ads off.
        StandInStore.Deliver("fullversion");
        Host.Step(2);
        Assert.Equal(1, PlayerPrefs.GetInt("purchase", 0));
    }

    // ---------------------------------------------------------------- jobs

    [Fact]
    public void SplashPlaysItsFramesAndSoundsFadesTheLettersAndSkipsOnlyFromTheSecondRun()
    {
        Host.Start(0);
        // Scene 0 must hand over to the splash, scene 1, within two frames.
        Host.Step(2);
        Assert.Equal(1, SceneNow);
        // Each of the four letters P, A, Z and U has a Full image that starts invisible (alpha 0)
        // and must end fully opaque.
        var letters = "PAZU".Select(l => Get<Image>("Canvas/Screen/letter" + l + "Full")).ToArray();
        Assert.All(letters, l => Assert.Equal(0f, l.color.a));
        var seen = new HashSet<string>();
        float[] alpha = null;
        // Samples up to 600 frames while the splash lasts. Each frame records the cat sprite shown
        // and the letters' current alpha, so alpha ends as the splash's last frame.
        for (int f = 0; SceneNow == 1 && f < 600; f++)
        {
            seen.Add(Get<Image>("Canvas/Screen/Cat").sprite.name);
            alpha = letters.Select(l => l.color.a).ToArray();
            if (f == 60) Tap("Canvas/Screen");   // the first run cannot be skipped
            Host.Step();
        }
        Assert.Equal(2, SceneNow);
        Assert.InRange(Host.Frame, 350, 400);   // about 6 s
        // Expected sprites are three animations with four-digit frame numbers: cat_peaking0001 to
        // 0039, cat_jump0001 to 0017 and cat_peaks0001 to 0026. Subset requires every seen sprite
        // to be one of them, not that all of them were seen.
        var frames = new[] { ("cat_peaking", 39), ("cat_jump", 17), ("cat_peaks", 26) }.SelectMany(a => Enumerable.Range(1, a.Item2).Select(i => a.Item1 + i.ToString("0000")));
        Assert.Subset(seen, frames.ToHashSet());
        Assert.All(alpha, a => Assert.Equal(1f, a));
        // Every sound logged in the run, in exact order, with the voice clip last.
        Assert.Equal(new[] { "01_Cubes", "02_Meow", "02_LogoMusic", "03_Blink", "04_Leap", "05_KittenPeeks", "06_LogoBells", "FENVOLOR_Voice_8" },
            Host.Lines.Where(l => l.StartsWith("sound: ")).Select(l => l.Substring(7)));
        // The first run counts one launch. The second run below must count 2 and then let a tap
        // skip the splash.
        Assert.Equal(1, PlayerPrefs.GetInt("app launch"));
        NoErrors();

        Relaunch();
        Host.Start(0);
        Host.Step(30);
        Tap("Canvas/Screen");
        // The tap came after 30 frames, and three frames later Home, scene 2, must already be
        // active. The voice clip must still appear among the logged sounds.
        Host.Step(3);
        Assert.Equal(2, SceneNow);
        Assert.Equal(2, PlayerPrefs.GetInt("app launch"));
        Assert.True(Said("sound: FENVOLOR_Voice_8"));
        NoErrors();
    }

    [Fact]
    public void HomeLeadsToSelectMoreGamesAndTheGatedWindowsAndMakesRoomForTheBanner()
    {
        // One launch and two finished games meet the rate-us rule, so RateUs is on Home to be
        // measured and opened.
        PlayerPrefs.SetInt("app launch", 1);
        PlayerPrefs.SetInt("finish game", 2);
        Host.Start(2);
        // Positions are read before any frame runs, i.e. before the banner shows, so the shifts
        // below are measured from the layout without a banner.
        Vector3 parents = Pos("Canvas/Screen/ForParents"), rate = Pos("Canvas/Screen/RateUs"), logo = Pos("Canvas/Screen/Logo");
        Host.Step(5);
        Assert.True(Said("ad: banner shown"));
        // With the banner, the parents and rate buttons drop by 150 units, and the logo drops by
        // 70 and shrinks to 0.9.
        Near(parents.y - 150, Pos("Canvas/Screen/ForParents").y);
        Near(rate.y - 150, Pos("Canvas/Screen/RateUs").y);
        Near(logo.y - 70, Pos("Canvas/Screen/Logo").y);   // 1080 x 1920 is "tall"
        Near(0.9f, Scale("Canvas/Screen/Logo").x);

        Tap("Canvas/Screen/MoreGamesButton");
        Host.Step();
        Assert.True(Has("WindowManager/MoreGames"));
        Tap("WindowManager/MoreGames/Close");
        Host.Step();
        // Each guarded button is tried the same way. The window must not open from the tap alone,
        // must open after the gate, and must be gone 0.7 s after its close button.
        foreach (var (button, window, close) in new[] { ("fullPackButton", "Shop", "Shop/Panel/Close"), ("ForParents", "ForParents", "ForParents/Close"), ("RateUs/RateUsButton", "RateUs", "RateUs/Panel/Later") })
        {
            Tap("Canvas/Screen/" + button);
            Host.Wait(0.3f);
            Assert.False(Has("WindowManager/" + window));
            Gate();
            Assert.True(Has("WindowManager/" + window), window);
            Tap("WindowManager/" + close);
            Host.Wait(0.7f);
            Assert.False(Has("WindowManager/" + window), window);
        }

        Purchase();   // ads off: the banner hides and the layout comes back
        Assert.False(AdsManager.instance.BannerView.IsShown);
        // Exact equality: the layout must return to the stored positions, not just near them.
        Assert.Equal(parents, Pos("Canvas/Screen/ForParents"));
        Assert.Equal(rate, Pos("Canvas/Screen/RateUs"));
        Near(logo.y, Pos("Canvas/Screen/Logo").y);
        Near(1f, Scale("Canvas/Screen/Logo").x);

        Tap("Canvas/Screen/Play");
        Host.Wait(1.5f);
        Assert.Equal(3, SceneNow);
        NoErrors();
    }

    [Fact]
    public void SelectChoosesAFreeOrARewardedCharacterGoesBackAndGatesRemoveAds()
    {
        Host.Start(3);
        Host.Step(5);
        Tap("Canvas/Screen/Album/Character2");
        // The sound is logged at the tap itself, before the 1.5 s scene move.
        Assert.True(Said("sound: Select Character"));
        Host.Wait(1.5f);
        Assert.Equal(4, SceneNow);
        // The saved index equals the number in the tapped object's name: 2 here and 5 for
        // Character5 below.
        Assert.Equal(2, PlayerPrefs.GetInt("character index"));

        Host.Start(3);
        Host.Step(3);
        Tap("Canvas/Screen/Back");
        Host.Wait(1.5f);
        Assert.Equal(2, SceneNow);

        Host.Start(3);
        Host.Step(3);
        // The lock sprite marks Character5 as unlocked by a rewarded video.
        Assert.Equal("lockIconVideo", Get<Image>("Canvas/Screen/Album/Character5/Lock").sprite.name);
        Tap("Canvas/Screen/Album/Character5");
        // Right after the tap the scene is still select. The move waits for the rewarded video and
        // then leads to the play scene.
        Assert.Equal(3, SceneNow);
        Host.Wait(1.5f);
        Assert.True(Said("ad: rewarded video shown"));
        Assert.Equal(4, SceneNow);
        Assert.Equal(5, PlayerPrefs.GetInt("character index"));

        Host.Start(3);
        Host.Step(3);
        // From select as well, the full-pack button opens the shop only through the gate.
        Tap("Canvas/Screen/fullPackButton");
        Gate();
        Assert.True(Has("WindowManager/Shop"));
        NoErrors();
    }

    [Fact]
    public void SnapshotFramesTheCharacterFlashesSavesOnceAndLeads()
    {
        Host.Start(4);
        Host.Wait(1);
        Tap("Canvas/Screen/Camera");
        Host.Step(2);
        Assert.Equal(5, SceneNow);
        // #1 addresses the Frame's child at sibling index 1. The character carried over from the
        // play scene must sit there, at anchored position (0, 545).
        var character = Find("Canvas/Screen/Frame/#1");
        Assert.Equal("Character", character.name);
        Assert.Equal(new Vector2(0, 545), ((RectTransform)character.transform).anchoredPosition);
        Assert.True(Scale("Canvas/Screen/Frame").x > 2);   // the frame zooms in
        // The white flash is on right after the move. Two seconds later it is off with its colour
        // left at plain white, and the frame and button have settled at scale 1.
        Assert.True(Find("Canvas/Screen/WhiteScreen").activeSelf);
        Host.Wait(2);
        Assert.False(Find("Canvas/Screen/WhiteScreen").activeSelf);
        Assert.Equal(Color.white, Get<Image>("Canvas/Screen/WhiteScreen").color);
        Near(1, Scale("Canvas/Screen/Frame").x);
        Near(1, Scale("Canvas/Screen/SnapshotButtonHolder").x);
        Assert.False(Has("WindowManager/MoreGames"));   // the popup waits for the 2nd visit

        Tap("Canvas/Screen/SnapshotButtonHolder/SnapshotButton");
        Host.Step(3);
        // Single requires exactly one gallery write for the tap. The path must lie in the game's
        // folder under dataPath, and the file must exist.
        var saved = Host.Lines.Single(l => l.StartsWith("gallery: ")).Substring(9);
        Assert.StartsWith(Path.Combine(dataPath, "Hair Salon"), saved);
        Assert.True(File.Exists(saved));
        Assert.Equal(1, Sounds("Success"));
        // After a save, the snapshot button is disabled and scaled to 0 over 2 s, and Play Again
        // appears.
        Assert.False(Get<Button>("Canvas/Screen/SnapshotButtonHolder/SnapshotButton").interactable);
        Assert.True(Find("Canvas/Screen/PlayAgainButtonHolder/PlayAgainButton").activeSelf);
        Host.Wait(2);
        Near(0, Scale("Canvas/Screen/SnapshotButtonHolder").x);

        Tap("Canvas/Screen/MoreGamesButton");
        Host.Step();
        Assert.True(Has("WindowManager/MoreGames"));
        Tap("WindowManager/MoreGames/Close");
        Host.Step();
        Tap("Canvas/Screen/PlayAgainButtonHolder/PlayAgainButton");
        Host.Wait(1.5f);
        Assert.Equal(2, SceneNow);
        NoErrors();

        Relaunch();   // the gallery can't be written: no success, and the button stays for another try
        Directory.Delete(Path.Combine(dataPath, "Hair Salon"), true);
        // A plain file placed where the gallery folder was means no folder can be created there,
        // so the save cannot be written.
        File.WriteAllText(Path.Combine(dataPath, "Hair Salon"), "");
        Host.Start(4);
        Host.Wait(1);
        Tap("Canvas/Screen/Camera");
        Host.Wait(2);
        Tap("WindowManager/MoreGames/Close");   // the second visit's popup
        Host.Step();
        Tap("Canvas/Screen/SnapshotButtonHolder/SnapshotButton");
        Host.Wait(1);
        Assert.Equal(0, Sounds("Success"));
        // On failure nothing changes: no Success sound plays, and the button stays enabled and at
        // full scale.
        Assert.True(Get<Button>("Canvas/Screen/SnapshotButtonHolder/SnapshotButton").interactable);
        Near(1, Scale("Canvas/Screen/SnapshotButtonHolder").x);
    }

    [Fact]
    public void RateUsShowsAfterALaunchAndTwoGamesRatesByInstallerAndHidesForever()
    {
        Host.Start(0);
        // Seven seconds cover the whole splash, about 6 s, and the move to Home.
        Host.Wait(7);
        Assert.False(Has("Canvas/Screen/RateUs"));
        PlayRound();
        // One finished round is not enough. The second PlayRound brings the count to two and also
        // makes the second snapshot visit, which opens the MoreGames popup.
        Assert.False(Has("Canvas/Screen/RateUs"));
        Tap("Canvas/Screen/PlayAgainButtonHolder/PlayAgainButton");
        Host.Wait(1.5f);
        PlayRound();
        Tap("WindowManager/MoreGames/Close");   // the 2nd visit's popup
        Host.Step();
        // The English button sprite is expected here.
        Assert.Equal("btRate_en", Get<Image>("Canvas/Screen/RateUs/RateUsButton").sprite.name);

        // Taps the button, passes the gate, picks Rate, Later or Never, and requires the window to
        // be closed 0.7 s later.
        void Open(string choice)
        {
            Tap("Canvas/Screen/RateUs/RateUsButton");
            Gate();
            Tap("WindowManager/RateUs/Panel/" + choice);
            Host.Wait(0.7f);
            Assert.False(Has("WindowManager/RateUs"));
        }
        Open("Rate");
        Assert.True(Said("url: market://details?id=com.kidsgames.example.hairsalon"));
        // Rating does not remove the button, so after Play Again it is offered again on Home.
        Tap("Canvas/Screen/PlayAgainButtonHolder/PlayAgainButton");
        Host.Wait(1.5f);
        Application.installerName = "com.amazon.venezia";
        Open("Rate");
        Assert.True(Said("url: amzn://apps/android?p=com.kidsgames.example.hairsalon"));
        // Later keeps the button. Never removes it at once, and the relaunch at the end shows it
        // stays gone.
        Open("Later");
        Assert.True(Has("Canvas/Screen/RateUs/RateUsButton"));
        Open("Never");
        Assert.False(Has("Canvas/Screen/RateUs"));
        // Only the two Rate choices opened a link. Later and Never opened none.
        Assert.Equal(2, Count("url: market://details?id=com.kidsgames.example.hairsalon") + Count("url: amzn://apps/android?p=com.kidsgames.example.hairsalon"));
        NoErrors();

        Relaunch();
        Host.Start(0);
        Host.Wait(7);
        Assert.Equal(2, SceneNow);
        Assert.False(Has("Canvas/Screen/RateUs"));
    }

    [Fact]
    public void TextsComeInTheDeviceLanguageWithReplaceKeyFormats()
    {
        // With the device language set to French, the gate title, the parents window and the
        // select title come from the French texts.
        Application.systemLanguage = SystemLanguage.French;
        Host.Start(2);
        Host.Step(3);
        Tap("Canvas/Screen/ForParents");
        Host.Wait(0.3f);
        Assert.Equal("Demande à un adulte", Text(GatePanel + "/Title"));
        Gate();
        Assert.Equal("Pour les parents", Text("WindowManager/ForParents/Scroll View/Content/Title"));
        Assert.Equal("Ce jeu est fait pour les enfants. Les achats et les liens sont protégés par une question pour les adultes.\n\n"
            + "Nous ne collectons aucune donnée personnelle.", Text("WindowManager/ForParents/Scroll View/Content/Text"));
        Tap("WindowManager/ForParents/Close");
        Host.Step();
        Tap("Canvas/Screen/Play");
        Host.Wait(1.5f);
        Assert.Equal("Choisis ton amie", Text("Canvas/Screen/Title"));
        NoErrors();

        Relaunch();   // a language without its own file keeps English
        Application.systemLanguage = SystemLanguage.Russian;
        Host.Start(3);
        Host.Step();
        Assert.Equal("Choose your friend", Text("Canvas/Screen/Title"));
    }

    [Fact]
    public void SoundsPlayByNameStepThroughEventsUseTheVoiceSourceAndMusicFollowsTheScene()
    {
        Host.Start(2);
        Host.Step(3);
        Assert.Equal(1, Count("music: Music Home"));
        Tap("Canvas/Screen/Play");   // ClickSoundEvent "Click Button"
        // Logged at once on the tap, before the scene move.
        Assert.Equal(1, Sounds("Button Click"));
        Host.Wait(1.5f);
        Assert.Equal(1, Host.Lines.Count(l => l.StartsWith("music: ")));   // Select keeps the music on
        Tap("Canvas/Screen/Album/Character1");
        Assert.Equal(1, Sounds("Select Character"));
        Host.Wait(1.5f);
        Assert.Equal(1, Count("music: Music Game"));
        Tap("Canvas/Screen/Strip/Content/Panel0/Soap");   // ClickSound "Button Click"
        // Three Button Click sounds are expected after the Play, Character1 and Soap taps.
        Assert.Equal(3, Sounds("Button Click"));
        Tap("Canvas/Screen/Camera");
        Host.Step(2);
        Assert.Equal(1, Count("music: Music Snapshot"));
        // The Snapshot Start event plays the shutter and then its first voice step, Happy 5.
        Assert.Equal(1, Sounds("Camera Shutter"));
        Assert.Equal(1, Sounds("Happy 5"));
        var sources = OneShotSound.instance.GetComponents<AudioSource>();
        Assert.True(sources[1].isPlaying);   // the voice clip plays on the second source
        Host.Wait(2);
        Tap("Canvas/Screen/PlayAgainButtonHolder/PlayAgainButton");
        Host.Wait(1.5f);
        // Going back to Home starts its music again, giving a second Music Home line.
        Assert.Equal(2, Count("music: Music Home"));
        PlayRound();
        Assert.Equal(1, Sounds("Happy 6"));   // the event's next step
        Assert.Equal(2, Sounds("Camera Shutter"));
        NoErrors();
    }

    [Fact]
    public void TallScreensMoveAndScaleTheMarkedObjects()
    {
        // 1080/2340 is an aspect of about 0.46, within the very tall limit of 0.5. Play moves from
        // y -250 to -330, and the presenter scales to 0.84 and moves to 0.94 of its x.
        Screen.SetResolution(1080, 2340, true);
        Host.Start(0);
        Host.Wait(7);
        Assert.Equal(2, SceneNow);
        var play = (RectTransform)Find("Canvas/Screen/Play").transform;
        var presenter = (RectTransform)Find("Canvas/Screen/Presenter").transform;
        Assert.Equal(new Vector2(240, -330), play.anchoredPosition);
        Near(-250 * 0.94f, presenter.anchoredPosition.x);
        Near(0.84f, presenter.localScale.x);
        Tap(play.gameObject);
        Host.Wait(1.5f);
        // On very tall screens the select scene's Album gets the same 0.84 scale.
        Near(0.84f, Scale("Canvas/Screen/Album").x);
        NoErrors();
    }

    [Fact]
    public void ExitDialogIsLocalizedYesQuitsNoDismisses()
    {
        Application.systemLanguage = SystemLanguage.French;
        Host.Start(2);
        Host.Step(3);
        Tap("Canvas/Screen/Exit");
        // The Exit tap opens the host's dialog, and all four of its texts must come from the
        // French file.
        var d = Host.Dialog;
        Assert.Equal(("Tu pars ?", "Veux-tu quitter Hair Salon ?", "Oui", "Non"), (d.Title, d.Message, d.Positive, d.Negative));
        // The negative button only dismisses the dialog and must not ask to quit.
        d.Press(false);
        Host.Step();
        Assert.False(Host.QuitRequested);
        Tap("Canvas/Screen/Exit");
        Host.Dialog.Press(true);
        Assert.True(Host.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void ScreenLoaderSlidesOrCutsAndCarriesTheCharacterIntoTheFrame()
    {
        Host.Start(2);
        Host.Step(3);
        var cover = (RectTransform)Find("ScreenLoader/Cover").transform;
        // The cover is hidden until a scene move starts.
        Assert.False(cover.gameObject.activeSelf);
        Tap("Canvas/Screen/Play");
        Assert.True(cover.gameObject.activeSelf);
        // At the tap the cover starts off the right edge, x between 1000 and 1080, and slides
        // left.
        Assert.InRange(cover.anchoredPosition.x, 1000, 1080);
        Host.Wait(0.25f);
        Assert.Equal(2, SceneNow);   // Home stays until the cover is over it
        // After 0.25 s it is partway across, between 100 and 1000.
        Assert.InRange(cover.anchoredPosition.x, 100, 1000);
        Host.Wait(0.35f);
        // By 0.6 s the new scene is loaded under the cover. By 1.3 s the cover is hidden again,
        // parked at x = -1080 past the left edge.
        Assert.Equal(3, SceneNow);
        Host.Wait(0.7f);
        Assert.False(cover.gameObject.activeSelf);
        Near(-1080, cover.anchoredPosition.x);

        Tap("Canvas/Screen/Album/Character1");
        Host.Wait(1.5f);
        var character = Find("Canvas/Screen/Character");
        Tap("Canvas/Screen/Camera");   // no slide: the next scene comes at once
        Assert.False(cover.gameObject.activeSelf);
        Host.Step();
        Assert.Equal(5, SceneNow);
        // The snapshot scene has a single Canvas root. The character object is still alive,
        // reparented under the new Frame at sibling index 1.
        Assert.Single(GameSetup.Roots(), r => r.name == "Canvas");
        Assert.True(character);
        Assert.Same(Find("Canvas/Screen/Frame").transform, character.transform.parent);
        Assert.Equal(1, character.transform.GetSiblingIndex());
        NoErrors();
    }

    // ---------------------------------------------------------------- rules

    /// <summary>Each scene shifts its layout once when the banner shows, not again on a repeated sync, and back
    /// exactly once when it hides (ads off after a purchase).</summary>
    [Theory]
    [InlineData(2, "Canvas/Screen/ForParents", 1920, -150f, 1f)]
    [InlineData(3, "Canvas/Screen/Back", 1920, -150f, 1f)]
    [InlineData(4, "Canvas/Screen/Camera", 1920, -150f, 1f)]
    [InlineData(5, "Canvas/Screen/Frame", 1620, 0f, 0.9f)]
    public void BannerLayoutShiftsOncePerFlip(int scene, string path, int height, float dy, float scale)
    {
        // Scenes 2 to 4 at a height of 1920 move the marked object down 150. The snapshot Frame at
        // 1620 (aspect 0.67, not tall) keeps its place and scales to 0.9 instead.
        Screen.SetResolution(1080, height, true);
        Host.Start(scene);
        Vector3 pos = Pos(path), size = Scale(path);
        Host.Step(5);
        // Each check runs twice with SyncBannerView in between, so a repeated sync must not apply
        // the shift again.
        for (int i = 0; i < 2; i++)
        {
            Near(pos.y + dy, Pos(path).y);
            Near(size.x * scale, Scale(path).x);
            AdsManager.instance.SyncBannerView();
        }
        // After the purchase the banner hides and the stored values must come back, and a second
        // sync must not move them further.
        Purchase();
        for (int i = 0; i < 2; i++)
        {
            Near(pos.y, Pos(path).y);
            Near(size.x, Scale(path).x);
            AdsManager.instance.SyncBannerView();
        }
    }

    /// <summary>Aspect ≤ 0.5 is very tall, ≤ 0.625 tall, wider not tall: TallScreenPositioner, TallScreenScaler and
    /// Home's logo under the banner.</summary>
    [Theory]
    [InlineData(2160, -80f, 0.84f, 0.94f, -100f, 1f, 1f)]
    [InlineData(1728, -40f, 0.94f, 0.94f, -70f, 0.9f, 1f)]
    [InlineData(1727, 0f, 1f, 1f, -135f, 0.77f, 0.9f)]
    public void TallScreenBreakpoints(int height, float playDy, float presenterScale, float presenterMove, float logoDy, float logoScale, float presenterBanner)
    {
        // Heights sit on the limits: 1080/2160 = 0.5 and 1080/1728 = 0.625 are inclusive edges,
        // while 1080/1727 ≈ 0.6254 is just past the tall one.
        Screen.SetResolution(1080, height, true);
        Host.Start(2);
        // Play's base y is -250, so the very tall row expects -330 and the tall row -290.
        Near(-250 + playDy, ((RectTransform)Find("Canvas/Screen/Play").transform).anchoredPosition.y);
        Near(presenterScale, Scale("Canvas/Screen/Presenter").x);
        Near(-250 * presenterMove, ((RectTransform)Find("Canvas/Screen/Presenter").transform).anchoredPosition.x);
        Vector3 logo = Pos("Canvas/Screen/Logo");
        // After five frames the banner is on. For example, at 1727 the logo drops 135 and scales
        // to 0.77, and the presenter's scale is multiplied by 0.9.
        Host.Step(5);
        Near(logo.y + logoDy, Pos("Canvas/Screen/Logo").y);
        Near(logoScale, Scale("Canvas/Screen/Logo").x);
        Near(presenterScale * presenterBanner, Scale("Canvas/Screen/Presenter").x);
    }

    [Fact]
    public void MoreGamesPopupOpensOnTheSecondFifthAndEighthVisitThenCyclesAgain()
    {
        var opened = new List<int>();
        // Ten fresh visits to the snapshot scene. The popup comes on visits 2, 5 and 8, then the
        // count restarts, so the next cycle's second visit is the tenth.
        for (int visit = 1; visit <= 10; visit++)
        {
            Host.Start(5);
            Host.Step(2);
            if (!Has("WindowManager/MoreGames")) continue;
            opened.Add(visit);
            Tap("WindowManager/MoreGames/Close");
            Host.Step();
        }
        Assert.Equal(new[] { 2, 5, 8, 10 }, opened);
        // "sessions played" holds the count within the current cycle: 2 after ten visits, which is
        // 10 minus the 8 of the finished cycle.
        Assert.Equal(2, PlayerPrefs.GetInt("sessions played"));
    }

    /// <summary>Shown after a launch and two finished games, or after a purchase; "hide forever" beats both.</summary>
    [Theory]
    [InlineData(0, 2, false, false, false)]
    [InlineData(1, 1, false, false, false)]
    [InlineData(1, 2, false, false, true)]
    [InlineData(0, 0, true, false, true)]
    [InlineData(1, 2, true, true, false)]
    public void RateUsButtonRule(int launches, int finished, bool purchased, bool hidden, bool shown)
    {
        // The rows show the rule: one launch with two games shows the button, and one short of
        // either does not. A purchase shows it even with no launches or games, and "hide forever"
        // beats both.
        PlayerPrefs.SetInt("app launch", launches);
        PlayerPrefs.SetInt("finish game", finished);
        if (hidden) PlayerPrefs.SetInt("hide rate us forever", 1);
        if (purchased)
        {
            // The purchase is made on Home first. The snapshot scene, 5, is then started fresh to
            // read the button.
            Host.Start(2);
            Host.Step(3);
            Purchase();
        }
        Host.Start(5);
        Host.Step(2);
        Assert.Equal(shown, Has("Canvas/Screen/RateUs/RateUsButton"));
    }

    [Fact]
    public void LocalizationLayersFilesKeyByKeyAndFallsBackForUnknownKeysAndFiles()
    {
        Host.Start(2);
        var manager = LocalizationManager.instance;
        // Reads the manager's private localizedText dictionary so its contents can be compared
        // directly.
        var table = (Dictionary<string, string>)Field(manager, "localizedText");
        // The default file loads 41 keys at start.
        Assert.Equal(41, table.Count);
        Assert.Equal("Yes", manager.GetLocalizedValue("yes"));
        // A key found only in the table shows that loading another file merges key by key rather
        // than replacing the table. German overwrites "yes", keeps only_here, and the count grows
        // only by the added key, to 42.
        table["only_here"] = "kept";
        manager.LoadLocalizedText("localizedText_de");
        Assert.Equal("Ja", manager.GetLocalizedValue("yes"));
        Assert.Equal("kept", manager.GetLocalizedValue("only_here"));
        Assert.Equal(42, table.Count);
        var before = table.ToList();
        // An unknown file logs "Cannot find file!" and leaves every entry as it was, in the same
        // order.
        manager.LoadLocalizedText("localizedText_xx");
        Assert.True(Said("error: Cannot find file!"));
        Assert.Equal(before, table.ToList());
        // Unknown keys give a fixed fallback text.
        Assert.Equal("Localized text not found", manager.GetLocalizedValue("no_such_key"));
    }

    [Fact]
    public void SoundEventsWrapAroundPerConfigAndTheVoiceSourceIsApart()
    {
        Host.Start(2);
        Host.Step(2);
        var sound = OneShotSound.instance;
        // Snapshot Start alternates the shutter with voice steps Happy 5, Happy 6 and then Happy 5
        // again. Cut Scissors steps through 1, 2 and 3 and wraps to 1, so each event keeps its own
        // position.
        for (int i = 0; i < 3; i++) sound.PlayEvent("Snapshot Start");
        for (int i = 0; i < 4; i++) sound.PlayEvent("Cut Scissors");
        Assert.Equal(new[] { "Camera Shutter", "Happy 5", "Camera Shutter", "Happy 6", "Camera Shutter", "Happy 5", "Scissors 1", "Scissors 2", "Scissors 3", "Scissors 1" },
            Host.Lines.Where(l => l.StartsWith("sound: ")).Select(l => l.Substring(7)));
        // Three seconds pass so the event clips are no longer playing when the sources are
        // checked.
        Host.Wait(3);
        var sources = sound.GetComponents<AudioSource>();
        // A voice clip played with volume 0.5 and pitch 1.2 goes to the second source. IsPlaying
        // reports only the first source, whose volume stays at 1.
        sound.Play("Relaxed 1", 0.5f, 1.2f);
        Assert.True(sources[1].isPlaying);
        Assert.False(sound.IsPlaying);
        Assert.Equal((0.5f, 1.2f), (sources[1].volume, sources[1].pitch));
        Assert.Equal(1f, sources[0].volume);
        sound.Play("Pop");
        Assert.True(sound.IsPlaying);
        // Stop halts the first source only, and the voice on the second keeps playing.
        sound.Stop();
        Assert.False(sound.IsPlaying);
        Assert.True(sources[1].isPlaying);
    }
}
