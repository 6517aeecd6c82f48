/*
 * Tests that drive the track editor through Game, which takes a script of presses, drags,
 * releases, clicks, taps and frame waits, and then check the course in StaticObj, the texts of
 * labels, and the files written to the game's data folder. Each test makes its own Game in a using
 * block, most often through Layout(). The helpers find control points, labels and menu cells by
 * hierarchy path or through Host.Scripts, pan the map until a point is centred, reopen a saved
 * course and drag palette items onto the track. StaticObj.m_isCourseCreate and Map.SmoothZoom are
 * static, so the two tests that set them reset them in finally blocks.
 */
using System;
using System.IO;
using System.Linq;
using Lorvaren;
using UnityEngine;
using Xunit;
using static Editing;

// The track editor, driven as a user does: touches on EditMain (UICamera.fallThrough), the buttons'
// handlers and the dialogs' buttons.
public class EditorTests
{
    /// <summary>
    /// This is read afresh at each use, so every assertion sees the path StaticObj holds at that
    /// moment, not one captured before the steps ran.
    /// </summary>
    static PathData Path { get { return StaticObj.m_inputPath; } }

    /// <summary>
    /// Control point sprites are named by the index of the segment they end, so segment 4's point
    /// is the sprite named "4"; First throws when there is none, which fails the test.
    /// </summary>
    static ControlPointSprite ControlPoint(int segment)
    {
        return Host.Scripts("ControlPointSprite").Cast<ControlPointSprite>().First(c => c.name == segment.ToString());
    }

    static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

    // The texts of the open popup menu's cells.
    static string[] Menu() { return Host.Scripts("SprCell").Select(c => c.transform.FindChild("Label").GetComponent<UILabel>().text.Trim()).ToArray(); }

    // Pans the map with one finger (from the screen corner farthest from the course) until the
    // map point (x, y) is near the middle of the screen.
    static void PanTo(Game game, double x, double y)
    {
        // Uses integer halves of the screen size. Up to ten pans are made, each stopping within 40
        // pixels of the middle; a point still out of reach after ten pans ends the loop without an
        // assertion.
        Vector2 mid = new Vector2(Screen.width / 2, Screen.height / 2);
        for (int i = 0; i < 10 && (Dev(x, y) - mid).magnitude > 40; i++)
        {
            // Each corner is scored by its distance to the nearest segment end on screen, and the
            // corner farthest from all of them is used. This way the finger lands on bare map and
            // not on a control point.
            Vector2 grip = new[] { new Vector2(100, 100), new Vector2(1180, 100), new Vector2(100, 620), new Vector2(1180, 620) }
                .OrderByDescending(g => Enumerable.Range(0, Path.m_numSegment).Min(k => (Dev(Path.GetSegment(k).Value.endPos.x, Path.GetSegment(k).Value.endPos.y) - g).magnitude)).First();
            // Each pan covers half the remaining offset, capped at 200 pixels. For example, a
            // point 600 pixels left of centre gives a step of 200 pixels to the right, and later
            // passes close the rest.
            Vector2 step = (mid - Dev(x, y)) * 0.5f;
            if (step.magnitude > 200) step = step.normalized * 200;
            // The finger moves halfway, then to the full step twice, and is lifted; the 30 frames
            // pass before Dev is measured again.
            game.Run("press " + P(grip), "drag " + P(grip + step * 0.5f), "drag " + P(grip + step), "drag " + P(grip + step), "release", "frames 30");
        }
    }

    // Leaves the editor (the back button waits 2 s) and opens the first course of the list.
    static void Reopen(Game game)
    {
        // Exit is clicked only after the 61 frames that follow the layout button.
        game.Run("click EditMain ButtonLayout", "frames 61", "click EditMain ButtonExit", "frames 5");
        Assert.Contains("scene 400_CourseList", game.Show());
        // Opens the first card in the course list's grid; the next assertion confirms the layout
        // screen, not some other screen, came up.
        game.Run("click CourseList OnClickUpper UI Root CourseList/Window/Scroll View Wide/Grid/CourseFileWide(Clone)/Upper", "frames 8");
        Assert.Contains("root UI Root Layout", game.Show());
    }

