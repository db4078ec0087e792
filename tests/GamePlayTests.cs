using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The GamePlay jobs (5-12), each driven by pointer input on the example's GamePlay scene.</summary>
public class GamePlayTests : GameTest
{
    /// <summary>
    /// C ends with a slash and P does not, so P + i names a panel ("...Panel6") and P + i + "/x"
    /// names an item on it.
    /// </summary>
    internal const string C = "Canvas/Screen/Character/", P = "Canvas/Screen/Strip/Content/Panel";
    internal static GamePlayManager Gm => GamePlayManager.instance;
    internal static SnapScrollRect Snap => Gm.scrollRectSnap;
    internal static GameObject[] Strands => (GameObject[])Field(Gm, "allHairs");
    internal static float Len(GameObject s) => ((RectTransform)s.transform).sizeDelta.y;
    /// <summary>
    /// Child 0 of a strand is the bristle, child 1 the hair image and child 2 the highlights.
    /// </summary>
    internal static Image HairImg(GameObject s) => s.transform.GetChild(1).GetComponent<Image>();
    /// <summary>
    /// Signed shortest turn from b to a in degrees, in [-180, 180). C# % keeps the dividend's sign,
    /// so the +540 makes the operand positive before the second %. Turn(10, 350) = (-340 + 540) %
    /// 360 - 180 = 20.
    /// </summary>
    internal static float Turn(float a, float b) => ((a - b) % 360 + 540) % 360 - 180;
    static string SpriteOf(string path) => Get<Image>(path).sprite?.name;

    /// <summary>A character chosen (what Select saves), GamePlay started and its entrance played.</summary>
    internal static void Play(int n)
    {
        // The same key the character selection writes; GamePlay reads it at start.
        PlayerPrefs.SetInt("character index", n);
        // Scene 4 is GamePlay.
        Host.Start(4);
        Host.Wait(1.5f);
    }
    /// <summary>A quick sideways swipe on the strip (dir 1: to the next panel), then the snap settles.</summary>
    internal static void Fling(int dir = 1)
    {
        Host.Press(new Vector2(540, 180));
        // 200 px in 4 frames is fast enough to fling one panel over.
        Host.Move(new Vector2(540 - dir * 200, 180), 4);
        Host.Release();
        Host.Wait(0.6f);
    }
    /// <summary>
    /// This only moves forward, and it keeps flinging until the index reaches i; an index already
    /// past i is left as it is.
    /// </summary>
    internal static void ToPanel(int i) { while (Snap.CurrentIndex < i) Fling(); }
    /// <summary>Toggles a hair tool on, holds the pointer at a point, and lets the face settle; returns the new lines.</summary>
    static List<string> Use(string tool, Vector2 at, int frames = 5, Vector2 drag = default)
    {
        Tap(tool);
        Host.Wait(0.3f);
        // The line count is taken after the tool tap, so only lines logged between press and
        // release are returned; the settling wait's lines are left out.
        int n = Host.Lines.Count;
        Host.Press(at);
        Host.Move(at + drag, frames);
        Host.Release();
        var lines = Host.Lines.Skip(n).ToList();
        Host.Wait(1.2f);   // the face is idle again
        return lines;
    }

