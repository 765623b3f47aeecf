// Stand-in for the Windows Phone 7 platform: the core of Silverlight's System.Windows, with only
// the members that the app and its XAML use. It draws nothing and lays nothing out.
namespace System.Windows
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Resources;
    using System.Windows.Threading;

    public enum Visibility { Visible, Collapsed }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T newValue)
        {
            NewValue = newValue;
        }

        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
    }

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : this(defaultValue)
        {
            PropertyChangedCallback = propertyChangedCallback;
        }

        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyProperty
    {
        private DependencyProperty(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        internal object DefaultValue { get; private set; }
        internal PropertyChangedCallback Changed { get; private set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var fallback = propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null;
            return typeMetadata == null ? new DependencyProperty(fallback)
                : new DependencyProperty(typeMetadata.DefaultValue) { Changed = typeMetadata.PropertyChangedCallback };
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return _values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            var old = GetValue(dp);
            _values[dp] = value;
            // The callback gets empty event arguments here, with no old value, new value or
            // property, unlike Silverlight, whose DependencyPropertyChangedEventArgs carries
            // OldValue, NewValue and Property.
            if (dp.Changed != null && !Equals(old, value)) dp.Changed(this, new DependencyPropertyChangedEventArgs());
        }
    }

    /// <summary>Names the property that a XAML element's children go into.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>A collection that makes its owner the parent of each element added.</summary>
    internal sealed class ChildCollection<T> : Collection<T>
    {
        private readonly FrameworkElement _owner;

        public ChildCollection(FrameworkElement owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _owner.Adopt(item);
        }
    }

    public class UIElement : DependencyObject
    {
        public UIElement()
        {
            IsHitTestVisible = true;
        }

        public Visibility Visibility { get; set; }
        public bool IsHitTestVisible { get; set; }
        public Transform RenderTransform { get; set; }

        public event Input.MouseButtonEventHandler MouseLeftButtonDown;
        public event EventHandler<Input.ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<Input.ManipulationDeltaEventArgs> ManipulationDelta;

        internal void RaiseMouseLeftButtonDown()
        {
            if (MouseLeftButtonDown != null) MouseLeftButtonDown(this, new Input.MouseButtonEventArgs());
        }

        internal void RaiseManipulationStarted(Point origin)
        {
            if (ManipulationStarted != null) ManipulationStarted(this, new Input.ManipulationStartedEventArgs(origin));
        }

        internal void RaiseManipulationDelta(Point origin, Point translation)
        {
            if (ManipulationDelta != null) ManipulationDelta(this, new Input.ManipulationDeltaEventArgs(origin, translation));
        }
    }

    public class FrameworkElement : UIElement
    {
        private FrameworkElement _parent;
        private object _child;
        private object _dataContext;
        private bool _hasDataContext;
        private Style _style;

        public FrameworkElement()
        {
            Width = double.NaN;
            Height = double.NaN;
            Resources = new ResourceDictionary();
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        public string Name { get; set; }
        public object Tag { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public ResourceDictionary Resources { get; private set; }

        public FrameworkElement Parent
        {
            get { return _parent; }
            internal set
            {
                _parent = value;
                refreshBindings();
            }
        }

        /// <summary>Inherited from the parents unless set here.</summary>
        public object DataContext
        {
            get { return _hasDataContext ? _dataContext : (_parent == null ? null : _parent.DataContext); }
            set
            {
                _dataContext = value;
                _hasDataContext = true;
                refreshBindings();
            }
        }

        /// <summary>Setting a style applies its setters.</summary>
        public Style Style
        {
            get { return _style; }
            set
            {
                _style = value;
                if (value != null) value.ApplyTo(this);
            }
        }

        internal Dictionary<string, object> NameScope { get; set; }

        internal List<BindingExpression> Bindings { get; } = new List<BindingExpression>();

        /// <summary>The one child of a content control, a border or a popup.</summary>
        internal object SingleChild
        {
            get { return _child; }
            set
            {
                _child = value;
                Adopt(value);
            }
        }

        internal virtual IEnumerable<object> LogicalChildren
        {
            get { return new[] { _child }; }
        }

        public object FindName(string name)
        {
            object found;
            if (NameScope != null && NameScope.TryGetValue(name, out found)) return found;
            return _parent == null ? null : _parent.FindName(name);
        }

        internal void Adopt(object child)
        {
            var element = child as FrameworkElement;
            if (element != null) element.Parent = this;
        }

        /// <summary>Raises Loaded (or Unloaded) on this element and everything inside it.</summary>
        internal void RaiseLoaded(bool loaded)
        {
            var handler = loaded ? Loaded : Unloaded;
            if (handler != null) handler(this, new RoutedEventArgs());
            foreach (var child in LogicalChildren.OfType<FrameworkElement>().ToList())
            {
                child.RaiseLoaded(loaded);
            }
        }

        private void refreshBindings()
        {
            foreach (var binding in Bindings)
            {
                binding.Update();
            }

            foreach (var child in LogicalChildren.OfType<FrameworkElement>())
            {
                child.refreshBindings();
            }
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Setter
    {
        /// <summary>
        /// A property name here, set by reflection on the element's CLR property, whereas
        /// Silverlight's Setter.Property is a DependencyProperty.
        /// </summary>
        public string Property { get; set; }
        public object Value { get; set; }
    }

    [ContentProperty("Setters")]
    public class Style
    {
        public Style()
        {
            Setters = new List<Setter>();
        }

        public Type TargetType { get; set; }
        public List<Setter> Setters { get; private set; }

        /// <summary>
        /// Setters are written straight onto the properties, overwriting any value set before, and
        /// TargetType is never checked; in Silverlight a local value wins over a style setter, and
        /// a style whose TargetType does not fit the element is refused.
        /// </summary>
        internal void ApplyTo(FrameworkElement element)
        {
            foreach (var setter in Setters)
            {
                XamlLoader.SetMember(element, setter.Property, setter.Value);
            }
        }
    }

    /// <summary>Keeps its XAML to build anew for each item.</summary>
    public class DataTemplate
    {
        private readonly System.Xml.Linq.XElement _content;

        internal DataTemplate(System.Xml.Linq.XElement content)
        {
            _content = content;
        }

        public DependencyObject LoadContent()
        {
            return (DependencyObject)XamlLoader.Build(_content);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
        }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; private set; }
        public SilverlightHost Host { get; private set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public UIElement RootVisual { get; set; }

        /// <summary>Builds the object tree of the embedded XAML onto the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>
        /// /Assembly;component/path from the embedded resources; any other path from the app's
        /// own resources or its content files in the output folder.
        /// </summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            // Streams come from manifest resources named by the path and from files beside the
            // binaries, not from the app's XAP package as in Silverlight.
            var path = uriResource.OriginalString.Replace('\\', '/');
            var match = Regex.Match(path, "^/([^;]+);component/(.+)$");
            var assembly = match.Success
                ? AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == match.Groups[1].Value)
                : Current.GetType().Assembly;
            var stream = assembly.GetManifestResourceStream(match.Success ? match.Groups[2].Value : path.TrimStart('/'));
            var file = Path.Combine(AppContext.BaseDirectory, path.TrimStart('/'));
            if (stream == null && File.Exists(file)) stream = File.OpenRead(file);
            return stream == null ? null : new StreamResourceInfo(stream);
        }

        /// <summary>Gives an exception that escaped the app to UnhandledException; true if handled there.</summary>
        internal bool RaiseUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }
    }

    public class Deployment
    {
        private static readonly Deployment _current = new Deployment();

        private Deployment()
        {
            Dispatcher = new Dispatcher();
        }

        public static Deployment Current
        {
            get { return _current; }
        }

        public Dispatcher Dispatcher { get; private set; }
    }

    /// <summary>The phone theme's resources that the XAML names.</summary>
    internal static class PhoneTheme
    {
        /// <summary>
        /// Fixed values, unlike the phone, where the accent and foreground brushes follow the
        /// user's chosen theme.
        /// </summary>
        internal static readonly ResourceDictionary Resources = new ResourceDictionary
        {
            { "PhoneAccentBrush", new SolidColorBrush(Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2)) },
            { "PhoneForegroundBrush", new SolidColorBrush(Colors.White) },
            { "PhoneFontFamilyNormal", new FontFamily("Segoe WP") },
            { "PhoneFontSizeNormal", 20.0 },
            { "PhoneTextNormalStyle", new Style { Setters = { new Setter { Property = "FontSize", Value = 20.0 } } } },
        };
    }
}

