/*
 * Lists the app's page addresses as relative URIs to XAML pages at the package root, for
 * NavigationService.Navigate. Each read builds a new Uri.
 */
using System;

namespace Mecca
{
    /// <summary>Keep track of all pages path.</summary>
    public static class Pages
    {
        public static Uri AboutPage
        {
            get { return new Uri("/AboutPage.xaml", UriKind.Relative); }
        }

        public static Uri CompassPage
        {
            get { return new Uri("/CompassPage.xaml", UriKind.Relative); }
        }

        /// <summary>
        /// EulaPage is a separate page, apart from the EulaControl popup that MeccaPage shows.
        /// </summary>
        public static Uri EulaPage
        {
            get { return new Uri("/EulaPage.xaml", UriKind.Relative); }
        }

        public static Uri MainPage
        {
            get { return new Uri("/MainPage.xaml", UriKind.Relative); }
        }

        public static Uri SettingsPage
        {
            get { return new Uri("/SettingsPage.xaml", UriKind.Relative); }
        }
    }
}
