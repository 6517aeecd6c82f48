/*
 * Exercises the course model directly rather than through the UI: scenery loading into StaticObj,
 * building a course with the layout undo object, the MetaData and RawData save formats, rail
 * groups and the height map reader. Most tests run inside a Game so the statics and a data folder
 * exist. LayCourse builds a shared four-segment course, and each test that lays it clears
 * m_inputPath at its end so the next test starts empty. RawData is reached by reflection, with Get
 * reading its properties.
 */
using System;
using System.IO;
using System.Linq;
using Lorvaren;
using UnityEngine;
using Xunit;

// The course model: scenery data, the .Meta and .Bin files, the height map.
public class ModelTests
{
    // A scenery loaded as the scenery select does.
    static bool Load(int index)
    {
        LoadScenery scenery = new LoadScenery();
        scenery.Init(false, false);
        // Load returns false for an index with no scenery, as the call with index 9 below shows.
        return scenery.Load(index);
    }

    // Scenery 1 loaded, then a course laid as EditMain.Load lays a saved one.
    static void LayCourse()
    {
        StaticObj.Initialize();
        Assert.True(Load(1));
        // Clearing the path first keeps segments left by an earlier test out of this course.
        StaticObj.m_inputPath.Clear();
        // A main straight from x 0 to 400 on y −1500, a straight on to 600, a quarter-turn curve
        // to (800, −1300) and a straight to (800, −1000): four segments in all.
        StaticObj.m_undoLayout.SetMainStraight(0, -1500, 400, -1500, false);
        StaticObj.m_undoLayout.SetStraight(600, -1500);
        StaticObj.m_undoLayout.SetCurveWithAngle(800, -1300, Math.PI / 2, true);
        StaticObj.m_undoLayout.SetStraight(800, -1000);
        // The vpos list and the total length are derived only once the layout is complete, and
        // MetaData.SetInfo later reads that length.
        StaticObj.m_inputPath.CreateVposList();
        StaticObj.m_inputPath.SetCourseLength();
    }

    [Fact]
    public void SceneryOneLoadsItsStraightMapAndNoEntryEdges()
    {
        using (new Game())
        {
            StaticObj.Initialize();
            Assert.True(Load(1));
            Assert.Equal(400.0, StaticObj.m_homeStraightLength);
            Assert.Equal(8000.0, StaticObj.m_mapWidth);
            Assert.Equal(8000.0, StaticObj.m_mapHeight);
            Assert.Equal(new[] { 12, 13, 17 }, StaticObj.m_noEntryIndex);
            // Three no-entry triangles have nine edges; the two sides of the edge they share cancel.
            Assert.Equal(7, StaticObj.m_hitEdge.Count);
            Assert.Equal(33, StaticObj.m_heightMap.width);

            // Index 9 yields no scenery, so Load reports false rather than throwing.
            Assert.False(Load(9));
        }
    }

    [Fact]
    public void MetaDataSavedAndLoadedGivesBackNameSceneryLengthAndDate()
    {
        using (var game = new Game())
        {
            LayCourse();
            string id = "2026_0102_030405";
            MetaData meta = new MetaData(id, StaticObj.m_sceneryIndex);
            meta.m_courseName = "Côte Nord";
            meta.SetInfo(ref StaticObj.m_inputPath);
            // The file is written to the data folder under the unique id plus the meta extension,
            // where SaveDataManager.Select looks it up by that id.
            FileStream fs = new FileStream(Path.Combine(game.Data, id + EditMain.EXTENSION_META), FileMode.Create, FileAccess.Write);
            Assert.True(meta.Save(ref fs));
            fs.Close();

            SaveDataManager saves = new SaveDataManager();
            saves.Select(id);
            MetaData back = saves.GetCurrentMetaData();
            Assert.Equal(id, back.UniqueId);
            Assert.Equal("Côte Nord", back.m_courseName);
            Assert.Equal(1, back.SceneryIndex);
            // The course is about 400 + 200 + π·200/2 ≈ 314 + 300 ≈ 1214 long, well above 900.
            Assert.True(back.m_courseLength > 900);
            Assert.Equal(StaticObj.m_inputPath.CourseTotalLength, back.m_courseLength);
            // The stored time is the moment of saving, so it must lie within a minute before now,
            // with a second of leeway the other way.
            Assert.InRange((DateTime.Now - back.m_time).TotalSeconds, -1, 60);

            // A rename rewrites the name and keeps the length and the date.
            Assert.True(saves.Rename(id, "North_1"));
            MetaData renamed = saves.GetCurrentMetaData();
            Assert.Equal("North_1", renamed.m_courseName);
            Assert.Equal(back.m_courseLength, renamed.m_courseLength);
            Assert.Equal(back.m_stampTime, renamed.m_stampTime);
            StaticObj.m_inputPath.Clear();
        }
    }

