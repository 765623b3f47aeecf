/*
 * Application root that creates the phone frame and, on launch or reactivation, lazily builds the
 * shared settings, prayer calendar, Mecca detector and alarm manager that pages reach through
 * App.Current. Settings are loaded from a JSON file in isolated storage, or defaulted when the
 * file is absent. The calendar and alarm manager are then built from them in order, so each later
 * object depends on an earlier one. On deactivation or closing, the detector's current north angle
 * is copied into settings and the whole settings object is written back, replacing the file.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Resources;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Mecca.Models;
using Microsoft.Phone.Shell;

namespace Mecca
{
    public partial class App : Application
    {
        public const string SettingsFilename = "settings.json";
        /// <summary>
        /// When true, startup builds a MockDetector instead of the settings-driven MeccaDetector;
        /// the choice is fixed at compile time.
        /// </summary>
        public const bool UseMockDetector = false;

        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {            
            UnhandledException += Application_UnhandledException;

            if (System.Diagnostics.Debugger.IsAttached)
            {
                Application.Current.Host.Settings.EnableFrameRateCounter = true;                
            }

            InitializeComponent();
            InitializePhoneApplication();
        }

        private void Application_Launching(object sender, LaunchingEventArgs e) { onMaybeStart(); }

        private void Application_Activated(object sender, ActivatedEventArgs e) { onMaybeStart(); }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e) { onStop(); }

        private void Application_Closing(object sender, ClosingEventArgs e) { onStop(); }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
        }


        private bool phoneApplicationInitialized = false;

        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized) return;
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            phoneApplicationInitialized = true;
        }

        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // The frame becomes the visible root only after its first navigation completes; the
            // handler then unsubscribes itself so this runs once.
            if (RootVisual != RootFrame) RootVisual = RootFrame;
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }


        public static new App Current
        {
            get { return Application.Current as App; }
        }

        public IPrayCalendar Calendar { get; private set; }
        public IMeccaDetector Detector { get; private set; }
        public IAlarmManager Alarms { get; private set; }
        public MeccaSettings Settings { get; private set; }

        /// <summary>
        /// Each service is created only while still null, so an Activated event after Launching, or
        /// a repeated activation in the same process, keeps the existing instances. Order matters:
        /// Calendar and Detector need Settings, and Alarms needs Calendar.
        /// </summary>
        void onMaybeStart()
        {
            if (Settings == null)
            {
                var iso = IsolatedStorageFile.GetUserStoreForApplication();
                if (iso.FileExists(SettingsFilename))
                {
                    using (var stream = iso.OpenFile(SettingsFilename, FileMode.Open))
                    {
                        this.Settings = MeccaSettings.LoadFrom(stream);
                        stream.Close();
                    }
                }
                else
                {
                    this.Settings = new MeccaSettings();
                }
            }

            if (Calendar == null)
            {
                Calendar = new MeccaPrayCalendar(Settings);
            }

            if (Detector == null)
            {
                Detector = UseMockDetector ? (IMeccaDetector)new MockDetector() : new MeccaDetector(Settings);
                // Restores the last saved compass heading so the compass resumes where it was
                // left.
                Detector.NorthAngle = Settings.LastNorthAngle;
            }

            if (Alarms == null)
            {
                // Also registered as the application resource "Alarms", so markup can bind to the
                // same instance that pages use.
                Resources.Add("Alarms", (Alarms = new MeccaAlarmManager(Calendar)));
            }
        }

        void onStop()
        {
            // The detector holds the live angle while the app runs; copying it into settings here
            // lets it survive to the next start.
            Settings.LastNorthAngle = Detector.NorthAngle;
            var iso = IsolatedStorageFile.GetUserStoreForApplication();
            // FileMode.Create truncates any existing file, so the saved JSON fully replaces the
            // previous settings.
            using (var stream = iso.OpenFile(SettingsFilename, FileMode.Create))
            {
                Settings.SaveTo(stream);
                stream.Close();
            }
        }
    }
}
