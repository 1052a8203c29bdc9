// Stand-in for Silverlight's System.Windows.Controls: the panels with their plain layout and the
// controls SeldaNex's pages and keyboard are made of.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using WindowsPhone;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public class Control : FrameworkElement
    {
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; } = 20;
        public Brush Foreground { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        object content;

        public object Content
        {
            get { return content; }
            set
            {
                Adopt(content, value);
                content = value;
            }
        }

        /// <summary>
        /// Content that is not a FrameworkElement, such as a string, gets no visual child here.
        /// Silverlight shows it as text through the control's ContentPresenter. Button and CheckBox
        /// size a string Content in their own MeasureOverride instead.
        /// </summary>
        internal override IEnumerable<FrameworkElement> VisualChildren => Only(Content);
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                Adopt(content, value);
                content = value;
            }
        }

        internal override IEnumerable<FrameworkElement> VisualChildren => Only(Content);
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public Brush Background { get; set; }
        public UIElementCollection Children { get; }
        internal override IEnumerable<FrameworkElement> VisualChildren => Children.OfType<FrameworkElement>();
    }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Adding sets the owner as parent even if the element already belongs to another panel,
        /// and removing an item leaves its VisualParent set. Silverlight throws
        /// InvalidOperationException when a child of another element is added, and clears the
        /// parent on removal.
        /// </summary>
        protected override void InsertItem(int index, UIElement item)
        {
            item.VisualParent = owner;
            base.InsertItem(index, item);
        }
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
    }

    // Pixel rows and columns are fixed, Auto takes its largest single-span child, * shares the rest by
    // weight (and acts as Auto where the room is unbounded).
    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.Attached(0);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Attached(0);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.Attached(1);
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.Attached(1);
        double[] columns, rows;

        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        List<GridLength> ColumnLengths => ColumnDefinitions.Count == 0 ? new List<GridLength> { new GridLength(1, GridUnitType.Star) } : ColumnDefinitions.Select(d => d.Width).ToList();
        List<GridLength> RowLengths => RowDefinitions.Count == 0 ? new List<GridLength> { new GridLength(1, GridUnitType.Star) } : RowDefinitions.Select(d => d.Height).ToList();

        protected override Size MeasureOverride(Size available)
        {
            var children = VisualChildren.ToList();
            var unbounded = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (var child in children)
                child.Measure(unbounded);
            columns = Share(ColumnLengths, available.Width, children, ColumnProperty, ColumnSpanProperty, c => c.DesiredSize.Width);
            foreach (var child in children)
                child.Measure(new Size(Span(columns, child, ColumnProperty, ColumnSpanProperty).Length, double.PositiveInfinity));
            rows = Share(RowLengths, available.Height, children, RowProperty, RowSpanProperty, c => c.DesiredSize.Height);
            foreach (var child in children)
                child.Measure(new Size(Span(columns, child, ColumnProperty, ColumnSpanProperty).Length, Span(rows, child, RowProperty, RowSpanProperty).Length));
            return new Size(columns.Sum(), rows.Sum());
        }

        protected override void ArrangeOverride(Size size)
        {
            Restar(columns, ColumnLengths, size.Width);
            Restar(rows, RowLengths, size.Height);
            foreach (var child in VisualChildren)
            {
                var column = Span(columns, child, ColumnProperty, ColumnSpanProperty);
                var row = Span(rows, child, RowProperty, RowSpanProperty);
                child.Arrange(new Rect(column.Start, row.Start, column.Length, row.Length));
            }
        }

        static double[] Share(List<GridLength> lengths, double available, List<FrameworkElement> children, DependencyProperty index, DependencyProperty span, Func<FrameworkElement, double> wanted)
        {
            var sizes = new double[lengths.Count];
            for (int i = 0; i < lengths.Count; i++)
            {
                if (lengths[i].GridUnitType == GridUnitType.Pixel)
                    sizes[i] = lengths[i].Value;
                else
                    sizes[i] = children.Where(c => (int)c.GetValue(index) == i && (int)c.GetValue(span) == 1).Select(wanted).DefaultIfEmpty(0).Max();
            }
            if (!double.IsInfinity(available))
                Restar(sizes, lengths, available);
            return sizes;
        }

        static void Restar(double[] sizes, List<GridLength> lengths, double available)
        {
            double stars = lengths.Where(l => l.GridUnitType == GridUnitType.Star).Sum(l => l.Value);
            if (stars == 0)
                return;
            double rest = Math.Max(0, available - Enumerable.Range(0, sizes.Length).Where(i => lengths[i].GridUnitType != GridUnitType.Star).Sum(i => sizes[i]));
            for (int i = 0; i < sizes.Length; i++)
            {
                if (lengths[i].GridUnitType == GridUnitType.Star)
                    sizes[i] = rest * lengths[i].Value / stars;
            }
        }

        // Where the cells a child spans start, and their total size.
        static (double Start, double Length) Span(double[] sizes, FrameworkElement child, DependencyProperty index, DependencyProperty span)
        {
            int first = (int)child.GetValue(index);
            return (sizes.Take(first).Sum(), sizes.Skip(first).Take((int)child.GetValue(span)).Sum());
        }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }

        protected override Size MeasureOverride(Size available)
        {
            double along = 0, across = 0;
            foreach (var child in VisualChildren)
            {
                var size = Orientation == Orientation.Vertical
                    ? child.Measure(new Size(available.Width, double.PositiveInfinity))
                    : child.Measure(new Size(double.PositiveInfinity, available.Height));
                along += Orientation == Orientation.Vertical ? size.Height : size.Width;
                across = Math.Max(across, Orientation == Orientation.Vertical ? size.Width : size.Height);
            }
            return Orientation == Orientation.Vertical ? new Size(across, along) : new Size(along, across);
        }

        protected override void ArrangeOverride(Size size)
        {
            double position = 0;
            foreach (var child in VisualChildren)
            {
                if (Orientation == Orientation.Vertical)
                {
                    child.Arrange(new Rect(0, position, size.Width, child.DesiredSize.Height));
                    position += child.DesiredSize.Height;
                }
                else
                {
                    child.Arrange(new Rect(position, 0, child.DesiredSize.Width, size.Height));
                    position += child.DesiredSize.Width;
                }
            }
        }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Attached(0.0);
        public static readonly DependencyProperty TopProperty = DependencyProperty.Attached(0.0);
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.Attached(0);

        public static void SetLeft(UIElement element, double length)
        {
            element.SetValue(LeftProperty, length);
        }

        public static void SetTop(UIElement element, double length)
        {
            element.SetValue(TopProperty, length);
        }

        public static void SetZIndex(UIElement element, int value)
        {
            element.SetValue(ZIndexProperty, value);
        }

        protected override Size MeasureOverride(Size available)
        {
            foreach (var child in VisualChildren)
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return new Size(0, 0);
        }

        /// <summary>
        /// ZIndex is stored but plays no part in layout or order here. In Silverlight it decides
        /// which overlapping child is drawn on top and takes touches first.
        /// </summary>
        protected override void ArrangeOverride(Size size)
        {
            foreach (var child in VisualChildren)
                child.Arrange(new Rect((double)child.GetValue(LeftProperty), (double)child.GetValue(TopProperty), child.DesiredSize.Width, child.DesiredSize.Height));
        }
    }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        UIElement child;

        public Brush Background { get; set; }

        public UIElement Child
        {
            get { return child; }
            set
            {
                Adopt(child, value);
                child = value;
            }
        }

        internal override IEnumerable<FrameworkElement> VisualChildren => Only(Child);
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = string.Empty;
        public double FontSize { get; set; } = 20;
        public Brush Foreground { get; set; }
        public TextWrapping TextWrapping { get; set; }

        protected override Size MeasureOverride(Size available)
        {
            return TextSize(Text, FontSize, TextWrapping == TextWrapping.Wrap ? available.Width : double.PositiveInfinity);
        }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = string.Empty;
        public object InputScope { get; set; }
        public event RoutedEventHandler GotFocus;

        /// <summary>
        /// GotFocus is raised on every call, even when the box already has focus, and nothing
        /// reports whether focus moved. Silverlight's public Focus returns a bool and raises
        /// GotFocus only when focus actually changes.
        /// </summary>
        internal void Focus()
        {
            GotFocus?.Invoke(this, new RoutedEventArgs());
        }

        protected override Size MeasureOverride(Size available)
        {
            return new Size(TextSize(Text, FontSize, double.PositiveInfinity).Width + 24, 72);
        }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }

        protected override Size MeasureOverride(Size available)
        {
            return new Size(TextSize(Content as string, FontSize, double.PositiveInfinity).Width + 48, 72);
        }
    }

    public class CheckBox : ContentControl
    {
        bool? isChecked = false;

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        // Checked or Unchecked is raised only when the value changes.
        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                // Setting null raises Unchecked here. Silverlight raises Indeterminate when
                // IsChecked becomes null.
                isChecked = value;
                (value == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs());
            }
        }

        protected override Size MeasureOverride(Size available)
        {
            return new Size(TextSize(Content as string, FontSize, double.PositiveInfinity).Width + 48, 72);
        }
    }

    // Its child is unbounded in height; ViewportHeight is the viewer's own height. Nothing is drawn,
    // so scrolling moves nothing.
    public class ScrollViewer : ContentControl
    {
        public double ViewportHeight => ActualHeight;

        public void ScrollToVerticalOffset(double offset)
        {
        }

        protected override Size MeasureOverride(Size available)
        {
            var size = new Size(0, 0);
            foreach (var child in VisualChildren)
                size = child.Measure(new Size(available.Width, double.PositiveInfinity));
            return new Size(size.Width, Math.Min(size.Height, available.Height));
        }

        protected override void ArrangeOverride(Size size)
        {
            foreach (var child in VisualChildren)
                child.Arrange(new Rect(0, 0, size.Width, Math.Max(size.Height, child.DesiredSize.Height)));
        }
    }

    public class Image : FrameworkElement
    {
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