    [Fact]
    public void ACurveAlongItsChordHeadingJustUnderZeroIsAStraight()
    {
        // Both ends head 0 and the chord heads a rounding error below 0, i.e. just under 2π.
        Segment seg = new Segment();
        seg.SetCurve(400, -1500, 900, -1500.0000000001, 0, 0);
        CurveData curve = new CurveData(1, ref seg);
        Assert.True(curve.result);
        Assert.True(curve.isStraight);
        // length1 comes out as the chord, 900 − 400 = 500, to six places.
        Assert.Equal(500, seg.length1, 6);
    }

    [Fact]
    public void ASecondTransitionUnitAddsItsOwnCrowd()
    {
        using (new Game())
        {
            LayCourse();
            // Each group of repeated units ends on a stand of 200 spectators (unit 10013, used
            // nowhere else).
            var stand = new XmlRail.RailGroupItem { name = "Stand", uuid = 10013 };
            // The stand is appended to the transition units of every group that has loop or random
            // units; groups without them are left as they are.
            foreach (XmlRail.RailGroup g in StaticObj.m_rail.railGroups.Where(g => g.itemLoop.Length + g.itemRandom.Length > 0))
                g.itemTransition = g.itemTransition.Append(stand).ToArray();
            StaticObj.m_inputPath.CreateRailData();
            Assert.True(StaticObj.m_inputPath.GetManRoadCount() >= 200);
            // Each stand adds exactly 200 spectators, so the count must be a positive whole
            // multiple of 200.
            Assert.Equal(0, StaticObj.m_inputPath.GetManRoadCount() % 200);
            StaticObj.m_inputPath.Clear();
        }
    }

    [Fact]
    public void HeightMapReadsHalfFloatSamples()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        // The header as HeightMap.Read accepts it: four ints, a 2 by 2 size, then elevations −10
        // and 90 and two more floats.
        w.Write(0x47494548); w.Write(0); w.Write(8); w.Write(1);
        w.Write(2); w.Write(2); w.Write(-10f); w.Write(90f); w.Write(0f); w.Write(0f);
        // Samples are stored as half-precision bits; 0, 0.5, 1 and 0.25 are exact in half
        // precision, so the floats read back compare equal.
        foreach (float h in new[] { 0f, 0.5f, 1f, 0.25f }) w.Write(BitConverter.HalfToUInt16Bits((System.Half)h));
        ms.Position = 0;

        HeightMap map = new HeightMap();
        Assert.True(map.Read(new BinaryReader(ms)));
        Assert.Equal(2, map.width);
        Assert.Equal(-10f, map.minElevation);
        Assert.Equal(90f, map.maxElevation);
        // heights holds the raw samples, not scaled into the −10 to 90 elevation range.
        Assert.Equal(new[] { 0f, 0.5f, 1f, 0.25f }, map.heights);

