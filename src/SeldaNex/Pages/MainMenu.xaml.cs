/*
 * Main menu page. Three buttons navigate to the SMS, mail and search composing pages. On
 * construction it starts a device check; a negative result outside a debugger shows a message and
 * quits the app.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using LGAppCommonLibrary;
using System.Diagnostics;

namespace SeldaNex.Pages
{
    public partial class MainMenu : PhoneApplicationPage
    {
        public MainMenu()
        {
            InitializeComponent();
            CheckIfLGDevice.StartChecking(LayoutRoot, NotLGDevice);
            this.Loaded += new RoutedEventHandler(MainMenu_Loaded);
        }

        void MainMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // Recorded so that App's Deactivated handler persists MainMenu as the current page.
            App.CurrentSeldaNexPage = App.CurrentPage.MainMenu;
        }

        private void Button01_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SeldaNex;component/Pages/NewSMS.xaml", UriKind.Relative));
        }

        private void Button02_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SeldaNex;component/Pages/NewMail.xaml", UriKind.Relative));
        }

        private void Button03_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/SeldaNex;component/Pages/NewSearch.xaml", UriKind.Relative));
        }

        void NotLGDevice(Boolean result)
        {
            // The result is handled through the Dispatcher so the message box and Quit run on the
            // UI thread. Quit throws an exception that App's unhandled-exception handler passes
            // over without a debugger break.
            Dispatcher.BeginInvoke(() =>
                    {
                        if (!result && !Debugger.IsAttached)
                        {
                                MessageBox.Show("This is not Contoso device");
                                App.Quit();
                        }
                    });
           
        }
    }
}
