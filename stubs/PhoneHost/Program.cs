// Stand-in for the phone: a console program that does the phone's part for the app and no more.
// It creates App, raises Launching, navigates to the start page and pumps the UI thread's
// dispatcher, passing on one command a line from standard input (README.md lists them).
namespace PhoneHost
{
    using System;
    using System.Collections.Generic;
    using System.Device.Location;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Mecca;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;

    public static class Program
    {
        private static App _app;

        public static void Main()
        {
            var dispatcher = Deployment.Current.Dispatcher;
            dispatcher.BeginInvoke(() =>
            {
                _app = new App();
                PhoneApplicationService.Current.RaiseLaunching();
                _app.RootFrame.Navigate(Pages.MainPage);
            });
            new Thread(readCommands) { IsBackground = true }.Start();

            Action work;
            while (dispatcher.TryTake(out work, -1))
            {
                try
                {
                    work();
                }
                catch (Exception ex)
                {
                    // As on the phone, an exception that the app leaves unhandled ends it.
                    if (_app != null && _app.RaiseUnhandledException(ex)) continue;
                    Console.WriteLine("The app ends on an unhandled exception: " + ex.GetType().Name + ": " + ex.Message);
                    Environment.Exit(1);
                }
            }
        }

        /// <summary>Each command runs on the UI thread; the work it starts settles before the next.</summary>
        private static void readCommands()
        {
            var dispatcher = Deployment.Current.Dispatcher;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(new[] { ' ' }, 2);
                var arg = words.Length > 1 ? words[1] : "";
                if (words[0] == "wait")
                {
                    Thread.Sleep(TimeSpan.FromSeconds(number(arg)));
                    continue;
                }

                var done = new ManualResetEventSlim();
                dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        run(words[0], arg);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
                Thread.Sleep(200);
            }

            dispatcher.BeginInvoke(close);
        }

        private static void run(string command, string arg)
        {
            if (command.Length == 0) return;
            Console.WriteLine("> " + command + " " + arg);
            switch (command)
            {
                case "show":
                    show();
                    break;
                case "tap":
                    tap(arg);
                    break;
                case "menu":
                    var bar = page().ApplicationBar;
                    var item = bar != null && bar.IsVisible ? bar.MenuItems.FirstOrDefault(i => i.Text == arg) : null;
                    if (item == null) Console.WriteLine("(no menu item " + arg + " on screen)");
                    else item.PerformClick();
                    break;
                case "back":
                    if (_app.RootFrame.CanGoBack) _app.RootFrame.GoBack();
                    else close();
                    break;
                case "gps":
                    if (arg == "off") GeoCoordinateWatcher.SwitchOff();
                    else GeoCoordinateWatcher.ReportFix(number(arg.Split(' ')[0]), number(arg.Split(' ')[1]));
                    break;
                case "drag":
                    drag(arg.Split(' '));
                    break;
                case "set":
                    var slider = find(arg.Split(' ')[0]) as Slider;
                    if (slider != null) slider.Value = number(arg.Split(' ')[1]);
                    break;
                case "link":
                    var browser = screen().OfType<WebBrowser>().FirstOrDefault();
                    if (browser == null) Console.WriteLine("(no web browser on screen)");
                    else browser.FollowLink(new Uri(arg));
                    break;
                default:
                    Console.WriteLine("(unknown command)");
                    break;
            }
        }

        /// <summary>The back key on the first page: the app closes.</summary>
        private static void close()
        {
            PhoneApplicationService.Current.RaiseClosing();
            Console.WriteLine("The app closes.");
            Environment.Exit(0);
        }

        private static PhoneApplicationPage page()
        {
            return (PhoneApplicationPage)_app.RootFrame.Content;
        }

        /// <summary>Every element on screen: the open popups, topmost first, then the page.</summary>
        private static IEnumerable<FrameworkElement> screen()
        {
            return Popup.Open.AsEnumerable().Reverse().Select(p => (FrameworkElement)p.Child)
                .Concat(new FrameworkElement[] { page() })
                .SelectMany(descendants);
        }

        private static IEnumerable<FrameworkElement> descendants(FrameworkElement element)
        {
            return new[] { element }.Concat(element.LogicalChildren.OfType<FrameworkElement>().SelectMany(descendants));
        }