    [Fact]
    public void HomeStraightSelectOpensTheLayoutWithTheFirstSegment()
    {
        using (var game = new Game().Layout())
        {
            // Show gives a text dump of the current state, which the tests check by substring,
            // such as the name of the open root.
            string show = game.Show();
            Assert.Contains("root UI Root Layout", show);
            Assert.DoesNotContain("root UI Root HomeStraight Select", show);
            // A new layout holds only the home straight: one segment, not a curve, whose length
            // equals m_homeStraightLength when rounded to three decimals.
            Assert.Equal(1, Path.m_numSegment);
            Segment home = Path.GetSegment(0).Value;
            Assert.False(home.IsCurve);
            Assert.Equal(StaticObj.m_homeStraightLength, home.endPos.subtract(home.beginPos).length(), 3);
            // The zone map (on at the start) toggled off and on shows scenery 1's zone.
            game.Run("click Layout ButtonToggleZoneMap", "click Layout ButtonToggleZoneMap");
            Assert.Contains("ZoneMap/Label0: " + StaticText.LAYOUT_ZONE_DESERT, game.Show());
        }
    }

    [Fact]
    public void HomeStraightCreatePlacesTheStraightWhereItIsDraggedWithTheChosenWidth()
    {
        // Nothing in the program sets this flag (see the issue); the create screen is reached with it.
        StaticObj.m_isCourseCreate = true;
        // The flag is static, so finally clears it even when an assertion fails; otherwise it
        // would carry into later tests.
        try
        {
            using (var game = new Game().Run("click CourseList NewCourse", "frames 3", "click ScenerySelectMain SelectScenery1", "frames 5"))
            {
                Assert.Contains("root UI Root HomeStraight Create", game.Show());
                ControlPointSprite grip = GameObject.Find("UI Root HomeStraight Create/RootContainer/ControlPoint").GetComponent<ControlPointSprite>();
                Point before = new Point(grip.GetMapX(), grip.GetMapY());
                // The point is dragged 60 by 40 device pixels, and the check needs only a move of
                // more than 10 map units.
                Drag(game, At(grip), At(grip) + new Vector2(60, 40));
                Point placed = new Point(grip.GetMapX(), grip.GetMapY());
                Assert.True(placed.subtract(before).length() > 10);
                // The turn handle sits beside the point, along the straight (it starts heading -π/2).
                Point handle = Point.fromPolar(MapVector2.GetSpriteHitSize(StaticObj.CONTROL_POINT_VIEW_SIZE * 72d / 100d), -Math.PI / 2);
                // Map y grows upward and screen y grows downward, so the handle's y offset is
                // negated.
                Vector2 turn = At(grip) + new Vector2((float)handle.x, (float)-handle.y);
                Drag(game, turn, turn + new Vector2(8, 3));
                // The rail's maximum width is read first, because moving the slider to 1 and
                // pressing WidthOK should give exactly that width.
                double width = StaticObj.m_rail.railDetail.maxWidth;
                game.Run("click HomeCreate Complete", "slide 1 /UI Root HomeStraight Create/RootContainer/WidthWindow/Control - Colored Slider",
                    "click HomeCreate WidthOK", "frames 3");
                Assert.Contains("root UI Root Layout", game.Show());
                Assert.Equal(1, Path.m_numSegment);
                Segment home = Path.GetSegment(0).Value;
                // The dragged point becomes the middle of the straight, so it must equal the
                // average of the begin and end points.
                Assert.Equal(placed.x, (home.beginPos.x + home.endPos.x) / 2, 3);
                Assert.Equal(placed.y, (home.beginPos.y + home.endPos.y) / 2, 3);
                // The turn drag must have moved the heading away from its starting -π/2.
                Assert.NotEqual(-Math.PI / 2, home.beginAngle, 3);
                Assert.Equal(width, StaticObj.TrackWidth_AB, 3);
            }
        }
        finally { StaticObj.m_isCourseCreate = false; }
    }

    [Fact]
    public void TheAddPinLaysACurveThenAStraight()
    {
        using (var game = new Game().Layout())
        {
            // This is the length of the home straight alone, used to show that each added piece
            // makes the course longer.
            double home = Path.CourseTotalLength;
            Add(game, 350, -1350);
            Assert.Equal(2, Path.m_numSegment);
            Assert.True(Path.GetSegment(1).Value.IsCurve);
            double curve = Path.CourseTotalLength;
            Assert.True(curve > home);

            // The line tool switches the next piece from curve to straight; after one piece is
            // added the label reads Curve again.
            game.Run("click Layout ButtonLayoutLineTool");
            Assert.Equal("Straight", Text("UI Root Layout/RootContainer/LineTool/Value"));
            Add(game, 370, -1200);
            Assert.Equal(3, Path.m_numSegment);
            Assert.False(Path.GetSegment(2).Value.IsCurve);
            Assert.True(Path.CourseTotalLength > curve);
            Assert.Equal("Curve", Text("UI Root Layout/RootContainer/LineTool/Value"));
            Assert.Equal("98", Text("UI Root TrackEditor/RootContainer/Information/CornerCount"));
            // The expected text is built the way the label's is, by subtracting
            // m_oneWayDummyLength and formatting through UnitManager.getMeterFt.
            Assert.Equal(UnitManager.getMeterFt(Path.CourseTotalLength - StaticObj.m_oneWayDummyLength, 0), Text("UI Root TrackEditor/RootContainer/Information/CourseLength"));
        }
    }

