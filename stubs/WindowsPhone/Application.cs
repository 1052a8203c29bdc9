// Stand-in for Silverlight for Windows Phone's System.Windows: the application, dependency objects,
// the value types of layout, styles, resources, visual states and the message box. Only what
// SeldaNex's code and XAML use; the phone itself is WindowsPhone.PhoneHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using WindowsPhone;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlReader.Load(component, resourceLocator);
        }

        // True when a handler of UnhandledException marked the exception handled.
        internal bool Handle(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(exception);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; }
        public bool Handled { get; set; }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher => Dispatcher.Current;

        public object GetValue(DependencyProperty dp)
        {
            return values.TryGetValue(dp, out var value) ? value : dp.DefaultValue;
        }

        /// <summary>
        /// SetValue stores any value without checking its type against the property and calls no
        /// change callback. Silverlight throws ArgumentException for a value of the wrong type.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            values[dp] = value;
        }
    }

    // Only attached properties are dependency properties here; the others are plain CLR properties.
    public class DependencyProperty
    {
        DependencyProperty(Type type, object defaultValue)
        {
            PropertyType = type;
            DefaultValue = defaultValue;
        }

        internal Type PropertyType { get; }
        internal object DefaultValue { get; }

        internal static DependencyProperty Attached<T>(T defaultValue)
        {
            return new DependencyProperty(typeof(T), defaultValue);
        }
    }

    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum GridUnitType { Auto, Pixel, Star }

    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        /// <summary>
        /// A negative width or height is accepted here. Silverlight's Rect constructor throws
        /// ArgumentException for either.
        /// </summary>
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public bool Contains(Point point)
        {
            return point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height;
        }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform)
        {
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct GridLength
    {
        public GridLength(double value, GridUnitType type)
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Type TargetType { get; set; }
        public List<Setter> Setters { get; } = new List<Setter>();

        /// <summary>
        /// Setters overwrite whatever the properties already hold at the moment Style is set, so a
        /// value set on the element before its Style loses. In Silverlight a local value always
        /// wins over a style setter.
        /// </summary>
        internal void Apply(object target)
        {
            foreach (var setter in Setters)
            {
                var property = target.GetType().GetProperty(setter.Property);
                property.SetValue(target, XamlReader.ConvertValue(setter.Value, property.PropertyType));
            }
        }
    }

    public class Setter
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return PhoneHost.ShowMessage(messageBoxText, null, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return PhoneHost.ShowMessage(messageBoxText, caption, button);
        }
    }

    public class VisualStateManager
    {
        static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.Attached<List<VisualStateGroup>>(null);

        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            if (obj.GetValue(VisualStateGroupsProperty) == null)
                obj.SetValue(VisualStateGroupsProperty, new List<VisualStateGroup>());
            return (IList)obj.GetValue(VisualStateGroupsProperty);
        }

        // The groups sit on the control's content; the group's previous state is undone first.
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            if (!((control as UserControl)?.Content is FrameworkElement content))
                return false;
            foreach (VisualStateGroup group in GetVisualStateGroups(content))
            {
                var state = group.States.FirstOrDefault(s => s.Name == stateName);
                if (state == null)
                    continue;
                group.CurrentState?.Storyboard?.Undo();
                state.Storyboard?.Apply(control);
                group.CurrentState = state;
                return true;
            }
            return false;
        }
    }

    [ContentProperty("States")]
    public class VisualStateGroup : DependencyObject
    {
        public string Name { get; set; }
        public List<VisualState> States { get; } = new List<VisualState>();
        internal VisualState CurrentState { get; set; }
    }

    [ContentProperty("Storyboard")]
    public class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        /// <summary>
        /// Only stored; no counter is ever shown. On the phone, true shows frame rate counters over
        /// the app.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }
}
