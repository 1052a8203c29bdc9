/*
 * Edits and launches a text message: recipients come from typing or the phone's number chooser,
 * and the body comes from a separate Korean keyboard page that hands text back through
 * InputManager. Before leaving for the keyboard, and when the app is deactivated, both fields are
 * stored in App.PageSavedData under the SMS key and persisted to isolated storage. The Loaded
 * handler restores them and then applies any keyboard result. Pressing Back discards the saved
 * entry and detaches the deactivation handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SeldaNex.Library;
using System.Windows.Input;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using System.Collections.Generic;

namespace SeldaNex.Pages
{
    public partial class NewSMS : PhoneApplicationPage
    {
        /// <summary>
        /// One chooser instance is created in the constructor, and its Completed handler is
        /// attached there once.
        /// </summary>
        private PhoneNumberChooserTask phoneNumberChooserTask;

        public NewSMS()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(NewSMS_Loaded);
            phoneNumberChooserTask = new PhoneNumberChooserTask();
            phoneNumberChooserTask.Completed += new EventHandler<PhoneNumberResult>(phoneNumberChooserTask_Completed);

            // The subscription lasts until the Back key handler removes it, so the fields are
            // saved on deactivation while this page is in use.
            App.Application_DeactivatedReflactor += new Application_DeactivatedEventHandler(App_Application_DeactivatedReflactor);
        }

        /// <summary>
        /// Stores both fields in the shared dictionary and then writes the whole dictionary, which
        /// holds every page's entries, to application settings.
        /// </summary>
        private void SaveData()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            if(App.PageSavedData == null)
                App.PageSavedData = new Dictionary<App.CurrentPage, Dictionary<string, string>>();

            var bufferData = new Dictionary<string, string>();

            bufferData.Add("Recipients", this.Recipients.Text);
            bufferData.Add("Content", this.Content.Text);

            App.PageSavedData[App.CurrentPage.SMS] = bufferData;

            // Add is used only when the key is missing; otherwise the indexer replaces the stored
            // value.
            if (!settings.Contains("PageSavedData"))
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

        void App_Application_DeactivatedReflactor(object sender)
        {
            SaveData();
        }

        void NewSMS_Loaded(object sender, RoutedEventArgs e)
        {
            App.CurrentSeldaNexPage = App.CurrentPage.SMS;

            // The lookups below assume that both keys exist, which holds for any entry written by
            // SaveData.
            if(App.PageSavedData != null && App.PageSavedData.ContainsKey(App.CurrentPage.SMS) &&  App.PageSavedData[App.CurrentPage.SMS] != null )
            {
                this.Recipients.Text = App.PageSavedData[App.CurrentPage.SMS]["Recipients"];
                this.Content.Text = App.PageSavedData[App.CurrentPage.SMS]["Content"];
            }

            // 본문 부분
            if (InputManager.Instance.CurrentInputBlockType == InputManager.CurrentInputBlock.SMS_Content && !InputManager.Instance.StringBuffer.Equals("SeldaNexMsg:Cancel"))
            {
                // Only a real keyboard result replaces the body; the "SeldaNexMsg:Cancel" marker
                // means the keyboard was left without a result, so the restored or existing text
                // is kept.
                this.Content.Text = InputManager.Instance.StringBuffer;
            }

            // Resetting this here keeps a later Loaded event from applying the same keyboard
            // result again, and it lets OpenKeyboard open the keyboard again.
            InputManager.Instance.CurrentInputBlockType = InputManager.CurrentInputBlock.None;
        }

        /// <summary>
        /// Saving first lets the recipients survive the trip to the keyboard page. The sender must
        /// be a TextBlock.
        /// </summary>
        private void OpenKeyboard(object sender)
        {
            SaveData();

            TextBlock textBlock = sender as TextBlock;

            // Navigation happens only when no input round trip is already pending, so repeated
            // taps do not stack keyboard pages.
            if (InputManager.Instance.CurrentInputBlockType == InputManager.CurrentInputBlock.None)
            {
                InputManager.Instance.CurrentInputBlockType = InputManager.CurrentInputBlock.SMS_Content;
                InputManager.Instance.StringBuffer = textBlock.Text;
                NavigationService.Navigate(new Uri("/SeldaNex;component/Pages/KoreanKeyboard.xaml", UriKind.Relative));
            }
        }

        private void Recipients_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox.Text.Equals("수신"))
                textBox.Text = "";
        }

        private void AddRecipients_Click(object sender, RoutedEventArgs e)
        {
            if (this.Recipients.Text.Equals("수신"))
                this.Recipients.Text = "";

            phoneNumberChooserTask.Show();
        }

        /// <summary>
        /// Results other than OK, such as a cancelled chooser, leave the recipients unchanged.
        /// </summary>
        void phoneNumberChooserTask_Completed(object sender, PhoneNumberResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                // 이미 적용되어 있는 수신 번호가 있는 경우에는 "; "로 구분해서 추가
                if (string.IsNullOrEmpty(Recipients.Text))
                    this.Recipients.Text += Recipients.Text + e.PhoneNumber;
                else
                    this.Recipients.Text += "; " + e.PhoneNumber;
            }
        }

        /// <summary>
        /// Clears the placeholder literal so the keyboard starts with an empty buffer.
        /// </summary>
        private void Content_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;

            if (textBlock.Text.Equals("내용"))
                textBlock.Text = "";

            this.OpenKeyboard(sender);
        }

        // 전송 버튼 클릭시 검사하는 부분
        private void Send_Click(object sender, RoutedEventArgs e)
        {
            // The placeholder literal counts as empty.
            if (string.IsNullOrEmpty(Recipients.Text) || string.Equals("수신", Recipients.Text))
            {
                MessageBox.Show("수신 번호가 비었습니다.", "경고", MessageBoxButton.OK);
                return;
            }
            else if (string.IsNullOrEmpty(Content.Text))
            {
                MessageBox.Show("문자 내용이 비었습니다.", "경고", MessageBoxButton.OK);
                return;
            }

            // The compose task only opens the system messaging screen with these values filled in;
            // the user sends from there.
            SmsComposeTask smsComposeTask = new SmsComposeTask();
            smsComposeTask.To = Recipients.Text;
            smsComposeTask.Body = Content.Text;
            smsComposeTask.Show();
        }

        /// <summary>
        /// Clearing the entry means the next visit starts blank instead of restoring the old draft.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (App.PageSavedData != null)
                App.PageSavedData[App.CurrentPage.SMS] = null;
            // Removal with a new delegate works because delegates compare equal by target and
            // method.
            App.Application_DeactivatedReflactor -= new Application_DeactivatedEventHandler(App_Application_DeactivatedReflactor);
        }

        /// <summary>
        /// Only the visible fields are cleared; any saved entry stays until the next SaveData.
        /// </summary>
        private void Initialize_Click(object sender, RoutedEventArgs e)
        {
            this.Recipients.Text = string.Empty;
            this.Content.Text = string.Empty;
        }
    }
}