    [Fact]
    public void TheAddPinDragsOnAPathWithNoSegment()
    {
        using (var game = new Game().Layout())
        {
            // The path as the Clear button leaves it; the pin builds its preview road as it moves.
            Path.Clear();
            Vector2 pin = Pin();
            game.Run("press " + P(pin), "drag " + P(pin), "drag " + P(pin + new Vector2(20, 0)), "drag " + P(pin + new Vector2(40, 0)));
            AddSprite add = GameObject.Find("UI Root TrackEditor/RootContainer/Add").GetComponent<AddSprite>();
            // The preview road is kept in StaticObj.m_modifyPath, not in the input path, and its
            // first segment's end follows the add sprite's map position.
            Assert.Equal(add.GetMapX(), StaticObj.m_modifyPath.GetSegment(0).Value.endPos.x, 3);
            Assert.Equal(add.GetMapY(), StaticObj.m_modifyPath.GetSegment(0).Value.endPos.y, 3);
            game.Run("release", "frames 2");
        }
    }

    [Fact]
    public void AControlPointMovesAndTurns()
    {
        using (var game = new Game().Layout())
        {
            // Course(game, false) leaves five segments; the delete test below goes from five to
            // four and back.
            Course(game, false);
            Point end = Path.GetSegment(4).Value.endPos;
            // A move of 20 by 20 pixels must shift segment 4's end by more than 10 map units.
            Drag(game, At(ControlPoint(4)), At(ControlPoint(4)) + new Vector2(-20, -20));
            Assert.True(Path.GetSegment(4).Value.endPos.subtract(end).length() > 10);

            // The turn handle sits beside the point, towards the segment's end angle.
            double angle = Path.GetSegment(1).Value.endAngle;
            // The handle sits at the hit size of 72/100 of CONTROL_POINT_VIEW_SIZE from the point,
            // the same offset the create test uses.
            Point handle = Point.fromPolar(MapVector2.GetSpriteHitSize(StaticObj.CONTROL_POINT_VIEW_SIZE * 72d / 100d), angle);
            Vector2 grip = At(ControlPoint(1)) + new Vector2((float)handle.x, (float)-handle.y);
            Drag(game, grip, grip + new Vector2(8, 3));
            Assert.NotEqual(angle, Path.GetSegment(1).Value.endAngle, 3);
        }
    }

    [Fact]
    public void ASecondPinchZoomsOnFromTheSizeTheFirstLeft()
    {
        using (var game = new Game().Layout())
        {
            // Two fingers on the map below the course, spread apart.
            double start = MapVector2.ViewSize;
            // The first finger holds at 100 while the second spreads from 300 to 560; a smaller
            // ViewSize means the view zoomed in.
            game.Run("press 100 600", "press2 300 600", "drag 100 600", "drag2 300 600", "drag2 360 600", "drag2 450 600", "drag2 560 600", "release2", "release", "frames 5");
            double zoomed = MapVector2.ViewSize;
            Assert.True(zoomed < start);
            // The next pinch begins at the spacing where the first one's zoom engaged.
            game.Run("press 100 600", "press2 360 600", "drag 100 600", "drag2 360 600", "drag2 420 600");
            // Compared to six decimals: the first move of the new pinch must not change the size
            // at all.
            Assert.Equal(zoomed, MapVector2.ViewSize, 6);
            game.Run("drag2 460 600", "release2", "release");
            // Spreading on to 460 then zooms further in.
            Assert.True(MapVector2.ViewSize < zoomed);
        }
    }

    [Fact]
    public void WithSmoothZoomAPanKeepsTheViewSize()
    {
        Map.SmoothZoom = true;
        try
        {
            using (var game = new Game().Run("click CourseList NewCourse", "frames 3", "click ScenerySelectMain SelectScenery1", "frames 5"))
            {
                // The home straight select screen shows the whole map; later the layout is shown
                // at the decorate screen's size.
                double size = MapVector2.ViewSize;
                game.Run("press 100 600", "drag 100 600", "drag 200 600", "release", "frames 5");
                // This is an exact comparison: a one-finger pan must leave ViewSize untouched.
                Assert.Equal(size, MapVector2.ViewSize);
                // Picks home straight 0, confirms its width, dismisses the map guide, visits Items
                // and returns to Layout, so the second pan runs on the layout screen.
                game.Run("click HomeSelect Selected 0", "click HomeSelect WidthOK", "frames 3", "tap /UI Root MapGuide/Container/Footer/Button", "frames 2",
                    "click EditMain ButtonItem", "frames 2", "tap /UI Root MapGuide/Container/Footer/Button", "click EditMain ButtonLayout", "frames 3");
                size = MapVector2.ViewSize;
                game.Run("press 100 600", "drag 100 600", "drag 200 600", "release", "frames 5");
                Assert.Equal(size, MapVector2.ViewSize);
            }
        }
        finally { Map.SmoothZoom = false; }
    }

