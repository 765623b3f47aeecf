// Stand-in for the Windows Phone 7 platform: Silverlight's run-time XAML reader behind
// Application.LoadComponent, and its one-way {Binding}. Only what the app's XAML uses.
namespace System.Windows
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Xml.Linq;

    internal sealed class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static readonly string[] _presentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives",
            "System.Windows.Media", "System.Windows.Media.Imaging", "System.Windows.Shapes"
        };

        private readonly object _root;
        private readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        private readonly List<object> _ancestors = new List<object>();

        private XamlLoader(object root)
        {
            _root = root;
        }

        /// <summary>Builds the object tree of the XAML at the Uri onto the root.</summary>
        internal static void Load(object root, Uri uri)
        {
            var loader = new XamlLoader(root);
            var element = root as FrameworkElement;
            if (element != null) element.NameScope = loader._names;
            loader.fill(root, read(uri));
        }

        /// <summary>Builds one element, as a data template does for each item.</summary>
        internal static object Build(XElement element)
        {
            return new XamlLoader(null).create(element);
        }

        /// <summary>The x:Class of the XAML at the Uri, or null when there is none.</summary>
        internal static Type ClassOf(Uri uri)
        {
            var root = read(uri);
            if (root == null) return null;
            var name = (string)root.Attribute(X + "Class");
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
        }

        /// <summary>Sets a property from XAML text (converted to its type) or from an object.</summary>
        internal static void SetMember(object target, string name, object value)
        {
            var property = propertyOf(target, name);
            var text = value as string;
            property.SetValue(target, text == null ? value : convert(text, property.PropertyType));
        }

        private static PropertyInfo propertyOf(object target, string name)
        {
            return target.GetType().GetProperties().First(p => p.Name == name);
        }

        private static XElement read(Uri uri)
        {
            var info = Application.GetResourceStream(uri);
            if (info == null) return null;
            using (info.Stream)
            {
                return XDocument.Load(info.Stream).Root;
            }
        }

        private static object convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            if (type == typeof(Brush)) return new SolidColorBrush(parseColor(text));
            if (type == typeof(ImageSource)) return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(FontFamily)) return new FontFamily(text);
            if (type == typeof(Type)) return resolveType(XName.Get(text, "http://schemas.microsoft.com/winfx/2006/xaml/presentation"));
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static Color parseColor(string text)
        {
            if (!text.StartsWith("#")) return (Color)typeof(Colors).GetProperty(text).GetValue(null);
            // A six-digit colour gets alpha 0 here: #FF0000 parses to 0x00FF0000, so the shift by
            // 24 yields 0 and the colour is transparent, whereas Silverlight reads #RRGGBB as
            // opaque.
            var argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        /// <summary>
        /// The presentation namespace names the stand-in's System.Windows types; clr-namespace
        /// names a namespace in any loaded assembly.
        /// </summary>
        private static Type resolveType(XName name)
        {
            var ns = name.NamespaceName;
            var candidates = ns.StartsWith("clr-namespace:")
                ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(ns.Substring(14).Split(';')[0] + "." + name.LocalName))
                : _presentationNamespaces.Select(n => typeof(XamlLoader).Assembly.GetType(n + "." + name.LocalName));
            var type = candidates.FirstOrDefault(t => t != null);
            if (type == null) throw new InvalidOperationException("XAML names an unknown element: " + name);
            return type;
        }

        private object create(XElement element)
        {
            var type = resolveType(element.Name);
            if (type == typeof(DataTemplate)) return new DataTemplate(element.Elements().First());
            var obj = Activator.CreateInstance(type);
            fill(obj, element);
            return obj;
        }

        private void fill(object target, XElement element)
        {
            _ancestors.Add(target);
            foreach (var attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration || attribute.Name == X + "Class" || attribute.Name == X + "Key") continue;
                if (attribute.Name == X + "Name") name(target, attribute.Value);
                else setAttribute(target, attribute.Name.LocalName, attribute.Value);
            }

            foreach (var child in element.Elements())
            {
                // <Owner.Property> holds the property's value; anything else is content.
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    var content = (ContentPropertyAttribute)Attribute.GetCustomAttribute(target.GetType(), typeof(ContentPropertyAttribute));
                    add(target, content.Name, child);
                    continue;
                }

                foreach (var value in child.Elements())
                {
                    add(target, child.Name.LocalName.Substring(dot + 1), value);
                }
            }

            _ancestors.RemoveAt(_ancestors.Count - 1);
        }

        private void name(object target, string name)
        {
            _names[name] = target;
            var element = target as FrameworkElement;
            if (element != null) element.Name = name;
        }

        /// <summary>Adds to a dictionary (by x:Key) or a list, else sets the property.</summary>
        private void add(object target, string propertyName, XElement element)
        {
            var value = create(element);
            var property = propertyOf(target, propertyName);
            var current = property.GetValue(target);
            if (current is IDictionary) ((IDictionary)current).Add((string)element.Attribute(X + "Key"), value);
            else if (current is IList) ((IList)current).Add(value);
            else property.SetValue(target, value);
        }

        /// <summary>An event takes the root's method of that name; a property takes its value.</summary>
        private void setAttribute(object target, string name, string text)
        {
            var eventInfo = target.GetType().GetEvent(name);
            if (eventInfo != null)
            {
                var method = _root.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                eventInfo.AddEventHandler(target, Delegate.CreateDelegate(eventInfo.EventHandlerType, _root, method));
                return;
            }

            var value = text.StartsWith("{") ? markup(text) : text;
            if (value is Binding)
            {
                var property = propertyOf(target, name);
                var binding = new BindingExpression((FrameworkElement)target, property, (Binding)value);
                ((FrameworkElement)target).Bindings.Add(binding);
                binding.Update();
                return;
            }

            SetMember(target, name, value);
        }

        /// <summary>{StaticResource Key} or {Binding Path, Name=Value, ...}.</summary>
        private object markup(string text)
        {
            var body = text.Substring(1, text.Length - 2).Trim();
            var space = body.IndexOf(' ');
            var kind = space < 0 ? body : body.Substring(0, space);
            var args = space < 0 ? new List<string>() : splitArguments(body.Substring(space + 1));
            if (kind == "StaticResource") return findResource(args[0]);

            // Any kind other than StaticResource, such as {TemplateBinding Foreground} or
            // {x:Null}, falls through to a Binding here, whereas Silverlight's parser handles each
            // as its own extension.
            var binding = new Binding();
            foreach (var arg in args)
            {
                var eq = arg.IndexOf('=');
                if (eq < 0)
                {
                    binding.Path = arg;
                    continue;
                }

                var value = arg.Substring(eq + 1).Trim();
                SetMember(binding, arg.Substring(0, eq).Trim(), value.StartsWith("{") ? markup(value) : value);
            }

            return binding;
        }

        private static List<string> splitArguments(string text)
        {
            var args = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i == text.Length || (text[i] == ',' && depth == 0))
                {
                    args.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
                else if (text[i] == '{') depth++;
                else if (text[i] == '}') depth--;
            }

            return args;
        }

        /// <summary>Through the element's parents, then the application's resources, then the phone theme.</summary>
        private object findResource(string key)
        {
            var dictionaries = _ancestors
                .Select(a => a is FrameworkElement ? ((FrameworkElement)a).Resources : (a is Application ? ((Application)a).Resources : null))
                .Where(d => d != null)
                .Reverse()
                .Concat(new[] { Application.Current.Resources, PhoneTheme.Resources });
            foreach (var dictionary in dictionaries)
            {
                object value;
                if (dictionary.TryGetValue(key, out value)) return value;
            }

            throw new InvalidOperationException("XAML names an unknown resource: " + key);
        }
    }

    /// <summary>
    /// A one-way binding: the source (or the inherited DataContext) to the target's property, again
    /// when the DataContext changes and when the source raises PropertyChanged.
    /// </summary>
    internal sealed class BindingExpression
    {
        private readonly FrameworkElement _target;
        private readonly PropertyInfo _property;
        private readonly Binding _binding;
        private INotifyPropertyChanged _observed;

        internal BindingExpression(FrameworkElement target, PropertyInfo property, Binding binding)
        {
            _target = target;
            _property = property;
            _binding = binding;
        }

        internal void Update()
        {
            var source = _binding.Source ?? _target.DataContext;
            if (!ReferenceEquals(source, _observed))
            {
                if (_observed != null) _observed.PropertyChanged -= sourceChanged;
                _observed = source as INotifyPropertyChanged;
                if (_observed != null) _observed.PropertyChanged += sourceChanged;
            }

            if (source == null) return;
            // Path is read as a single property name: a dotted path, or one naming no property of
            // the source, throws here, while Silverlight follows dotted paths and does not throw
            // on a path that fails.
            var value = string.IsNullOrEmpty(_binding.Path) ? source : source.GetType().GetProperty(_binding.Path).GetValue(source);
            if (_binding.Converter != null)
            {
                value = _binding.Converter.Convert(value, _property.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentCulture);
            }

            var type = _property.PropertyType;
            _property.SetValue(_target, value ?? (type.IsValueType ? Activator.CreateInstance(type) : null));
        }

        private void sourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == _binding.Path) Update();
        }
    }
}
