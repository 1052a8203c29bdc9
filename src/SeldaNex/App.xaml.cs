using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Threading;
using System.Collections.Generic;
using System.IO.IsolatedStorage;

namespace SeldaNex
{
    public partial class App : Application
    {
        public enum CurrentPage
        {
            None,
            SMS,
            Search,
            Mail,
            MainMenu,
            Keyboard
        }
        /// <summary>
        /// Holds each page's unsent field values keyed by page; pages must tolerate a null value
        /// here, since it is only created on launch or restored on activation, and Closing stores
        /// null in its place.
        /// </summary>
        public static Dictionary<CurrentPage, Dictionary<string, string>> PageSavedData;
        /// <summary>
        /// Saved on deactivation and restored on activation so the app knows which page was active
        /// before it was sent to the background.
        /// </summary>
        public static CurrentPage CurrentSeldaNexPage;
        static string settings;

        /// <summary>
        /// Ends the app by throwing an exception that Application_UnhandledException deliberately
        /// ignores, so it never returns to the caller.
        /// </summary>
        public static void Quit()
        {
            throw new QuitException();
        }

        public static PageOrientation Orientation
        {
            get;
            set;
        }
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// The getter always reads straight from isolated storage and falls back to "111" when
        /// nothing is stored, so the static field is written but never read back.
        /// </summary>
        public static string Settings
        {
            get
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains("Settings"))
                    return IsolatedStorageSettings.ApplicationSettings["Settings"] as string;
                else
                    return "111";
            }
            set
            {
                settings = value;
                // Add is used only for a missing key; writing through the indexer for an existing
                // key replaces the value, and Save persists either change at once.
                if (!IsolatedStorageSettings.ApplicationSettings.Contains("Settings"))
                {
                    IsolatedStorageSettings.ApplicationSettings.Add("Settings", settings);
                    IsolatedStorageSettings.ApplicationSettings.Save();
                }
                else
                {
                    IsolatedStorageSettings.ApplicationSettings["Settings"] = value;
                    IsolatedStorageSettings.ApplicationSettings.Save();
                }

            }
        }
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;
            

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Current.Host.Settings.EnableFrameRateCounter = true;
            }
            
            InitializeComponent();
            InitializePhoneApplication();
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // A fresh launch starts with no drafts; Activated does not run on launch, so this is
            // the only initialisation on that path.
            PageSavedData = new Dictionary<CurrentPage, Dictionary<string, string>>();
            CurrentSeldaNexPage = CurrentPage.None;
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // Drafts written by a page's SaveData are restored here; a null value stored by
            // Closing is skipped, leaving the in-memory dictionary as it was.
            if (settings.Contains("PageSavedData") && settings["PageSavedData"] != null)
            {
                PageSavedData = settings["PageSavedData"] as Dictionary<CurrentPage, Dictionary<string, string>>;
            }
            if (settings.Contains("CurrentSeldaNexPage") && settings["CurrentSeldaNexPage"] != null)
            {
                // The page is stored as the enum value itself, so the cast must match the type
                // written in Application_Deactivated.
                CurrentSeldaNexPage = (CurrentPage)settings["CurrentSeldaNexPage"];
            }
            if (settings.Contains("CurrentInputBlockType") && settings["CurrentInputBlockType"] != null)
            {
                // Restoring the input target lets a page loaded after reactivation know which
                // field the keyboard was editing.
                SeldaNex.Library.InputManager.Instance.CurrentInputBlockType = (SeldaNex.Library.InputManager.CurrentInputBlock)settings["CurrentInputBlockType"];
            }
        }
        /// <summary>
        /// Pages subscribe to this to save their drafts when the app is sent to the background.
        /// </summary>
        public static event Application_DeactivatedEventHandler Application_DeactivatedReflactor;
        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (!settings.Contains("CurrentSeldaNexPage"))
            {
                settings.Add("CurrentSeldaNexPage", CurrentSeldaNexPage);
                settings.Save();
            }
            else
            {
                settings["CurrentSeldaNexPage"] = CurrentSeldaNexPage;
                settings.Save();
            }
            if (!settings.Contains("CurrentInputBlockType"))
            {
                settings.Add("CurrentInputBlockType", SeldaNex.Library.InputManager.Instance.CurrentInputBlockType);
                settings.Save();
            }
            else
            {
                settings["CurrentInputBlockType"] = SeldaNex.Library.InputManager.Instance.CurrentInputBlockType;
                settings.Save();
            }
            // Raised after the app's own state is saved, so page handlers run last.
            OnApplication_DeactivatedCompleted(this);
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // Clearing the drafts on a normal close means only a background pause carries unsent
            // text into the next session.
            if (!settings.Contains("PageSavedData"))
            {
                settings.Add("PageSavedData", null);
                settings.Save();
            }
            else
            {
                settings["PageSavedData"] = null;
                settings.Save();
            }
        }
        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Swallowing QuitException is what lets App.Quit end the app without breaking into the
            // debugger.
            if (e.ExceptionObject is QuitException) return;

            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
        /// <summary>
        /// The handler is copied to a local first so an unsubscribe between the null check and the
        /// call cannot leave a null delegate.
        /// </summary>
        protected virtual void OnApplication_DeactivatedCompleted(Object sender)
        {
            Application_DeactivatedEventHandler handler = Application_DeactivatedReflactor;
            if (handler != null)
                handler(sender);
        }
        /// <summary>
        /// Private marker type whose only job is to be recognised and ignored by the
        /// unhandled-exception handler.
        /// </summary>
        class QuitException : Exception
        {
            public QuitException()
            {
            }
        }
    }
}