    [Theory]
    [InlineData(3)]
    [InlineData(6)]
    public void ChosenCharacterIsDressedInHerSpritesAndHairAndEntersThenIdles(int n)
    {
        Host.Start(3);
        Host.Wait(1);
        Tap("Canvas/Screen/Album/Character" + n);   // 6 is locked: its interstitial plays, the reward chooses her
        while (!Said("scene: GamePlay (4) loaded")) Host.Step();
        var character = Find("Canvas/Screen/Character").transform;
        Assert.Equal(270, character.localPosition.x, 0);   // a quarter screen right and 80 up, sliding in
        Assert.Equal(830, character.localPosition.y);
        // The "00" format pads the number to two digits, giving 03 or 06.
        var id = n.ToString("00");
        foreach (var (part, name) in new[] { ("head", "head"), ("body", "body"), ("pupils", "pupils"), ("headBackWhite", "headBack_white"), ("headBackSkin", "headBack_skin") })
            Assert.Equal($"character{id}_{name}", SpriteOf(C + part));
        var data = JsonUtility.FromJson<HairCharacterData>(Resources.Load<TextAsset>("model/hair_character_" + n).text).data;
        var strands = Strands;
        Assert.Equal(data.Length, strands.Length);
        Assert.Equal(data.Count(d => d.isFront), Find(C + "hairsFront").transform.childCount);
        Assert.Equal(data.Count(d => !d.isFront), Find(C + "hairsBack").transform.childCount);
        Host.Wait(2.5f);
        Assert.Equal(0, character.localPosition.x, 2);
        Assert.InRange(character.position.y, 1710, 1714.5f);
        // Strands and data entries pair up by index, so the manager keeps strands in data order.
        for (int i = 0; i < data.Length; i++)
        {
            var d = data[i];
            var s = strands[i];
            Assert.Equal((Vector3)d.Position, s.transform.localPosition);
            // The z angle must match 360 minus the data rotation, or lie up to 3.5 degrees below
            // it.
            Assert.InRange(Turn(s.transform.eulerAngles.z, 360 - d.rotation), -3.5f, 0);
            // A strand's rect height is twice its data length, and a strand whose data state is
            // above 0 starts with no length.
            Assert.Equal(d.state > 0 ? 0 : d.length * 2f, Len(s), 3);
            // Style 0 maps to no name, so only styles 1 to 3 give a valid sprite.
            var curl = new[] { "", "Straight", "SmallCurl", "BigCurl" }[d.style];
            Assert.Equal($"hairSprite{curl}{d.colorIndex}", HairImg(s).sprite.name);
            // Only colour index 0 is tinted with the data colour; the other indexes carry their
            // colour in the sprite and stay white.
            Assert.Equal(d.colorIndex == 0 ? d.Color : Color.white, HairImg(s).color);
        }
        // Of the two, only character 3 starts with a hat.
        Assert.Equal(n == 3, Find(C + "hat").activeSelf);
        if (n == 3) Assert.Equal("item_09_11", SpriteOf(C + "hat"));
        var body = Find(C + "body").transform;
        float top = 0;
        // The idle breathing is sampled for 120 frames, and its largest y scale must reach 1.01.
        for (int f = 0; f < 120; f++) { Host.Step(); top = Mathf.Max(top, body.localScale.y); }
        Assert.Equal(1.01f, top, 3);
        var content = Find("Canvas/Screen/Strip/Content").transform;
        Assert.Equal(22, content.childCount);
        // Panels are 1080 wide and sit end to end, so panel i is centred at 1080 * (i + 0.5), e.g.
        // 540 for panel 0.
        for (int i = 0; i < 22; i++) Assert.Equal(1080 * (i + 0.5f), Find(P + i).transform.localPosition.x);
        Assert.Equal(new List<int> { 4, 5, 9, 13, 17, 20 }, Gm.LockedPanels);
        NoErrors();
    }

