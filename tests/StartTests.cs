using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartFindsInterfacesLoadsTheExampleRunAndShowsTheMainMenu()
    {
        Game game = new Game();
        string screen = game.Run("screen");
        Assert.Contains("button buttonNew \"Neue Bahn\"", screen);
        Assert.DoesNotContain("button buttonResume", screen);
        Assert.DoesNotContain("error:", screen);
        Assert.NotNull(Game.Object(screen, "V-Wandler_2"));
        Assert.NotNull(Game.Object(screen, "lange Strecke_3"));

        // Interface strings found at the start are written back: two faces on the straight parts, the speed
        // changer and the connector, three on the switch.
        string json = File.ReadAllText(Path.Combine(game.Assets, "library.json"));
        int[] found = Regex.Matches(json, "\"interfaceString\":\"([^\"]*)\"").Cast<Match>()
            .Where(m => m.Groups[1].Value.Length > 0)
            .Select(m => m.Groups[1].Value.Split('_').Count(i => i != "null")).ToArray();
        Assert.Equal(new[] { 2, 2, 3, 2, 2 }, found);
    }
}
