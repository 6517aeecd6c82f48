/*
 * Switches the language on the Options screen through Game commands, then checks how labels with
 * LanguageSupport wrap and how UnitManager formats lengths. Each test opens Options from the
 * course list first. PickLanguage then opens the language popup and clicks the grid cell named by
 * the code.
 */
using UnityEngine;
using Xunit;

// The language switch of the Options screen: number format and length unit.
public class LocalizationTests
{
    static void PickLanguage(Game game, string code)
    {
        game.Run("click Options ShowPopup", "frames 3", "click Options OnClickLanguage /UI Root Options/Popup/Grid/" + code, "frames 1");
    }

    // A label of the scene with LanguageSupport: localized once, then given `text` (100 wide, font size 16).
    static UILabel Label(Game game, string text, bool bitmapFont = false)
    {
        var go = new GameObject("Note");
        go.AddComponent<UILocalize>().key = "SAVE";
        go.AddComponent<LanguageSupport>();
        // This frame lets the label be localized from the key first, so the text set afterwards is
        // not replaced by the SAVE string.
        game.Run("frames 1");
        UILabel label = go.GetComponent<UILabel>();
        // Clearing trueTypeFont leaves the label on its bitmap font, which the first test expects
        // to be left unbroken and silent.
        if (bitmapFont) label.trueTypeFont = null;
        label.text = text;
        game.Run("frames 2");
        return label;
    }

    [Fact]
    public void JapaneseLinesBreakWithinTheLabelAndABitmapFontLabelIsLeftAsItIs()
    {
        using (var game = new Game())
        {
            game.Run("click CourseList Options", "frames 3");
            PickLanguage(game, "JP");
            // A run of Latin letters wider than the label breaks where it overflows.
            Assert.Equal("ABCDEFGHIJ\nKLMNOPQRST\nUVWXYZ", Label(game, "ABCDEFGHIJKLMNOPQRSTUVWXYZ").text);
            // The kana fit on the first line, and the Latin letters after them then break every
            // ten, as in the plain Latin case above.
            Assert.Equal("あいう\nABCDEFGHIJ\nKLMNOP", Label(game, "あいうABCDEFGHIJKLMNOP").text);

            // Console.Error is captured so the test can require that the bitmap-font label logs
            // nothing; the finally restores it even when the assertion throws.
            var errors = new System.IO.StringWriter();
            System.IO.TextWriter console = System.Console.Error;
            System.Console.SetError(errors);
            try { Assert.Equal("あいうえおかきくけこ", Label(game, "あいうえおかきくけこ", true).text); }
            finally { System.Console.SetError(console); }
            Assert.Equal("", errors.ToString());
        }
    }

    [Fact]
    public void LanguageSwitchSetsNumberFormatAndLengthUnit()
    {
        using (var game = new Game())
        {
            game.Run("click CourseList Options", "frames 3");
            PickLanguage(game, "FR");
            Assert.Equal("FR", Localization.language);
            Assert.Contains("ChangeLanguage/Label: French", game.Show());
            Assert.False(UnitManager.isMiles());
            // French groups thousands with a space and uses a decimal comma: 12345 m is 12.345 km,
            // rounded to two places as 12,35 km.
            Assert.Equal("12 345 m", UnitManager.getMeterIntFt(12345));
            Assert.Equal("12,35 km", UnitManager.getKMeterMiles(12345));

            Host.Boot(game.Data);  // the choice is what the next start reads
            Assert.Equal("FR", PlayerPrefs.GetString("Language"));
            Assert.Equal("12 345 m", UnitManager.getMeterIntFt(12345));
            // After the reboot the course list is shown again, so Options must be reopened before
            // the next pick.
            game.Run("click CourseList Options", "frames 3");

            // '-' as the thousands mark means no grouping.
            PickLanguage(game, "ES");
            Assert.Equal("12345 m", UnitManager.getMeterIntFt(12345));

            PickLanguage(game, "US");
            // US stores LengthUnit 1 and switches to feet: 1000 m / 0.3048 ≈ 3280.8, shown as
            // 3,281 ft, and 16093.44 m / 1609.344 is exactly 10 miles.
            Assert.Equal(1, PlayerPrefs.GetInt("LengthUnit"));
            Assert.True(UnitManager.isMiles());
            Assert.Equal("3,281 ft", UnitManager.getMeterIntFt(1000));
            Assert.Equal("10.00 miles", UnitManager.getKMeterMiles(16093.44));
        }
    }
}
