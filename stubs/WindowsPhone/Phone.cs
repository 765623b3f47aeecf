// Stand-in for the Windows Phone 7 platform: the phone's own controls, shell, tasks and devices,
// with only the members that the app and its XAML use. What the phone itself would do (vibrate,
// open its browser) is written to the console.
namespace Microsoft.Phone.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using Microsoft.Phone.Shell;

    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }
    }

    /// <summary>Creates the page whose XAML has the Uri's path and keeps a back stack.</summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> _backStack = new Stack<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public bool CanGoBack
        {
            get { return _backStack.Count > 0; }
        }

        public bool Navigate(Uri source)
        {
            var pageType = XamlLoader.ClassOf(source);
            if (pageType == null)
            {
                if (NavigationFailed != null) NavigationFailed(this, new NavigationFailedEventArgs());
                return false;
            }

            // Navigation finishes here before Navigate returns, with Navigated already raised,
            // whereas on the phone Navigate only starts it and the new page arrives later.
            var page = (PhoneApplicationPage)Activator.CreateInstance(pageType);
            if (Content != null) _backStack.Push((PhoneApplicationPage)Content);
            show(page);
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("Cannot go back: there is no entry in the back stack.");
            show(_backStack.Pop());
        }

        private void show(PhoneApplicationPage page)
        {
            var old = Content as FrameworkElement;
            if (old != null) old.RaiseLoaded(false);
            page.NavigationService = new NavigationService(this);
            Content = page;
            // Pages get no OnNavigatedTo or OnNavigatedFrom call here, unlike on the phone, whose
            // frame calls both on each navigation.
            if (Navigated != null) Navigated(this, new NavigationEventArgs());
            page.RaiseLoaded(true);
        }
    }

    [ContentProperty("Items")]
    public class Pivot : Control
    {
        private IEnumerable _itemsSource;

        public Pivot()
        {
            Items = new ChildCollection<object>(this);
        }

        public object Title { get; set; }
        public IList<object> Items { get; private set; }
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate ItemTemplate { get; set; }

        /// <summary>One pivot item per source item, its header and content built from the templates.</summary>
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                Items.Clear();
                // A null source throws here, where the phone's Pivot takes null and shows no
                // items. Later changes to an observable collection are not followed either.
                foreach (var item in value)
                {
                    Items.Add(new PivotItem
                    {
                        DataContext = item,
                        Header = HeaderTemplate == null ? item : HeaderTemplate.LoadContent(),
                        Content = ItemTemplate == null ? item : ItemTemplate.LoadContent()
                    });
                }
            }
        }

        internal override IEnumerable<object> LogicalChildren
        {
            get { return Items; }
        }
    }

    public class PivotItem : ContentControl
    {
        private object _header;

        public object Header
        {
            get { return _header; }
            set
            {
                _header = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<object> LogicalChildren
        {
            get { return new[] { _header }.Concat(base.LogicalChildren); }
        }
    }

    public class NavigatingEventArgs : CancelEventArgs
    {
        internal NavigatingEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }
    }

    /// <summary>Keeps the page it was given, or the address it went to.</summary>
    public class WebBrowser : Control
    {
        public event EventHandler<NavigatingEventArgs> Navigating;

        public Uri Source { get; private set; }

        internal string Html { get; private set; }

        /// <summary>The page's text without its markup.</summary>
        internal string Text
        {
            get { return Html == null ? null : Regex.Replace(Regex.Replace(Html, "<[^>]*>", " "), @"\s+", " ").Trim(); }
        }

        public void NavigateToString(string html)
        {
            Html = html;
            Source = null;
        }

        /// <summary>A tap on a link in the page.</summary>
        internal void FollowLink(Uri uri)
        {
            var args = new NavigatingEventArgs(uri);
            if (Navigating != null) Navigating(this, args);
            if (args.Cancel) return;
            Source = uri;
            Html = null;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    using System;
    using System.Collections.Generic;

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public event EventHandler Click;

        public string Text { get; set; }

        internal void PerformClick()
        {
            if (Click != null) Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBar
    {
        public ApplicationBar()
        {
            MenuItems = new List<ApplicationBarMenuItem>();
        }

        public double Opacity { get; set; }
        public bool IsVisible { get; set; }
        public bool IsMenuEnabled { get; set; }
        public IList<ApplicationBarMenuItem> MenuItems { get; private set; }
    }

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

    /// <summary>The application's lifetime object; the phone raises its events.</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public static PhoneApplicationService Current { get; private set; }

        internal void RaiseLaunching()
        {
            if (Launching != null) Launching(this, new LaunchingEventArgs());
        }

        internal void RaiseClosing()
        {
            if (Closing != null) Closing(this, new ClosingEventArgs());
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    using System;

    public class WebBrowserTask
    {
        public string URL { get; set; }

        public void Show()
        {
            Console.WriteLine("WebBrowserTask: the phone's browser opens " + URL);
        }
    }
}

namespace Microsoft.Devices
{
    using System;
    using System.Globalization;

    public class VibrateController
    {
        private static readonly VibrateController _default = new VibrateController();

        public static VibrateController Default
        {
            get { return _default; }
        }

        public void Start(TimeSpan duration)
        {
            // Any duration is accepted here, while the phone's VibrateController throws on a
            // negative duration or one over five seconds.
            Console.WriteLine("VibrateController: the phone vibrates for " + duration.TotalSeconds.ToString(CultureInfo.InvariantCulture) + " s");
        }
    }
}
