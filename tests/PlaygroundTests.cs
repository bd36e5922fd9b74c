/*
 * Drives the game through scripted commands to place, select, edit, move and delete track parts.
 * Each result is checked in the screen dump: positions, rotations, colours and outlines of named
 * objects, and which panels and markers are shown. Helpers find an object's line, failing with the
 * whole dump if it is absent, parse its position, and count free-interface markers. Expected
 * coordinates follow from the part lengths in the class summary, with free markers 0.05 past a
 * placed part's end. Screens are indexed in the order of their screen commands.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>
/// Through the player: placing parts, choosing the free interface, the angle element, editing placed
/// parts and collisions. The start face is at x 10.05, y 50.6, z 5; straight parts are 8 long, the long one 12,
/// the switch 8 with its outs at z 5 and z 2.
/// </summary>
public class PlaygroundTests
{
    /// <summary>
    /// Red marks a collision, green the selected free marker and blue the other free markers.
    /// </summary>
    private const string Red = "color (1, 0, 0, 1)", Selected = "color (0, 1, 0, 1)", Unselected = "color (0, 0, 1, 1)";

    /// <summary>
    /// A missing object fails here with the whole dump in the message, so Game.Object is called
    /// directly where absence is expected.
    /// </summary>
    private static string Obj(string screen, string name)
    {
        string line = Game.Object(screen, name);
        Assert.True(line != null, name + " is not on the screen:\n" + screen);
        return line;
    }

    /// <summary>
    /// Reads the three numbers after " at (" up to the closing bracket; the invariant culture makes
    /// the decimal point independent of the machine's locale. For example, "at (14.05, 50.6, 5)"
    /// gives { 14.05, 50.6, 5 }.
    /// </summary>
    private static float[] Pos(string line)
    {
        string at = line.Substring(line.IndexOf(" at (") + 5);
        return at.Substring(0, at.IndexOf(')')).Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
    }

    /// <summary>
    /// Each free-interface marker is one object line named Interface_ with a number.
    /// </summary>
    private static int Markers(string screen)
    {
        return screen.Split('\n').Count(l => l.StartsWith("object Interface_"));
    }

    [Fact]
    public void PlacedPartsJoinEndToEndAndShowTheirFreeInterfaces()
    {
        // Each part snaps to the end of the one before. The straight part runs from 10.05 to 18.05
        // with its centre at 14.05, the long one from 18.05 to 30.05 with its centre at 24.05, and
        // the speed changer from 30.05 to 38.05 with its centre at 34.05.
        string s = new Game().Run("click buttonNew", "click normal Strecke", "click lange Strecke", "click Spezialteile",
            "click V-Wandler", "click Weiche", "screen");
        Assert.Contains("at (14.05, 50.6, 5) rot (0, 0, 90)", Obj(s, "normal Strecke_1"));
        Assert.Contains("at (24.05, 50.6, 5) rot (0, 0, 90)", Obj(s, "lange Strecke_2"));
        Assert.Contains("at (34.05, 50.6, 5) rot (0, 0, 90) color (1, 0.65, 0, 1)", Obj(s, "V-Wandler_3"));
        // The translucent Cube shares the speed changer's place; it is absent when showBuffer is
        // off, as the speed changer test checks.
        Assert.Contains("at (34.05, 50.6, 5) rot (0, 0, 90) color (1, 1, 1, 0.3)", Obj(s, "Cube"));
        // the switch's in-face snaps at x 38.05; its pivot is at the out end
        Assert.Contains("at (46.05, 50, 6) rot (0, 0, 90)", Obj(s, "Weiche_4"));
        // The switch leaves two free outs at z 2 and z 5, 0.05 past its end at x 46.05; the out at
        // z 5 is the selected one.
        Assert.Contains("at (46.1, 50.6, 2) rot (0, 180, 0) " + Unselected, Obj(s, "Interface_9"));
        Assert.Contains("at (46.1, 50.6, 5) rot (0, 180, 0) " + Selected, Obj(s, "Interface_11"));
        Assert.Equal(2, Markers(s));
    }

    [Fact]
    public void ClickedMarkerOrArrowKeysChooseWhereTheNextPartSnaps()
    {
        Game game = new Game();
        // Clicking Interface_3 selects the switch's lower out at z 2, so the next straight part
        // centres at 18.05 + 4 = 22.05 there.
        game.Run("click buttonNew", "click Spezialteile", "click Weiche", "clickobj Interface_3", "screen",
            "click Standartteile", "click normal Strecke", "key RightArrow", "screen", "key LeftArrow", "screen",
            "key RightArrow", "click normal Strecke", "screen");
        string[] s = game.Screens;
        Assert.Contains(Selected, Obj(s[0], "Interface_3"));
        Assert.Contains(Unselected, Obj(s[0], "Interface_5"));
        Assert.Contains("at (22.05, 50.6, 2)", Obj(s[1], "normal Strecke_2"));
        // two free interfaces left (Interface_5, Interface_7): the keys step through them and wrap round
        Assert.Contains(Selected, Obj(s[1], "Interface_5"));
        Assert.Contains(Unselected, Obj(s[1], "Interface_7"));
        Assert.Contains(Selected, Obj(s[2], "Interface_7"));
        Assert.Contains(Unselected, Obj(s[2], "Interface_5"));
        // RightArrow from Interface_7 wraps back to Interface_5, the switch's out at z 5, so the
        // part centres at x 22.05, z 5.
        Assert.Contains("at (22.05, 50.6, 5)", Obj(s[3], "normal Strecke_3"));
    }

    [Fact]
    public void AngleElementBendsPlacesPiecesAndFinishesAsOneGroup()
    {
        Game game = new Game();
        // Opening the angle element places a connector and one straight piece at angle 0. Setting
        // 45 degrees and two pieces removes those pieces and places them anew, turned.
        game.Run("click buttonNew", "click Spezialteile", "click Winkelelement", "screen", "slider angleSlider 45",
            "slider picesSlider 2", "click Fertig", "screen", "clickobj normal Strecke_4", "screen", "click abortButton",
            "click Winkelelement", "click Fertig", "screen");
        string[] s = game.Screens;
        Assert.Contains("slider angleSlider = 0", s[0]);
        Assert.Contains("at (10.05, 50, 4)", Obj(s[0], "Kupplung_1"));
        // At angle 0 the piece runs straight on, with its centre 5 past the start face, at 10.05 +
        // 5 = 15.05.
        Assert.Contains("at (15.05, 50.6, 5) rot (0, 0, 90)", Obj(s[0], "normal Strecke_2"));
        // 45 degrees: the bent connector turns the pieces, placed anew, by 45 degrees
        Assert.Null(Game.Object(s[1], "normal Strecke_2"));
        Assert.Contains("at (14.49, 50.6, 1.51) rot (0, 45, 90)", Obj(s[1], "normal Strecke_3"));
        // The two pieces differ by 8 × cos 45° ≈ 5.65 in x and −5.66 in z, one piece length along
        // the turned direction.
        Assert.Contains("at (20.14, 50.6, -4.15) rot (0, 45, 90)", Obj(s[1], "normal Strecke_4"));
        // the end connector bends back: the run goes on towards +x
        Assert.Contains("rot (0, 225, 90)", Obj(s[1], "Kupplung_5"));
        Assert.Contains("at (24.63, 50.6, -7.65) rot (0, 360, 0) " + Selected, Obj(s[1], "Interface_17"));
        Assert.Equal(1, Markers(s[1]));
        Assert.DoesNotContain("finishButton", s[1]);
        // Clicking any piece of the finished element outlines all four of its parts as one group.
        foreach (string part in new[] { "Kupplung_1", "normal Strecke_3", "normal Strecke_4", "Kupplung_5" })
            Assert.EndsWith("outlined", Obj(s[2], part));
        Assert.Contains("text angleValue: Winkel: 45 Grad", s[2]);
        // the next element, its angle left at 0, runs on straight: its end connector is not bent by the last angle
        Assert.Contains("at (34.63, 50.6, -7.65) rot (0, 0, 0) " + Selected, Obj(s[3], "Interface_25"));
    }

    [Fact]
    public void AngleElementPiecesSliderRemovesAndEscapeRemovesAll()
    {
        Game game = new Game();
        // Builds on the switch's out at z 5 and then sets the piece count to 2, 1, 4, 2, 0 and 1
        // before cancelling with Escape. Counters keep rising, so a re-added piece takes a new
        // number: Strecke_8 comes after 3 to 7.
        game.Run("click buttonNew", "click Spezialteile", "click Weiche", "click Winkelelement", "clickobj Interface_3",
            "slider picesSlider 2", "slider picesSlider 1", "screen", "slider picesSlider 4", "screen", "slider picesSlider 2", "screen",
            "slider picesSlider 0", "slider picesSlider 1", "screen", "key Escape", "screen");
        string[] s = game.Screens;
        // a marker click does not change the selection while the angle element is built
        Assert.Contains(Unselected, Obj(s[0], "Interface_3"));
        Assert.NotNull(Obj(s[0], "normal Strecke_3"));
        Assert.Null(Game.Object(s[0], "normal Strecke_4"));
        Assert.Contains("text picesValue: 1 Zwischenstück(e)", s[0]);
        // a jump of the slider adds or removes pieces until they match, end to end
        Assert.Contains("text picesValue: 4 Zwischenstück(e)", s[1]);
        // Pieces sit end to end 8 apart. The first centre is 5 past the switch end at 18.05, as
        // 15.05 is 5 past the start face in the angle test.
        Assert.Equal(new[] { 23.05f, 31.05f, 39.05f, 47.05f },
            new[] { "normal Strecke_3", "normal Strecke_5", "normal Strecke_6", "normal Strecke_7" }.Select(n => Pos(Obj(s[1], n))[0]));
        Assert.Contains("text picesValue: 2 Zwischenstück(e)", s[2]);
        Assert.NotNull(Obj(s[2], "normal Strecke_5"));
        // Shrinking to 2 removes the later pieces 6 and 7 and keeps 3 and 5.
        Assert.Null(Game.Object(s[2], "normal Strecke_6"));
        Assert.Null(Game.Object(s[2], "normal Strecke_7"));
        // from 0 pieces, the connector alone, a piece is added again
        Assert.Null(Game.Object(s[3], "normal Strecke_5"));
        // From 0 pieces, the added Strecke_8 returns to the first place at 23.05.
        Assert.Equal(23.05f, Pos(Obj(s[3], "normal Strecke_8"))[0]);
        Assert.Null(Game.Object(s[4], "Kupplung_2"));
        Assert.Null(Game.Object(s[4], "normal Strecke_3"));
        Assert.Null(Game.Object(s[4], "normal Strecke_8"));
        Assert.DoesNotContain("angleSlider", s[4]);
        // Escape removes the connector and all pieces. The switch's out at x 18.1, z 5 is selected
        // again, with both switch markers back.
        Assert.Contains("at (18.1, 50.6, 5) rot (0, 180, 0) " + Selected, s[4]);
        Assert.Equal(2, Markers(s[4]));
    }

    [Fact]
    public void ClickedPartOpensTheEditorAndAnEndPartIsDeletedAfterConfirm()
    {
        Game game = new Game();
        // Places two straight parts and opens the editor for the second, the end part. Löschen
        // asks, and Ja deletes.
        game.Run("click buttonNew", "click normal Strecke", "click normal Strecke", "clickobj normal Strecke_2", "screen",
            "click Löschen", "screen", "click Ja", "screen");
        string[] s = game.Screens;
        Assert.EndsWith("outlined", Obj(s[0], "normal Strecke_2"));
        Assert.DoesNotContain("outlined", Obj(s[0], "normal Strecke_1"));
        Assert.Contains("button deleteButton \"Löschen\"", s[0]);
        Assert.Contains("button translateButton \"Verschieben\"", s[0]);
        // The editor for a straight part shows no speed or switch controls, and the library is
        // hidden while it is open.
        Assert.DoesNotContain("boostSlider", s[0]);
        Assert.DoesNotContain("changeSwitchButton", s[0]);
        Assert.DoesNotContain("LibraryButton", s[0]);
        Assert.Contains("text textPanel: Wollen Sie dieses Teil wirklich Löschen?", s[1]);
        Assert.Null(Game.Object(s[2], "normal Strecke_2"));
        Assert.DoesNotContain("outlined", s[2]);
        // The freed end of Strecke_1, at 10.05 + 8 + 0.05 = 18.1, becomes the only marker and is
        // selected, and the library returns.
        Assert.Contains("at (18.1, 50.6, 5) rot (0, 180, 0) " + Selected, s[2]);
        Assert.Equal(1, Markers(s[2]));
        Assert.Contains("button LibraryButton(Clone) \"normal Strecke\"", s[2]);
    }

    [Fact]
    public void OnlyEndPartsAreDeletedAndAConnectorGroupGoesWhole()
    {
        Game game = new Game();
        // Strecke_1 lies between the start and the angle element. The element is then selected
        // through Kupplung_5, kept with Nein and deleted with Ja.
        game.Run("click buttonNew", "click normal Strecke", "click Spezialteile", "click Winkelelement",
            "slider angleSlider 45", "click Fertig", "clickobj normal Strecke_1", "key Delete", "screen", "key Escape", "screen",
            "clickobj Kupplung_5", "key Delete", "click Nein", "screen", "key Delete", "click Ja", "screen");
        string[] s = game.Screens;
        // between the start and the connector: two neighbours, so no delete
        Assert.EndsWith("outlined", Obj(s[0], "normal Strecke_1"));
        Assert.DoesNotContain("deleteButton", s[0]);
        Assert.DoesNotContain("textPanel", s[0]);
        // Escape clears the outline and closes the editor.
        Assert.DoesNotContain("outlined", s[1]);
        Assert.DoesNotContain("abortButton", s[1]);
        Assert.NotNull(Obj(s[2], "Kupplung_2"));
        // Clicking Kupplung_5 selects the whole group, so the element's first connector is
        // outlined too.
        Assert.EndsWith("outlined", Obj(s[2], "Kupplung_2"));
        Assert.DoesNotContain("textPanel", s[2]);
        foreach (string part in new[] { "Kupplung_2", "normal Strecke_4", "Kupplung_5" })
            Assert.Null(Game.Object(s[3], part));
        Assert.NotNull(Obj(s[3], "normal Strecke_1"));
        // With the group gone, the end of Strecke_1 at 18.1 is the only marker and is selected.
        Assert.Contains("at (18.1, 50.6, 5) rot (0, 180, 0) " + Selected, s[3]);
        Assert.Equal(1, Markers(s[3]));
    }

    [Fact]
    public void SwitchingTheSwitchTurnsItsSecondOutIntoTheBranchBeside()
    {
        Game game = new Game();
        // The second switch hangs on the first one's lower out and a straight part on its upper
        // out. frames 1 lets one frame run before each dump that checks collision colours.
        game.Run("click buttonNew", "click Spezialteile", "click Weiche", "clickobj Interface_3", "click Weiche",
            "clickobj Interface_5", "click Standartteile", "click normal Strecke", "frames 1", "screen",
            "clickobj Weiche_2", "click Weiche umstellen", "frames 1", "screen");
        string[] s = game.Screens;
        // left switch on the lower out (z -2 .. 3) and a straight part on the upper out (z 4 .. 6): a gap
        Assert.DoesNotContain("color (1, 0, 0", s[0]);
        // the right mesh's second out runs to +z (z 1 .. 6), into the straight part
        Assert.Contains(Red, Obj(s[1], "Weiche_2"));
        Assert.Contains(Red, Obj(s[1], "normal Strecke_3"));
        // Only the two overlapping parts turn red.
        Assert.DoesNotContain(Red, Obj(s[1], "Weiche_1"));
        // Unlike the collision from placing in the overlap test, this one shows no
        // delete-last-part button, and the switch editor stays open.
        Assert.DoesNotContain("collisionDeleteButton", s[1]);
        Assert.Contains("button changeSwitchButton \"Weiche umstellen\"", s[1]);
    }

    [Fact]
    public void SpeedChangerTakesTheStandardBoostAndTheSetStrength()
    {
        Game game = new Game();
        string config = Path.Combine(game.Assets, "config.json");
        // Both edits are plain text replacements made before any command runs, so they must match
        // the default file's spacing.
        File.WriteAllText(config, File.ReadAllText(config).Replace("\"showBuffer\": true", "\"showBuffer\": false")
            .Replace("\"standardBoost\": 0.5", "\"standardBoost\": 1.25"));
        game.Run("click buttonNew", "click Spezialteile", "click V-Wandler", "clickobj V-Wandler_1", "screen",
            "slider boostSlider 1.5", "screen", "click setSpeedButton", "screen", "click Schliessen", "clickobj V-Wandler_1", "screen");
        string[] s = game.Screens;
        // With showBuffer off, no buffer Cube is shown for the speed changer.
        Assert.Null(Game.Object(s[0], "Cube"));
        Assert.Contains("slider boostSlider = 1.25", s[0]);
        // The editor opens at the standard boost of 1.25, with the set button disabled until the
        // slider moves.
        Assert.Contains("button setSpeedButton \"Stärke setzen\" (disabled)", s[0]);
        Assert.Contains("button setSpeedButton \"Stärke setzen\"\n", s[1]);
        Assert.Contains("text boostText: 1.5", s[1]);
        // After setting, the button is disabled again, and reopening the editor shows the stored
        // 1.5.
        Assert.Contains("button setSpeedButton \"Stärke setzen\" (disabled)", s[2]);
        Assert.Contains("slider boostSlider = 1.5", s[3]);
        Assert.Contains("(disabled)", s[3]);
    }

    [Fact]
    public void MovedByHandThePartGetsItsFreeInterfaceAtTheNewPlaceAndAbortPutsItBack()
    {
        Game game = new Game();
        // Moves Strecke_2 by a drag of 100 0 and positions it. It then moves it by 0 80 and
        // aborts, and finally starts a third move and aborts without dragging.
        game.Run("click buttonNew", "click normal Strecke", "click normal Strecke", "clickobj normal Strecke_2",
            "click Verschieben", "click Ja", "screen", "drag normal Strecke_2 100 0", "click Positionieren", "screen",
            "clickobj normal Strecke_2", "click Verschieben", "click Ja", "drag normal Strecke_2 0 80", "screen",
            "click Abbrechen", "screen", "clickobj normal Strecke_2", "click Verschieben", "click Ja", "click Abbrechen", "screen");
        string[] s = game.Screens;
        Assert.Contains("button positioningButton \"Positionieren\"", s[0]);
        Assert.Contains("button abortButton \"Abbrechen\"", s[0]);
        // No markers are shown while a part is being moved.
        Assert.Equal(0, Markers(s[0]));
        float[] moved = Pos(Obj(s[1], "normal Strecke_2"));
        Assert.True(Math.Abs(moved[0] - 22.05f) > 1 && Math.Abs(moved[2] - 5) > 1, s[1]);
        float[] marker = Pos(Obj(s[1], "Interface_7"));
        // The new free marker is half a length plus the 0.05 offset, 4.05, ahead of the part's
        // centre in x, at the part's z.
        Assert.Equal(moved[0] + 4.05f, marker[0], 2);
        Assert.Equal(moved[2], marker[2], 2);
        Assert.DoesNotContain("outlined", s[1]);
        // The second drag moved the part, and Abbrechen returned it exactly to its positioned
        // place.
        Assert.NotEqual(moved, Pos(Obj(s[2], "normal Strecke_2")));
        Assert.Equal(moved, Pos(Obj(s[3], "normal Strecke_2")));
        Assert.DoesNotContain("outlined", s[3]);
        Assert.Contains("button startAnimation", s[3]);
        // an abort without a drag keeps the part's free markers
        Func<string, float[][]> markers = screen => screen.Split('\n').Where(l => l.StartsWith("object Interface_")).Select(Pos).ToArray();
        Assert.Equal(moved, Pos(Obj(s[4], "normal Strecke_2")));
        Assert.Equal(2, Markers(s[4]));
        Assert.Equal(markers(s[3]), markers(s[4]));
    }

    [Fact]
    public void OverlappingPartTurnsRedAndTheCollisionPanelDeletesIt()
    {
        Game game = new Game();
        game.Run("click buttonNew", "click Spezialteile", "click Weiche", "clickobj Interface_3", "click Weiche",
            "clickobj Interface_5", "click Weiche", "frames 1", "screen", "click Letztes Teil löschen", "screen");
        string[] s = game.Screens;
        // the third switch's lower out (z 1 .. 6) runs into the second switch (z -2 .. 3)
        Assert.Contains(Red, Obj(s[0], "Weiche_3"));
        Assert.Contains(Red, Obj(s[0], "Weiche_2"));
        Assert.DoesNotContain(Red, Obj(s[0], "Weiche_1"));
        Assert.Contains("button collisionDeleteButton \"Letztes Teil löschen\"", s[0]);
        Assert.DoesNotContain("LibraryButton", s[0]);
        Assert.Null(Game.Object(s[1], "Weiche_3"));
        Assert.DoesNotContain(Red, Obj(s[1], "Weiche_2"));
        Assert.DoesNotContain("collisionDeleteButton", s[1]);
        // The first switch's free out at x 18.1, z 5 is selected again, among three markers in
        // all.
        Assert.Contains("at (18.1, 50.6, 5) rot (0, 180, 0) " + Selected, s[1]);
        Assert.Equal(3, Markers(s[1]));
    }

    [Fact]
    public void MovedPartStaysRedWhileItOverlapsAfterLeavingAnIgnoredMarker()
    {
        Game game = new Game();
        // Strecke_2 sits on the switch's lower out at z 2 and Strecke_3 on its upper out at z 5
        // before Strecke_3 is moved by the drags.
        game.Run("click buttonNew", "click Spezialteile", "click Weiche", "clickobj Interface_3", "click Standartteile",
            "click normal Strecke", "clickobj Interface_5", "click normal Strecke", "key Alpha5", "clickobj normal Strecke_3",
            "click Verschieben", "click Ja", "drag normal Strecke_3 0 20", "drag normal Strecke_3 -40 0", "drag normal Strecke_3 40 0",
            "frames 1", "screen", "drag normal Strecke_3 0 -20", "frames 1", "screen");
        string[] s = game.Screens;
        // onto the straight part beside it, over its marker and back off the marker: still overlapping
        Assert.Contains("at (22.05, 50.6, 3.04) rot (0, 0, 90) " + Red, Obj(s[0], "normal Strecke_3"));
        // The positioning button is hidden while the part is red. Dragging back by 0 -20 clears
        // the red and shows the button again.
        Assert.DoesNotContain("positioningButton", s[0]);
        Assert.DoesNotContain(Red, Obj(s[1], "normal Strecke_3"));
        Assert.Contains("button positioningButton \"Positionieren\"", s[1]);
    }
}
