// Stand-in for Silverlight's brushes, fonts, transforms, storyboards, touch and mouse input,
// navigation and dispatcher: only what SeldaNex uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using WindowsPhone;

namespace System.Windows.Media
{
    public class Brush
    {
    }

    // A brush by colour name, as the XAML gives it; nothing is drawn, so the colour is not kept.
    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(string color)
        {
        }
    }

    public class FontFamily
    {
        /// <summary>
        /// The family name is ignored here, while Silverlight's FontFamily keeps it as its Source.
        /// </summary>
        public FontFamily(string familyName)
        {
        }
    }

    // An offset between two elements.
    public class GeneralTransform
    {
        readonly double x, y;

        internal GeneralTransform(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Only adds a fixed offset, while Silverlight's GeneralTransform maps the point through
        /// whatever scaling, rotation or other transform lies between the two elements.
        /// </summary>
        public Point Transform(Point point)
        {
            return new Point(point.X + x, point.Y + y);
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
    }

    // Applying sets each animation's last key frame on its target; Undo puts the old values back.
    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Attached<string>(null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.Attached<string>(null);
        readonly List<Action> undo = new List<Action>();

        public List<Timeline> Children { get; } = new List<Timeline>();

        internal void Apply(FrameworkElement scope)
        {
            // Only ObjectAnimationUsingKeyFrames children take effect here; Silverlight also runs
            // other animation kinds, such as DoubleAnimation.
            foreach (var animation in Children.OfType<ObjectAnimationUsingKeyFrames>())
            {
                var target = scope.FindName((string)animation.GetValue(TargetNameProperty));
                var name = ((string)animation.GetValue(TargetPropertyProperty)).Trim('(', ')').Split('.').Last();
                var property = target.GetType().GetProperty(name);
                var old = property.GetValue(target);
                // KeyTime is ignored, so the last value lands at once rather than over time as a
                // Silverlight storyboard plays it.
                property.SetValue(target, XamlReader.ConvertValue(animation.KeyFrames.Last().Value, property.PropertyType));
                undo.Add(() => property.SetValue(target, old));
            }
        }

        internal void Undo()
        {
            foreach (var action in undo)
                action();
            undo.Clear();
        }
    }

    [ContentProperty("KeyFrames")]
    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<DiscreteObjectKeyFrame> KeyFrames { get; } = new List<DiscreteObjectKeyFrame>();
    }

    public class DiscreteObjectKeyFrame : DependencyObject
    {
        public object KeyTime { get; set; }
        public object Value { get; set; }
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public enum TouchAction { Down, Move, Up }

    public class TouchPoint
    {
        internal TouchPoint(TouchAction action, Point position)
        {
            Action = action;
            Position = position;
        }

        public TouchAction Action { get; }
        public Point Position { get; }
    }

    public delegate void TouchFrameEventHandler(object sender, TouchFrameEventArgs e);

    public static class Touch
    {
        public static event TouchFrameEventHandler FrameReported;

        internal static void Report(TouchFrameEventArgs e)
        {
            FrameReported?.Invoke(null, e);
        }

        internal static void Reset()
        {
            FrameReported = null;
        }
    }

    // One finger at a point of the screen.
    public class TouchFrameEventArgs : EventArgs
    {
        readonly TouchAction action;
        readonly Point position;

        internal TouchFrameEventArgs(TouchAction action, Point position, int timestamp)
        {
            this.action = action;
            this.position = position;
            Timestamp = timestamp;
        }

        public int Timestamp { get; }

        // Positions relative to the element; an element that is not on the screen throws.
        public List<TouchPoint> GetTouchPoints(UIElement relativeTo)
        {
            if (!PhoneHost.IsOnScreen(relativeTo))
                throw new ArgumentException("The element is not on the screen.");
            var offset = relativeTo.ScreenOffset();
            return new List<TouchPoint> { new TouchPoint(action, new Point(position.X - offset.X, position.Y - offset.Y)) };
        }

        /// <summary>
        /// Does nothing here, while Silverlight stops promoting touch to mouse events until the
        /// touch ends.
        /// </summary>
        public void SuspendMousePromotionUntilTouchUp()
        {
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    // Navigate creates the page that the XAML's x:Class names; GoBack shows the page below again,
    // creating it anew where it was only remembered by its address.
    public sealed class NavigationService
    {
        readonly PhoneApplicationFrame frame;
        readonly Stack<(Uri Uri, PhoneApplicationPage Page)> back = new Stack<(Uri, PhoneApplicationPage)>();

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        internal Uri CurrentSource { get; private set; }
        public bool CanGoBack => back.Count > 0;
        internal IEnumerable<Uri> Stack => back.Reverse().Select(entry => entry.Uri).Append(CurrentSource);

        /// <summary>
        /// Runs synchronously, so the new page is shown and Navigated is raised before this
        /// returns; Silverlight navigates asynchronously.
        /// </summary>
        public bool Navigate(Uri source)
        {
            PhoneApplicationPage page;
            try
            {
                page = Create(source);
            }
            catch (Exception)
            {
                var args = new NavigationFailedEventArgs();
                frame.RaiseNavigationFailed(args);
                if (!args.Handled)
                    throw;
                return false;
            }
            if (frame.Content is PhoneApplicationPage current)
                back.Push((CurrentSource, current));
            Show(source, page);
            return true;
        }

        public void GoBack()
        {
            var entry = back.Pop();
            Show(entry.Uri, entry.Page ?? Create(entry.Uri));
        }

        internal void Restore(IList<Uri> stack)
        {
            foreach (var uri in stack.Take(stack.Count - 1))
                back.Push((uri, null));
            Show(stack.Last(), Create(stack.Last()));
        }

        void Show(Uri uri, PhoneApplicationPage page)
        {
            CurrentSource = new Uri("/" + XamlReader.PathOf(uri), UriKind.Relative);
            (frame.Content as PhoneApplicationPage)?.RaiseLoaded(false);
            frame.Content = page;
            frame.RaiseNavigated(new NavigationEventArgs());
            page.UpdateLayout();
            page.RaiseLoaded();
        }

        static PhoneApplicationPage Create(Uri uri)
        {
            var assembly = Application.Current.GetType().Assembly;
            var type = assembly.GetType(XamlReader.ClassOf(assembly, XamlReader.PathOf(uri)), true);
            return (PhoneApplicationPage)XamlReader.Create(type);
        }
    }
}

namespace System.Windows.Threading
{
    // Work queued here runs when the phone is idle, after each input.
    public class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();
        readonly Queue<Action> queue = new Queue<Action>();

        /// <summary>
        /// Returns nothing, while Silverlight's BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            queue.Enqueue(a);
        }

        internal bool TryDequeue(out Action a)
        {
            return queue.TryDequeue(out a);
        }

        internal void Clear()
        {
            queue.Clear();
        }
    }
}

// SeldaNex's files name these two namespaces only in using lines; one empty placeholder type each
// lets those lines compile.
namespace System.Windows.Ink
{
    public static class InkPlaceholder
    {
    }
}

namespace System.Windows.Documents
{
    public static class DocumentsPlaceholder
    {
    }
}