        /// <summary>By x:Name, else by the text or content it shows.</summary>
        private static FrameworkElement find(string key)
        {
            var found = screen().FirstOrDefault(e => e.Name == key || text(e) == key);
            if (found == null) Console.WriteLine("(nothing on screen shows " + key + ")");
            return found;
        }

        private static string text(FrameworkElement element)
        {
            return element is TextBlock ? ((TextBlock)element).Text : (element is ContentControl ? ((ContentControl)element).Content as string : null);
        }

        private static void tap(string key)
        {
            var element = find(key);
            if (element == null) return;
            // Only IsHitTestVisible on the element and its parents decides whether the tap lands.
            // On the phone, a collapsed element, or one inside a collapsed parent, takes no tap
            // either, but here it does.
            for (var e = element; e != null; e = e.Parent)
            {
                if (!e.IsHitTestVisible)
                {
                    Console.WriteLine("(" + key + " takes no tap)");
                    return;
                }
            }

            // A tap on anything but a button raises only MouseLeftButtonDown here, while on the
            // phone lifting the finger also raises MouseLeftButtonUp.
            if (element is ButtonBase) ((ButtonBase)element).PerformClick();
            else element.RaiseMouseLeftButtonDown();
        }

        /// <summary>A finger down at the first point, then moved through each next one.</summary>
        private static void drag(string[] args)
        {
            var element = find(args[0]);
            if (element == null) return;
            var p = args.Skip(1).Select(number).ToArray();
            var origin = new Point(p[0], p[1]);
            // The drag ends after the last move with no ManipulationCompleted, where on the phone
            // lifting the finger ends every manipulation with one.
            element.RaiseManipulationStarted(origin);
            for (int i = 2; i + 1 < p.Length; i += 2)
            {
                element.RaiseManipulationDelta(origin, new Point(p[i] - p[0], p[i + 1] - p[1]));
            }
        }

        private static void show()
        {
            Console.WriteLine("page " + page().GetType().Name);
            print(page(), 1);
            foreach (var popup in Popup.Open)
            {
                Console.WriteLine("popup");
                print((FrameworkElement)popup.Child, 1);
            }
        }

        /// <summary>One line per element that has a name or shows something, indented by depth.</summary>
        private static void print(FrameworkElement element, int depth)
        {
            var what = describe(element);
            var shown = element.Name != null || what.Length > 0;
            if (shown) Console.WriteLine(new string(' ', depth * 2) + element.GetType().Name + (element.Name == null ? "" : " " + element.Name) + what);
            if (element.Visibility == Visibility.Collapsed) return;
            foreach (var child in element.LogicalChildren.OfType<FrameworkElement>())
            {
                print(child, shown ? depth + 1 : depth);
            }
        }

        private static string describe(FrameworkElement element)
        {
            var parts = new List<string>();
            if (text(element) != null) parts.Add("\"" + text(element) + "\"");
            if (element is TextBlock && ((TextBlock)element).Foreground != null) parts.Add("foreground=" + ((SolidColorBrush)((TextBlock)element).Foreground).Color);
            if (element is ToggleButton) parts.Add(((ToggleButton)element).IsChecked == true ? "checked" : "unchecked");
            if (element is Slider) parts.Add("value=" + format(((Slider)element).Value));
            if (element is Image) parts.Add("source=" + source(((Image)element).Source));
            if (element is Image && !double.IsNaN(element.Width)) parts.Add("width=" + format(element.Width));
            if (element is Panel && ((Panel)element).Background is ImageBrush) parts.Add("background=" + source(((ImageBrush)((Panel)element).Background).ImageSource));
            if (element.RenderTransform is RotateTransform) parts.Add("angle=" + format(((RotateTransform)element.RenderTransform).Angle));
            var browser = element as WebBrowser;
            if (browser != null) parts.Add(browser.Html != null ? "page: " + browser.Text : "address=" + browser.Source);
            if (element.Visibility == Visibility.Collapsed) parts.Add("collapsed");
            return parts.Count == 0 ? "" : " " + string.Join(" ", parts);
        }

        private static string source(ImageSource image)
        {
            return image == null ? "(none)" : ((BitmapImage)image).UriSource.OriginalString;
        }

        private static string format(double value)
        {
            return value.ToString("0.#", CultureInfo.InvariantCulture);
        }

        private static double number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