    [Fact]
    public void SwipingTheStripSnapsToAPanelMovesTheDotAndSwitchesTheTool()
    {
        Play(1);
        Tap(P + "0/Soap");
        var scroll = Snap.GetComponent<ScrollRect>();
        bool Dot(int i) => Find("Canvas/Screen/Dots/#" + i + "/#0").activeSelf;
        // The extra Step before Release lets the drag's velocity die out, so the snap chooses by
        // distance alone and not by a fling.
        void SlowDrag(float dx) { Host.Press(new Vector2(540, 180)); Host.Move(new Vector2(540 + dx, 180), 20); Host.Step(); Host.Release(); Host.Wait(0.6f); }
        SlowDrag(-400);   // less than half a panel: back to the nearest
        Assert.Equal(0, Snap.CurrentIndex);
        Assert.Equal(0, scroll.horizontalNormalizedPosition, 3);
        // 700 is past half a 1080 panel, so the snap moves on to panel 1, while 400 fell back.
        SlowDrag(-700);
        Assert.Equal(1, Snap.CurrentIndex);
        // There are 22 panels, so the normalized position of panel i is i / 21; panel 1 gives
        // about 0.048.
        Assert.Equal(1 / 21f, scroll.horizontalNormalizedPosition, 3);
        Assert.True(Dot(1) && !Dot(0));
        // Leaving panel 0 switches the tool off, and coming back restores the soap.
        Assert.Equal(ToggleItemKind.None, Field(Gm, "currentToggleItemKind"));
        Assert.Equal(1, Count("sound: Swipe Right"));
        Fling(-1);
        Assert.Equal(0, Snap.CurrentIndex);
        Assert.True(Dot(0) && !Dot(1));
        Assert.Equal(ToggleItemKind.Soap, Field(Gm, "currentToggleItemKind"));
        Assert.Equal(1, Count("sound: Swipe Left"));
        NoErrors();
    }

    static int Bubbles(GameObject s) => Enumerable.Range(0, s.transform.childCount).Count(i => s.transform.GetChild(i).name.StartsWith("bubble"));
    static bool Voice(List<string> lines, string voice) => lines.Any(l => l.StartsWith("sound: " + voice + " "));

    [Fact]
    public void WashToolsSoapRinseTowelAndDryTheHair()
    {
        Play(1);
        var all = Strands;
        var soap = Use(P + "0/Soap", new Vector2(800, 1290));
        var soaped = all.Where(s => Bubbles(s) > 0).ToList();
        Assert.NotEmpty(soaped);
        Assert.Contains("sound: Shampooing Loop", soap);

        var shower = Use(P + "0/ShowerFaucet", new Vector2(840, 1600), 25, new Vector2(-160, 0));
        Assert.Contains("sound: Washing Hair Loop", shower);
        Assert.True(Voice(shower, "Surprised"));
        // Rinsing leaves every soaped strand hanging straight down at 180.
        Assert.All(soaped, s => Assert.Equal(180, s.transform.eulerAngles.z, 0));
        Assert.All(soaped, s => Assert.Equal(0, Bubbles(s)));

        var before = soaped.Select(s => s.transform.eulerAngles.z).ToList();
        var towel = Use(P + "0/Towel", new Vector2(800, 1290), 10, new Vector2(-200, 0));
        Assert.Contains("sound: Towelling Loop", towel);
        // The towel turns at least one soaped strand more than 5 degrees clockwise from where the
        // shower left it.
        Assert.Contains(soaped, s => Turn(s.transform.eulerAngles.z, before[soaped.IndexOf(s)]) < -5);

        var dry = new Vector2(1000, 1360);
        var dryer = Use(P + "0/HairDrayer", dry, 20);
        Assert.Contains("sound: Dryer Loop 2", dryer);
        Assert.True(Voice(dryer, "Dry"));
        // The dryer's end sound must be the last line logged before release.
        Assert.Equal("sound: Dryer End 2", dryer.Last());
        foreach (var s in all.Where(s => Len(s) > 0))   // every strand blows away from the dryer, and lies layered by x
        {
            var d = dry - (Vector2)s.transform.position;
            // Each strand points away from the dryer: the direction to the dryer plus 90 degrees,
            // within 2 degrees.
            Assert.InRange(Turn(s.transform.eulerAngles.z, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg + 90), -2, 2);
            // Within one parent, a strand further right is always later among the siblings.
            foreach (var o in all.Where(o => Len(o) > 0 && o.transform.parent == s.transform.parent && o.transform.position.x < s.transform.position.x))
                Assert.True(s.transform.GetSiblingIndex() > o.transform.GetSiblingIndex());
        }
        var angles = all.Select(s => s.transform.eulerAngles.z).ToList();
        int n = Host.Lines.Count;
        // y 400 is on the strip, below the panel line, so no tool acts: angles stay the same and
        // nothing is logged.
        Host.Press(new Vector2(540, 400));   // below the panel line (on the strip): no tool
        Host.Step(5);
        Host.Release();
        Assert.Equal(angles, all.Select(s => s.transform.eulerAngles.z));
        Assert.Empty(Host.Lines.Skip(n));
        NoErrors();
    }

