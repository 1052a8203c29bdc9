/*
 * Drives the keyboard page through Phone and reads two things from each log: the InputTextBox text
 * on every screen, cursor mark included, and the name of the layout grid shown. In these scripts
 * each input line is followed by one printed screen, so the arrays hold one entry per screen,
 * starting with the page as it opens. Most tests start from Fresh; the settings test then runs
 * again on the kept storage.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SeldaNex.Tests
{
    public class KeyboardTests
    {
        const string Keyboard = "/Pages/KoreanKeyboard.xaml";

        // What the keyboard page shows after each line, cursor mark included.
        static string[] Typed(string output)
        {
            // The text group is optional, so a screen whose input box shows nothing yields an
            // empty entry rather than being skipped.
            return Regex.Matches(output, "InputTextBox \\[TextBlock\\](?:: (.*))?\n").Select(m => m.Groups[1].Value).ToArray();
        }

        // The layout grid each screen shows.
        static string[] Layouts(string output)
        {
            // Layout grids are named like KOR_EASYHANGUL: three capitals, an underscore, then
            // capitals and underscores, found at the start of a line.
            return Regex.Matches(output, "\n([A-Z]{3}_[A-Z_]+) \\[Grid\\]").Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void EasyKeypadComposesStrokesDoublesSpaceAndDelete()
        {
            // Second line: space, then ㄱ § ㅏ gives 카 and ㄱ ¤ ㅏ gives 까. The two deletes remove 까's
            // ㅏ and then its ㄲ, leaving 안녕 카.
            var output = Phone.Fresh("pick KeyboardPicker 0\nkey ㅇ ㅏ ㄴ ㄴ ㅏ ㅏ § ㅇ\nkey space ㄱ § ㅏ ㄱ ¤ ㅏ\nkey delete delete\n", Keyboard);
            Assert.Equal(new[] { "", "", "안녕\u0591", "안녕 카까\u0591", "안녕 카\u0591" }, Typed(output));
            Assert.All(Layouts(output), layout => Assert.Equal("KOR_EASYHANGUL", layout));
        }

        [Fact]
        public void QwertyShiftGivesOneUpperCharacterAndLayoutKeysSwitch()
        {
            // After the shift arrow, the ㄲ key and ㅏ give 까, and the screen after that line
            // already shows KOR_QWERTY_LOWER again. English shift does the same for H, and 123
            // then opens the symbols.
            var output = Phone.Fresh("pick KeyboardPicker 1\nkey ㅎ ㅏ ㄴ ㄱ ㅡ ㄹ From_KOR_QWERTY_LOWER_Arrow ㄲ ㅏ\nkey From_KOR_QWERTY_LOWER_Lang h i From_ENG_QWERTY_LOWER_Arrow H From_ENG_QWERTY_UPPER_123 1\n", Keyboard);
            Assert.Equal(new[] { "", "", "한글까\u0591", "한글까hiH1\u0591" }, Typed(output));
            Assert.Equal(new[] { "KOR_EASYHANGUL", "KOR_QWERTY_LOWER", "KOR_QWERTY_LOWER", "SYM_QWERTY_LOWER" }, Layouts(output));
        }

        [Fact]
        public void LayoutKeysReturnToTheChosenKoreanKeyboard()
        {
            // Lang from English and 123 from the upper symbols both return to KOR_EASYHANGUL, the
            // Korean keyboard a fresh phone starts with. The symbol arrow switches lower to upper.
            var output = Phone.Fresh("key From_Kor_Lang\nkey From_ENG_QWERTY_LOWER_Lang\nkey From_Kor_123\nkey From_SYM_QWERTY_LOWER_Arrow\nkey From_SYM_QWERTY_UPPER_123\n", Keyboard);
            Assert.Equal(new[] { "KOR_EASYHANGUL", "ENG_QWERTY_LOWER", "KOR_EASYHANGUL", "SYM_QWERTY_LOWER", "SYM_QWERTY_UPPER", "KOR_EASYHANGUL" }, Layouts(output));
        }

        [Fact]
        public void SettingsAreKeptAcrossStarts()
        {
            // The first run sees the defaults, and the second changes the picker and the sound
            // box. The third run, on the same storage, opens with those choices and types on
            // QWERTY.
            Assert.Contains("KeyboardPicker [ListPicker]: 쉬운 한글\ncheckbox_Sound [CheckBox]: [x] 소리\ncheckbox_Vibrate [CheckBox]: [x] 진동\n", Phone.Fresh("", Keyboard));
            Phone.Run("pick KeyboardPicker 2\ntap checkbox_Sound\n", Keyboard);
            var output = Phone.Run("key ㄱ\n", Keyboard);
            Assert.StartsWith("== /Pages/KoreanKeyboard.xaml Portrait ==\nLayoutRoot [Grid]\nContentPanel [Grid]\nCheckboxPanel [Grid]\nKeyboardPicker [ListPicker]: 쿼티 2\ncheckbox_Sound [CheckBox]: [ ] 소리\ncheckbox_Vibrate [CheckBox]: [x] 진동\n", output);
            Assert.Equal(new[] { "", "ㄱ\u0591" }, Typed(output));
            Assert.All(Layouts(output), layout => Assert.Equal("KOR_QWERTY_LOWER", layout));
        }

        [Fact]
        public void LandscapeTurnsTheEasyKeypadIntoQwertyAndHidesTheSettings()
        {
            var output = Phone.Fresh("pick KeyboardPicker 0\nrotate LandscapeLeft\nrotate PortraitUp\n", Keyboard);
            // Splitting on the screen header gives the opening screen, the one after pick, the
            // landscape one and the portrait one, in that order.
            var screens = output.Split("== /").Skip(1).ToArray();
            Assert.StartsWith("Pages/KoreanKeyboard.xaml LandscapeLeft ==", screens[2]);
            Assert.DoesNotContain("CheckboxPanel", screens[2]);
            Assert.Contains("CheckboxPanel", screens[3]);
            // The easy keypad becomes QWERTY only while in landscape and comes back when portrait
            // returns.
            Assert.Equal(new[] { "KOR_EASYHANGUL", "KOR_EASYHANGUL", "KOR_QWERTY_LOWER", "KOR_EASYHANGUL" }, Layouts(output));
        }

        [Fact]
        public void PortraitKeepsQwertyWhenQwertyIsChosen()
        {
            var output = Phone.Fresh("pick KeyboardPicker 1\nrotate LandscapeRight\nrotate PortraitUp\n", Keyboard);
            // With QWERTY chosen, rotating back to portrait keeps QWERTY.
            Assert.Equal(new[] { "KOR_EASYHANGUL", "KOR_QWERTY_LOWER", "KOR_QWERTY_LOWER", "KOR_QWERTY_LOWER" }, Layouts(output));
        }

        [Fact]
        public void CompleteHandsTheTextBackAndCancelLeavesTheField()
        {
            // Typed entries: the first keyboard opens empty and 안 is typed, then the reopened
            // keyboard shows the field's 안 without the cursor mark and ㅇ is added. Cancel discards
            // that, so Content reads 안 both after Complete and after Cancel.
            var output = Phone.Fresh("tap Content\nkey ㅇ ㅏ ㄴ\ntap CompleteButton\ntap Content\nkey ㅇ\ntap CancleButton\n", "/Pages/NewSMS.xaml");
            Assert.Equal(new[] { "", "안\u0591", "안", "안ㅇ\u0591" }, Typed(output));
            Assert.Equal(2, Regex.Matches(output, "Content \\[TextBlock\\]: 안\n").Count);
            Assert.Contains("Content [TextBlock]: 안\n", Phone.LastScreen(output));
        }

        [Fact]
        public void BackHandsTheTextBackToo()
        {
            var output = Phone.Fresh("tap Subject\nkey ㄱ ㅏ\nback\n", "/Pages/NewMail.xaml");
            // Leaving the keyboard with back commits the typed 가 to Subject, as Complete does.
            Assert.Contains("Subject [TextBlock]: 가\n", Phone.LastScreen(output));
        }
    }
}