namespace System.Windows.Interop
{
    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }

        public Settings Settings { get; private set; }
    }
}

namespace System.Windows.Resources
{
    using System.IO;

    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Threading
{
    using System.Collections.Concurrent;

    /// <summary>Queues work for the UI thread, which the host (or a test) pumps.</summary>
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();

        /// <summary>
        /// Returns nothing and runs nothing by itself: the action stays queued until TryTake hands
        /// it out, whereas Silverlight's BeginInvoke returns a DispatcherOperation and the UI
        /// thread runs the action.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            _queue.Add(a);
        }

        /// <summary>Takes the next queued work, waiting up to the timeout (-1: for ever).</summary>
        internal bool TryTake(out Action work, int millisecondsTimeout)
        {
            return _queue.TryTake(out work, millisecondsTimeout);
        }
    }
}

namespace System.Windows.Data
{
    using System.Globalization;

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public string Path { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }
}

namespace System.Windows.Input
{
    public class MouseButtonEventArgs : RoutedEventArgs
    {
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class ManipulationStartedEventArgs : RoutedEventArgs
    {
        internal ManipulationStartedEventArgs(Point origin)
        {
            ManipulationOrigin = origin;
        }

        public Point ManipulationOrigin { get; private set; }
    }

    public class ManipulationDelta
    {
        internal ManipulationDelta(Point translation)
        {
            Translation = translation;
        }

        public Point Translation { get; private set; }
    }

    public class ManipulationDeltaEventArgs : RoutedEventArgs
    {
        internal ManipulationDeltaEventArgs(Point origin, Point translation)
        {
            ManipulationOrigin = origin;
            CumulativeManipulation = new ManipulationDelta(translation);
        }

        public Point ManipulationOrigin { get; private set; }
        public ManipulationDelta CumulativeManipulation { get; private set; }
    }
}

namespace System.Windows.Navigation
{
    using Microsoft.Phone.Controls;

    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame _frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            _frame = frame;
        }

        public bool CanGoBack
        {
            get { return _frame.CanGoBack; }
        }

        public bool Navigate(Uri source)
        {
            return _frame.Navigate(source);
        }

        public void GoBack()
        {
            _frame.GoBack();
        }
    }
}