    static Vector2 On(GameObject s, float y) => s.transform.TransformPoint(new Vector3(0, y));
    static bool Touches(GameObject s, Vector2 p) => s.GetComponent<Hair>().IsTouchingHair(s.transform.InverseTransformPoint(p));
    /// <summary>
    /// Cut-off pieces are Hair objects put directly under Screen. Inactive ones are not counted, so
    /// 0 after a second means every piece is gone or hidden.
    /// </summary>
    static int Falling() => GameSetup.Find("Canvas/Screen").GetComponentsInChildren<Hair>(false).Count(h => h.transform.parent.name == "Screen");
    static bool Bristle(GameObject s) => s.transform.GetChild(0).gameObject.activeSelf;

    [Fact]
    public void CutToolsCombCutShaveAndRazorTheHair()
    {
        Play(1);
        ToPanel(1);
        var all = Strands;
        float angle = all[0].transform.eulerAngles.z;
        var comb = Use(P + "1/Comb", new Vector2(809, 1273), 10, new Vector2(-200, 0));
        Assert.Contains("sound: Combing", comb);
        Assert.True(Turn(all[0].transform.eulerAngles.z, angle) < -5);   // combed along the stroke

        Tap(P + "1/Scisors");
        Host.Wait(0.3f);
        Host.Press(On(all[0], 100));
        Host.Step(2);
        Assert.True(Falling() > 0);
        Host.Release();
        Host.Wait(0.2f);
        Assert.Equal(100, Len(all[0]), 0);
        Assert.Contains("sound: Scissors 1", Host.Lines);
        Assert.Contains("sound: Surprised 1", Host.Lines);
        Host.Wait(1);
        Assert.Equal(0, Falling());

        var p = (Vector2)all[3].transform.position;
        // The set is taken before shaving, because afterwards every shaved strand has length 0.
        var shaved = all.Where(s => Len(s) > 0 && Touches(s, p)).ToList();
        var shaver = Use(P + "1/Shaver", p, 3);
        Assert.Contains("sound: Electric Shaver Cutting", shaver);
        Assert.True(Voice(shaver, "Surprised"));
        Assert.All(shaved, s =>   // down to the skin, bristly, upright and drawn first
        {
            Assert.Equal(0, Len(s));
            Assert.True(Bristle(s));
            Assert.Equal(0, s.transform.eulerAngles.z, 3);
            // Shaved strands are moved to the front of their parent's children, so they draw
            // behind the rest.
            Assert.InRange(s.transform.GetSiblingIndex(), 0, shaved.Count - 1);
        });

        // The point is taken while all[18] still has its full length.
        var q = On(all[18], 100);
        Tap(P + "1/Razor");
        Host.Wait(0.3f);
        Host.Press(p);
        Host.Step(2);
        // The razor's first contact only removes the bristle; the drag on to q then cuts the hair.
        Assert.False(Bristle(all[3]));   // first the bristle
        Host.Move(q, 3);
        Host.Release();
        Assert.Equal(0, Len(all[18]));   // then the hair
        Assert.Contains("sound: Razor Shave", Host.Lines);
        NoErrors();
    }

