/*
 * Each test starts a Game, a fresh copy of the player, sends it scripted commands, and checks the
 * printed screens, indexed in the order of the screen commands, along with files the player wrote:
 * library.json, the Import folder and the CSV files in Export. Tests that call Run more than once
 * reuse the same folder, so each later process starts from the files the earlier one left.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Cameras, animation, library management, import, export and the library panel, through the player.</summary>
public class LibraryTests
{
    // A 1 x 1 PNG, the preview image beside a part.
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

    /// <summary>
    /// Tests match substrings of this raw text, so they depend on its field order and its compact
    /// form without spaces.
    /// </summary>
    private static string Library(Game game) { return File.ReadAllText(Path.Combine(game.Assets, "library.json")); }

    /// <summary>x of the first position on a screen line ("... at (x, y, z) ...").</summary>
    private static float X(string line)
    {
        // Takes the text between the first "(" and the next ","; for "object Ball at (12.5, 5,
        // 50.6)" that is 12.5, parsed with a dot whatever the culture.
        return float.Parse(line.Split('(')[1].Split(',')[0], CultureInfo.InvariantCulture);
    }

    private static float BallX(string screen) { return X(Game.Object(screen, "Ball")); }

    /// <summary>A box part as in Import/001_normal_Strecke.obj: height 12 (x), length (y), width (z); width 20 gives two interfaces.</summary>
    private static void Box(string path, int length, int width)
    {
        // Eight corners with x 0 or 12, y 0 or length and z 0 or width, joined by six
        // four-cornered faces with 1-based indices; Box(path, 40, 20) gives a 12 x 40 x 20 block.
        File.WriteAllText(path, string.Format("v 0 0 0\nv 0 {0} 0\nv 0 {0} {1}\nv 0 0 {1}\nv 12 0 0\nv 12 {0} 0\nv 12 {0} {1}\nv 12 0 {1}\n" +
            "f 4 3 2 1\nf 5 6 7 8\nf 1 2 6 5\nf 2 3 7 6\nf 3 4 8 7\nf 4 1 5 8\n", length, width));
    }

    [Fact]
    public void CameraButtonsKeysAndHeightSliderMoveTheView()
    {
        Game game = new Game();
        // s[0] to s[3] are the screens after the four screen commands, in order.
        game.Run("click buttonNew", "click 2", "screen", "key Alpha5", "screen", "slider cameraHeightSlider 20", "screen", "key Alpha1", "screen");
        string[] s = game.Screens;
        Assert.Contains("camera cameraCornerTwo at (-15, 60, 30)", s[0]);
        Assert.Contains("image cameraPositionOverview [cameraPosition2]", s[0]);
        // 111.85 - 51.85 = 60, the height before the slider is moved.
        Assert.Contains("camera cameraTop at (25, 111.85, 5.01)", s[1]);
        // The top camera sits 51.85 above the slider value.
        Assert.Contains("camera cameraTop at (25, 71.85, 5.01)", s[2]);
        Assert.Contains("text cameraHeightText: Kamerahöhe: 20cm", s[2]);
        Assert.Contains("camera cameraCornerOne at (-15, 20, -20)", s[3]);
        Assert.Contains("[cameraPosition1]", s[3]);
    }

    [Fact]
    public void CameraKeysAreIgnoredWhileBuildingAnAngleElement()
    {
        Game game = new Game();
        // The first screen must still show corner four after Alpha3; once Abbrechen leaves the
        // builder, the same key switches to corner three.
        game.Run("click buttonNew", "click Spezialteile", "click Winkelelement", "key Alpha3", "screen", "click Abbrechen", "key Alpha3", "screen");
        string[] s = game.Screens;
        Assert.Contains("camera cameraCornerFour", s[0]);
        Assert.Contains("camera cameraCornerThree", s[1]);
    }

    [Fact]
    public void AnimationRollsTheBallFasterAfterTheSpeedChangerAndEscapeRestores()
    {
        Game game = new Game();
        // Three parts are placed, Space starts the ball, and the frames commands split the run so
        // that s[1] to s[2] and s[3] to s[4] each span 10 frames.
        string screen = game.Run("click buttonNew", "click normal Strecke", "click Spezialteile", "click V-Wandler", "click Standartteile",
            "click normal Strecke", "key Space", "screen", "frames 100", "screen", "frames 10", "screen", "frames 130", "screen", "frames 10", "screen",
            "key Escape", "screen");
        string[] s = game.Screens;
        Assert.DoesNotContain("object Interface_", s[0]);
        Assert.Null(Game.Object(s[0], "Cube"));
        Assert.Contains("button stopAnimation", s[0]);
        float before = BallX(s[2]) - BallX(s[1]), after = BallX(s[4]) - BallX(s[3]);
        // The ball is below x 16 when the first window starts and past 18 when the second starts,
        // so the two windows lie on either side of that stretch.
        Assert.True(BallX(s[1]) < 16 && BallX(s[3]) > 18, s[1] + s[3]);
        // V-Wandler strength 0.5 (config standardBoost): the speed grows by half.
        Assert.Equal(before * 1.5f, after, 3);
        Assert.Null(Game.Object(screen, "Ball"));
        Assert.NotNull(Game.Object(screen, "Cube"));
        Assert.NotNull(Game.Object(screen, "Interface_7"));
    }

    [Fact]
    public void BallCameraFollowsWhenSwitchedOnAndStopReturnsToCornerOne()
    {
        Game game = new Game();
        // The setting is switched on and saved with Ja before a run is built and started.
        string screen = game.Run("click buttonSettings", "toggle animationCamera on", "click saveBtn", "click Ja", "click buttonNew",
            "click normal Strecke", "click 3", "click Start", "frames 20", "screen", "click Stop", "screen");
        string running = game.Screens[0];
        string camera = running.Split('\n').First(l => l.StartsWith("camera "));
        Assert.StartsWith("camera cameraBall at", camera);
        // The camera trails the ball by 5 in x, within 0.1: a ball at x 20 allows 14.9 to 15.1.
        Assert.InRange(X(camera), BallX(running) - 5.1f, BallX(running) - 4.9f);
        Assert.Contains("camera cameraCornerOne", screen);
        Assert.Null(Game.Object(screen, "Ball"));
    }

    [Fact]
    public void ArchiveReimportAndDeleteUpdateLibraryJsonAndFiles()
    {
        Game game = new Game();
        string import = Path.Combine(game.Assets, "Import");
        // A preview image beside part 002, so that the later delete can be checked to remove the
        // .png too.
        File.WriteAllBytes(Path.Combine(import, "002_lange_Strecke.png"), Png);
        // The dropdown is set by option text here; after archiving, it falls back to the first
        // remaining entry.
        string screen = game.Run("click buttonSettings", "click Bibliothek", "dropdown componentDropdown 002 - lange Strecke", "click Archivieren", "screen");
        Assert.Contains("dropdown componentDropdown = 0 [001 - normal Strecke]", screen);
        Assert.Contains("message: Bahnkomponente wurde archiviert.", screen);
        Assert.Contains("\"activeObjects\":[{\"objectNumber\":1,", Library(game));
        Assert.Contains("\"archivedObjects\":[{\"objectNumber\":2,", Library(game));

        // The archive is read back from library.json at the next start.
        screen = game.Run("click buttonSettings", "click Archiv", "screen", "click Wieder aufnehmen", "screen");
        Assert.Contains("dropdown archivDropdown = 0 [002 - lange Strecke]", game.Screens[0]);
        Assert.Contains("button deleteArchivButton \"Löschen\" (disabled)", screen);
        Assert.Contains("\"archivedObjects\":[]", Library(game));
        Assert.Contains("\"objectNumber\":2,", Library(game));

        // This time the dropdown is set by index, 1 being the second entry; the part is archived,
        // then deleted from the archive.
        screen = game.Run("click buttonSettings", "click Bibliothek", "dropdown componentDropdown 1", "click Archivieren", "click closeButton",
            "click Archiv", "click Löschen", "screen");
        Assert.Contains("message: Bahnkomponente wurde aus dem Archiv entfernt.", screen);
        // Deleting removes part 2 from library.json and both of its files from Import, and leaves
        // part 001's file.
        Assert.DoesNotContain("\"objectNumber\":2,", Library(game));
        Assert.False(File.Exists(Path.Combine(import, "002_lange_Strecke.obj")));
        Assert.False(File.Exists(Path.Combine(import, "002_lange_Strecke.png")));
        Assert.True(File.Exists(Path.Combine(import, "001_normal_Strecke.obj")));
    }

    [Fact]
    public void ImportCopiesThePartAndItsImageAndAddsAButton()
    {
        Game game = new Game();
        // The source folder lies in the game folder, outside StreamingAssets; the file dialog
        // lists its entries as gui lines, and gui commands enter a folder or pick a file.
        string parts = Directory.CreateDirectory(Path.Combine(game.Folder, "parts")).FullName;
        Box(Path.Combine(parts, "020_Kurze_Strecke.obj"), 40, 20);
        File.WriteAllBytes(Path.Combine(parts, "020_Kurze_Strecke.png"), Png);
        string screen = game.Run("click buttonSettings", "click Bibliothek", "click Hinzufügen", "frames 1", "screen", "gui parts/", "frames 1", "screen",
            "gui 020_Kurze_Strecke.obj", "screen", "click closeButton", "click closeBtn", "click buttonNew", "click LibraryButton(Clone) 3", "screen");
        string[] s = game.Screens;
        Assert.Contains("gui \"parts/\"", s[0]);
        Assert.Contains("gui \"Abbrechen\"", s[0]);
        Assert.Contains("gui \"020_Kurze_Strecke.obj\"", s[1]);
        Assert.Contains("dropdown componentDropdown = 0 [001 - normal Strecke | 002 - lange Strecke | 020 - Kurze Strecke]", s[2]);
        Assert.DoesNotContain("error:", s[2]);
        Assert.True(File.Exists(Path.Combine(game.Assets, "Import", "020_Kurze_Strecke.obj")));
        Assert.True(File.Exists(Path.Combine(game.Assets, "Import", "020_Kurze_Strecke.png")));
        // Number 20 and the name Kurze Strecke come from the file name 020_Kurze_Strecke, with the
        // underscore read as a space.
        Assert.Contains("{\"objectNumber\":20,\"objectName\":\"Kurze Strecke\",\"fileName\":\"020_Kurze_Strecke.obj\",\"interfaceString\":\"6,-20", Library(game));
        Assert.Contains("\"archivedObjects\":[]", Library(game));
        Assert.Contains("object Kurze Strecke_1 at (12.05, 50.6, 5)", screen);
    }

    [Fact]
    public void ImportRefusesBadNumbersAndTooFewInterfacesListingEveryFault()
    {
        Game game = new Game();
        string parts = Directory.CreateDirectory(Path.Combine(game.Folder, "parts")).FullName;
        // Besides 01: 001 is taken, abc is not a number and only 15 wide, and 030 is free but also
        // 15 wide.
        Box(Path.Combine(parts, "01_Kurz.obj"), 40, 20);
        Box(Path.Combine(parts, "001_Doppelt.obj"), 40, 20);
        Box(Path.Combine(parts, "abc_Schmal.obj"), 40, 15);
        Box(Path.Combine(parts, "030_Eng.obj"), 40, 15);
        string screen = game.Run("click buttonSettings", "click Bibliothek", "click Hinzufügen", "gui parts/", "gui 01_Kurz.obj", "screen", "click OK",
            "click Hinzufügen", "gui 001_Doppelt.obj", "screen", "click OK", "click Hinzufügen", "gui abc_Schmal.obj", "screen", "click OK",
            "click Hinzufügen", "gui 030_Eng.obj", "click OK", "click Hinzufügen", "gui Abbrechen", "frames 1", "screen");
        string[] s = game.Screens;
        // number ends in a literal backslash-n, so it cannot match the longer digits message,
        // which starts with the same words.
        string digits = "- Ungültige Objektnummer. Muss dreistellig und aus Nummern bestehen.", used = "- Objektnummer schon vorhanden",
            number = "- Ungültige Objektnummer\\n", faces = "- Objekt hat weniger als 2 Schnittstellen";
        // "01" is not three digits, and as a number it is 1, which is in use.
        Assert.Contains(digits, s[0]);
        Assert.Contains(used, s[0]);
        Assert.DoesNotContain(faces, s[0]);
        Assert.Contains(used, s[1]);
        Assert.DoesNotContain(digits, s[1]);
        Assert.Contains(digits, s[2]);
        Assert.Contains(number, s[2]);
        Assert.Contains(faces, s[2]);
        Assert.DoesNotContain(used, s[2]);
        // The last screen, after the cancelled dialog, has no error, no gui lines and an unchanged
        // dropdown.
        Assert.DoesNotContain("error:", screen);
        Assert.DoesNotContain("gui ", screen);
        Assert.Contains("dropdown componentDropdown = 0 [001 - normal Strecke | 002 - lange Strecke]", screen);
        // A refused part leaves nothing behind: its number can be imported again.
        Box(Path.Combine(parts, "030_Gut.obj"), 40, 20);
        screen = game.Run("click buttonSettings", "click Bibliothek", "click Hinzufügen", "gui parts/", "gui 030_Gut.obj", "click Schliessen",
            "click Schliessen", "click Neue Bahn", "screen");
        Assert.Single(screen.Split('\n'), l => l.Contains("\"Gut\""));
        Assert.DoesNotContain("Exception", game.Log);
        foreach (string name in new[] { "Kurz", "Doppelt", "Schmal", "Eng" })
        {
            Assert.DoesNotContain(name, Library(game));
            Assert.Empty(Directory.GetFiles(Path.Combine(game.Assets, "Import"), "*" + name + "*"));
        }
    }

    [Fact]
    public void ExportWritesTheRunFromTheStartAndOpensIt()
    {
        Game game = new Game();
        string screen = game.Run("click buttonSettings", "click Exportieren", "screen");
        string file = Directory.GetFiles(Path.Combine(game.Assets, "Export"), "*.csv").Single();
        string[] rows = File.ReadAllLines(file);
        // A header row and four parts.
        Assert.Equal(5, rows.Length);
        Assert.StartsWith("Trassenbezeichnung;TrassenID;Rotation(Quaternion);", rows[0]);
        Assert.Equal("Lift;0;-;-;-;(10.05, 5, 50.6);-;-;-", rows[1]);
        // (0, 0.7071, 0, 0.7071) is 90 degrees about y, since sin 45° = cos 45° ≈ 0.7071, matching
        // the Euler column; the third position equals the Lift's.
        Assert.Equal("normal Strecke;1;(0, 0.7071, 0, 0.7071);(0, 90, 0);(14.05, 5, 50.6);(18.05, 5, 50.6);(10.05, 5, 50.6);-;-", rows[2]);
        Assert.StartsWith("V-Wandler;2;", rows[3]);
        Assert.EndsWith(";V-Wandler-Stärke: 0.5", rows[3]);
        Assert.StartsWith("lange Strecke;3;", rows[4]);
        // The opened path is joined with a backslash, not with Path.Combine.
        Assert.Contains("OpenURL: " + Path.Combine(game.Assets, "Export") + "\\" + Path.GetFileName(file), game.Output);
        Assert.Contains("button buttonNew", screen);
    }

    [Fact]
    public void ExportOfAnEmptyRunWritesNothingAndASwitchExportsBothBranches()
    {
        Game game = new Game();
        game.Run("click buttonNew", "click buttonOpenMenu", "click buttonSettings", "click Exportieren");
        Assert.Empty(Directory.GetFiles(Path.Combine(game.Assets, "Export"), "*.csv"));
        Assert.Contains("Kein StartObjekt gefunden", game.Log);
        // Interface_3 is selected before lange Strecke is added, and the export must list all four
        // parts.
        game.Run("click buttonNew", "click Spezialteile", "click Weiche", "click Standartteile", "click normal Strecke", "clickobj Interface_3",
            "click lange Strecke", "click buttonOpenMenu", "click buttonSettings", "click Exportieren");
        string[] rows = File.ReadAllLines(Directory.GetFiles(Path.Combine(game.Assets, "Export"), "*.csv").Single());
        Assert.Equal(new[] { "Lift;0", "Weiche;1", "normal Strecke;2", "lange Strecke;3" }, rows.Skip(1).Select(r => string.Join(";", r.Split(';').Take(2).ToArray())));
        // rows[2], the Weiche, ends with two positions at x 18.05 that differ only in y, 2 and 5.
        Assert.EndsWith(";(10.05, 5, 50.6);(18.05, 2, 50.6);(18.05, 5, 50.6);-", rows[2]);
    }

    [Fact]
    public void LibraryPanelFiltersAndSwitchesLayout()
    {
        Game game = new Game();
        // Tab switches the horizontal filter to Standartteile; Vertikal replaces the filter
        // buttons with a dropdown.
        string screen = game.Run("click buttonNew", "click Spezialteile", "screen", "key Tab", "screen", "click Vertikal", "dropdown verticalDropdown Spezialteile",
            "screen", "key Tab", "click buttonOpenMenu", "click buttonResume", "screen", "click Horizontal", "screen");
        string[] s = game.Screens;
        Assert.Contains("button specialButton \"Spezialteile\" [selected]", s[0]);
        Assert.Contains("\"V-Wandler\"", s[0]);
        Assert.DoesNotContain("\"normal Strecke\"", s[0]);
        Assert.Contains("button standardButton \"Standartteile\" [selected]", s[1]);
        Assert.DoesNotContain("\"Weiche\"", s[1]);
        // In vertical mode the filter buttons are gone, and a button back to horizontal is shown.
        Assert.DoesNotContain("button standardButton", s[2]);
        Assert.Contains("button changeHorizontalButton", s[2]);
        Assert.Contains("\"Weiche\"", s[2]);
        Assert.DoesNotContain("\"normal Strecke\"", s[2]);
        // Tab in vertical mode filters and moves the dropdown; the layout stays after the menu.
        Assert.Contains("dropdown verticalDropdown = 0 [Standartteile | Spezialteile]", s[3]);
        Assert.Contains("\"normal Strecke\"", s[3]);
        Assert.DoesNotContain("changeVerticalButton", s[3]);
        Assert.Contains("button changeVerticalButton \"Vertikal\"", screen);
        Assert.Contains("button standardButton \"Standartteile\" [selected]", screen);
        Assert.DoesNotContain("verticalDropdown", screen);
    }
}
