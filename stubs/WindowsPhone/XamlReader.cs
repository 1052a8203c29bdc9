// Stand-in for Silverlight's XAML loader behind Application.LoadComponent: builds the objects of an
// embedded XAML file onto the component handed in, with names, events, properties, attached
// properties, {StaticResource} and the phone's theme resources.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace WindowsPhone
{
    // Names the property that a type's child elements fill.
    [AttributeUsage(AttributeTargets.Class)]
    internal class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    internal class XamlReader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly Dictionary<string, Type> standIn = typeof(XamlReader).Assembly.GetTypes()
            .Where(t => t.IsPublic && t.Namespace.StartsWith("System.Windows")).ToDictionary(t => t.Name);

        readonly object root;
        readonly Dictionary<string, object> names = new Dictionary<string, object>();
        readonly List<object> enclosing = new List<object>();

        XamlReader(object root)
        {
            this.root = root;
        }

        internal static void Load(object component, Uri uri)
        {
            var reader = new XamlReader(component);
            reader.Build(Open(component.GetType().Assembly, PathOf(uri)), component);
            if (component is FrameworkElement element)
                element.NameScope = reader.names;
        }

        // "/SeldaNex;component/Pages/NewSMS.xaml" and "/Pages/NewSMS.xaml" are both "Pages/NewSMS.xaml".
        internal static string PathOf(Uri uri)
        {
            var path = uri.OriginalString;
            int component = path.IndexOf(";component/", StringComparison.Ordinal);
            return (component >= 0 ? path.Substring(component + 11) : path).TrimStart('/');
        }

        internal static string ClassOf(Assembly assembly, string path)
        {
            return (string)Open(assembly, path).Attribute(X + "Class");
        }

        static XElement Open(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path) ?? throw new InvalidOperationException("No XAML file " + path))
                return XDocument.Load(stream).Root;
        }

        internal static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        object Build(XElement element, object instance = null)
        {
            var obj = instance ?? Create(TypeOf(element.Name.NamespaceName, element.Name.LocalName));
            var type = obj.GetType();
            var name = (string)element.Attribute(X + "Name") ?? (string)element.Attribute("Name");
            if (name != null)
            {
                names[name] = obj;
                type.GetProperty("Name")?.SetValue(obj, name);
            }
            var attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace != X && a.Name.LocalName != "Name").ToList();
            foreach (var attribute in attributes.Where(a => type.GetEvent(a.Name.LocalName) != null))
            {
                var e = type.GetEvent(attribute.Name.LocalName);
                var handler = root.GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                e.AddEventHandler(obj, Delegate.CreateDelegate(e.EventHandlerType, root, handler));
            }
            foreach (var attribute in attributes.Where(a => type.GetEvent(a.Name.LocalName) == null))
                Set(obj, attribute);
            enclosing.Add(obj);
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                    Fill(obj, child);
                else
                {
                    var property = type.GetProperty(type.GetCustomAttribute<ContentPropertyAttribute>().Name);
                    if (property.GetValue(obj) is IList list)
                        list.Add(Build(child));
                    else
                        property.SetValue(obj, Build(child));
                }
            }
            enclosing.RemoveAt(enclosing.Count - 1);
            return obj;
        }

        void Set(object obj, XAttribute attribute)
        {
            var parts = attribute.Name.LocalName.Split('.');
            if (parts.Length == 2)
            {
                var owner = TypeOf(attribute.Name.Namespace == XNamespace.None ? Presentation : attribute.Name.NamespaceName, parts[0]);
                var dp = (DependencyProperty)owner.GetField(parts[1] + "Property").GetValue(null);
                ((DependencyObject)obj).SetValue(dp, Value(attribute.Value, dp.PropertyType));
            }
            else
            {
                var property = obj.GetType().GetProperty(parts[0]) ?? throw new InvalidOperationException(obj.GetType().Name + " has no property " + parts[0]);
                property.SetValue(obj, Value(attribute.Value, property.PropertyType));
            }
        }

        // A property element: a collection of the object is filled, another property set, and an
        // attached collection (VisualStateManager.VisualStateGroups) filled through its Get method.
        void Fill(object obj, XElement element)
        {
            var parts = element.Name.LocalName.Split('.');
            var owner = TypeOf(element.Name.NamespaceName, parts[0]);
            if (!owner.IsInstanceOfType(obj))
            {
                var attached = (IList)owner.GetMethod("Get" + parts[1]).Invoke(null, new[] { obj });
                foreach (var child in element.Elements())
                    attached.Add(Build(child));
                return;
            }
            var property = obj.GetType().GetProperty(parts[1]);
            var current = property.GetValue(obj);
            foreach (var child in element.Elements())
            {
                if (current is IDictionary dictionary)
                    dictionary.Add((string)child.Attribute(X + "Key"), Build(child));
                else if (current is IList list)
                    list.Add(Build(child));
                else
                    property.SetValue(obj, Build(child));
            }
        }

        object Value(string text, Type type)
        {
            // Only the {StaticResource key} form is read as a markup extension here. Any other
            // braced value, such as {Binding Name}, goes to Convert as literal text, where it
            // either lands unchanged in a string property or fails conversion. Silverlight's XAML
            // loader evaluates {Binding} expressions instead.
            if (!text.StartsWith("{StaticResource "))
                return Convert(text, type);
            var key = text.Substring(16).TrimEnd('}').Trim();
            for (int i = enclosing.Count - 1; i >= 0; i--)
            {
                if (enclosing[i] is FrameworkElement element && element.Resources.TryGetValue(key, out var found))
                    return found;
            }
            return Application.Current.Resources.TryGetValue(key, out var resource) ? resource : Theme(key);
        }

        // The phone's theme, as far as the XAML asks for it.
        static object Theme(string key)
        {
            switch (key)
            {
                // These theme values are fixed: the accent is always blue and the foreground
                // always white. On a phone, PhoneAccentBrush follows the accent colour the user
                // picked, and PhoneForegroundBrush turns dark under the light theme.
                case "PhoneAccentBrush": return new SolidColorBrush("Blue");
                case "PhoneForegroundBrush": return new SolidColorBrush("White");
                case "PhoneFontFamilyNormal": return new FontFamily("Segoe WP");
                case "PhoneFontSizeNormal": return 20.0;
                // This style sets only FontSize, whereas the phone's PhoneTextNormalStyle also
                // sets the font family, foreground brush and margin.
                case "PhoneTextNormalStyle": return new Style { TargetType = typeof(TextBlock), Setters = { new Setter { Property = "FontSize", Value = 20.0 } } };
                default: throw new KeyNotFoundException("No resource " + key);
            }
        }

        internal static object ConvertValue(object value, Type type)
        {
            return value is string text ? Convert(text, type) : value;
        }

        static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object))
                return text;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(double))
                return double.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(int))
                return int.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(bool))
                return bool.Parse(text);
            if (type == typeof(Brush))
                return new SolidColorBrush(text);
            if (type == typeof(FontFamily))
                return new FontFamily(text);
            if (type == typeof(Type))
                return TypeOf(Presentation, text);
            if (type == typeof(Thickness))
            {
                var n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto")
                    return new GridLength(0, GridUnitType.Auto);
                if (text.EndsWith("*"))
                    return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture), GridUnitType.Pixel);
            }
            throw new NotSupportedException("No conversion of \"" + text + "\" to " + type.Name);
        }

        // The default xmlns maps to the stand-in's System.Windows* namespaces, clr-namespace:NS to NS
        // in any loaded assembly.
        static Type TypeOf(string xmlns, string name)
        {
            if (!xmlns.StartsWith("clr-namespace:"))
                return standIn.TryGetValue(name, out var type) ? type : throw new InvalidOperationException("No element type " + name);
            var full = xmlns.Substring(14).Split(';')[0] + "." + name;
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(full)).FirstOrDefault(t => t != null)
                ?? throw new InvalidOperationException("No element type " + full);
        }
    }
}
