using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLoadsLibraryAndExampleRunAndShowsMainMenu()
    {
        Game game = new Game();
        string screen = game.Run("screen");
        Assert.Contains("button buttonNew \"Neue Bahn\"", screen);
        Assert.DoesNotContain("button buttonResume", screen);
        Assert.NotNull(Game.Object(screen, "V-Wandler_2"));
        Assert.DoesNotContain("error:", screen);
    }
}
