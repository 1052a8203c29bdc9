// Stand-in for the Windows Phone SDK (Microsoft.Phone: pages, frame, lifecycle service, system tray,
// launchers and choosers) and its toolkit (ListPicker, TransitionFrame, RotateTransition).
// Launchers print what they would hand to the phone; choosers wait for the console's `choose` line.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using WindowsPhone;

namespace Microsoft.Phone.Controls
{
    // Distinct values: the app switches on each of them.
    public enum PageOrientation { None, Portrait, Landscape, PortraitUp, PortraitDown, LandscapeLeft, LandscapeRight }

    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; }
    }

    public class PhoneApplicationPage : UserControl
    {
        /// <summary>
        /// Every page gives the frame's service, even one that is not shown yet; on the phone a
        /// page's NavigationService is null until the page has been navigated to.
        /// </summary>
        public NavigationService NavigationService => PhoneHost.Frame?.NavigationService;
        public PageOrientation Orientation { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;
        public event EventHandler<CancelEventArgs> BackKeyPress;

        internal void Turn(PageOrientation orientation)
        {
            Orientation = orientation;
            OrientationChanged?.Invoke(this, new OrientationChangedEventArgs(orientation));
        }

        internal void RaiseBackKeyPress(CancelEventArgs e)
        {
            BackKeyPress?.Invoke(this, e);
        }
    }

    // The frame registers itself with the phone, which navigates it to the start page.
    public class PhoneApplicationFrame : ContentControl
    {
        public PhoneApplicationFrame()
        {
            NavigationService = new NavigationService(this);
            PhoneHost.Frame = this;
        }

        internal NavigationService NavigationService { get; }
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        internal void RaiseNavigated(NavigationEventArgs e)
        {
            Navigated?.Invoke(this, e);
        }

        internal void RaiseNavigationFailed(NavigationFailedEventArgs e)
        {
            NavigationFailed?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Plays no page transitions, unlike the toolkit's TransitionFrame, which animates pages in and
    /// out on navigation.
    /// </summary>
    public class TransitionFrame : PhoneApplicationFrame
    {
    }

    [ContentProperty("Items")]
    public class ListPicker : Control
    {
        int selectedIndex = -1;

        public List<object> Items { get; } = new List<object>();
        internal object SelectedItem => selectedIndex >= 0 && selectedIndex < Items.Count ? Items[selectedIndex] : null;
        public event SelectionChangedEventHandler SelectionChanged;

        // SelectionChanged is raised only when the index changes.
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                    return;
                selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        /// <summary>
        /// A fixed size of zero width and 72 height, whatever the items are, while the toolkit's
        /// ListPicker measures its template.
        /// </summary>
        protected override Size MeasureOverride(Size available)
        {
            return new Size(0, 72);
        }
    }

    public class ListPickerItem : ContentControl
    {
    }

    public enum RotateTransitionMode { In90Clockwise, In90Counterclockwise, In180Clockwise, In180Counterclockwise }

    public interface ITransition
    {
        event EventHandler Completed;
        void Begin();
        void Stop();
    }

    public class RotateTransition
    {
        public RotateTransitionMode Mode { get; set; }

        public ITransition GetTransition(UIElement element)
        {
            return new Transition();
        }

        // Nothing is drawn, so a transition completes as soon as it begins.
        class Transition : ITransition
        {
            public event EventHandler Completed;

            public void Begin()
            {
                Completed?.Invoke(this, EventArgs.Empty);
            }

            /// <summary>
            /// Stopping does nothing here, since Begin has already raised Completed.
            /// </summary>
            public void Stop()
            {
            }
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void RaiseActivated()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        internal void RaiseDeactivated()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }

        internal void RaiseClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Attached(true);
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum TaskResult { None, OK, Cancel }

    public class TaskEventArgs : EventArgs
    {
        public TaskResult TaskResult { get; internal set; }
    }

    public class PhoneNumberResult : TaskEventArgs
    {
        public string PhoneNumber { get; internal set; }
    }

    public class EmailResult : TaskEventArgs
    {
        public string Email { get; internal set; }
    }

    // Show prints a prompt; the next `choose VALUE` completes it with OK, a bare `choose` cancels.
    public abstract class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs, new()
    {
        public event EventHandler<TTaskEventArgs> Completed;

        public void Show()
        {
            PhoneHost.Choose(Prompt, value =>
            {
                var result = new TTaskEventArgs { TaskResult = value == null ? TaskResult.Cancel : TaskResult.OK };
                Fill(result, value);
                Completed?.Invoke(this, result);
            });
        }

        internal abstract string Prompt { get; }
        internal abstract void Fill(TTaskEventArgs result, string value);
    }

    public class PhoneNumberChooserTask : ChooserBase<PhoneNumberResult>
    {
        internal override string Prompt => "PhoneNumberChooserTask: choose a phone number";

        internal override void Fill(PhoneNumberResult result, string value)
        {
            result.PhoneNumber = value;
        }
    }

    public class EmailAddressChooserTask : ChooserBase<EmailResult>
    {
        internal override string Prompt => "EmailAddressChooserTask: choose an e-mail address";

        internal override void Fill(EmailResult result, string value)
        {
            result.Email = value;
        }
    }

    public class SmsComposeTask
    {
        public string To { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            PhoneHost.Launch("SmsComposeTask To: " + To + " | Body: " + Body);
        }
    }

    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Cc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            PhoneHost.Launch("EmailComposeTask To: " + To + " | Cc: " + Cc + " | Subject: " + Subject + " | Body: " + Body);
        }
    }

    public class SearchTask
    {
        public string SearchQuery { get; set; }

        public void Show()
        {
            PhoneHost.Launch("SearchTask SearchQuery: " + SearchQuery);
        }
    }

    // Its callers hand the address encoded once; the browser opens it decoded.
    public class WebBrowserTask
    {
        public string URL { get; set; }

        public void Show()
        {
            PhoneHost.Launch("WebBrowserTask opens: " + System.Net.HttpUtility.UrlDecode(URL));
        }
    }
}