    [Fact]
    public void TheSegmentMenuSplitsAStraight()
    {
        using (var game = new Game().Layout())
        {
            Course(game, false);
            // Holding the finger on the straight's map point for 31 frames opens its menu.
            game.Run("press " + P(Dev(0, -1200)), "frames 31");
            Assert.Equal(new[] { "To Curve", "Curve Correction On", "Split", "Cancel" }, Menu());
            // Cell 2 is Split; the finger is lifted only after the choice.
            game.Run("click SprCell#2 Selected", "release", "frames 2");
            Assert.Equal(7, Path.m_numSegment);
        }
    }

    [Fact]
    public void UndoBringsADeletedPointBack()
    {
        using (var game = new Game().Layout())
        {
            Course(game, false);
            Point point = Path.GetSegment(2).Value.endPos;
            game.Run("press " + P(At(ControlPoint(2))), "frames 31");
            // A control point's menu offers only Delete and Cancel, and cell 0 deletes.
            Assert.Equal(new[] { "Delete", "Cancel" }, Menu());
            game.Run("click SprCell#0 Selected", "release", "frames 2");
            Assert.Equal(4, Path.m_numSegment);

            game.Run("click EditMain ButtonUndo");
            Assert.Equal(5, Path.m_numSegment);
            // Undo must put the point back at the same index, to six decimals.
            Assert.Equal(0, Path.GetSegment(2).Value.endPos.subtract(point).length(), 6);
            game.Run("click EditMain ButtonRedo");
            Assert.Equal(4, Path.m_numSegment);
        }
    }

    [Fact]
    public void APieceAcrossANoEntryEdgeGivesTheHitNotice()
    {
        using (var game = new Game().Layout())
        {
            // The pans keep each target in view before the piece is added and before the pin is
            // dragged across the edge.
            PanTo(game, 500, -1150);
            Add(game, 700, -800);
            PanTo(game, 850, -650);
            Drag(game, Pin(), Dev(1050, -480));
            Assert.Equal(StaticText.HIT_GROUND, Text("UI Root TrackEditor/RootContainer/ScrollNotice/Label"));
            // The refused piece is not laid, so only the home straight and the first added piece
            // remain.
            Assert.Equal(2, Path.m_numSegment);
        }
    }

    [Fact]
    public void ALoopClosedOnTheStartIsSavedAndReopenedWithTheSameLength()
    {
        using (var game = new Game().Layout())
        {
            Course(game, true);
            Assert.True(StaticObj.m_isLoop);
            Assert.Equal("Loop", Text("UI Root Layout/RootContainer/CourseEnd/Value"));
            // End points and total length are recorded before the save, so the reopened course can
            // be compared point by point to three decimals.
            Point[] points = Enumerable.Range(0, Path.m_numSegment).Select(i => Path.GetSegment(i).Value.endPos).ToArray();
            double length = Path.CourseTotalLength;
            game.Run("click EditMain ButtonSave", "tap UI Root TrackEditor/Dialog(Clone)/Dialog/Dialog/Button_OK");
            Assert.Single(Directory.GetFiles(game.Data, "*.Bin"));

            Reopen(game);
            Assert.True(StaticObj.m_isLoop);
            Assert.Equal(points.Length, Path.m_numSegment);
            for (int i = 0; i < points.Length; i++) Assert.Equal(0, Path.GetSegment(i).Value.endPos.subtract(points[i]).length(), 3);
            Assert.Equal(length, Path.CourseTotalLength, 3);
        }
    }

    // Drags the palette's item `button` (e.g. "01_004") onto the device point `to`; NGUI tells the
    // button when the finger leaves it and when it is lifted.
    static void Place(Game game, string button, Vector2 to)
    {
        string path = "UI Root TrackEditor/RootContainer/SelectItemContainer/" + button;
        // The script is named by the button's index among all ItemButtonSprite scripts; FindIndex
        // gives -1 when no button has that name.
        string script = "ItemButtonSprite#" + Host.Scripts("ItemButtonSprite").ToList().FindIndex(b => b.name == button);
        // The finger starts on the palette button, and OnDragOut and OnRelease are sent through
        // click commands at the moments NGUI would send them.
        game.Run("press 1200 100 " + path, "click " + script + " OnDragOut " + path, "drag 1000 200", "drag " + P(to), "drag " + P(to + new Vector2(1, 0)),
            "release", "click " + script + " OnRelease", "frames 2");
    }