    [Fact]
    public void ShapeToolsGrowCurlAndStraightenTheHair()
    {
        Play(1);
        ToPanel(2);
        var all = Strands;
        var grow = Use(P + "2/HairGrow", all[2].transform.position, 5);   // a strand the data shaves
        Assert.Equal(80, Len(all[2]));   // 60 at once, then 5 a frame
        Assert.Contains("sound: Lengther", grow);
        Assert.True(Voice(grow, "Happy"));
        var p = new Vector2(809, 1273);
        // Each tuple holds the hair sprite, the highlight sprite and the sound that the tool
        // gives; for the curlers the hair sprite and the highlight sprite differ.
        foreach (var (tool, curl, highlights, sound) in new[] { ("CurlerSmall", "BigCurl", "SmallCurl", "Big Curl"), ("CurlerBig", "SmallCurl", "BigCurl", "Small Curl"), ("Straitener", "Straight", "Straight", "Straighten") })
        {
            var lines = Use(P + "2/" + tool, p, 3);
            Assert.Equal("hairSprite" + curl + "0", HairImg(all[0]).sprite.name);
            Assert.Equal("hairSprite" + highlights + "Highlights", all[0].transform.GetChild(2).GetComponent<Image>().sprite.name);
            Assert.Contains("sound: " + sound, lines);
            Assert.True(Voice(lines, "Relaxed"));
        }
        NoErrors();
    }

    static Color Rgb(int r, int g, int b) => new Color(r / 255f, g / 255f, b / 255f);

    [Fact]
    public void SpraysColourTheHairFromGameDataAndLockedOnesOpenTheirAdFirst()
    {
        Play(1);
        ToPanel(3);
        var all = Strands;
        var from = new Vector2(850, 1300);
        var sweep = new Vector2(-600, 0);
        var spray = Use(P + "3/spray_3_01", from, 10, sweep);
        Assert.Contains("sound: Spray Long", spray);
        Assert.True(Voice(spray, "Surprised"));
        // Colours are compared exactly, so the data colour must come out as r / 255 etc. with no
        // rounding.
        Assert.Contains(all, s => HairImg(s).color == Rgb(230, 40, 60));

        Fling();
        Tap(P + "4/spray_4_01");   // locked behind a rewarded video
        Host.Wait(0.2f);
        Assert.Contains("ad: rewarded video shown", Host.Lines);
        // Watching the ad unlocks the whole panel but does not switch the tapped spray on.
        Assert.DoesNotContain(4, Gm.LockedPanels);
        Assert.False(Find(P + "4/spray_4_01/Lock").activeSelf);
        Assert.False(Get<Toggle>(P + "4/spray_4_01").isOn);
        Tap(P + "4/spray_4_01");   // another spray of the panel first: the choice is remembered per panel
        Use(P + "4/spray_4_02", from, 10, sweep);
        Color c1 = Rgb(50, 120, 230), c2 = Rgb(250, 250, 250);   // two colours: by the parity of the strand's x
        Assert.Contains(all, s => HairImg(s).color == c2);
        // The second colour goes only to strands whose local x, cut to an int, is odd.
        Assert.All(all.Where(s => HairImg(s).color == c2), s => Assert.True((int)s.transform.localPosition.x % 2 != 0));
        Assert.Contains(all, s => HairImg(s).color == c1 && (int)s.transform.localPosition.x % 2 == 0);

        Fling();
        Tap(P + "5/spray_5_03");   // locked behind an interstitial
        Host.Wait(0.2f);
        Assert.Contains("ad: interstitial shown", Host.Lines);
        Use(P + "5/spray_5_03", from, 10, sweep);
        var sprayed = all.Where(s => HairImg(s).sprite.name == "hairSpriteStraight10").ToList();   // colour index 10
        Assert.NotEmpty(sprayed);
        Assert.All(sprayed, s => Assert.Equal(Color.white, HairImg(s).color));
        NoErrors();
    }

