/*
 * Starts the game at build scene 0 twice and checks that it reaches scene 1 both times, that each
 * listed manager exists exactly once as a root clone, and that the second start keeps the very
 * same manager objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    static readonly string[] Managers = { "AdsManager", "BackgroundMusic", "LocalizationManager", "MoreGamesManger", "ScreenLoader", "SettingsManager", "OneShotSound", "WindowManager" };

    [Fact]
    public void LoaderCreatesEachManagerOnceAndMovesOn()
    {
        Host.Start(0);
        Host.Step(2);
        Assert.Equal(1, SceneManagerIndex());
        var first = Managers.Select(n => Assert.Single(GameSetup.Roots(), r => r.name == n + "(Clone)")).ToArray();
        Host.Start(0);
        Host.Step(2);
        Assert.Equal(1, SceneManagerIndex());
        Assert.Equal(first, Managers.Select(n => Assert.Single(GameSetup.Roots(), r => r.name == n + "(Clone)")));   // the same objects, kept
        NoErrors();
    }

    static int SceneManagerIndex() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
}
