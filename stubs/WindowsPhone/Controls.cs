// Stand-in for the Windows Phone 7 platform: Silverlight's controls, media and shapes, with only
// the members that the app and its XAML use. They hold what a user would see; none draws.
namespace System.Windows.Controls
{
    using System.Collections.Generic;
    using System.Windows.Media;

    public enum Orientation { Vertical, Horizontal }

    public class Control : FrameworkElement
    {
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public object Content
        {
            get { return SingleChild; }
            set { SingleChild = value; }
        }
    }

    public class UserControl : ContentControl
    {
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new ChildCollection<UIElement>(this);
        }

        public IList<UIElement> Children { get; private set; }
        public Brush Background { get; set; }

        internal override IEnumerable<object> LogicalChildren
        {
            get { return Children; }
        }
    }

    public class Grid : Panel
    {
    }

    public class Canvas : Panel
    {
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        public UIElement Child
        {
            get { return (UIElement)SingleChild; }
            set { SingleChild = value; }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public class Button : Primitives.ButtonBase
    {
    }

    public class CheckBox : Primitives.ToggleButton
    {
    }

    public class RadioButton : Primitives.ToggleButton
    {
        public string GroupName { get; set; }

        /// <summary>Checks this button and unchecks the others of its group under the same root.</summary>
        protected override void OnClick()
        {
            FrameworkElement root = this;
            while (root.Parent != null) root = root.Parent;
            // A button with no GroupName unchecks every other button with no GroupName under the
            // same root, whereas Silverlight groups such buttons only with others in the same
            // parent.
            uncheckGroup(root);
            IsChecked = true;
            RaiseClick();
        }

        private void uncheckGroup(FrameworkElement element)
        {
            var radio = element as RadioButton;
            if (radio != null && radio.GroupName == GroupName) radio.IsChecked = false;
            foreach (var child in element.LogicalChildren)
            {
                if (child is FrameworkElement) uncheckGroup((FrameworkElement)child);
            }
        }
    }

    public class Slider : Control
    {
        private double _value;

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Minimum { get; set; }
        public double Maximum { get; set; }

        public double Value
        {
            get { return _value; }
            // Value is stored as given, even outside Minimum and Maximum, and ValueChanged is
            // raised on every set, even of the same value. Silverlight coerces Value into the
            // range and raises ValueChanged only when the value changes.
            set
            {
                _value = value;
                if (ValueChanged != null) ValueChanged(this, new RoutedPropertyChangedEventArgs<double>(value));
            }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    using System.Collections.Generic;

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>A tap on the button.</summary>
        internal void PerformClick()
        {
            OnClick();
        }

        protected virtual void OnClick()
        {
            RaiseClick();
        }

        internal void RaiseClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs());
        }
    }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; }

        protected override void OnClick()
        {
            IsChecked = !IsChecked.GetValueOrDefault();
            RaiseClick();
        }
    }

    /// <summary>Opening loads its child; the host finds the open popups in Open.</summary>
    [ContentProperty("Child")]
    public class Popup : FrameworkElement
    {
        internal static readonly List<Popup> Open = new List<Popup>();

        private bool _isOpen;

        public UIElement Child
        {
            get { return (UIElement)SingleChild; }
            set { SingleChild = value; }
        }

        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (_isOpen == value) return;
                _isOpen = value;
                if (value) Open.Add(this);
                else Open.Remove(this);
                RaiseLoaded(value);
            }
        }
    }
}

namespace System.Windows.Media
{
    using System.Globalization;

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public static class Colors
    {
        public static Color White
        {
            get { return Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF); }
        }

        public static Color Transparent
        {
            get { return Color.FromArgb(0, 0xFF, 0xFF, 0xFF); }
        }
    }

    public class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageSource
    {
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; private set; }
    }

    public class Transform
    {
    }

    public class RotateTransform : Transform
    {
        public double Angle { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>Keeps its Uri; nothing is decoded.</summary>
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public class Polygon : FrameworkElement
    {
        public string Points { get; set; }
        public Brush Fill { get; set; }
    }
}