    /// <summary>Drags an item thumbnail up out of the strip to a point, optionally rubbing through more points, and drops it.</summary>
    static void DragOut(string thumb, Vector2 to, params Vector2[] rub)
    {
        var from = Centre(thumb);
        Host.Press(from);
        // The first step goes straight up, so the gesture starts vertical and not along the strip.
        Host.Move(from + new Vector2(0, 20), 1);
        Host.Move(to, 10);
        foreach (var r in rub) Host.Move(r, 2);
        Host.Release();
        Host.Step();
    }
    /// <summary>
    /// A thumbnail is hidden while its item is worn, and shown again when the item comes off or is
    /// replaced.
    /// </summary>
    static bool Shown(string thumb) => Get<Image>(thumb).enabled;

    [Fact]
    public void HairSwatchDroppedOnTheHairChangesItAndTheLastSwatchReturns()
    {
        Play(2);
        ToPanel(6);
        string hair = C + "hair", swatch = P + "6/";
        DragOut(swatch + "03", new Vector2(540, 1400));
        Assert.Equal("item_8_03_2", Get<Image>(hair).sprite.name);
        Assert.False(Shown(swatch + "03"));
        Assert.Contains("sound: Hair Color", Host.Lines);
        DragOut(swatch + "05", new Vector2(540, 1400));
        Assert.Equal("item_8_05_2", Get<Image>(hair).sprite.name);
        // A new swatch sends the previous swatch's thumbnail back.
        Assert.True(Shown(swatch + "03"));
        Assert.False(Shown(swatch + "05"));
        DragOut(swatch + "06", new Vector2(540, 700));   // dropped off the hair
        Assert.Equal("item_8_05_2", Get<Image>(hair).sprite.name);
        Assert.True(Shown(swatch + "06"));
        DragOut(swatch + "03", new Vector2(950, 700));   // a returned swatch dropped off the hair returns again
        Assert.True(Shown(swatch + "03"));
        NoErrors();
    }

    [Fact]
    public void MakeUpToolsPaintWhileRubbedSpongesWipeAndEyeColourReplacesTheEyes()
    {
        Play(5);   // a B-lipstick character
        // The delivered full version opens every purchase-locked panel.
        UnityEngine.Purchasing.StandInStore.Deliver("fullversion");   // opens the purchase-locked blush panel
        Host.Step(2);
        foreach (var (panel, part, y, sprite, sound) in new[] { (7, "lips", 1222, "item_1_01b", "Lipstick Rub"), (8, "eyelashes", 1362, "item_0_01", "Mascara Brush"),
                                                                 (9, "cheeks", 1282, "item_2_01", "Blush Brush"), (10, "eyeShadow", 1392, "item_3_01", "Eye Shadow Brush") })
        {
            ToPanel(panel);
            var target = Get<Image>(C + part);
            // Sixteen points alternating 60 px apart at one height rub back and forth over the
            // part.
            var rub = Enumerable.Range(0, 16).Select(k => new Vector2(k % 2 == 0 ? 510 : 570, y)).ToArray();
            DragOut(P + panel + "/01", new Vector2(540, y), rub);
            Assert.Equal(sprite, target.sprite.name);
            float painted = target.color.a;
            // Rubbing leaves a partly opaque colour, at least 0.1 alpha.
            Assert.InRange(painted, 0.1f, 1);
            Assert.Contains("sound: " + sound, Host.Lines);
            Host.Wait(1);   // the brush's sound ends
            DragOut(P + panel + "/sponge", new Vector2(540, y), rub);
            // The sponge must lower the alpha by at least 0.1 from what the brush left.
            Assert.InRange(target.color.a, 0, painted - 0.1f);
        }
        Assert.Contains("sound: Sponge Wipe", Host.Lines);
        ToPanel(11);
        DragOut(P + "11/02", new Vector2(540, 1352));
        Host.Wait(0.4f);
        var eyes = Get<Image>(C + "eyes");
        Assert.True(eyes.enabled);
        Assert.Equal("item_10_02", eyes.sprite.name);
        Assert.Equal(-360, eyes.transform.localPosition.y, 1);   // tweened back into place from the drop
        NoErrors();
    }

