/*
 * Runs the whole app through Phone with a script of input lines (tap, text, pick, key, choose, ok,
 * cancel, back, deactivate) and checks the printed log. Each screen starts with "== page
 * orientation ==" and lists its elements as "Name [Type]: text", and message boxes and launcher
 * tasks get lines of their own. Fresh wipes the app's isolated storage first while Run keeps it,
 * so Fresh followed by Run with "--activate" sees what the first run stored on deactivation. Both
 * reset App's statics and share one storage folder, so these tests rely on Phone's assembly
 * attribute that turns off parallel runs.
 */
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using Xunit;

namespace SeldaNex.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartIsRefusedByTheDeviceCheck()
        {
            // With no page argument the app opens on the main menu. Its device check shows a
            // message box and ends the run with App's QuitException, which is reported as the
            // final line.
            var output = Phone.Fresh("");
            Assert.StartsWith("== /Pages/MainMenu.xaml Portrait ==\n", output);
            Assert.EndsWith("\nMessageBox: This is not Contoso device\napp ended: QuitException: Exception of type 'SeldaNex.App+QuitException' was thrown.\n", output);
        }

        [Fact]
        public void MainMenuOpensNothingInFrontOfTheCheck()
        {
            // Tapping the first two buttons reaches neither compose page: the menu's labels print,
            // but no NewSMS or NewMail screen follows them.
            var output = Phone.Fresh("tap Button01\ntap Button02\n");
            Assert.Contains("Button01 [TextBlock]: 문자 보내기\nButton02 [TextBlock]: 메일 보내기\nButton03 [TextBlock]: 검색\n", output);
            Assert.DoesNotContain("NewSMS", output);
            Assert.DoesNotContain("NewMail", output);
        }

        [Fact]
        public void SmsIsTypedOnTheKeyboardAndHandedToTheComposeTask()
        {
            // Key trace on the easy keypad: ㅇ ㅏ gives 아 and ㄴ gives 안. The next ㄴ ㅏ give 안나, a
            // second ㅏ makes 안너, § strokes ㅓ to ㅕ for 안녀, and ㅇ closes it as 안녕, which
            // CompleteButton hands to Content before Send.
            var output = Phone.Fresh("tap Recipients\ntext Recipients 010-1234-5678\ntap Content\npick KeyboardPicker 0\nkey ㅇ ㅏ ㄴ ㄴ ㅏ ㅏ § ㅇ\ntap CompleteButton\ntap Send\nback\n", "/Pages/NewSMS.xaml");
            Assert.Contains("SmsComposeTask To: 010-1234-5678 | Body: 안녕\n", output);
            Assert.EndsWith("app closed\n", output);
            // Going back from the compose page closes the app, and the SMS slot of the saved
            // drafts is empty afterwards.
            Assert.Null(App.PageSavedData[App.CurrentPage.SMS]);
        }

        [Fact]
        public void SmsNeedsRecipientAndBodyAndJoinsChosenNumbers()
        {
            // The first Send warns of the empty recipient, and once a number is typed the second
            // warns of the empty body. A chosen number is appended after "; ", and a chooser that
            // returns nothing leaves the field as it was.
            var output = Phone.Fresh("tap Send\ntap Initialize\ntext Recipients 010-1234-5678\ntap Send\ntap AddRecipients\nchoose 010-9999-0000\ntap AddRecipients\nchoose\n", "/Pages/NewSMS.xaml");
            Assert.Contains("MessageBox 경고: 수신 번호가 비었습니다.\n", output);
            Assert.Contains("MessageBox 경고: 문자 내용이 비었습니다.\n", output);
            Assert.Contains("Recipients [TextBox]: 010-1234-5678; 010-9999-0000\n", Phone.LastScreen(output));
            Assert.DoesNotContain("SmsComposeTask", output);
        }

        [Fact]
        public void MailAsksBeforeSendingWithoutSubject()
        {
            // No keys are pressed while Subject's keyboard is open, so the subject stays empty and
            // Send asks first. Cancel returns to the page unsent, OK sends, and Initial then
            // clears every field, so the last screen shows no text after any label.
            var output = Phone.Fresh("tap AddRecipients\nchoose a@b.kr\ntap AddCC\nchoose c@d.kr\ntap Subject\ntap CompleteButton\ntap Content\npick KeyboardPicker 0\nkey ㅇ ㅏ ㄴ\ntap CompleteButton\ntap Send\ncancel\ntap Send\nok\ntap Initial\n", "/Pages/NewMail.xaml");
            var asked = "MessageBox 경고: 메일 제목이 비었습니다. 그대로 보내시겠습니까? [OK/Cancel] -> ";
            Assert.Contains(asked + "Cancel\n== /Pages/NewMail.xaml", output);
            Assert.Contains(asked + "OK\nEmailComposeTask To: a@b.kr | Cc: c@d.kr | Subject:  | Body: 안\n", output);
            // Only the OK answer produced a compose task; the cancelled attempt sent nothing.
            Assert.Single(Regex.Matches(output, "EmailComposeTask"));
            Assert.Contains("Recipients [TextBox]\nAddRecipients [Button]: +\nCC [TextBox]\nAddCC [Button]: +\nSubject [TextBlock]\nContent [TextBlock]\n", Phone.LastScreen(output));
        }

        [Fact]
        public void MailSendsNoPlaceholder()
        {
            var output = Phone.Fresh("tap AddRecipients\nchoose a@b.kr\ntap Send\nok\n", "/Pages/NewMail.xaml");
            // Fields left untouched go out empty rather than with whatever text the page shows in
            // them.
            Assert.Contains("[OK/Cancel] -> OK\nEmailComposeTask To: a@b.kr | Cc:  | Subject:  | Body: \n", output);
        }

        [Fact]
        public void MailWithoutRecipientIsNotSent()
        {
            var output = Phone.Fresh("tap Send\n", "/Pages/NewMail.xaml");
            Assert.Contains("MessageBox 경고: 수신 주소가 비었습니다.\n", output);
            Assert.DoesNotContain("EmailComposeTask", output);
        }

        [Fact]
        public void SearchHandsTheKeywordToBingNaverAndGoogle()
        {
            // ㅇ § gives ㅎ, so the keys spell 한글. Naver and Google receive the keyword
            // percent-encoded as UTF-8, and after Initial clears it the last Bing tap only warns.
            var output = Phone.Fresh("tap Keyword\npick KeyboardPicker 0\nkey ㅇ § ㅏ ㄴ ㄱ ㅡ ㄹ\ntap CompleteButton\ntap BingSearch\ntap NaverSearch\ntap GoogleSearch\ntap Initial\ntap BingSearch\n", "/Pages/NewSearch.xaml");
            Assert.Contains("SearchTask SearchQuery: 한글\n", output);
            Assert.Contains("WebBrowserTask opens: http://m.search.naver.com/search.naver?query=%ED%95%9C%EA%B8%80&where=m&sm=mtp_hty&x=360&y=240\n", output);
            Assert.Contains("WebBrowserTask opens: http://www.google.co.kr/m?q=%ED%95%9C%EA%B8%80\n", output);
            // The warning is the last line before the final screen, so the cleared keyword
            // launched no search.
            Assert.EndsWith("MessageBox 경고: 검색어가 비었습니다.\n" + Phone.LastScreen(output), output);
        }

        [Fact]
        public void SearchDoesNotSendThePlaceholder()
        {
            var output = Phone.Fresh("tap NaverSearch\n", "/Pages/NewSearch.xaml");
            // The field shows the placeholder 검색어, yet a search still counts it as empty.
            Assert.Contains("Keyword [TextBlock]: 검색어\n", output);
            Assert.Contains("MessageBox 경고: 검색어가 비었습니다.\n", output);
            Assert.DoesNotContain("WebBrowserTask", output);
        }

        [Fact]
        public void DeactivatedAppReturnsToTheFieldBeingTypedAndClosingDropsTheDrafts()
        {
            // Deactivating with the keyboard open stores the typed recipient and the half-typed
            // content. Activation returns straight to the keyboard showing 아 and its cursor mark,
            // and Complete goes back to NewSMS with both drafts restored.
            Assert.EndsWith("deactivated\n", Phone.Fresh("tap Recipients\ntext Recipients 010-777\ntap Content\npick KeyboardPicker 0\nkey ㅇ ㅏ\ndeactivate\n", "/Pages/NewSMS.xaml"));
            var output = Phone.Run("tap CompleteButton\nback\n", "--activate");
            Assert.StartsWith("== /Pages/KoreanKeyboard.xaml Portrait ==", output);
            Assert.Contains("InputTextBox [TextBlock]: 아\u0591\n", output);
            Assert.Contains("== /Pages/NewSMS.xaml Portrait ==", output);
            Assert.Contains("Recipients [TextBox]: 010-777\nAddRecipients [Button]: +\nContent [TextBlock]: 아\n", output);
            Assert.EndsWith("app closed\n", output);
            Assert.Null(IsolatedStorageSettings.ApplicationSettings["PageSavedData"]);
        }

        [Fact]
        public void ReturnedSearchKeepsItsKeyword()
        {
            Phone.Fresh("tap Keyword\npick KeyboardPicker 0\nkey ㅇ § ㅏ ㄴ\ntap CompleteButton\ndeactivate\n", "/Pages/NewSearch.xaml");
            // The 한 typed before deactivation is still in the keyword after activation and goes to
            // the search task.
            Assert.Contains("SearchTask SearchQuery: 한\n", Phone.Run("tap BingSearch\n", "--activate"));
        }

        // The phone kept no drafts (Closing stores none), as when the app was left on the main menu.
        static string ActivateWithoutDrafts(string before, string page, string input)
        {
            // Deactivation stores drafts, so the setting is overwritten with null and saved before
            // the second run activates the app.
            Phone.Fresh(before + "deactivate\n", page);
            IsolatedStorageSettings.ApplicationSettings["PageSavedData"] = null;
            IsolatedStorageSettings.ApplicationSettings.Save();
            return Phone.Run(input, "--activate");
        }

        [Fact]
        public void PagesLeftWithoutDraftsCloseCleanly()
        {
            // Activated without drafts, the mail page (left with Subject's keyboard open) and the
            // search page both still show and close on back.
            var output = ActivateWithoutDrafts("tap Subject\n", "/Pages/NewMail.xaml", "tap CompleteButton\nback\n");
            Assert.Contains("== /Pages/NewMail.xaml Portrait ==", output);
            Assert.EndsWith("app closed\n", output);
            Assert.EndsWith("app closed\n", ActivateWithoutDrafts("", "/Pages/NewSearch.xaml", "back\n"));
        }

        [Fact]
        public void MainPageIsEmpty()
        {
            // The whole log is compared: the page lists only its layout elements, and with no
            // input the run ends at once with the app closing.
            Assert.Equal("== /MainPage.xaml Portrait ==\nLayoutRoot [Grid]\nTitlePanel [StackPanel]\nApplicationTitle [TextBlock]\nPageTitle [TextBlock]\nContentPanel [Grid]\napp closed\n",
                Phone.Fresh("", "/MainPage.xaml"));
        }
    }
}
