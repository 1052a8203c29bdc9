using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

using SeldaNex.Classes;
using System.Collections.Generic;
using System.Linq;
using SeldaNex.Library;
using System.IO.IsolatedStorage;

namespace SeldaNex.Pages
{
    public partial class NewSearch : PhoneApplicationPage
    {
        

        public NewSearch()
        {
            InitializeComponent();

            // 현재 문서가 Loaded Event 일 때 실행
            Loaded += new RoutedEventHandler(NewSearch_Loaded);

            // The handler stays subscribed until the back key removes it, so the keyword is saved
            // on every deactivation while the page lives.
            App.Application_DeactivatedReflactor += new Application_DeactivatedEventHandler(App_Application_DeactivatedReflactor);
        }

        /// <summary>
        /// Saves the current keyword under the Search slot and writes the whole PageSavedData map
        /// to isolated storage so it survives suspension.
        /// </summary>
        void App_Application_DeactivatedReflactor(object sender)
        {
            // 어플리케이션 설정 옵션 액세스
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            // PageSavedData may still be null on a fresh start, so it is created before the first
            // write.
            if (App.PageSavedData == null)
                App.PageSavedData = new Dictionary<App.CurrentPage, Dictionary<string, string>>();

            Dictionary<string, string> searchData = new Dictionary<string, string>()
            {
                { "Keyword", Keyword.Text},
            };

            // 현재 페이지 정보 저장
            App.PageSavedData[App.CurrentPage.Search] = searchData;

            // Add throws if the key already exists, so an existing entry is replaced through the
            // indexer instead.
            if (settings.Contains("PageSavedData") == false)
            {
                settings.Add("PageSavedData", App.PageSavedData);
                settings.Save();
            }
            else
            {
                settings["PageSavedData"] = App.PageSavedData;
                settings.Save();
            }
        }


        // *********************
        #region Search Page Event

        // 현재 문서가 Loaded Event 일 때 실행
        void NewSearch_Loaded(object sender, RoutedEventArgs e)
        {
            // 현재 페이지 정보 저장
            App.CurrentSeldaNexPage = App.CurrentPage.Search;

            // 이전 검색어 데이터 검색, 없을 시 그냥 넘어감

            if (App.PageSavedData != null)
                if (App.PageSavedData.ContainsKey(App.CurrentPage.Search))
                    if (App.PageSavedData[App.CurrentPage.Search] != null)
                        Keyword.Text = App.PageSavedData[App.CurrentPage.Search]["Keyword"];

            // 키보드에서 입력된 결과 표시
            if (InputManager.Instance.CurrentInputBlockType == InputManager.CurrentInputBlock.Search_Keyword 
                && !InputManager.Instance.StringBuffer.Equals("SeldaNexMsg:Cancel"))
            {
                // Keyboard output overrides any restored keyword, because it is newer than what
                // was saved on deactivation.
                Keyword.Text = InputManager.Instance.StringBuffer;
            }

            // Resetting to None lets OpenKeyboard open the keyboard again; without it every later
            // tap would be ignored.
            InputManager.Instance.CurrentInputBlockType = InputManager.CurrentInputBlock.None;
        }

        #endregion

        #region Buttons Event

        // 키보드 오픈
        private void OpenKeyboard(object sender)
        {
            // Only one keyboard request at a time; a second tap while one is pending does nothing.
            if (InputManager.Instance.CurrentInputBlockType == InputManager.CurrentInputBlock.None)
            {
                InputManager.Instance.CurrentInputBlockType = InputManager.CurrentInputBlock.Search_Keyword;
                // The keyboard page starts from this text when no saved keyboard input exists.
                InputManager.Instance.StringBuffer =  (sender as TextBlock).Text;
                
                NavigationService.Navigate(new Uri("/SeldaNex;component/Pages/KoreanKeyboard.xaml", UriKind.Relative));
            }
        }

        // 키워드 입력 - 키보드 호출
        private void Keyword_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clears the placeholder so it is not passed to the keyboard as if it were typed text.
            if ((sender as TextBlock).Text == "검색어")
                (sender as TextBlock).Text = "";

            OpenKeyboard(sender); 
        }

        // 입력된 내용 지우기
        private void Initial_Click(object sender, RoutedEventArgs e)
        {
            this.Keyword.Text = string.Empty;
        }

        #endregion

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Dropping the saved slot keeps the old keyword from coming back the next time the
            // page opens; there is none while no page has saved a draft.
            if (App.PageSavedData != null)
                App.PageSavedData[App.CurrentPage.Search] = null;
            // 백 버튼을 눌러 페이지가 삭제되었을 때 실행됨.
            App.Application_DeactivatedReflactor -= new Application_DeactivatedEventHandler(App_Application_DeactivatedReflactor);
        }

        private void BingSearch_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Phone.Tasks.SearchTask searcher = new Microsoft.Phone.Tasks.SearchTask();

            // 검색어가 비어있는지 검사
            if (String.IsNullOrEmpty(Keyword.Text) || Keyword.Text == "검색어")
            {
                // An empty keyword, or the placeholder that stands for one, blocks the search.
                MessageBox.Show("검색어가 비었습니다.", "경고", MessageBoxButton.OK);
                return;
            }

            // 검색어 등록
            searcher.SearchQuery = Keyword.Text;
            searcher.Show();
        }

        private void NaverSearch_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Phone.Tasks.WebBrowserTask searcher = new Microsoft.Phone.Tasks.WebBrowserTask();

            // 검색어가 비어있는지 검사
            if (String.IsNullOrEmpty(Keyword.Text) || Keyword.Text == "검색어")
            {
                MessageBox.Show("검색어가 비었습니다.", "경고", MessageBoxButton.OK);
                return;
            }

            // 검색어 url 등록 후 웹 실행
            string url = "http://m.search.naver.com/search.naver?query={0}&where=m&sm=mtp_hty&x=360&y=240";

            // The keyword is URL-encoded and upper-cased before it is put into the query; for
            // example a space becomes "+" and "%ec" becomes "%EC".
            string keyword = string.Format(url, System.Net.HttpUtility.UrlEncode(Keyword.Text).ToUpper());

            // The whole URL is encoded once more before it is handed to the browser task.
            searcher.URL = System.Net.HttpUtility.UrlEncode(keyword);

            searcher.Show();
        }

        private void GoogleSearch_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Phone.Tasks.WebBrowserTask searcher = new Microsoft.Phone.Tasks.WebBrowserTask();

            // 검색어가 비어있는지 검사
            if (String.IsNullOrEmpty(Keyword.Text) || Keyword.Text == "검색어")
            {
                MessageBox.Show("검색어가 비었습니다.", "경고", MessageBoxButton.OK);
                return;
            }

            // 검색어 url 등록 후 웹 실행
            string url = "http://www.google.co.kr/m?q={0}";

            string keyword = string.Format(url, System.Net.HttpUtility.UrlEncode(Keyword.Text).ToUpper());

            searcher.URL = System.Net.HttpUtility.UrlEncode(keyword);

            searcher.Show();
        }
    }
}
