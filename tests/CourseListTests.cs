using System;
using System.IO;
using System.Linq;
using Lorvaren;
using UnityEngine;
using Xunit;

// The course list, scenery select, welcome / tutorial, options / licence screens, driven through the start program.
public class CourseListTests
{
	const string Row = "/UI Root CourseList/Window/Scroll View Wide/Grid/CourseFileWide(Clone)";
	const string Dialog = "Dialog(Clone)/Dialog/Dialog/";

	// Boots on a data folder made by `make`, with the first-run screens already seen.
	static Game Boot(Action<string> make = null, bool firstRun = false)
	{
		StaticObj.m_android_backbutton = false;  // a fresh start of the app
		return new Game(data =>
		{
			// A 0 for each key marks its first-run screen as seen; the tutorial reset in the
			// options sets them back to 1, 1 and 7.
			if (!firstRun)
				File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"InitialBoot\":[\"int\",\"0\"],\"InitialCreate\":[\"int\",\"0\"],\"InitialEdit\":[\"int\",\"0\"]}");
			if (make != null) make(data);
		});
	}

	// A saved course's .Meta, written by the game's MetaData for a path of one straight of the given length.
	static void Meta(string data, string id, int scenery, double length)
	{
		PathData path = new PathData(16, 15.0);
		path.SetMainStraight(0, 0, length, 0, true);
		path.SetCourseLength();
		MetaData meta = new MetaData(id, scenery);
		meta.SetInfo(ref path);
		FileStream fs = new FileStream(Path.Combine(data, id + ".Meta"), FileMode.Create);
		meta.Save(ref fs);
		fs.Close();
	}

	static MetaData Load(string data, string id)
	{
		MetaData meta = new MetaData(string.Empty, -1);
		FileStream fs = new FileStream(Path.Combine(data, id + ".Meta"), FileMode.Open);
		meta.Load(ref fs);
		fs.Close();
		return meta;
	}

	// Makes a course in the editor (scenery 1, first home straight), saves it and leaves for the list; returns its id.
	static string SaveInEditor(Game game)
	{
		game.Run("click CourseList NewCourse", "frames 3", "click ScenerySelectMain SelectScenery1", "frames 5",
			"click HomeSelect Selected 0", "frames 2", "click HomeSelect WidthOK", "frames 3",
			"click EditMain ButtonSave", "tap " + Dialog + "Button_OK", "frames 61", "click EditMain ButtonExit", "frames 3");
		Assert.Equal("400_CourseList", Player.CurrentScene);
		// Single holds because Boot() without `make` starts with no saved course.
		return Path.GetFileNameWithoutExtension(Directory.GetFiles(game.Data, "*.Meta").Single());
	}

	static string[] Texts(Game game, string child)
	{
		// Show prints one line per object as its path without the leading slash, ": " and its
		// text. All rows share one path, so the texts come in list order.
		return game.Show().Split('\n').Where(l => l.StartsWith(Row.Substring(1) + "/" + child + ": "))
			.Select(l => l.Substring(l.IndexOf(": ") + 2).TrimEnd('\r')).ToArray();
	}

	/// <summary>
	/// GameObject.Find makes whatever the path names, so a misspelt path gives a new object rather
	/// than null.
	/// </summary>
	static bool Active(string path) { return GameObject.Find(path).activeInHierarchy; }

	[Fact]
	public void SavedCoursesAreListedInTheChosenOrderAndUnit()
	{
		using (var game = Boot(d => { Meta(d, "a", 2, 300); Meta(d, "b", 3, 500); Meta(d, "c", 1, 400); }))
		{
			// SetSortType3 sorts longest first (the label reads Longest): b (500 m), c (400 m), a
			// (300 m).
			game.Run("click CourseList OpenSortPopup", "click CourseList SetSortType3");
			Assert.Equal(new[] { "b", "c", "a" }, Texts(game, "FileName"));
			// Sceneries 3, 1 and 2, in the row order b, c, a.
			Assert.Equal(new[] { "Andalusia", "Death Valley", "Eifel" }, Texts(game, "Theme"));
			Assert.Equal(new[] { "500 m", "400 m", "300 m" }, Texts(game, "Upper/Info"));
			Assert.False(Active("/UI Root CourseList/Window/SortPopup"));
			Assert.False(Active(Row + "/Upper/Thumbnail"));  // no .png saved

			// These are set before the restart so the rebuilt list reads them: unit 1 is miles,
			// and c is marked as uploaded.
			PlayerPrefs.SetInt("LengthUnit", 1);
			PlayerPrefs.SetString("Uploaded", "c");
			Host.Boot(game.Data);  // the order is kept over a restart
			Assert.Contains("Window/Sort/Label: Longest", game.Show());
			// 500, 400 and 300 m, shown in miles to two places.
			Assert.Equal(new[] { "0.31 miles", "0.25 miles", "0.19 miles" }, Texts(game, "Upper/Info"));
			// Only the second row, which is c in this order, shows its Uploaded child.
			Assert.Equal(new[] { false, true, false }, Enumerable.Range(0, 3).Select(i => game.Script<CourseListItem>(i).transform.Cast<Transform>().Any(t => t.name == "Uploaded" && t.gameObject.activeSelf)));

			// Shortest first: a (300 m), c (400 m), b (500 m).
			game.Run("click CourseList SetSortType4");
			Assert.Equal(new[] { "a", "c", "b" }, Texts(game, "FileName"));
			Assert.Equal(3, PlayerPrefs.GetInt("SortType"));
		}
	}

	[Fact]
	public void ACourseSavedInTheEditorIsListedAndOpensInTheEditor()
	{
		using (var game = Boot())
		{
			string id = SaveInEditor(game);
			Assert.Equal(new[] { id }, Texts(game, "FileName"));
			Assert.Equal(new[] { "Death Valley" }, Texts(game, "Theme"));
			Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d$", Texts(game, "Upper/Info").Single());
			Assert.True(Active(Row + "/Upper/Thumbnail"));  // a course without a .png shows none

			game.Run("tap " + Row + "/Upper", "frames 3");
			Assert.Equal("201_TrackEditor", Player.CurrentScene);
			Assert.Contains("RootContainer/CourseName: " + id, game.Show());
		}
	}

	[Fact]
	public void ACourseWhoseFileCannotBeReadGivesAnErrorAndTheListAgain()
	{
		using (var game = Boot())
		{
			string id = SaveInEditor(game);
			// The .Meta is left intact, so the row still lists, but loading the course itself
			// fails.
			File.WriteAllText(Path.Combine(game.Data, id + ".Bin"), "not a course");
			game.Run("tap " + Row + "/Upper", "frames 8");
			Assert.Equal(string.Format(Localization.Get("ERROR_UNKNOWN"), id), GameObject.Find(Dialog + "Message").GetComponent<UILabel>().text);
			game.Run("tap " + Dialog + "Button_OK", "frames 5");
			Assert.Equal("400_CourseList", Player.CurrentScene);
			Assert.Equal(new[] { id }, Texts(game, "FileName"));
		}
	}

	[Fact]
	public void RenameKeepsAValidNameAndRefusesAnEmptyOne()
	{
		using (var game = Boot(d => Meta(d, "a", 1, 300)))
		{
			UIInput input = game.Script<CourseListItem>().transform.Find("Input").GetComponent<UIInput>();
			game.Run("tap " + Row + "/FileName");
			// The label hides while its input is open.
			Assert.False(Active(Row + "/FileName"));
			input.value = "My Course #2";  // typed: the space and # are refused
			game.Run("click CourseListItem ExitRename");
			Assert.Equal(new[] { "MyCourse2" }, Texts(game, "FileName"));
			Assert.Equal("MyCourse2", Load(game.Data, "a").m_courseName);

			game.Run("tap " + Row + "/FileName");
			// Nothing of "!?" is kept, so the name would be empty and the rename is refused.
			input.value = "!?";
			game.Run("click CourseListItem ExitRename");
			game.Run("tap " + Row + "/FileName");
			input.value = "Other";
			// Cancel drops the typed name, even a valid one.
			game.Run("click CourseListItem CancelRename");
			Assert.Equal(new[] { "MyCourse2" }, Texts(game, "FileName"));
			Assert.Equal("MyCourse2", Load(game.Data, "a").m_courseName);
		}
	}

	[Fact]
	public void DuplicateMakesANumberedCopyAndDeleteAsksThenRemovesItsFiles()
	{
		using (var game = Boot())
		{
			string id = SaveInEditor(game);
			// In duplicate mode a tap selects the row; the copy gets the id with "_1" appended,
			// all three files, and that id as its UniqueId.
			game.Run("click CourseList EnterDuplicateMode", "tap " + Row + "/Upper", "click CourseList ExecuteSelection");
			Assert.Contains("Message: " + Localization.Get("DIALOG_DUPLICATE_FINISHED"), game.Show());
			game.Run("tap " + Dialog + "Button_OK");
			foreach (string ext in new[] { ".Meta", ".Bin", ".png" })
				Assert.True(File.Exists(Path.Combine(game.Data, id + "_1" + ext)));
			Assert.Equal(id + "_1", Load(game.Data, id + "_1").UniqueId);
			// Sorted ordinally so the test does not depend on where the copy lands in the list.
			Assert.Equal(new[] { id, id + "_1" }, Texts(game, "FileName").OrderBy(n => n, StringComparer.Ordinal));

			// "#1" picks the second list item, whichever course that is after the duplicate.
			game.Run("click CourseList EnterDeleteMode", "click CourseListItem#1 ToggleSelection", "click CourseList ExecuteSelection");
			// This is read before the delete, which removes that item.
			string selected = game.Script<CourseListItem>(1).GetData().UniqueId;
			game.Run("tap " + Dialog + "Button_NO");
			Assert.Equal(2, Texts(game, "FileName").Length);
			// The selection survives the NO, so a second ExecuteSelection asks again.
			game.Run("click CourseList ExecuteSelection", "tap " + Dialog + "Button_YES");
			Assert.Contains("Message: " + Localization.Get("DIALOG_DELETE_FINISHED"), game.Show());
			Assert.Empty(Directory.GetFiles(game.Data, selected + ".*"));
			Assert.Single(Texts(game, "FileName"));
		}
	}

	[Fact]
	public void DeletingTheCourseLastOpenedLeavesNoCourseCurrent()
	{
		using (var game = Boot())
		{
			string id = SaveInEditor(game);
			// Saving in the editor makes the course the current one.
			Assert.Equal(id, StaticObj.m_saveDataManager.GetCurrentUniqueID());
			game.Run("click CourseList EnterDeleteMode", "tap " + Row + "/Upper", "click CourseList ExecuteSelection", "tap " + Dialog + "Button_YES");
			Assert.Empty(Directory.GetFiles(game.Data, id + ".*"));
			Assert.Equal("", StaticObj.m_saveDataManager.GetCurrentUniqueID());
		}
	}

	[Fact]
	public void OnADesktopTheListStartsWithItsHelpHiddenAndOpensANewCourse()
	{
		Application.platform = RuntimePlatform.WindowsEditor;  // no Java plug-ins there
		// Application.platform is static; it goes back to Android afterwards, as the other tests
		// run as Android.
		try
		{
			using (var game = Boot())
			{
				Assert.False(Active("/UI Root CourseList/Window/Help"));
				game.Run("click CourseList NewCourse", "frames 3");
				Assert.Equal("110_ScenerySelect", Player.CurrentScene);
			}
		}
		finally { Application.platform = RuntimePlatform.Android; }
	}

	[Fact]
	public void NewCourseIsRefusedWith30SavedCourses()
	{
		// Thirty saved courses; each is just 100 m of scenery 1, as only the count matters here.
		using (var game = Boot(d => { for (int i = 0; i < 30; i++) Meta(d, "c" + i, 1, 100); }))
		{
			game.Run("click CourseList NewCourse", "frames 2");
			Assert.Equal("400_CourseList", Player.CurrentScene);
			Assert.Contains("UI Root CourseList/" + Dialog + "Message: " + Localization.Get("ERROR_SAVE_MAX"), game.Show());
		}
	}

	// No screen does it yet: a shown dialog replaced with a new callback answers to that one.
	[Fact]
	public void ADialogReplacedWithANewCallbackAnswersToIt()
	{
		using (var game = Boot())
		{
			string answers = "";
			StaticObj.m_dialogManager.Open(DialogManager.DialogMode.YES_NO, "", "", yes => answers += "first ");
			StaticObj.m_dialogManager.OpenOrReplace(DialogManager.DialogMode.OK, "", "", yes => answers += "second ");
			// Only one OK is tapped, and the first callback never runs.
			game.Run("tap " + Dialog + "Button_OK");
			Assert.Equal("second ", answers);
		}
	}

	[Fact]
	public void BackClosesHelpDialogSelectionAndPopupThenQuits()
	{
		using (var game = Boot(d => Meta(d, "a", 1, 300)))
		{
			game.Run("click CourseList OpenButtonHelp", "back");
			Assert.False(Active("/UI Root CourseList/Window/Help"));
			game.Run("click CourseList EnterDeleteMode", "tap " + Row + "/Upper", "click CourseList ExecuteSelection", "back");
			Assert.DoesNotContain("Dialog(Clone)", game.Show());
			game.Run("back");
			Assert.False(Active("/UI Root CourseList/Window/Footer/Execute"));
			game.Run("click CourseList OpenSortPopup", "back");
			Assert.False(Active("/UI Root CourseList/Window/SortPopup"));
			Assert.False(Player.QuitRequested);
			game.Run("back");
			Assert.True(Player.QuitRequested);
		}
	}

	[Fact]
	public void OptionsKeepTheUnitResetTheTutorialAndReachTheLicence()
	{
		using (var game = Boot())
		{
			// Opened links are written to the console as "OpenURL <url>", so the test reads them
			// back from captured output.
			var output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try
			{
				// Manual opens the first of the three links checked below.
				game.Run("click CourseList Manual", "click CourseList Options", "frames 2", "click Options ChangeLengthUnit 1");
				Assert.Equal(1, PlayerPrefs.GetInt("LengthUnit"));
				Assert.True(UnitManager.isMiles());
				game.Run("click Options ButtonTutorial", "tap " + Dialog + "Button_OK");
				// The tutorial reset sets the first-run keys that Boot() had set to 0.
				Assert.Equal(new[] { 1, 1, 7 }, new[] { "InitialBoot", "InitialCreate", "InitialEdit" }.Select(k => PlayerPrefs.GetInt(k)));
				game.Run("click Options ButtonLicense", "frames 2", "click License OpenPolicy", "click License OpenLicense", "click License Exit", "frames 2");
				Assert.Equal("300_Options", Player.CurrentScene);
				game.Run("click Options ButtonClose", "frames 2");
			}
			finally { Console.SetOut(console); }
			Assert.Equal(new[] { CourseList.GT6_SERVER_MANUAL, "http://legal.example/support/privacypolicy/mobile.htm", "http://legal.example/support/terms/mobile.htm" },
				output.ToString().Split('\n').Where(l => l.StartsWith("OpenURL ")).Select(l => l.Substring(8).Trim()));
			Assert.Equal("400_CourseList", Player.CurrentScene);
			Assert.Contains("root UI Root Welcome", game.Show());  // the reset replays the first-run screens
		}
	}

	[Fact]
	public void WelcomeShowsOnTheFirstRunAndClosesOnOK()
	{
		using (var game = Boot(firstRun: true))
		{
			game.Run("frames 1");
			Assert.Contains("root UI Root Welcome", game.Show());
			// The fallback of 1 makes a 0 show that the game wrote InitialBoot itself.
			Assert.Equal(0, PlayerPrefs.GetInt("InitialBoot", 1));
			game.Run("click Welcome SelectOK");
			Assert.DoesNotContain("root UI Root Welcome", game.Show());
		}
	}

	[Fact]
	public void TheFirstCreateShowsTheTutorialWhichPagesAndThenLeavesTheBackKey()
	{
		// Only the welcome is marked as seen, so the first create still shows the tutorial.
		using (var game = Boot(d => File.WriteAllText(Path.Combine(d, "PlayerPrefs.json"), "{\"InitialBoot\":[\"int\",\"0\"]}")))
		{
			game.Run("click CourseList NewCourse", "frames 2");
			Assert.Contains("Tutorial/Container/Header/Title: " + Localization.Get("TUTORIAL_B_TITLE"), game.Show());
			// As with InitialBoot, the fallback of 1 shows the game wrote the 0.
			Assert.Equal(0, PlayerPrefs.GetInt("InitialCreate", 1));
			game.Run("click Tutorial OnNext");
			Assert.Contains("Title: " + Localization.Get("TUTORIAL_C2_TITLE"), game.Show());
			Assert.True(Active("/UI Root Tutorial/Container/Body/Tutorial2") && !Active("/UI Root Tutorial/Container/Body/Tutorial1"));
			// Page 4 is the last one, where the button reads BUTTON_CONTINUE.
			game.Run("click Tutorial SetCurrentPage4");
			Assert.Contains("Footer/Button/Label: " + Localization.Get("BUTTON_CONTINUE"), game.Show());
			// From page 1, four OnNext calls step past the last page and close the tutorial.
			game.Run("click Tutorial SetCurrentPage1", "click Tutorial OnNext", "click Tutorial OnNext", "click Tutorial OnNext", "click Tutorial OnNext");
			Assert.DoesNotContain("root UI Root Tutorial", game.Show());
			game.Run("back", "frames 2");
			Assert.Equal("400_CourseList", Player.CurrentScene);
		}
	}

	[Fact]
	public void TutorialBackReloadsTheScenerySelect()
	{
		using (var game = Boot(d => File.WriteAllText(Path.Combine(d, "PlayerPrefs.json"), "{\"InitialBoot\":[\"int\",\"0\"]}")))
		{
			// Back with the tutorial open rebuilds the scenery select instead of leaving it.
			game.Run("click CourseList NewCourse", "frames 2", "back", "frames 2");
			Assert.Equal("110_ScenerySelect", Player.CurrentScene);
			Assert.DoesNotContain("root UI Root Tutorial", game.Show());
		}
	}

	[Fact]
	public void ScenerySelectBrowsesDescribesAndGoesBack()
	{
		using (var game = Boot())
		{
			game.Run("click CourseList NewCourse", "frames 2", "click ScenerySelectMain ScrollScenery4");
			Assert.True(Active("/UI Root ScenerySelect/SceneryName/Scenery4") && !Active("/UI Root ScenerySelect/SceneryName/Scenery1"));
			Assert.True(GameObject.Find("/UI Root ScenerySelect/Grid/Navi4").GetComponent<UIToggle>().value);
			game.Run("click ScenerySelectMain OpenDescription");
			Assert.True(Active("/UI Root ScenerySelect/Popup/Text/Scroll View/Scenery4"));
			// The first back closes the description popup; only the second leaves the screen.
			game.Run("back");
			Assert.False(Active("/UI Root ScenerySelect/Popup"));
			game.Run("back", "frames 2");
			Assert.Equal("400_CourseList", Player.CurrentScene);

			// The test select goes straight to the editor, skipping the home straight steps;
			// scenery 2 is Eifel.
			game.Run("click CourseList ChangeToScenerySelectTest", "frames 2", "click ScenerySelectTestMain SelectScenery2", "frames 5");
			Assert.Equal("201_TrackEditor", Player.CurrentScene);
			Assert.Contains("SceneryName: " + Localization.Get("EIFEL"), game.Show());
		}
	}

	[Fact]
	public void LocalizeTestSwitchesTheLanguageAndTheLoadingSpinnerTurns()
	{
		using (var game = Boot())
		{
			// No scene holds LocalizeTest or LoadingInstance, so the test makes them by hand.
			new GameObject("LocalizeTest").AddComponent<LocalizeTest>();
			game.Run("click LocalizeTest ChangeToJapanese");
			Assert.Equal("Japanese", Localization.language);
			// An unknown language name is kept as given rather than replaced.
			game.Run("click LocalizeTest ChangeToUnknown", "click LocalizeTest CheckLanguage");
			Assert.Equal("babababa", Localization.language);
			game.Run("click LocalizeTest ChangeToEnglish");
			Assert.Equal("English", Localization.language);

			new GameObject("Loading").AddComponent<LoadingInstance>();
			game.Run("frames 8");
			Assert.Equal(-40f, GameObject.Find("Sprite/Sprite").transform.localEulerAngles.z);
		}
	}
}
