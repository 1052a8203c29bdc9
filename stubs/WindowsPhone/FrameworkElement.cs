// Stand-in for Silverlight's UIElement and FrameworkElement: names, resources, styles, events and a
// plain layout (Width/Height when set, Margin outside, horizontal alignment within the slot) that gives
// ActualWidth, ActualHeight, TransformToVisual and SizeChanged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using WindowsPhone;

namespace System.Windows
{
    public class UIElement : DependencyObject
    {
        internal DependencyObject VisualParent;
        internal Point Offset;

        public Visibility Visibility { get; set; }
        public bool IsHitTestVisible { get; set; } = true;
        public event EventHandler<MouseButtonEventArgs> MouseLeftButtonUp;

        // The console's touches never leave an element, so nothing is kept to raise.
        public event EventHandler<MouseEventArgs> MouseLeave { add { } remove { } }

        public GeneralTransform TransformToVisual(UIElement visual)
        {
            Point from = ScreenOffset(), to = visual.ScreenOffset();
            return new GeneralTransform(from.X - to.X, from.Y - to.Y);
        }

        // Lays out the whole screen, as the phone does, or the tree this element is in.
        public void UpdateLayout()
        {
            var top = this;
            while (top.VisualParent is UIElement parent)
                top = parent;
            FrameworkElement.LayOut(top as FrameworkElement);
        }

        internal Point ScreenOffset()
        {
            double x = 0, y = 0;
            for (var e = this; e != null; e = e.VisualParent as UIElement)
            {
                x += e.Offset.X;
                y += e.Offset.Y;
            }
            return new Point(x, y);
        }

        // A child taken into this element, the old one let go.
        internal void Adopt(object old, object child)
        {
            if (old is UIElement oldChild)
                oldChild.VisualParent = null;
            if (child is UIElement newChild)
                newChild.VisualParent = this;
        }