        // Forty bytes that are not such a header make Read return false.
        Assert.False(new HeightMap().Read(new BinaryReader(new MemoryStream(new byte[40]))));
    }

    // RawData is internal to the game's assembly: reached by reflection, with the calls EditMain makes.
    static readonly Type Raw = typeof(StaticObj).Assembly.GetType("Lorvaren.RawData");
    /// <summary>
    /// The cast throws if the property's value is not a T.
    /// </summary>
    static T Get<T>(object raw, string name) { return (T)Raw.GetProperty(name).GetValue(raw); }

    [Fact]
    public void RawDataSavedAndLoadedGivesBackTheCourse()
    {
        using (var game = new Game())
        {
            LayCourse();
            StaticObj.m_inputPath.m_cornerSpeedLevel = 3;
            // The arguments reappear in this order as m_isLeft, m_itemTrack, m_itemLength, m_vpos
            // and m_decoRailType in the decorations read back.
            StaticObj.m_undoLayout.SetPointItem(true, Track.A, 100, 5, 1);
            StaticObj.m_undoLayout.SetPointItem(false, Track.B, 300, 8, 2);
            object raw = Activator.CreateInstance(Raw, "2026_0102_030405");
            Raw.GetProperty("savedPhotoComment").SetValue(raw, "/photos/track.png");
            Raw.GetProperty("savedCameraPos").SetValue(raw, new Vector3(12.5f, -3f, 0f));
            Raw.GetProperty("savedCameraLookAt").SetValue(raw, new Vector3(0f, 0f, 30f));
            Raw.GetProperty("savedCameraUp").SetValue(raw, new Vector3(1.5f, 1.5f, 1f));
            string path = Path.Combine(game.Data, "course" + EditMain.EXTENSION_RAW);
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                Assert.True((bool)Raw.GetMethod("Save").Invoke(raw, new object[] { fs, false }));

            // An empty id here shows that the uniqueID checked below comes from the file.
            object back = Activator.CreateInstance(Raw, string.Empty);
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                Raw.GetMethod("Load", new[] { typeof(FileStream).MakeByRefType() }).Invoke(back, new object[] { fs });

            Assert.Equal("2026_0102_030405", Get<string>(back, "uniqueID"));
            Assert.Equal(1, Get<int>(back, "savedSceneryIndex"));
            // 8000 is the map width that Load(1) set for scenery 1.
            Assert.Equal(8000.0, Get<double>(back, "savedStageSize"));
            Assert.Equal(3, Get<int>(back, "savedBank"));
            PathData saved = Get<PathData>(back, "savedPathData");
            Assert.Equal(4, saved.m_numSegment);
            // The begin of the first segment is compared once; the loop then compares each
            // segment's end, type, angle and tightness.
            Assert.Equal(StaticObj.m_inputPath.GetSegment(0).Value.beginPos.x, saved.GetSegment(0).Value.beginPos.x);
            for (int i = 0; i < 4; i++)
            {
                Segment a = StaticObj.m_inputPath.GetSegment(i).Value, b = saved.GetSegment(i).Value;
                Assert.Equal(a.type, b.type);
                Assert.Equal(a.endPos.x, b.endPos.x);
                Assert.Equal(a.endPos.y, b.endPos.y);
                Assert.Equal(a.endAngle, b.endAngle);
                Assert.Equal(a.isTight, b.isTight);
            }
            DecoObj[] decos;
            saved.GetArrDecoObj(out decos);
            Assert.Equal(new[] { "True A 100 5 1", "False B 300 8 2" },
                decos.Select(d => d.m_isLeft + " " + d.m_itemTrack + " " + d.m_itemLength + " " + d.m_vpos + " " + d.m_decoRailType));
            Assert.Equal("/photos/track.png", Get<string>(back, "savedPhotoComment"));
            Assert.Equal(new Vector3(12.5f, -3f, 0f), Get<Vector3>(back, "savedCameraPos"));
            Assert.Equal(new Vector3(0f, 0f, 30f), Get<Vector3>(back, "savedCameraLookAt"));
            Assert.Equal(new Vector3(1.5f, 1.5f, 1f), Get<Vector3>(back, "savedCameraUp"));

            // Clearing the shared path leaves StaticObj empty for the next test, since the statics
            // outlive the Game.
            StaticObj.m_inputPath.Clear();
        }
    }
}
