using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using jp.co.lorvaren.companionplugin;
using static Editing;

// Sign-in, upload and export against the stand-in game server on loopback (jobs 13, 23, 24).
public class OnlineTests : IDisposable
{
    const string Dialog = "Dialog(Clone)/Dialog/Dialog/";
    readonly Game game = new Game();

    // The plug-in keeps its sign-in state in statics, as it would for the whole run of the app: start and end signed out.
    public OnlineTests() { CompanionPlugin.Instance.Signout(); }

    public void Dispose()
    {
        CompanionPlugin.Instance.Signout();
        CompanionFunc.UserName = null;
        GameServer.AuthError = null;
        GameServer.RefuseResult = null;
        game.Dispose();
    }

    // A closed course laid with the add pin round home straight 1, the last piece onto the start.
    void BuildLoop()
    {
        Course(game.Layout(), true);
        Assert.True(StaticObj.m_isLoop);
    }

    // Answers come in real time: waits until the dialog has its OK button (or is gone) and returns what it says.
    string Answer()
    {
        for (int i = 0; i < 100 && StaticObj.m_dialogManager.isActive() && StaticObj.m_dialogManager.getCurrentMode() != DialogManager.DialogMode.OK; i++)
            game.Run("wait 100");
        return StaticObj.m_dialogManager.isActive() ? GameObject.Find(Dialog + "Message").GetComponent<UILabel>().text : null;
    }

    static string Inflate(byte[] data)
    {
        using (var z = new ZLibStream(new MemoryStream(data), CompressionMode.Decompress))
        using (var r = new StreamReader(z, Encoding.Latin1))
            return r.ReadToEnd();
    }

    [Fact]
    public void UploadSignsInSendsTheDeflatedCourseAndMarksItInTheList()
    {
        game.Run("account alice");
        BuildLoop();
        string[] before = Directory.CreateDirectory(GameServer.Current.Folder).GetFiles("*.ted").Select(f => f.FullName).ToArray();
        game.Run("click EditMain ButtonUpload", "tap " + Dialog + "Button_YES", "frames 2");
        Assert.Equal(Lorvaren.StaticText.UPLOAD_SUCCESS, Answer());
        string ted = Directory.GetFiles(GameServer.Current.Folder, "*.ted").Except(before).Single();
        Assert.StartsWith("GT6TED", Inflate(File.ReadAllBytes(ted)));
        string id = StaticObj.m_saveDataManager.GetCurrentUniqueID();
        Assert.Equal(StaticObj.m_saveDataManager.GetCurrentMetaData().m_courseName, File.ReadAllText(Path.ChangeExtension(ted, ".title")));

        game.Run("tap " + Dialog + "Button_OK", "frames 60", "click EditMain ButtonExit", "frames 5");
        Assert.Contains("scene 400_CourseList", game.Show());
        Transform row = game.Script<CourseListItem>().transform;
        Assert.Equal(id, PlayerPrefs.GetString("Uploaded"));
        Assert.Contains(row.Cast<Transform>(), c => c.name == "Uploaded" && c.gameObject.activeSelf);
    }

    [Fact]
    public void UploadRefusedByTheServerShowsItsError()
    {
        game.Run("account alice");
        GameServer.RefuseResult = 1;
        BuildLoop();
        game.Run("click EditMain ButtonUpload", "tap " + Dialog + "Button_YES", "frames 2");
        Assert.Equal(Localization.Get("ERROR_TOO_MANY_TRACKS"), Answer());
        Assert.False(CompanionPlugin.Instance.IsSignin());
        Assert.Equal("", PlayerPrefs.GetString("Uploaded"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ExportWritesTheDeflatedCourseToTheTedFolder(bool loop)
    {
        Course(game.Layout(), loop);
        game.Run("click EditMain Convert_n_Save");
        string ted = Directory.GetFiles(CompanionPlugin.Instance.GetDebugTedPath(), "GT6_1_*.ted").Single();
        string text = Inflate(File.ReadAllBytes(ted));
        Assert.StartsWith("GT6TED", text);
        // Big-endian floats: the course's length (28), the goal (60, one-way only) and the start grid (64).
        float[] at = new[] { 28, 60, 64 }.Select(o => BitConverter.ToSingle(Encoding.Latin1.GetBytes(text.Substring(o, 4)).Reverse().ToArray(), 0)).ToArray();
        Assert.InRange(at[2], 1, at[0]);
        if (!loop) Assert.InRange(at[1], at[2] + 1, at[0]);
    }

    [Fact]
    public void OptionsSignsInShowsTheNameAndSignsOut()
    {
        game.Run("account alice", "click CourseList Options", "frames 3", "click Options ButtonSignin");
        Assert.Null(Answer());
        Assert.Contains("LoginUser: " + string.Format(Localization.Get("SIGNED_IN_AS"), "alice"), game.Show());
        Assert.Contains("Signin/Label: " + Localization.Get("OPTION_BUTTON_SIGNOUT"), game.Show());
        game.Run("click Options ButtonSignin");
        Assert.False(CompanionPlugin.Instance.IsSignin());
        Assert.DoesNotContain("LoginUser: ", game.Show());
        Assert.Contains("Signin/Label: " + Localization.Get("OPTION_BUTTON_SIGNIN"), game.Show());
    }

    [Fact]
    public void RefusedSigninLeavesTheUserSignedOut()
    {
        // No account on the phone: the sign-in fails and its dialog closes.
        game.Run("click CourseList Options", "frames 3", "click Options ButtonSignin", "frames 2");
        Assert.False(StaticObj.m_dialogManager.isActive());
        Assert.False(CompanionPlugin.Instance.IsSignin());
        // The server refuses a banned account: the error dialog names the reason.
        GameServer.AuthError = 9;
        game.Run("account alice");
        game.Run("click Options ButtonSignin");
        Assert.Equal(Localization.Get("YOUR_ACCOUNT_IS_BANNED"), Answer());
        Assert.False(CompanionPlugin.Instance.IsSignin());
        Assert.DoesNotContain("LoginUser: ", game.Show());
    }
}