        internal void RaiseMouseLeftButtonUp()
        {
            MouseLeftButtonUp?.Invoke(this, new MouseButtonEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        static readonly List<FrameworkElement> resized = new List<FrameworkElement>();
        internal Dictionary<string, object> NameScope;
        Style style;

        public string Name { get; set; }
        public object Tag { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public double ActualWidth { get; private set; }
        public double ActualHeight { get; private set; }
        internal Size DesiredSize { get; private set; }
        public DependencyObject Parent => VisualParent;
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event EventHandler<SizeChangedEventArgs> SizeChanged;

        public Style Style
        {
            get { return style; }
            set
            {
                style = value;
                value?.Apply(this);
            }
        }

        // Names belong to the nearest enclosing root that was loaded from XAML.
        public object FindName(string name)
        {
            for (DependencyObject e = this; e != null; e = (e as UIElement)?.VisualParent)
            {
                if (e is FrameworkElement element && element.NameScope != null)
                    return element.NameScope.TryGetValue(name, out var found) ? found : null;
            }
            return null;
        }

        internal virtual IEnumerable<FrameworkElement> VisualChildren => Enumerable.Empty<FrameworkElement>();

        internal static IEnumerable<FrameworkElement> Only(object child)
        {
            return child is FrameworkElement element ? new[] { element } : Enumerable.Empty<FrameworkElement>();
        }

        // Loaded when a page is shown, Unloaded (loaded false) when it leaves the screen.
        internal void RaiseLoaded(bool loaded = true)
        {
            foreach (var child in VisualChildren.ToList())
                child.RaiseLoaded(loaded);
            (loaded ? Loaded : Unloaded)?.Invoke(this, new RoutedEventArgs());
        }

        internal static void LayOut(FrameworkElement root)
        {
            root.Measure(PhoneHost.Screen);
            root.Arrange(new Rect(0, 0, PhoneHost.Screen.Width, PhoneHost.Screen.Height));
            var changed = resized.ToList();
            resized.Clear();
            foreach (var element in changed)
                element.SizeChanged?.Invoke(element, new SizeChangedEventArgs());
        }

        /// <summary>
        /// Each call measures again from scratch. Silverlight skips an element whose measure is
        /// still valid for the same available size.
        /// </summary>
        internal Size Measure(Size available)
        {
            if (Visibility == Visibility.Collapsed)
                return DesiredSize = new Size(0, 0);
            var margin = Margin;
            var inner = new Size(
                double.IsNaN(Width) ? Math.Max(0, available.Width - margin.Left - margin.Right) : Width,
                double.IsNaN(Height) ? Math.Max(0, available.Height - margin.Top - margin.Bottom) : Height);
            var wanted = MeasureOverride(inner);
            return DesiredSize = new Size(
                (double.IsNaN(Width) ? wanted.Width : Width) + margin.Left + margin.Right,
                (double.IsNaN(Height) ? wanted.Height : Height) + margin.Top + margin.Bottom);
        }

        internal void Arrange(Rect slot)
        {
            var margin = Margin;
            double roomWidth = Math.Max(0, slot.Width - margin.Left - margin.Right);
            double roomHeight = Math.Max(0, slot.Height - margin.Top - margin.Bottom);
            // Only horizontal alignment is applied, and the height always fills the slot unless
            // Height is set. Silverlight also aligns an element to the top, centre or bottom of
            // its slot by VerticalAlignment.
            double width = !double.IsNaN(Width) ? Width
                : HorizontalAlignment == HorizontalAlignment.Stretch ? roomWidth
                : Math.Min(roomWidth, DesiredSize.Width - margin.Left - margin.Right);
            double height = !double.IsNaN(Height) ? Height : roomHeight;
            if (Visibility == Visibility.Collapsed)
                width = height = 0;
            double x = slot.X + margin.Left, y = slot.Y + margin.Top;
            if (HorizontalAlignment == HorizontalAlignment.Center)
                x += (roomWidth - width) / 2;
            else if (HorizontalAlignment == HorizontalAlignment.Right)
                x += roomWidth - width;
            Offset = new Point(x, y);
            if (Visibility != Visibility.Collapsed)
                ArrangeOverride(new Size(width, height));
            if (width != ActualWidth || height != ActualHeight)
            {
                ActualWidth = width;
                ActualHeight = height;
                resized.Add(this);
            }
        }

        // Holders of one child (Border, ContentControl, UserControl) give it all their room.
        protected virtual Size MeasureOverride(Size available)
        {
            double width = 0, height = 0;
            foreach (var child in VisualChildren)
            {
                var size = child.Measure(available);
                width = Math.Max(width, size.Width);
                height = Math.Max(height, size.Height);
            }
            return new Size(width, height);
        }

        protected virtual void ArrangeOverride(Size size)
        {
            foreach (var child in VisualChildren)
                child.Arrange(new Rect(0, 0, size.Width, size.Height));
        }

        // A line of text: FontSize*0.6 a character, FontSize*1.33 a line, wrapped within maxWidth.
        internal static Size TextSize(string text, double fontSize, double maxWidth)
        {
            // Wrapping here splits by width, not at word breaks. Silverlight measures the real
            // glyphs and breaks between words. For example, 25 characters at FontSize 20 are 300
            // wide, so with maxWidth 200 they make Ceiling(1.5) = 2 lines, 200 wide and 2 × 26.6 =
            // 53.2 high.
            double width = 0;
            int lines = 0;
            foreach (var line in (text ?? string.Empty).Split('\n'))
            {
                double lineWidth = line.Length * fontSize * 0.6;
                int count = 1;
                if (lineWidth > maxWidth && maxWidth > 0)
                {
                    count = (int)Math.Ceiling(lineWidth / maxWidth);
                    lineWidth = maxWidth;
                }
                lines += count;
                width = Math.Max(width, lineWidth);
            }
            return new Size(width, lines * fontSize * 1.33);
        }
    }
}