    [Fact]
    public void DressUpItemsFillTheirSlotsAndComeOffWhenDraggedAway()
    {
        Play(1);
        UnityEngine.Purchasing.StandInStore.Deliver("fullversion");   // opens the locked bottoms, wings and accessories
        Host.Step(2);
        // panel, thumbnail, drop point, slot, sprite, slot y after the offset for its sprite number (k % 3 - 1) * 10
        foreach (var (panel, item, y, slot, sprite, slotY) in new[] { (12, "top_03", 850, "top", "top_03", -870f), (13, "02", 630, "bottom", "dress_bottom_02", -1080),
            (14, "neckless_02", 1070, "necklace", "neckless_02", -630), (15, "item_09_01", 1340, "earrings", "item_09_01", -370), (16, "01", 710, "waist", "waist_01", -1000),
            (17, "wings_02", 960, "wings", "wings_02", -740), (18, "item_09_12", 1600, "hat", "item_09_12", float.NaN), (19, "glasses_01", 1350, "sunglasses", "glasses_01", float.NaN) })
        {
            ToPanel(panel);
            DragOut(P + panel + "/" + item, new Vector2(540, y));
            Host.Wait(0.4f);
            var placed = Get<Image>(C + slot);
            Assert.True(placed.enabled && placed.gameObject.activeSelf, slot);
            Assert.Equal(sprite, placed.sprite.name);
            // NaN marks a slot whose y is not checked.
            if (!float.IsNaN(slotY)) Assert.Equal(slotY, placed.transform.localPosition.y, 1);
            Assert.False(Shown(P + panel + "/" + item));
        }
        var character = Find("Canvas/Screen/Character").transform;
        int children = character.childCount;
        ToPanel(20);
        DragOut(P + "20/item_12_01", new Vector2(300, 1000));
        DragOut(P + "20/item_12_01", new Vector2(340, 800));   // a second copy, of the next variant
        ToPanel(21);
        DragOut(P + "21/sikot_01", new Vector2(780, 1000));
        // Dropped copies are appended as new children of the character, after the original ones.
        var copies = Enumerable.Range(children, character.childCount - children).Select(k => character.GetChild(k)).ToList();
        Assert.Equal(new[] { "item_12_01_01", "item_12_01_02", "sikot_01" }, copies.Select(c => c.GetComponent<Image>().sprite.name));
        Assert.All(copies, c => Assert.NotNull(c.GetComponent<DragDropItem>()));

        var off = new Vector2(1000, 1860);   // off the character (the hat keeps its full collider)
        Drag(new Vector2(540, 850), off);
        Host.Step();
        Assert.False(Get<Image>(C + "top").enabled);
        Assert.True(Shown(P + "12/top_03"));
        Drag(new Vector2(540, 1620), off);
        Host.Step();
        Assert.False(Find(C + "hat").activeSelf);
        Assert.True(Shown(P + "18/item_09_12"));
        Drag(new Vector2(300, 1000), off);
        Host.Step();
        // Dragging one copy off removes it, leaving two of the three.
        Assert.Equal(children + 2, character.childCount);
        NoErrors();
        Relaunch();
        Play(3);   // her own hat has no thumbnail to return
        Drag(new Vector2(540, 1620), off);
        Host.Step();
        Assert.False(Find(C + "hat").activeSelf);
        NoErrors();
    }

