// Stand-in for the phone itself: it starts the app (Launching or Activated), holds the frame the app
// registers and its screen, and turns console lines into taps, text, key touches, the Back key,
// rotation, chooser answers and deactivation, printing the screen after each.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;

namespace WindowsPhone
{
    public class PhoneHost
    {
        static PhoneHost current;
        readonly TextReader input;
        readonly TextWriter output;
        Action<string> chooser;
        int timestamp;
        bool ended;

        PhoneHost(TextReader input, TextWriter output)
        {
            this.input = input;
            this.output = output;
        }

        internal static PhoneApplicationFrame Frame { get; set; }
        internal static Size Screen { get; private set; }
        internal static string StorageFolder => Path.Combine(AppContext.BaseDirectory, "IsolatedStorage");
        static string PagesFile => Path.Combine(StorageFolder, "pages.txt");

        // args: a page such as /Pages/NewSMS.xaml to start there, or --activate to return to the app
        // left with `deactivate`; none starts at the manifest's DefaultTask page.
        public static void Run(Type appType, string[] args, TextReader input, TextWriter output)
        {
            current = new PhoneHost(input, output);
            current.Start(appType, args);
        }

        void Start(Type appType, string[] args)
        {
            Frame = null;
            Screen = new Size(480, 800);
            Touch.Reset();
            Dispatcher.Current.Clear();
            IsolatedStorageSettings.Reset();
            // The page stack saved by `deactivate` serves one activation; a new launch discards it.
            var saved = File.Exists(PagesFile) ? File.ReadAllLines(PagesFile) : null;
            if (saved != null)
                File.Delete(PagesFile);
            if (!args.Contains("--activate"))
                saved = null;
            string page = args.FirstOrDefault(a => a.StartsWith("/")) ?? "/" + DefaultTask();
            if (!Do(() =>
                {
                    XamlReader.Create(appType);
                    if (saved != null)
                    {
                        PhoneApplicationService.Current.RaiseActivated();
                        Frame.NavigationService.Restore(saved.Select(line => new Uri(line, UriKind.Relative)).ToList());
                    }
                    else
                    {
                        PhoneApplicationService.Current.RaiseLaunching();
                        Frame.NavigationService.Navigate(new Uri(page, UriKind.Relative));
                    }
                }))
                return;
            Idle();
            string line;
            while (!ended && (line = input.ReadLine()) != null)
            {
                if (Do(() => Command(line.Trim())))
                    Idle();
            }
            if (!ended)
                Do(Close);
        }

        static string DefaultTask()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
            return (string)manifest.Descendants().First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage");
        }

