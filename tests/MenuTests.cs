/*
 * Drives the game through scripted command lists and checks the menu flows against the text dumps
 * that "screen" commands produce. It also checks the files the game writes: save files,
 * config.json and log files. Each test builds a fresh Game, may edit config.json or seed files
 * first, and then runs commands. The dumps come back from Run or through game.Screens, in the
 * order the screen commands ran. Changed is the shared prefix that leaves a run with unsaved
 * changes and ends by opening the menu; With appends further commands to it.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Through the player: new run, save, load, settings, colour picker, help, error log
/// and exit. Runs are saved to MarbleRun_Saves/ in the game's folder, the settings to StreamingAssets/config.json.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// The dialog's text line is compared whole, so a change to the dialog wording must be made
    /// here too.
    /// </summary>
    private const string Dialog = "text textPanel: Sie haben möglicherweise Änderungen gemacht. Möchten Sie diese speichern?";
    /// <summary>
    /// Starts a run, places one straight part and opens the menu, so commands appended with With
    /// act on the menu of a run with unsaved changes.
    /// </summary>
    private static readonly string[] Changed = { "click buttonNew", "click normal Strecke", "click buttonOpenMenu" };

    /// <summary>
    /// Keeps only the dump lines for scene objects, joined with newlines, so an equality assertion
    /// compares placed parts and markers and ignores buttons, texts and sliders.
    /// </summary>
    private static string Objects(string screen)
    {
        return string.Join("\n", screen.Split('\n').Where(l => l.StartsWith("object ")).ToArray());
    }

    /// <summary>
    /// With the default empty name, Path.Combine skips the last segment and the result is the saves
    /// folder itself, which the tests list with Directory.GetFiles.
    /// </summary>
    private static string Saves(Game game, string name = "")
    {
        return Path.Combine(game.Folder, "MarbleRun_Saves", name);
    }

    /// <summary>
    /// This is a plain text replacement, so from must match the file's spacing exactly, for example
    /// "\"startHelp\": false" with a space. If it is not found, the file is written back unchanged
    /// and the test runs with the default. The assertions on ConfigFile expect the game to write
    /// keys without that space, so edits through this helper belong before the game has rewritten
    /// the file.
    /// </summary>
    private static void SetConfig(Game game, string from, string to)
    {
        string path = Path.Combine(game.Assets, "config.json");
        File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
    }

    private static string ConfigFile(Game game)
    {
        return File.ReadAllText(Path.Combine(game.Assets, "config.json"));
    }

    /// <summary>
    /// Returns a new array, so the shared Changed prefix is never altered by one test for the next.
    /// </summary>
    private static string[] With(string[] first, params string[] then)
    {
        return first.Concat(then).ToArray();
    }

    [Fact]
    public void NewRunClearsThePlaygroundWithASelectedStartMarkerAndShowsHelpWhenStartHelp()
    {
        Game game = new Game();
        // a second new: the start marker set up again must be the one that is selected and can be clicked
        string s = game.Run("click buttonNew", "click buttonOpenMenu", "click buttonNew", "screen", "clickobj Interface_0",
            "click normal Strecke", "screen");
        // After the second new, the playground holds only the start marker Interface_0, in green,
        // the selected colour.
        Assert.Equal("object Interface_0 at (11.05, 50.6, 5) rot (0, 90, 0) color (0, 1, 0, 1)", Objects(game.Screens[0]));
        Assert.Contains("button LibraryButton(Clone) \"normal Strecke\"", game.Screens[0]);
        // The straight part is 8 long and snaps from the start face at x 10.05, so its centre is
        // at 10.05 + 4 = 14.05. This shows that the reselected marker is the one used.
        Assert.StartsWith("object normal Strecke_1 at (14.05, 50.6, 5)", Objects(s));
        Assert.DoesNotContain("error:", s);

        // With startHelp on, a new run opens the help panel instead of the part library.
        SetConfig(game, "\"startHelp\": false", "\"startHelp\": true");
        s = game.Run("click buttonNew", "screen");
        Assert.Contains("toggle startHelp \"Hilfe beim Start anzeigen\" on", s);
        Assert.DoesNotContain("LibraryButton", s);
        Assert.DoesNotContain("V-Wandler_2", s);
    }

    [Fact]
    public void UnsavedChangesDialogOnNewGoesToSaveDiscardsOrBackToTheMenu()
    {
        Game game = new Game();
        // yes: save screen; once saved, new asks no more
        game.Run(With(Changed, "click buttonNew", "screen", "click buttonConfirm", "screen", "input saveInput a", "click save",
            "click buttonNew", "screen"));
        // s[0] is the dialog, s[1] the save panel, and s[2] the playground after the second new.
        string[] s = game.Screens;
        Assert.Contains(Dialog, s[0]);
        Assert.Contains("button abortButton \"Abbrechen\"", s[0]);
        Assert.Contains("dropdown saveDropdown = 0 [Neu ...]", s[1]);
        // A new run after saving shows no dialog and goes straight to the start marker, so saving
        // clears the unsaved-changes state.
        Assert.Equal("object Interface_0 at (11.05, 50.6, 5) rot (0, 90, 0) color (0, 1, 0, 1)", Objects(s[2]));
        // no: discarded, new run
        string no = game.Run(With(Changed, "click buttonNew", "click buttonNew", "click buttonAbort", "screen"));
        Assert.Equal("object Interface_0 at (11.05, 50.6, 5) rot (0, 90, 0) color (0, 1, 0, 1)", Objects(no));
        // third: main menu, the run kept
        string menu = game.Run(With(Changed, "click buttonNew", "click abortButton", "screen"));
        Assert.Contains("button buttonResume \"Fortsetzen\"", menu);
        Assert.DoesNotContain("textPanel", menu);
        // A non-null line means abortButton went back to the menu without clearing the run.
        Assert.NotNull(Game.Object(menu, "normal Strecke_1"));
    }

    [Fact]
    public void SaveWritesTheRunUnderANewNameOrOverAnExistingOne()
    {
        Game game = new Game();
        // The second save picks the existing name in the dropdown instead of typing one, after a
        // long part has been added. s[0] has the name typed, s[1] is the first save, s[2] has
        // erste chosen and the input hidden, and s[3] is the second save.
        game.Run(With(Changed, "click buttonSave", "input saveInput erste", "screen", "click save", "screen",
            "click buttonResume", "click lange Strecke", "click buttonOpenMenu", "click buttonSave", "dropdown saveDropdown erste",
            "screen", "click save", "screen"));
        string[] s = game.Screens;
        Assert.Contains("button save \"Speichern\"\n", s[0]);
        Assert.Contains("message: Deine Bahn wurde unter erste.txt gespeichert.", s[1]);
        Assert.Contains("dropdown saveDropdown = 1 [Neu ... | erste]", s[2]);
        Assert.DoesNotContain("input saveInput", s[2]);
        Assert.Contains("message: Deine Bahn wurde unter erste.txt gespeichert.", s[3]);
        // Exactly one file in the saves folder shows that the second save overwrote erste.txt
        // instead of adding a file.
        Assert.Equal(new[] { "erste.txt" }, Directory.GetFiles(Saves(game)).Select(Path.GetFileName).ToArray());
        // the overwritten file holds both parts
        string loaded = game.Run("click buttonLoad", "click load", "screen");
        // lange Strecke_2 exists only in the second save, so finding it after loading shows that
        // the overwritten content is what was read back.
        Assert.NotNull(Game.Object(loaded, "lange Strecke_2"));
    }

    [Fact]
    public void SaveStaysDisabledForAnEmptyNameOrOneFileNamesRefuse()
    {
        Game game = new Game();
        // a/b leaves the save button disabled, and clicking it anyway only logs that it is not
        // interactable. Then ab enables it, and an empty input disables it again.
        game.Run(With(Changed, "click buttonSave", "input saveInput a/b", "screen", "click save", "input saveInput ab", "screen",
            "input saveInput", "screen"));
        string[] s = game.Screens;
        Assert.Contains("button save \"Speichern\" (disabled)", s[0]);
        Assert.Contains("Button save is not interactable", game.Log);
        Assert.Contains("button save \"Speichern\"\n", s[1]);
        Assert.Contains("button save \"Speichern\" (disabled)", s[2]);
        // Passes when the saves folder is missing or empty, since no save was possible.
        Assert.False(Directory.Exists(Saves(game)) && Directory.GetFiles(Saves(game)).Length > 0);
    }

    [Fact]
    public void LoadAfterNewRestoresPartsNeighboursStrengthAngleElementAndCounters()
    {
        Game game = new Game();
        // Builds a straight part, a speed changer set to 1.5, a 45-degree angle element and a
        // straight part after it, saves the run as bahn, starts a new run and loads bahn. s[0] is
        // the built run, s[1] after new, s[2] after load, s[3] the speed changer editor and s[4]
        // the angle group editor. s[5] follows deleting the end part, s[6] placing a new part, and
        // s[7] deleting that part and then the group.
        game.Run("click buttonNew", "click normal Strecke", "click Spezialteile", "click V-Wandler", "clickobj V-Wandler_2",
            "slider boostSlider 1.5", "click setSpeedButton", "click abortButton", "click Winkelelement", "slider angleSlider 45",
            "click finishButton", "click Standartteile", "click normal Strecke", "screen",
            "click buttonOpenMenu", "click buttonSave", "input saveInput bahn", "click save", "click buttonNew", "screen",
            "click buttonOpenMenu", "click buttonLoad", "click load", "screen", "clickobj V-Wandler_2", "screen", "click abortButton",
            "clickobj normal Strecke_5", "screen", "click abortButton",
            "clickobj normal Strecke_7", "click deleteButton", "click buttonConfirm", "screen", "click normal Strecke", "screen",
            "clickobj normal Strecke_8", "click deleteButton", "click buttonConfirm", "clickobj normal Strecke_5", "click deleteButton",
            "click buttonConfirm", "screen");
        string[] s = game.Screens;
        Assert.Equal("object Interface_0 at (11.05, 50.6, 5) rot (0, 90, 0) color (0, 1, 0, 1)", Objects(s[1]));
        // Equal object dumps before saving and after loading cover names, positions, rotations and
        // colours, including the counter in each name.
        Assert.Equal(Objects(s[0]), Objects(s[2]));
        Assert.Contains("message: Die Bahn bahn wurde geladen.", s[2]);
        Assert.Contains("slider boostSlider = 1.5", s[3]);
        // the angle element is one group again, with its angle
        Assert.Contains("text angleValue: Winkel: 45 Grad", s[4]);
        // Three outlined lines mean the two connectors and the one piece of the angle element are
        // selected together.
        Assert.Equal(3, s[4].Split('\n').Count(l => l.EndsWith(" outlined")));
        // the end part had its neighbour: deleting it frees the bent connector's end again
        Assert.Null(Game.Object(s[5], "normal Strecke_7"));
        Assert.StartsWith("object Interface_23 at (34.97, 50.6, -1.99)", Game.Object(s[5], "Interface_23"));
        // The new straight part centres at the freed marker's x 34.97, less the 0.05 offset, plus
        // half its length 4, which gives 38.92, at the same z.
        Assert.StartsWith("object normal Strecke_8 at (38.92, 50.6, -1.99) rot (0, 0, 90)", Game.Object(s[6], "normal Strecke_8"));
        Assert.DoesNotContain("error:", s[6]);
        // each part of the loaded group is deleted once, so the freed face is the next marker number
        Assert.StartsWith("object Interface_33 at (26.1, 50.6, 5)", Game.Object(s[7], "Interface_33"));
    }

    [Fact]
    public void DeletingASavedRunAsksFirstAndRemovesItsFile()
    {
        Game game = new Game();
        // Saves a and b, then opens the load panel. There a comes first in the dropdown and is the
        // one the delete button removes after confirmation.
        game.Run(With(Changed, "click buttonSave", "input saveInput a", "click save", "click buttonSave", "input saveInput b",
            "click save", "click buttonLoad", "click deleteSaveGameButton", "screen", "click buttonAbort", "screen",
            "click deleteSaveGameButton", "click buttonConfirm", "screen"));
        string[] s = game.Screens;
        Assert.Contains("text textPanel: Wollen Sie diesen Spielstand wirklich Löschen?", s[0]);
        // The dropdown is hidden while the confirmation is open, and aborting brings it back with
        // both saves.
        Assert.DoesNotContain("loadDropdown", s[0]);
        Assert.Contains("dropdown loadDropdown = 0 [a | b]", s[1]);
        Assert.Contains("dropdown loadDropdown = 0 [b]", s[2]);
        Assert.Equal(new[] { "b.txt" }, Directory.GetFiles(Saves(game)).Select(Path.GetFileName).ToArray());
    }

    [Fact]
    public void SettingsShowTheConfigAndAreWrittenOnlyAfterConfirm()
    {
        Game game = new Game();
        // The slider must then show 1.25, read from this edited file instead of the default 0.5.
        SetConfig(game, "\"standardBoost\": 0.5", "\"standardBoost\": 1.25");
        // Sets the boost to -1, turns the buffer off and error logging on, and aborts the save
        // dialog. It then saves again with confirmation, and finally reopens the settings and
        // leaves them with Escape.
        game.Run("click buttonSettings", "screen", "slider standartBoost -1", "toggle showBuffer off", "toggle logErrors on",
            "click saveBtn", "click buttonAbort", "screen", "click saveBtn", "click buttonConfirm", "screen",
            "click buttonSettings", "key Escape", "screen");
        string[] s = game.Screens;
        Assert.Contains("slider standartBoost = 1.25\ntext boosterValue: 1.25", s[0]);
        Assert.Contains("toggle showBuffer \"Puffer anzeigen\" on", s[0]);
        Assert.Contains("toggle logErrors \"Fehler protokollieren\" off", s[0]);
        // The value text follows the slider at once, before anything is confirmed.
        Assert.Contains("text boosterValue: -1", s[1]);
        Assert.Contains("button buttonNew", s[2]);
        Assert.Contains("button buttonNew", s[3]);
        Assert.DoesNotContain("saveBtn", s[3]);
        string config = ConfigFile(game);
        // The written file has no space after the colon, unlike the form SetConfig searches for,
        // and writes -1 as -1.0.
        Assert.Contains("\"standardBoost\":-1.0", config);
        Assert.Contains("\"showBuffer\":false", config);
        Assert.Contains("\"logErrors\":true", config);
        // The speed changer colour is written too, although this test never touched it.
        Assert.Contains("\"colorSpeedChanger\":{\"r\":1.0,\"g\":0.65,\"b\":0.0,\"a\":1.0}", config);
    }

    [Fact]
    public void ColourPickerOpensWithTheCurrentColourAndPreviewsTheSliders()
    {
        Game game = new Game();
        // Opens the picker for the speed changer colour, previews blue 0.5 and applies it with
        // btnUse. It then opens the standard colour, moves red and aborts, and saves the settings
        // with Ja.
        game.Run("click buttonSettings", "click btnColorSpeedChanger", "screen", "slider sliderB 0.5", "screen", "click btnUse",
            "screen", "click btnColorStandard", "screen", "slider sliderR 0.2", "click btnAbort", "screen", "click saveBtn", "click Ja");
        string[] s = game.Screens;
        Assert.Contains("slider sliderR = 1\n", s[0]);
        Assert.Contains("slider sliderG = 0.65", s[0]);
        Assert.Contains("image imageValue color (1, 0.65, 0, 1)", s[0]);
        // The preview follows the blue slider, while the other channels keep the colour the picker
        // opened with.
        Assert.Contains("image imageValue color (1, 0.65, 0.5, 1)", s[1]);
        Assert.DoesNotContain("imageValue", s[2]);
        Assert.Contains("image colorSpeedChanger color (1, 0.65, 0.5, 1)", s[2]);
        Assert.Contains("image imageValue color (0.8, 0.8, 0.8, 1)", s[3]);
        Assert.DoesNotContain("imageValue", s[4]);
        // The standard colour stays at 0.8 grey, because btnAbort dropped the red 0.2 from the
        // slider.
        Assert.Contains("image colorStandard color (0.8, 0.8, 0.8, 1)", s[4]);
        Assert.Contains("button saveBtn", s[4]);
        // The expected 0.6509804 and 0.498039216 equal 166/255 and 127/255, the 8-bit steps
        // nearest the 0.65 and 0.5 shown on screen.
        Assert.Contains("\"colorSpeedChanger\":{\"r\":1.0,\"g\":0.6509804,\"b\":0.498039216,\"a\":1.0}", ConfigFile(game));
    }

    [Fact]
    public void HelpSavesItsStartToggleOnCloseAndOpensThePdfs()
    {
        Game game = new Game();
        // The two buttons in between open the help documents, which show up as OpenURL lines in
        // game.Output with paths under the Help folder of game.Assets.
        string s = game.Run("click buttonHelp", "screen", "click fullHelpButton", "click ownElementsButton", "toggle startHelp on",
            "click closeButton", "screen");
        Assert.Contains("toggle startHelp \"Hilfe beim Start anzeigen\" off", game.Screens[0]);
        string help = Path.Combine(game.Assets, "Help");
        Assert.Contains("OpenURL: " + Path.Combine(help, "Weiterentwicklungshandbuch.pdf"), game.Output);
        Assert.Contains("OpenURL: " + Path.Combine(help, "Bahnkomponentenentwicklung.pdf"), game.Output);
        Assert.Contains("button startAnimation", s);
        // The toggle was set while help was open and is found on disk after closeButton, in the
        // game's spacing-free format.
        Assert.Contains("\"startHelp\":true", ConfigFile(game));
    }

    [Fact]
    public void ErrorsOpenTheErrorPanelAndWithLogErrorsGoToARotatedLog()
    {
        Game game = new Game();
        SetConfig(game, "\"logErrors\": false", "\"logErrors\": true");
        string logs = Path.Combine(game.Folder, "Logs");
        Directory.CreateDirectory(logs);
        // Six old logs are seeded. After one error, four remain: the three whose names sort last
        // and the new one, so the three that sort first were removed.
        for (int i = 1; i <= 6; i++) File.WriteAllText(Path.Combine(logs, "log_2020010" + i + "_000000.txt"), "old");
        Directory.CreateDirectory(Saves(game));
        // This save file does not hold a run, so loading it fails and opens the error panel.
        File.WriteAllText(Saves(game, "kaputt.txt"), "kein Spielstand");
        game.Run("click buttonLoad", "click load", "screen", "click ErrorOkButton", "screen");
        Assert.Contains("error: Es ist ein Fehler aufgetreten.", game.Screens[0]);
        Assert.DoesNotContain("error:", game.Screens[1]);
        string[] left = Directory.GetFiles(logs).Select(Path.GetFileName).OrderBy(n => n).ToArray();
        Assert.Equal(4, left.Length);
        Assert.Equal(new[] { "log_20200104_000000.txt", "log_20200105_000000.txt", "log_20200106_000000.txt" }, left.Take(3));
        Assert.Matches(@"^log_\d{8}_\d{6}\.txt$", left[3]);
        // The log names SaveLoadController.Load, which ties the entry to the failed load.
        Assert.Contains("SaveLoadController.Load", File.ReadAllText(Path.Combine(logs, left[3])));

        // without logErrors: the panel still opens, no log is written
        Game quiet = new Game();
        Directory.CreateDirectory(Saves(quiet));
        File.WriteAllText(Saves(quiet, "kaputt.txt"), "kein Spielstand");
        Assert.Contains("error: Es ist ein Fehler aufgetreten.", quiet.Run("click buttonLoad", "click load", "screen"));
        // No Logs folder is created when logErrors keeps its default of false.
        Assert.False(Directory.Exists(Path.Combine(quiet.Folder, "Logs")));
    }

    [Fact]
    public void ExitQuitsAndAsksFirstWhenThereAreUnsavedChanges()
    {
        Game game = new Game();
        // Without changes, exit quits at once, so the following screen command prints nothing to
        // game.Output.
        game.Run("click buttonExit", "screen");
        Assert.DoesNotContain("--- screen ---", game.Output);
        // With changes, exit asks first. Confirm opens the save panel and closeSave leaves it. A
        // second exit answered with buttonAbort quits without saving, so the last screen command
        // adds no third dump.
        game.Run(With(Changed, "click buttonExit", "screen", "click buttonConfirm", "screen", "click closeSave", "click buttonExit",
            "click buttonAbort", "screen"));
        string[] s = game.Screens;
        Assert.Equal(2, s.Length);
        Assert.Contains(Dialog, s[0]);
        Assert.Contains("dropdown saveDropdown = 0 [Neu ...]", s[1]);
    }
}
