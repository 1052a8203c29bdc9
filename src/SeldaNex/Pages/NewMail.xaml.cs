/*
 * Mail composing page that keeps a four-field draft (recipients, CC, subject, body) across
 * keyboard trips and app deactivation. Tapping the subject or body saves the draft, hands that
 * field's text and block type to the shared InputManager, and navigates to the keyboard page. On
 * return, Loaded restores the draft and then overwrites the one edited field with the returned
 * buffer. The draft lives in App.PageSavedData under the Mail key and is written to isolated
 * storage before each keyboard trip and on App's deactivation event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using System.Collections.Generic;

namespace SeldaNex.Pages
{
    public partial class NewMail : PhoneApplicationPage
    {
        /// <summary>
        /// Separate chooser instances let each Completed handler know whether the picked address
        /// goes to To or CC.
        /// </summary>
        private EmailAddressChooserTask ToEmailAddressChooserTask;
        private EmailAddressChooserTask CcEmailAddressChooserTask;
        public NewMail()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(NewMail_Loaded);
            
            ToEmailAddressChooserTask = new EmailAddressChooserTask();
            ToEmailAddressChooserTask.Completed += new EventHandler<EmailResult>(ToEmailAddressChooserTask_Completed);

            CcEmailAddressChooserTask = new EmailAddressChooserTask();
            CcEmailAddressChooserTask.Completed += new EventHandler<EmailResult>(CcEmailAddressChooserTask_Completed);

            // The static event keeps this page saving its draft on deactivation, and holds a
            // reference to the page, until Back unsubscribes it.
            SeldaNex.App.Application_DeactivatedReflactor += new Application_DeactivatedEventHandler(App_Application_DeactivatedReflactor);
        }
        /// <summary>
        /// A fresh dictionary is built from all four field texts, so the Mail entry always has
        /// every key that Loaded indexes. The whole shared PageSavedData, including other pages'
        /// entries, then replaces the stored copy.
        /// </summary>
        private void SaveData()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (SeldaNex.App.PageSavedData == null)
                SeldaNex.App.PageSavedData = new Dictionary<SeldaNex.App.CurrentPage, Dictionary<string, string>>();
            Dictionary<string, string> mailInfo = new Dictionary<string, string>();
            mailInfo["Recipients"] = this.Recipients.Text;
            mailInfo["CC"] = this.CC.Text;
            mailInfo["Subject"] = this.Subject.Text;
            mailInfo["Content"] = this.Content.Text;
            SeldaNex.App.PageSavedData[SeldaNex.App.CurrentPage.Mail] = mailInfo;
            if (!settings.Contains("PageSavedData"))
            {
                settings.Add("PageSavedData", SeldaNex.App.PageSavedData);
                settings.Save();
            }
            else
            {
                settings["PageSavedData"] = SeldaNex.App.PageSavedData;
                settings.Save();
            }
        }
        void App_Application_DeactivatedReflactor(object sender)
        {
            SaveData();
        }

        void NewMail_Loaded(object sender, RoutedEventArgs e)
        {
            App.CurrentSeldaNexPage = App.CurrentPage.Mail;

            // The Mail entry can be missing or null, because Back sets it to null and App's
            // Closing clears the stored dictionary.
            if (SeldaNex.App.PageSavedData != null && SeldaNex.App.PageSavedData.ContainsKey(SeldaNex.App.CurrentPage.Mail)
                && SeldaNex.App.PageSavedData[SeldaNex.App.CurrentPage.Mail] != null)
            {
                Recipients.Text = SeldaNex.App.PageSavedData[SeldaNex.App.CurrentPage.Mail]["Recipients"];
                CC.Text = SeldaNex.App.PageSavedData[SeldaNex.App.CurrentPage.Mail]["CC"];
                Subject.Text = SeldaNex.App.PageSavedData[SeldaNex.App.CurrentPage.Mail]["Subject"];
                Content.Text = SeldaNex.App.PageSavedData[SeldaNex.App.CurrentPage.Mail]["Content"];
            }
            // Text coming back from the keyboard overrides the restored draft for the one field
            // being edited; the "SeldaNexMsg:Cancel" marker means the edit was abandoned and the
            // saved text stays.
            if (SeldaNex.Library.InputManager.Instance.CurrentInputBlockType == SeldaNex.Library.InputManager.CurrentInputBlock.Mail_Subject
                && !SeldaNex.Library.InputManager.Instance.StringBuffer.Equals("SeldaNexMsg:Cancel"))
                Subject.Text = SeldaNex.Library.InputManager.Instance.StringBuffer;
            else if (SeldaNex.Library.InputManager.Instance.CurrentInputBlockType == SeldaNex.Library.InputManager.CurrentInputBlock.Mail_Content
                && !SeldaNex.Library.InputManager.Instance.StringBuffer.Equals("SeldaNexMsg:Cancel"))
                Content.Text = SeldaNex.Library.InputManager.Instance.StringBuffer;

            // Resetting to None stops a later Loaded with no keyboard trip in between from
            // reapplying the buffer over the restored draft.
            SeldaNex.Library.InputManager.Instance.CurrentInputBlockType = SeldaNex.Library.InputManager.CurrentInputBlock.None;
        }
        /// <summary>
        /// SaveData runs first so the draft survives leaving the page. The tapped TextBlock's text
        /// seeds the keyboard buffer, so sender must be a TextBlock.
        /// </summary>
        private void OpenKeyboard(Object sender)
        {
            SaveData();
            SeldaNex.Library.InputManager.Instance.StringBuffer = (sender as TextBlock).Text;
            this.NavigationService.Navigate(new Uri("/SeldaNex;component/Pages/KoreanKeyboard.xaml", UriKind.Relative));
        }
        private void Recipients_GotFocus(object sender, RoutedEventArgs e)
        {
            // The placeholder is cleared on focus so typed text does not append to it.
            if ((sender as TextBox).Text == "수신")
                (sender as TextBox).Text = "";
            
        }

        private void AddRecipients_Click(object sender, RoutedEventArgs e)
        {
            if (Recipients.Text == "수신")
                Recipients.Text = "";
            ToEmailAddressChooserTask.Show();
        }

        /// <summary>
        /// The chosen address is appended, with "; " between it and any existing text. An existing
        /// first address plus a chosen second gives "first; second". A cancelled choice changes
        /// nothing.
        /// </summary>
        void ToEmailAddressChooserTask_Completed(object sender, EmailResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                if (string.IsNullOrEmpty(Recipients.Text))
                {
                    Recipients.Text += e.Email;
                }
                else
                {
                    Recipients.Text += "; " + e.Email;
                }
            }
        }

        private void CC_GotFocus(object sender, RoutedEventArgs e)
        {
            if ((sender as TextBox).Text == "참조")
                (sender as TextBox).Text = "";
        }

        private void AddCC_Click(object sender, RoutedEventArgs e)
        {
            if (CC.Text == "참조")
                CC.Text = "";

            CcEmailAddressChooserTask.Show(); 
        }

        void CcEmailAddressChooserTask_Completed(object sender, EmailResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                if (string.IsNullOrEmpty(CC.Text))
                {
                    CC.Text +=  e.Email;
                }
                else
                {
                    CC.Text += "; " + e.Email;
                }
            }
        }

        private void Subject_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((sender as TextBlock).Text == "제목")
                (sender as TextBlock).Text = "";
            // The block type must be set before OpenKeyboard so Loaded on return knows which field
            // receives the buffer. App's Deactivated also persists it.
            SeldaNex.Library.InputManager.Instance.CurrentInputBlockType = SeldaNex.Library.InputManager.CurrentInputBlock.Mail_Subject;

            this.OpenKeyboard(sender);
        }

        private void Content_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((sender as TextBlock).Text == "내용")
                (sender as TextBlock).Text = "";
            SeldaNex.Library.InputManager.Instance.CurrentInputBlockType = SeldaNex.Library.InputManager.CurrentInputBlock.Mail_Content;

            this.OpenKeyboard(sender);
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask mail = new EmailComposeTask();

            // A recipient field still showing its placeholder counts as empty, and sending stops.
            if (string.IsNullOrEmpty(Recipients.Text) || string.Equals("수신",Recipients.Text))
            {
                MessageBox.Show("수신 주소가 비었습니다.", "경고", MessageBoxButton.OK);
                return;
            }

            // Placeholders still shown are cleared, so they are neither sent nor taken for a subject.
            if (CC.Text == "참조")
                CC.Text = "";
            if (Subject.Text == "제목")
                Subject.Text = "";
            if (Content.Text == "내용")
                Content.Text = "";

            // Because placeholders were just cleared, a subject still showing its placeholder also
            // reaches this confirmation. Cancel aborts the send.
            if (string.IsNullOrEmpty(Subject.Text))
            {
                if (MessageBox.Show("메일 제목이 비었습니다. 그대로 보내시겠습니까?", "경고", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    return;
                }
            }
            
            mail.To = Recipients.Text;
            mail.Cc = CC.Text;
            mail.Subject = Subject.Text;
            mail.Body = Content.Text;
            mail.Show();
        }

        /// <summary>
        /// Fields become empty rather than showing placeholders. The saved draft stays as it is
        /// until the next SaveData.
        /// </summary>
        private void Initial_Click(object sender, RoutedEventArgs e)
        {
            Content.Text = string.Empty;
            Subject.Text = string.Empty;
            Recipients.Text = string.Empty;
            CC.Text = string.Empty;
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Discards the Mail draft so leaving with Back starts the next visit empty; there is
            // none while no page has saved a draft.
            if (SeldaNex.App.PageSavedData != null)
                SeldaNex.App.PageSavedData[SeldaNex.App.CurrentPage.Mail] = null;
            // Removing a new delegate works because delegates compare by target and method, so it
            // matches the handler added in the constructor.
            SeldaNex.App.Application_DeactivatedReflactor -= new Application_DeactivatedEventHandler(App_Application_DeactivatedReflactor);
        }
    }
}
