/*
 * Checks background pictures in layout mode. LocationImporter turns GPX and KML tracks into a
 * texture along with a scale. The Load Path and Load Photo buttons are fed by the host's pick
 * command, and a placed photo must survive saving the course, leaving it and reopening it. Input
 * files are written under the game's data folder, which is deleted on Dispose.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Background pictures in layout: a photo from the picker, a GPS track drawn by LocationImporter (jobs 20, 21).
public class PhotoTests : IDisposable
{
    readonly Game game = new Game();

    public void Dispose() { game.Dispose(); }

    string Write(string name, string text)
    {
        // Inputs go to an in folder under Data, so Dispose removes them with the rest.
        string path = Path.Combine(game.Data, "in", name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    static void AssertTrackDrawn(Texture2D texture, double scale)
    {
        Assert.True(scale > 0);
        // A mostly opaque pixel with little red must exist, which stands for the drawn line on the
        // picture.
        Assert.Contains(texture.GetPixels(), c => c.a > 0.5f && c.r < 0.5f);
    }

    /// <summary>
    /// Three points spanning latitude 35.000 to 35.008, about 0.008 × 111 km ≈ 890 m south to
    /// north, and about 550 m east to west.
    /// </summary>
    const string Gpx = "<?xml version=\"1.0\"?><gpx version=\"1.1\" xmlns=\"http://www.topografix.com/GPX/1/1\"><trk><trkseg>"
        + "<trkpt lat=\"35.000\" lon=\"139.000\"/><trkpt lat=\"35.005\" lon=\"139.001\"/><trkpt lat=\"35.008\" lon=\"139.006\"/></trkseg></trk></gpx>";

    [Fact]
    public void GpxAndKmlTracksAreDrawnWithTheirScale()
    {
        double scale = 0;
        AssertTrackDrawn(LocationImporter.ImportGPX(Write("track.gpx", Gpx), ref scale), scale);
        // About 890 m from south to north, fitted into the picture less its margins.
        Assert.InRange(scale, 960 / 900.0, 960 / 880.0);

        scale = 0;
        // The same three points as KML coordinates, in lon, lat, alt order, must give the same
        // scale range.
        string kml = Write("track.kml", "<?xml version=\"1.0\"?><kml xmlns=\"http://www.opengis.net/kml/2.2\"><Placemark><LineString>"
            + "<coordinates>139.000,35.000,0 139.001,35.005,0 139.006,35.008,0</coordinates></LineString></Placemark></kml>");
        AssertTrackDrawn(LocationImporter.ImportKML(kml, ref scale), scale);
        Assert.InRange(scale, 960 / 900.0, 960 / 880.0);
    }

    [Fact]
    public void PickedTrackBecomesTheFixedScalePictureAndOtherFilesAreRefused()
    {
        game.Layout();
        // pick sets the file the picker will return before the button asks for one.
        game.Run("pick " + Write("track.gpx", Gpx), "click Layout ButtonLoadPath", "frames 2");
        Assert.Contains("root UI Root Photo", game.Show());
        Assert.Contains("Top/Label: " + Localization.Get("IMAGE_POSITION"), game.Show());
        // The drawn track becomes a 1024-wide texture and is also saved as tmp.png in the data
        // folder.
        Assert.Equal(1024, GameObject.Find("/UI Root TrackEditor/Panel/Container/Container/Photo").GetComponent<UITexture>().mainTexture.width);
        Assert.True(File.Exists(Path.Combine(game.Data, "tmp.png")));

        // A text file is refused with the invalid file type dialog, and layout stays shown.
        game.Run("click Photo Ok", "frames 2", "pick " + Write("notes.txt", "not a track"), "click Layout ButtonLoadPath", "frames 2");
        Assert.Contains("Dialog/Message: " + Localization.Get("ERROR_INVALID_FILE_TYPE"), game.Show());
        Assert.Contains("root UI Root Layout", game.Show());
    }

    [Fact]
    public void PickedPhotoIsPlacedAndComesBackWithTheCourse()
    {
        string png = Path.Combine(game.Data, "in", "photo.png");
        Directory.CreateDirectory(Path.GetDirectoryName(png));
        // A 64 by 48 PNG, so the texture width read back after reopening must be 64.
        File.WriteAllBytes(png, new Texture2D(64, 48).EncodeToPNG());
        game.Layout();
        // Back is already enabled before any photo is loaded.
        Assert.True(GameObject.Find("UI Root Layout/RootContainer/Photo/Back").GetComponent<UIButton>().isEnabled);
        game.Run("pick " + png, "click Layout ButtonLoadPhoto", "frames 2");
        Assert.Contains("root UI Root Photo", game.Show());
        // One finger moves the picture (its first step only takes hold).
        game.Run("press 300 300", "drag 310 310", "drag 360 330", "release", "click Photo Ok", "frames 2");
        Assert.Contains("root UI Root Layout", game.Show());
        Assert.Contains("Photo/Value: " + Localization.Get("HEADMENU_PHOTO_ON"), game.Show());

        // Save and confirm, wait for the save, exit to the course list, then tap the course's row
        // to reopen it in layout.
        game.Run("click EditMain ButtonSave", "tap /UI Root TrackEditor/Dialog(Clone)/Dialog/Dialog/Button_OK", "frames 60", "click EditMain ButtonExit", "frames 5",
            "tap /UI Root CourseList/Window/Scroll View Wide/Grid/CourseFileWide(Clone)/Upper", "frames 8");
        Assert.Contains("root UI Root Layout", game.Show());
        // The photo's container is shown again and keeps the offset set by the drag.
        Transform photo = GameObject.Find("/UI Root TrackEditor/Panel/Container/Container").transform;
        Assert.True(photo.gameObject.activeInHierarchy);
        Assert.Equal(64, photo.Find("Photo").GetComponent<UITexture>().mainTexture.width);
        Assert.Equal(new Vector3(50, 20, 0), photo.localPosition);
    }
}