    static Game Decorate()
    {
        // Builds a closed loop, opens Items and dismisses the map guide; the caller disposes the
        // game it returns.
        Game game = new Game().Layout();
        Course(game, true);
        return game.Run("click EditMain ButtonItem", "frames 2", "tap /UI Root MapGuide/Container/Footer/Button", "frames 2");
    }

    [Fact]
    public void AnItemDraggedOntoTheTrackIsCountedAndSaved()
    {
        using (var game = Decorate())
        {
            Place(game, "01_004", Dev(0, -1200));
            Assert.Single(Path.GetItemKeys());
            // Placing an item marks the course as needing a save.
            Assert.True(StaticObj.m_needSave);

            game.Run("click EditMain ButtonSave", "tap UI Root TrackEditor/Dialog(Clone)/Dialog/Dialog/Button_OK");
            Host.Boot(game.Data);  // a new run: Items is the first action on the reopened course
            game.Run("click CourseList OnClickUpper UI Root CourseList/Window/Scroll View Wide/Grid/CourseFileWide(Clone)/Upper", "frames 8", "click EditMain ButtonItem", "frames 2");
            Assert.Contains("root UI Root Decorate", game.Show());
            Assert.Single(Path.GetItemKeys());
        }
    }

    [Fact]
    public void AudienceBeyond2000IsRefused()
    {
        using (var game = Decorate())
        {
            // 01_019 holds 200 spectators.
            for (int i = 0; i < 16; i++) Place(game, "01_019", Dev(-180 + 24 * i, -1200));
            Assert.Equal(10, Path.GetItemKeys().Length);
            Place(game, "01_019", Dev(346, -1350));
            // A further drop elsewhere is refused as well, and the notice names the audience
            // limit.
            Assert.Equal(10, Path.GetItemKeys().Length);
            Assert.Equal(StaticText.MAX_AUDIENCE, Text("UI Root TrackEditor/RootContainer/ScrollNotice/Label"));
        }
    }

    [Fact]
    public void PauseSavesTheCourseWithA648PixelThumbnail()
    {
        using (var game = new Game().Layout())
        {
            Course(game, true);
            // Pausing writes the .Meta, .Bin and .png files at once and clears m_needSave.
            Player.Pause(true);
            Assert.Single(Directory.GetFiles(game.Data, "*.Meta"));
            Assert.Single(Directory.GetFiles(game.Data, "*.Bin"));
            Texture2D thumb = new Texture2D(2, 2);
            // Single fails the test unless exactly one png was written.
            Assert.True(thumb.LoadImage(File.ReadAllBytes(Directory.GetFiles(game.Data, "*.png").Single())));
            Assert.Equal(648, thumb.width);
            Assert.Equal(648, thumb.height);
            // The course is drawn over the background.
            Assert.True(thumb.GetPixels().Distinct().Count() > 2);
            Assert.False(StaticObj.m_needSave);
        }
    }

    [Theory]
    [InlineData("Button_YES", 1)]
    [InlineData("Button_NO", 0)]
    public void LeavingWithUnsavedChangesAsksYesSavesNoDiscards(string answer, int saved)
    {
        using (var game = new Game().Layout())
        {
            // One added piece makes the unsaved change that the dialog asks about.
            Add(game, 350, -1350);
            // Items opened before the 2 s have passed: the back key still works there.
            game.Run("click EditMain ButtonItem", "frames 2", "tap /UI Root MapGuide/Container/Footer/Button", "frames 61", "back", "frames 1");
            Assert.Equal(Localization.Get("DIALOG_ATTENTION_SAVE"), Text("UI Root TrackEditor/Dialog(Clone)/Dialog/Dialog/Message"));
            // Nothing is saved before the dialog is answered.
            Assert.Empty(Directory.GetFiles(game.Data, "*.Meta"));
            game.Run("tap UI Root TrackEditor/Dialog(Clone)/Dialog/Dialog/" + answer, "frames 5");
            Assert.Contains("scene 400_CourseList", game.Show());
            // YES writes one .Meta file and NO writes none, as the InlineData pairs give.
            Assert.Equal(saved, Directory.GetFiles(game.Data, "*.Meta").Length);
        }
    }
}
