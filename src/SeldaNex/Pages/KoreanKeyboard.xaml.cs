/*
 * Page that hosts the Hangul keyboard control and passes the typed text back to the calling page.
 * On load it fills the input box and keyboard from a saved draft in App.PageSavedData, or else
 * from InputManager's shared buffer. It then applies the three-character setting string and the
 * current orientation's layout. While the page is current, app deactivation saves the draft to
 * isolated storage. Completing, cancelling or pressing back writes the result into
 * InputManager.StringBuffer, clears the draft and removes the deactivation handler.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

using SeldaNex.Classes;
using SeldaNex.Library;
using KoreanText;

namespace SeldaNex.Pages
{
    public partial class KoreanKeyboard : PhoneApplicationPage
    {
        /// <summary>
        /// Previous orientation, passed to the animation helper so it knows where the rotation
        /// starts; it holds its default value until the first change is handled.
        /// </summary>
        private PageOrientation lastOrientation;

        // 생성자
        public KoreanKeyboard()
        {
            InitializeComponent();

            // 현재 문서가 Loaded Event 일 때 실행
            Loaded += new RoutedEventHandler(KoreanKeyboard_Loaded);
            OrientationChanged += new EventHandler<OrientationChangedEventArgs>(KoreanKeyboard_OrientationChanged);

            // Stays subscribed until setString removes it, so every deactivation before then runs
            // the save handler.
            App.Application_DeactivatedReflactor += new Application_DeactivatedEventHandler(App_Application_DeactivatedReflactor);
        }

        // 화면 방향 변경 시 키보드 배치 변경
        void KoreanKeyboard_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Records the orientation app-wide as well as on this page.
            App.Orientation = e.Orientation;

            if (e.Orientation == PageOrientation.Landscape
                || e.Orientation == PageOrientation.LandscapeLeft
                || e.Orientation == PageOrientation.LandscapeRight)
            {
                CheckboxPanel.Visibility = Visibility.Collapsed;

                // Each step has its own try so that an exception, which is discarded, doesn't skip
                // the margin change or the animation.
                try
                {
                    if (Hangul_Keyboard.SelectedGrid.Name == KeyboardName.KOR_EASYHANGUL.ToString())
                        Hangul_Keyboard.SetKOR_EASYHANGUL(false);
                }
                catch (Exception ex)
                {
                    ex.StackTrace.ToString();
                }

                try
                {
                    Hangul_Keyboard.OverlayMargin = new Point(35, -120);
                }
                catch (Exception ex)
                {
                    ex.StackTrace.ToString();
                }
            }
            else
            {
                CheckboxPanel.Visibility = Visibility.Visible;

                try
                {
                    // Back in portrait, a QWERTY grid while the picker shows the first keyboard
                    // returns to the easy layout.
                    if (Hangul_Keyboard.SelectedGrid.Name.Contains("KOR_QWERTY") && KeyboardPicker.SelectedIndex == 0)
                        Hangul_Keyboard.SetKOR_EASYHANGUL(true);
                }
                catch (Exception ex)
                {
                    ex.StackTrace.ToString();
                }

                try
                {
                    Hangul_Keyboard.OverlayMargin = new Point(0, -90);
                }
                catch (Exception ex)
                {
                    ex.StackTrace.ToString();
                }
            }

            StaticMethods.ApplyOrientationAnimating(lastOrientation, e);
            // Updated only after the animation so the helper sees the old and new orientations.
            lastOrientation = e.Orientation;
        }

        void App_Application_DeactivatedReflactor(object sender)
        {
            // Saves only while App.CurrentSeldaNexPage marks the keyboard as showing, since the
            // handler stays subscribed while other pages are current.
            if (App.CurrentSeldaNexPage != App.CurrentPage.Keyboard)
                return;

            // 어플리케이션 설정 옵션 액세스
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

            if (App.PageSavedData == null)
                App.PageSavedData = new Dictionary<App.CurrentPage, Dictionary<string, string>>();

            // The cursor marker is stripped so that a restored draft doesn't carry it into the
            // text.
            Dictionary<string, string> keyboardData = new Dictionary<string, string>()
            {
                { "InputTextBox", InputTextBox.Text.Replace("\u0591", string.Empty) },
                { "InitialString", Hangul_Keyboard.InitialString },
            };

            // 현재 페이지 정보 저장
            App.PageSavedData[App.CurrentPage.Keyboard] = keyboardData;

            // Adds the key the first time and overwrites it afterwards; Save writes the settings
            // to isolated storage in both cases.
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

        // 현재 문서가 Loaded Event 일 때 실행
        void KoreanKeyboard_Loaded(object sender, RoutedEventArgs e)
        {
            // 현재 페이지 정보 저장
            App.CurrentSeldaNexPage = App.CurrentPage.Keyboard;

            // 저장된 입력 내용이 있으면 복원, 없으면 전달받은 문자열 사용
            if (App.PageSavedData != null
                && App.PageSavedData.ContainsKey(App.CurrentPage.Keyboard)
                && App.PageSavedData[App.CurrentPage.Keyboard] != null)
            {
                InputTextBox.Text = App.PageSavedData[App.CurrentPage.Keyboard]["InputTextBox"];
                // The keyboard gets the same text so that further typing continues from it.
                Hangul_Keyboard.SetText(App.PageSavedData[App.CurrentPage.Keyboard]["InputTextBox"]);
            }
            else
            {
                // The calling page puts its current text in StringBuffer before navigating here.
                Hangul_Keyboard.SetText(InputManager.Instance.StringBuffer);
                InputTextBox.Text = InputManager.Instance.StringBuffer;
            }

            // App.Settings must have at least three characters, with a digit from 1 to 3 first,
            // because SetKeyboardStatus reads those positions.
            SetKeyboardStatus(App.Settings);

            // Calling the handler directly applies the layout for the starting orientation and
            // sets lastOrientation for the first real change.
            KoreanKeyboard_OrientationChanged(sender, new OrientationChangedEventArgs(Orientation));

            // Subscribed after SetKeyboardStatus has set SelectedIndex, so the starting value
            // doesn't trigger the handler that rewrites App.Settings.
            KeyboardPicker.SelectionChanged += new SelectionChangedEventHandler(KeyboardPicker_SelectionChanged);
        }

        // 입력 결과 전달 후 페이지 정보 정리
        private void setString(string input)
        {
            // The calling page reads this shared buffer in its Loaded handler after GoBack.
            InputManager.Instance.StringBuffer = input;

            // Clears the saved input so the next time the keyboard opens it starts from the new
            // buffer instead of the old text. There is none while no page has saved a draft.
            if (App.PageSavedData != null && App.PageSavedData.ContainsKey(App.CurrentPage.Keyboard))
                App.PageSavedData[App.CurrentPage.Keyboard] = null;

            // A new delegate with the same target and method compares equal, so this removes the
            // earlier subscription.
            App.Application_DeactivatedReflactor -= new Application_DeactivatedEventHandler(App_Application_DeactivatedReflactor);
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Back navigation passes the typed text back just like the complete button does.
            setString(InputTextBox.Text.Replace("\u0591", string.Empty));
        }

        // 입력 완료
        private void CompleteButton_Click(object sender, RoutedEventArgs e)
        {
            // When there is no page to return to, the button does nothing and the text is kept.
            if (NavigationService.CanGoBack)
            {
                setString(InputTextBox.Text.Replace("\u0591", string.Empty));
                NavigationService.GoBack();
            }
        }

        // 입력 취소
        private void CancleButton_Click(object sender, RoutedEventArgs e)
        {
            if (NavigationService.CanGoBack)
            {
                // This sentinel replaces the text; the search page checks for it and keeps its
                // previous keyword.
                setString("SeldaNexMsg:Cancel");
                NavigationService.GoBack();
            }
        }

        // 키보드에서 입력된 문자열 표시 (커서 표시 문자 포함)
        private void Hangul_Keyboard_HangulTextInputCompleted(object sender, string input)
        {
            // The marker is removed again by Replace wherever the text leaves this page.
            InputTextBox.Text = input + "\u0591";

            // Scrolls to the bottom only once the text is taller than the visible area.
            if (InputTextBoxScrollViewer.ViewportHeight < InputTextBox.ActualHeight)
                InputTextBoxScrollViewer.ScrollToVerticalOffset(InputTextBox.ActualHeight);
        }

        // 소리, 진동 옵션 변경
        private void checkbox_Checked(object sender, RoutedEventArgs e)
        {
            // Builds the setting string as picker index + 1, then sound and vibration as 1 or 0.
            // For example, index 1 with sound on and vibration off gives "210".
            string setting = string.Empty;
            setting += (KeyboardPicker.SelectedIndex + 1);

            if (checkbox_Sound.IsChecked == true)
                setting += "1";
            else if (checkbox_Sound.IsChecked == false)
                setting += "0";

            if (checkbox_Vibrate.IsChecked == true)
                setting += "1";
            else if (checkbox_Vibrate.IsChecked == false)
                setting += "0";

            App.Settings = setting;
            SetKeyboardStatus(App.Settings);
        }

        // 설정 값(키보드 종류, 소리, 진동)을 키보드에 적용
        private void SetKeyboardStatus(string settingValue)
        {
            // The first digit minus one gives the picker index; "210" selects index 1. Index 1 and
            // index 2 both set KOR_QWERTY_LOWER.
            KeyboardPicker.SelectedIndex = Convert.ToInt32(settingValue.Substring(0, 1)) - 1;

            if (KeyboardPicker.SelectedIndex == 0)
                Hangul_Keyboard.CurrentKeyboardName = KeyboardName.KOR_EASYHANGUL;
            else if (KeyboardPicker.SelectedIndex == 1)
                Hangul_Keyboard.CurrentKeyboardName = KeyboardName.KOR_QWERTY_LOWER;
            else if (KeyboardPicker.SelectedIndex == 2)
                Hangul_Keyboard.CurrentKeyboardName = KeyboardName.KOR_QWERTY_LOWER;

            checkbox_Sound.IsChecked = settingValue[1] == '1';
            // IsChecked was just set from a bool, so Value holds it.
            Hangul_Keyboard.IsSoundOn = checkbox_Sound.IsChecked.Value;

            checkbox_Vibrate.IsChecked = settingValue[2] == '1';
            Hangul_Keyboard.IsVibrationOn = checkbox_Vibrate.IsChecked.Value;
        }

        // 키보드 종류 변경
        private void KeyboardPicker_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the setting string the same way as checkbox_Checked, using the newly
            // selected index.
            string setting = string.Empty;
            setting += (KeyboardPicker.SelectedIndex + 1);

            if (checkbox_Sound.IsChecked == true)
                setting += "1";
            else if (checkbox_Sound.IsChecked == false)
                setting += "0";

            if (checkbox_Vibrate.IsChecked == true)
                setting += "1";
            else if (checkbox_Vibrate.IsChecked == false)
                setting += "0";

            App.Settings = setting;
            SetKeyboardStatus(App.Settings);
        }
    }
}