        // Runs what the phone calls into the app; an exception it lets escape goes to
        // Application.UnhandledException and, not handled there, ends the app.
        bool Do(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                if (Application.Current == null || !Application.Current.Handle(e))
                {
                    output.WriteLine("app ended: " + e.GetType().Name + ": " + e.Message);
                    ended = true;
                }
            }
            return !ended;
        }

        // Prints the screen, then runs the work queued on the dispatcher.
        void Idle()
        {
            var page = (PhoneApplicationPage)Frame.Content;
            FrameworkElement.LayOut(Frame);
            output.WriteLine("== " + Frame.NavigationService.CurrentSource + " " + page.Orientation + " ==");
            Print(page);
            while (!ended && Dispatcher.Current.TryDequeue(out var work))
                Do(work);
        }

        void Print(FrameworkElement element)
        {
            if (element.Visibility == Visibility.Collapsed)
                return;
            string text = element is TextBlock block ? block.Text
                : element is TextBox box ? box.Text
                : element is CheckBox check ? (check.IsChecked == true ? "[x] " : "[ ] ") + check.Content
                : element is ListPicker picker ? ((picker.SelectedItem as ContentControl)?.Content ?? picker.SelectedItem)?.ToString()
                : element is Button button ? button.Content?.ToString()
                : null;
            if (!string.IsNullOrEmpty(element.Name) || !string.IsNullOrEmpty(text))
                output.WriteLine((string.IsNullOrEmpty(element.Name) ? "" : element.Name + " ") + "[" + element.GetType().Name + "]" + (string.IsNullOrEmpty(text) ? "" : ": " + text));
            foreach (var child in element.VisualChildren)
                Print(child);
        }

        void Command(string line)
        {
            var words = line.Split(' ', 3);
            string verb = words[0], name = words.Length > 1 ? words[1] : null, rest = words.Length > 2 ? words[2] : null;
            var page = (PhoneApplicationPage)Frame.Content;
            switch (verb)
            {
                case "tap":
                    var element = Find<FrameworkElement>(name);
                    if (element is Button button)
                        button.RaiseClick();
                    else if (element is CheckBox check)
                        check.IsChecked = check.IsChecked != true;
                    else if (element is TextBox box)
                        box.Focus();
                    else
                        element?.RaiseMouseLeftButtonUp();
                    break;
                case "text":
                    var textBox = Find<TextBox>(name);
                    if (textBox != null)
                        textBox.Text = rest ?? string.Empty;
                    break;
                case "pick" when int.TryParse(rest, out var index):
                    var picker = Find<ListPicker>(name);
                    if (picker != null)
                        picker.SelectedIndex = index;
                    break;
                case "key":
                    foreach (var tag in line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1))
                        Key(tag);
                    break;
                case "back":
                    var cancel = new CancelEventArgs();
                    page.RaiseBackKeyPress(cancel);
                    if (cancel.Cancel)
                        break;
                    if (page.NavigationService.CanGoBack)
                        page.NavigationService.GoBack();
                    else
                        Close();
                    break;
                case "rotate" when Enum.TryParse<PageOrientation>(name, out var orientation) && orientation != PageOrientation.None:
                    bool landscape = orientation.ToString().StartsWith("Landscape");
                    if (page.SupportedOrientations == SupportedPageOrientation.PortraitOrLandscape
                        || (page.SupportedOrientations == SupportedPageOrientation.Landscape) == landscape)
                    {
                        Screen = landscape ? new Size(800, 480) : new Size(480, 800);
                        page.Turn(orientation);
                    }
                    break;
                case "choose":
                    var complete = chooser;
                    chooser = null;
                    complete?.Invoke(line.Length > 7 ? line.Substring(7) : null);
                    break;
                case "deactivate":
                    PhoneApplicationService.Current.RaiseDeactivated();
                    Directory.CreateDirectory(StorageFolder);
                    File.WriteAllLines(PagesFile, Frame.NavigationService.Stack.Select(uri => uri.OriginalString));
                    output.WriteLine("deactivated");
                    ended = true;
                    break;
                case "":
                case "screen":
                case "ok":
                case "cancel":
                    break;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
        }

        void Close()
        {
            PhoneApplicationService.Current.RaiseClosing();
            output.WriteLine("app closed");
            ended = true;
        }

        // The first visible element of the page with that name.
        T Find<T>(string name) where T : FrameworkElement
        {
            var found = Visible(Frame).OfType<T>().FirstOrDefault(e => e.Name == name);
            if (found == null)
                output.WriteLine("no " + typeof(T).Name + " named " + name);
            return found;
        }

        static IEnumerable<FrameworkElement> Visible(FrameworkElement element)
        {
            if (element.Visibility == Visibility.Collapsed)
                yield break;
            yield return element;
            foreach (var child in element.VisualChildren)
                foreach (var e in Visible(child))
                    yield return e;
        }

        // A finger goes down at the centre of the visible key whose TextBlock has that Tag, and up.
        void Key(string tag)
        {
            var label = Visible(Frame).OfType<TextBlock>().FirstOrDefault(t => Equals(t.Tag, tag));
            if (label == null)
            {
                output.WriteLine("no key " + tag);
                return;
            }
            var key = label.Parent as FrameworkElement ?? label;
            var corner = key.ScreenOffset();
            var centre = new Point(corner.X + key.ActualWidth / 2, corner.Y + key.ActualHeight / 2);
            // Timestamps count up by one for each frame rather than in milliseconds as on the
            // phone, and no Move frame comes between Down and Up.
            Touch.Report(new TouchFrameEventArgs(TouchAction.Down, centre, ++timestamp));
            Touch.Report(new TouchFrameEventArgs(TouchAction.Up, centre, ++timestamp));
        }

        internal static bool IsOnScreen(UIElement element)
        {
            while (element.VisualParent is UIElement parent)
                element = parent;
            return element == Frame;
        }

        internal static MessageBoxResult ShowMessage(string text, string caption, MessageBoxButton button)
        {
            var line = "MessageBox" + (caption == null ? "" : " " + caption) + ": " + text;
            if (button == MessageBoxButton.OK)
            {
                current.output.WriteLine(line);
                return MessageBoxResult.OK;
            }
            var result = current.input.ReadLine()?.Trim() == "ok" ? MessageBoxResult.OK : MessageBoxResult.Cancel;
            current.output.WriteLine(line + " [OK/Cancel] -> " + result);
            return result;
        }

        internal static void Launch(string line)
        {
            current.output.WriteLine(line);
        }

        internal static void Choose(string prompt, Action<string> complete)
        {
            current.output.WriteLine(prompt);
            current.chooser = complete;
        }
    }
}
