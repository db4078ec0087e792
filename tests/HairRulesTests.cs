using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GamePlayTests;

/// <summary>The rules the GamePlay jobs rest on: game data, hair strands, their layering, the strip's snap, the face and the pupils.</summary>
public class HairRulesTests : GameTest
{
    [Fact]
    public void GameDataReadsLockedPanelsAndColoursAndABadEntryThrows()
    {
        // Entries are split on commas and each one must parse as an int: an empty entry between
        // two commas throws, and so does a word.
        Assert.Equal(new List<int> { 2, 5, 17 }, new GeneralData { locked_panels = "2,5,17" }.LockedPanels);
        Assert.Throws<FormatException>(() => new GeneralData { locked_panels = "2,,5" }.LockedPanels);
        Assert.Throws<FormatException>(() => new GeneralData { locked_panels = "2, five" }.LockedPanels);
        // Each colour is three space-separated bytes divided by 255, so 51 gives 0.2 and 128 gives
        // about 0.502.
        var colors = new PanelData { colors = new[] { "255 128 0", "0 51 255" } }.Colors;
        Assert.Equal(new[] { new Color(1, 128 / 255f, 0), new Color(0, 0.2f, 1) }, colors);
        // Fewer than three parts runs past the end of the split array, and commas don't count as
        // separators, so the whole string fails to parse.
        Assert.Throws<IndexOutOfRangeException>(() => new PanelData { colors = new[] { "255 128" } }.Colors);
        Assert.Throws<FormatException>(() => new PanelData { colors = new[] { "255,128,0" } }.Colors);
    }

    [Fact]
    public void AfterAPurchaseGamePlayStartsWithNoLockedPanels()
    {
        Play(1);
        UnityEngine.Purchasing.StandInStore.Deliver("fullversion");
        // These steps let the delivery be handled before the relaunch, so the empty list has to
        // come from what was stored, not from memory.
        Host.Step(2);
        Relaunch();
        Play(1);
        Assert.Empty(Gm.LockedPanels);
    }

