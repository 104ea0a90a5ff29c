using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    private static int Percentage(string screen)
    {
        return int.Parse(Regex.Match(screen, "LoadingPercentageText  text \"(\\d+) %\"").Groups[1].Value);
    }

    // Logo 5 s, a 5 s bar with a rising percentage under a loading tip, a fade, then the bootstrap scene.
    [Fact]
    public void SplashShowsTipAndRisingPercentageThenActivatesBootstrap()
    {
        HostSession host = new HostSession();
        host.Boot();
        string screen = host.Run("screen");
        Assert.Contains(GameConstants.LoadingTips, tip => screen.Contains("InitLoadingUI/LoadingTipsText  text \"" + tip + "\""));
        Assert.Contains("InitLoadingUI/FSGLogoImage  image", screen);

        host.Run("wait 7");
        screen = host.Run("screen");
        Assert.DoesNotContain("FSGLogoImage", screen);
        int early = Percentage(screen);
        host.Run("wait 2");
        int later = Percentage(host.Run("screen"));
        Assert.InRange(early, 30, 50);
        Assert.InRange(later, early + 30, early + 50);

        host.Run("wait 1.5");
        Assert.Equal(100, Percentage(host.Run("screen")));
        Assert.Equal(Scenes.START_SCENE, SceneManager.GetActiveScene().name);

        host.Run("wait 1.5");
        Assert.Equal(GameConstants.BOOTSTRAP_SCENE, SceneManager.GetActiveScene().name);
        Assert.DoesNotContain("InitLoadingUI", host.Run("screen"));
    }
}
