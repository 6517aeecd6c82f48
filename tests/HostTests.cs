/*
 * Boots the game on a fresh data folder and clicks New Course, then Scenery 1, checking through
 * the show dump that the track editor opens with the home straight select root.
 */
using Xunit;

public class HostTests
{
    [Fact]
    public void BootShowsTheCourseListAndReachesTheEditor()
    {
        using (var game = new Game())
        {
            Assert.Contains("scene 400_CourseList", game.Show());
            game.Run("click CourseList NewCourse", "frames 3");
            Assert.Contains("scene 110_ScenerySelect", game.Show());
            game.Run("click ScenerySelectMain SelectScenery1", "frames 5");
            Assert.Contains("scene 201_TrackEditor", game.Show());
            Assert.Contains("root UI Root HomeStraight Select", game.Show());
        }
    }
}