    [Fact]
    public void HairCharacterMirrorsTheAngleDoublesThePositionAnyCultureAndMapsColourAndStyle()
    {
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // a comma for the decimal point
        try
        {
            // Under de-DE "1.5" still reads as one and a half, so the parse doesn't follow the
            // current culture. The position is doubled, giving (3, -4), and the angle is mirrored,
            // so 90 becomes 360 - 90 = 270.
            var h = new HairCharacter { position = "{1.5, -2}", rotation = 90, r = 255, g = 128, b = 0, style = 3 };
            Assert.Equal(new Vector2(3, -4), h.Position);
            Assert.Equal(270, h.Rotation.eulerAngles.z, 3);
            Assert.Equal(new Color(1, 128 / 255f, 0), h.Color);
            Assert.Equal(Hair.CurlState.BigCurl, h.Style);
            // Style is cast without a range check, so 7 comes back as an unnamed enum value.
            h.style = 7;
            Assert.Equal((Hair.CurlState)7, h.Style);
            h.position = "{1.5}";
            // A single coordinate has no second part, so reading Position throws.
            Assert.Throws<IndexOutOfRangeException>(() => h.Position);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void HairSpritesAreOrderedByNumberWithTheHighlightsLast()
    {
        // This compare orders by the number in the name, so s9 comes before s10. A plain string
        // order would put s10 first.
        var names = new[] { "s10", "s9", "s1", "s20", "s2" }.OrderBy(n => n, new StringCompare());
        Assert.Equal(new[] { "s1", "s2", "s9", "s10", "s20" }, names);
        Play(1);
        foreach (var curl in new[] { "Straight", "SmallCurl", "BigCurl" })
        {
            // These fields are read by name through reflection, so renaming them or making them
            // non-static breaks this test.
            var list = (Sprite[])typeof(Hair).GetField("hairSprite" + curl + "s", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Each curl has 21 numbered sprites, 0 to 20, with the highlights sprite last.
            Assert.Equal(Enumerable.Range(0, 21).Select(i => "hairSprite" + curl + i).Append("hairSprite" + curl + "Highlights"), list.Select(s => s.name));
        }
        var hair = Strands[0].GetComponent<Hair>();
        hair.SetHairSprite(25);   // a number past the last: the last
        Assert.Equal("hairSpriteStraight20", HairImg(Strands[0]).sprite.name);
    }

    /// <summary>Puts the (unpressed) pointer at a height along a strand.</summary>
    static void PointAt(GameObject s, float y) => Host.Move(s.transform.TransformPoint(new Vector3(0, y)), 1);

    [Fact]
    public void ACutGoesNoLowerThan60NotWithin10OfTheTipAndNotDuringACut()
    {
        Play(1);
        var s = Strands[0];
        var hair = s.GetComponent<Hair>();
        bool Cut(float y) { PointAt(s, y); return hair.CutHair(); }
        // The strand starts 200 long. A cut at 192 would leave less than 10 off the tip, so it is
        // refused.
        Assert.False(Cut(192));   // within 10 of the 200 tip
        Assert.True(Cut(150));
        Assert.False(Cut(100));   // the first cut still runs
        Host.Wait(0.2f);
        // Wait out the cut's animation before checking the length or cutting again.
        Assert.Equal(150, Len(s), 1);
        Assert.True(Cut(65));
        Host.Wait(0.2f);
        // At 30 the cut is below the minimum, so it is clamped to 60. That is allowed because it
        // still shortens a 65-long strand.
        Assert.True(Cut(30));   // within 10 of the tip, but down to the minimum
        Host.Wait(0.2f);
        Assert.Equal(60, Len(s), 1);
        // At the minimum of 60 there is nothing left to cut.
        Assert.False(Cut(30));
        Assert.False(Strands[2].GetComponent<Hair>().CutHair());   // a shaved strand
    }

    [Fact]
    public void AShavedStrandRegrowsFrom60UpTo295WithItsAngleAndPivot()
    {
        Play(1);
        var s = Strands[14];
        var hair = s.GetComponent<Hair>();
        float angle = s.transform.eulerAngles.z;
        Assert.True(hair.ShaveHair());
        // Shaving a strand that is already shaved returns false.
        Assert.False(hair.ShaveHair());
        // The first growth from shaved gives the 60 minimum, with the base pivot and the angle it
        // had before.
        Assert.True(hair.GrowHair());
        Assert.Equal(60, Len(s));
        Assert.Equal(0.1f, ((RectTransform)s.transform).pivot.y, 4);
        Assert.Equal(angle, s.transform.eulerAngles.z, 1);
        int grown = 0;
        while (hair.GrowHair()) grown++;
        // 60 + 47 × 5 = 295, which is the maximum, and the next growth returns false.
        Assert.Equal(47, grown);   // 5 a step
        Assert.Equal(Hair.MAX_HAIR_HEIGHT, Len(s));
        Assert.Equal(0.05f, ((RectTransform)s.transform).pivot.y, 4);
    }

    [Fact]
    public void ARegrownStrandReturnsToItsLayerBeforeTheCut()
    {
        Play(1);
        var front = Find(C + "hairsFront").transform;
        // Record the current order so the test can check that regrowth puts the strand back where
        // it was.
        for (int i = 0; i < front.childCount; i++) front.GetChild(i).GetComponent<Hair>().indexBeforeCut = i;
        var s = front.GetChild(5).GetComponent<Hair>();
        s.ShaveHair();
        // A shaved strand drops to the bottom of its layer.
        Assert.Equal(0, s.transform.GetSiblingIndex());
        s.GrowHair();
        Assert.Equal(5, s.transform.GetSiblingIndex());
    }

    [Theory]
    [InlineData(60, 0.1f)]
    [InlineData(177.5f, 0.075f)]
    [InlineData(295, 0.05f)]
    public void PivotRunsFromAShortStrandsBaseToALongOnes(float height, float pivot)
    {
        // The pivot falls linearly from 0.1 at 60 to 0.05 at 295. The midpoint, 177.5, gives
        // 0.075.
        Play(1);
        var rt = (RectTransform)Strands[0].transform;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
        rt.GetComponent<Hair>().SetPivot();
        Assert.Equal(pivot, rt.pivot.y, 4);
    }

    [Theory]
    [InlineData(350, -10)]
    [InlineData(190, -170)]
    [InlineData(180, 180)]
    [InlineData(-190, 170)]
    [InlineData(750, 30)]
    public void WrapAngleMapsIntoPlusMinus180(float angle, float wrapped)
    {
        Play(1);
        // Results lie in (-180, 180]: 180 stays as it is, -190 becomes 170, and 750 - 720 = 30.
        Assert.Equal(wrapped, (float)Call(Gm, "WrapAngle", angle), 3);
    }

    /// <summary>Two front strands alone (the others shaved): a lies right of and below b.</summary>
    [Theory]
    [InlineData(180, 180, true, false)]   // hanging: the higher on top
    [InlineData(10, 350, false, true)]    // standing: the lower on top
    [InlineData(100, 80, false, true)]    // pointing left: the right one on top
    [InlineData(260, 280, true, false)]   // pointing right: the left one on top
    [InlineData(10, 180, false, false)]   // different quadrants: left as they are
    public void SortLayersTwoStrandsOfASideByTheirCommonDirection(float angleA, float angleB, bool aOnTopBefore, bool aOnTopAfter)
    {
        Play(1);
        var all = Strands;
        GameObject a = all[14], b = all[18];
        // The expected stacking in the data assumes this placement of a and b.
        Assert.True(a.transform.position.x > b.transform.position.x && a.transform.position.y < b.transform.position.y);
        // A zero height counts these strands as shaved, so only a and b are sorted.
        foreach (var s in all.Where(s => s != a && s != b))
            ((RectTransform)s.transform).sizeDelta = new Vector2(90, 0);
        a.transform.eulerAngles = new Vector3(0, 0, angleA);
        b.transform.eulerAngles = new Vector3(0, 0, angleB);
        (aOnTopBefore ? b : a).transform.SetSiblingIndex(2);
        (aOnTopBefore ? a : b).transform.SetSiblingIndex(7);
        // Sibling indices 2 and 7 set which of the two starts on top.
        Call(Gm, "SortAllHair");
        Assert.Equal(aOnTopAfter, a.transform.GetSiblingIndex() > b.transform.GetSiblingIndex());
        // When sorting swaps the two, each one's stored pre-cut index follows its new place.
        if (aOnTopAfter != aOnTopBefore)
            Assert.All(new[] { a, b }, s => Assert.Equal(s.transform.GetSiblingIndex(), s.GetComponent<Hair>().indexBeforeCut));
    }

    [Theory]
    [InlineData(0, 0.4f, 0, 0)]      // slow, under half a panel: back
    [InlineData(0, 0.6f, 0, 1)]      // slow, past half: the next
    [InlineData(3, -0.6f, 0, 2)]
    [InlineData(3, -0.4f, 0, 3)]
    [InlineData(3, 1.2f, 0, 4)]      // slow, past one panel: still the nearest
    [InlineData(3, -1.2f, 0, 2)]
    [InlineData(3, 0.2f, -500, 4)]   // flung left: the next, however short
    [InlineData(3, -0.2f, 500, 2)]
    [InlineData(0, 0, 500, 0)]       // no panel before the first
    [InlineData(21, 0, -500, 21)]    // nor after the last
    public void DragEndSnapsToTheNearestPanelWhenSlowAndOneOnWhenFlung(int from, float offset, float velocity, int to)
    {
        Play(1);
        var scroll = Snap.GetComponent<ScrollRect>();
        // The 22 panels, 0 to 21, sit at index / 21 along the normalized scroll. The first DragEnd
        // on an exact panel sets the starting index.
        scroll.horizontalNormalizedPosition = from / 21f;
        Snap.DragEnd();
        Assert.Equal(from, Snap.CurrentIndex);
        // The offset is measured in panels. A negative velocity moves one panel forward, a
        // positive one back, and the move is clamped at both ends.
        scroll.horizontalNormalizedPosition = (from + offset) / 21f;
        scroll.velocity = new Vector2(velocity, 0);
        Snap.DragEnd();
        // Let the snap animation finish before checking the resting position.
        Host.Wait(0.6f);
        Assert.Equal(to, Snap.CurrentIndex);
        Assert.Equal(to / 21f, scroll.horizontalNormalizedPosition, 3);
    }

    [Fact]
    public void FaceChangesAtOnceFromIdleASecondLaterBetweenExpressionsAndNotWhileIdleIsLocked()
    {
        Play(1);
        // Let the entrance finish so the face is idle.
        Host.Wait(1);   // idle after the entrance
        var face = Gm.face;
        var triggers = face.GetComponent<Animator>().Triggers;
        // From idle the trigger fires at once and plays its sound.
        face.SetTrigger("Happy");
        Assert.Equal("Happy", triggers.Last());
        Assert.Contains("sound: Happy 4", Host.Lines);
        face.SetTrigger("Surprised");
        // A second expression waits about a second. At 0.9 s it has not fired, and by 1.05 s it
        // has. A queued expression plays no sound.
        Host.Wait(0.9f);
        Assert.Equal("Happy", triggers.Last());
        Host.Wait(0.15f);
        Assert.Equal("Surprised", triggers.Last());
        Assert.DoesNotContain(Host.Lines, l => l.StartsWith("sound: Surprised"));
        Host.Press(new Vector2(540, 1800));   // held when the expression ends: idle locks
        // The pointer is still held when the expression ends, so idle locks and new triggers are
        // dropped until release.
        Host.Wait(1.1f);
        Assert.True(face.LockIdol);
        int n = triggers.Count;
        face.SetTrigger("Relaxing");
        Host.Wait(1.1f);
        Assert.DoesNotContain("Relaxing", triggers.Skip(n));
        Host.Release();
        Assert.False(face.LockIdol);
        // Once the lock is released, the trigger fires at once again.
        face.SetTrigger("Relaxing");
        Assert.Equal("Relaxing", triggers.Last());
    }

    [Theory]
    [InlineData(300, 400, 9.9f, 8)]         // up: 0.02 a pixel
    [InlineData(-300, -200, -9.9f, -12)]    // down: 0.06 a pixel
    [InlineData(0, -700, 0, -25.8f)]        // down counts no further than 430 px
    public void PupilsLookTowardTheHeldPointerMoreDownThanUp(float dx, float dy, float x, float y)
    {
        Play(1);
        var pupils = Find(C + "pupils").transform;
        var rest = pupils.localPosition;
        Host.Press((Vector2)pupils.position + new Vector2(dx, dy));
        // Give the pupils time to reach their target.
        Host.Wait(0.7f);
        var offset = pupils.position - pupils.parent.TransformPoint(rest);
        // Zero decimal places, so the values are compared after rounding.
        Assert.Equal(x, offset.x, 0);
        Assert.Equal(y, offset.y, 0);
        Host.Release();
    }
}