    [Fact]
    public void FaceReactsWithItsCharactersFramesAndVoiceAndThePupilsFollowTheHeldPointer()
    {
        Play(5);   // character 5 borrows character 3's eyebrows
        Image face = Get<Image>(C + "face"), brows = Get<Image>(C + "eyebrows"), pupils = Get<Image>(C + "pupils");
        Assert.Equal("character05_relaxing_03.png", face.sprite.name);   // the entrance's relaxing
        Host.Wait(1);
        Tap(P + "0/ShowerFaucet");
        Host.Wait(0.3f);
        Vector3 eyes = pupils.transform.localPosition, at = new Vector2(900, 700);
        Host.Press(at);   // the shower surprises her at once
        Host.Wait(0.45f);
        Assert.Contains("sound: Surprised 1", Host.Lines);
        Assert.Equal("character05_surprised_02.png", face.sprite.name);
        Assert.Equal("character03_eyebrows_02.png", brows.sprite.name);
        var rest = pupils.transform.parent.TransformPoint(eyes);
        // The pointer is 360 px right of centre (900 - 540), which moves the pupils about 11.9 px;
        // the drop is capped at 430 px, which moves them about -25.8 px. Both are checked to whole
        // pixels.
        Assert.Equal(360 * 0.033f, pupils.transform.position.x - rest.x, 0);   // looks toward the pointer, down at most 430 px worth
        Assert.Equal(-430 * 0.06f, pupils.transform.position.y - rest.y, 0);
        Host.Wait(0.7f);
        var faceScript = Gm.face;
        Assert.True(faceScript.LockIdol);   // the expression ended while held: idle locked
        Host.Release();
        Assert.False(faceScript.LockIdol);
        Host.Wait(0.3f);
        // On release the pupils go back to exactly where they were.
        Assert.Equal(eyes, pupils.transform.localPosition);
        Host.Wait(1);
        Tap(P + "0/HairDrayer");
        Host.Wait(0.3f);
        Host.Press(new Vector2(540, 1800));
        Host.Wait(0.45f);
        Assert.Equal("character05_hairDry_02.png", face.sprite.name);
        Assert.True(Voice(Host.Lines, "Dry"));
        Assert.False(pupils.enabled || Get<Image>(C + "headBackWhite").enabled);   // eyes shut on frame 2
        Host.Wait(0.2f);
        Assert.True(pupils.enabled);
        Host.Release();
        NoErrors();
    }

    [Fact]
    public void CategoriesWindowListsThePanelsAndLandsTheStripOnTheTappedOne()
    {
        Play(1);
        const string grid = "WindowManager/Categories/Panel/Grid/#";
        void Open() { Tap("Canvas/Screen/Categories"); Host.Step(2); }
        bool Open_() => GameSetup.Find("WindowManager/Categories") != null;
        Open();
        Assert.Equal(22, Find("WindowManager/Categories/Panel/Grid").transform.childCount);
        for (int i = 0; i < 22; i++)
        {
            Assert.Equal("category_icon_" + i, Get<Image>(grid + i).sprite.name);
            // A category's lock icon shows exactly when its panel is in LockedPanels.
            Assert.Equal(Gm.LockedPanels.Contains(i), Find(grid + i + "/Lock").activeSelf);
        }
        Tap(grid + 6);
        Host.Wait(0.6f);
        Assert.False(Open_());
        Assert.Equal(6, Snap.CurrentIndex);
        Assert.Equal(6 / 21f, Snap.GetComponent<ScrollRect>().horizontalNormalizedPosition, 3);
        Assert.True(Find("Canvas/Screen/Dots/#6/#0").activeSelf);
        Assert.Contains("sound: Swipe Right", Host.Lines);

        Open();
        Tap(grid + 4);   // locked: its rewarded video, then the panel opens
        Host.Wait(0.6f);
        Assert.Equal(4, Snap.CurrentIndex);
        Assert.Contains("ad: rewarded video shown", Host.Lines);
        Assert.False(Open_());
        Assert.DoesNotContain(4, Gm.LockedPanels);
        // Unlocking from the categories window also unlocks the panel's items.
        Assert.False(Get<ToggleItem>(P + "4/spray_4_03").isLocked);
        Assert.False(Find(P + "4/spray_4_03/Lock").activeSelf);

        Open();
        Assert.False(Find(grid + "4/Lock").activeSelf);
        Tap("WindowManager/Categories/Panel/Close");
        Host.Step();
        Assert.False(Open_());
        Assert.Contains("sound: Window Close", Host.Lines);
        NoErrors();
    }
}
