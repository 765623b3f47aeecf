/*
 * Base page that holds each page back until the app is ready. On Loaded it shows an EulaControl
 * popup on first run, starts the detector, waits in a GpsWaitControl popup for a position, seeds
 * the calendar location and starts the alarms. Only after that does it call the subclass's
 * OnReady. While a popup is open, hit testing is off and the app bar is hidden, and the popup's
 * handlers run the same check again. It also builds a standard app bar and ties detector events to
 * the page's load and unload.
 */
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls.Primitives;
using Mecca.Models;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Mecca
{
    /// <summary>Contains prodecures common to all the pages in this application.</summary>
    public abstract class MeccaPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set once the whole check passes. Later Loaded events, e.g. on navigating back, skip the
        /// check, so OnReady runs at most once per page instance.
        /// </summary>
        private bool _isReady;

        /// <summary>Initializes a new instance of the MeccaPage class.</summary>
        public MeccaPage()
        {
            _isReady = false;
            Loaded += (sender, e) => readyCheck();
        }

        protected Models.IPrayCalendar Calendar
        {
            get { return App.Current.Calendar; }
        }

        protected IMeccaDetector Detector
        {
            get { return App.Current.Detector; }
        }

        protected IAlarmManager Alarms
        {
            get { return App.Current.Alarms; }
        }

        protected MeccaSettings Settings
        {
            get { return App.Current.Settings; }
        }

        protected abstract void OnReady();

        private void readyCheck()
        {
            if (_isReady)
            {
                return;
            }

            // Returning leaves the page unready. The popup's Accepted handler clears the flag and
            // calls this method again.
            if (Settings.IsFirstRun)
            {
                ShowEulaPopup();
                return;
            }

            if (!Detector.HasStarted)
            {
                Detector.Start();
            }

            if (!Detector.PositionAvailable)
            {
                ShowGpsWaitPopup();
                return;
            }

            // A location that is already set is kept, so a newer detector position does not
            // replace it here.
            if (Calendar.Location == null)
            {
                Calendar.Location = Detector.Position;
            }

            if (!Alarms.HasStarted)
            {
                Alarms.Start();
            }

            // Set before enableUI and OnReady, so any readyCheck call made from them returns at
            // once.
            _isReady = true;

            enableUI();
            OnReady();
        }

        /// <summary>Show EULA page modally in a popup</summary>
        protected void ShowEulaPopup()
        {
            var eulaControl = new EulaControl();
            var popup = CreatePopup(eulaControl);

            // Declining navigates back without closing the popup or enabling the page.
            eulaControl.Declined += (sender, e) => NavigationService.GoBack();
            eulaControl.Accepted += (sender, e) =>
            {
                popup.IsOpen = false;
                enableUI();
                // The flag is cleared before readyCheck runs, so the check moves past this step
                // instead of opening the popup again.
                Settings.IsFirstRun = false;
                readyCheck();
            };

            disableUI();
            popup.IsOpen = true;
        }

        /// <summary>Show GpsWaitControl control modally in a popup</summary>
        protected void ShowGpsWaitPopup()
        {
            var popup = CreatePopup(new GpsWaitControl());
            // Declared before it is assigned so the lambda can refer to itself and unsubscribe.
            EventHandler handler = null;
            handler = (sender, e) =>
            {
                // The event fires on any change in availability. The popup stays open until a
                // position is actually available.
                if (!Detector.PositionAvailable)
                {
                    return;
                }

                popup.IsOpen = false;
                enableUI();
                // Removing the handler before readyCheck stops later changes from closing the
                // popup again or repeating the check.
                Detector.PositionAvailabilityChanged -= handler;
                readyCheck();
            };

            Detector.PositionAvailabilityChanged += handler;

            disableUI();
            popup.IsOpen = true;
        }

        protected void UseDefaultAppBar()
        {
            // An opacity below 1 lets page content show through the bar.
            var bar = new ApplicationBar
            {
                Opacity = 0.4,
                IsVisible = true,
                IsMenuEnabled = true
            };

            var item = new ApplicationBarMenuItem("Settings");
            bar.MenuItems.Add(item);
            item.Click += (sender, e) => NavigationService.Navigate(Pages.SettingsPage);

            item = new ApplicationBarMenuItem("About");
            bar.MenuItems.Add(item);
            item.Click += (sender, e) => NavigationService.Navigate(Pages.AboutPage);

            ApplicationBar = bar;
        }

        protected Popup CreatePopup(FrameworkElement child)
        {
            // Width follows the child, while Height is raised to at least 768.
            return new Popup
            {
                Child = child,
                Width = child.Width,
                Height = Math.Max(child.Height, 768d)
            };
        }
        
        /// <summary>Binds all event handlers to the detector and ensure that at the last handler is invoked.</summary>
        /// <param name="targetedHandler">The event handler upon Mecca detected.</param>
        /// <param name="missedHandler">The event handler upon Mecca missed.</param>
        /// <param name="angleUpdateHandler">The event handler upon angle updated.</param>
        protected void BindDetectorEvents(
            EventHandler targetedHandler = null,
            EventHandler missedHandler = null,
            EventHandler angleUpdateHandler = null)
        {
            // Handlers are attached on each Loaded and removed on each Unloaded, so the detector
            // holds none of them while the page is unloaded.
            Loaded += (sender, e) =>
            {
                if (targetedHandler != null)
                {
                    Detector.MeccaTargeted += targetedHandler;
                }
                
                if (missedHandler != null)
                {
                    Detector.MeccaMissed += missedHandler;
                }

                if (angleUpdateHandler != null)
                {
                    Detector.MeccaAngleUpdated += angleUpdateHandler;
                }

                // After attaching, the current state is replayed so the page shows targeted or
                // missed at once. The angle handler is not replayed.
                if (Detector.IsMeccaTargeted)
                {
                    if (targetedHandler != null)
                    {
                        targetedHandler(this, EventArgs.Empty);
                    }
                }
                else if (missedHandler != null)
                {
                    missedHandler(this, EventArgs.Empty);
                }
            };

            Unloaded += (sender, e) =>
            {
                if (targetedHandler != null)
                {
                    Detector.MeccaTargeted -= targetedHandler;
                }

                if (missedHandler != null)
                {
                    Detector.MeccaMissed -= missedHandler;
                }

                if (angleUpdateHandler != null)
                {
                    Detector.MeccaAngleUpdated -= angleUpdateHandler;
                }
            };

            // The current state is also replayed right at bind time, before Loaded. A targeted or
            // missed handler therefore runs now and again when the page loads.
            if (Detector.IsMeccaTargeted)
            {
                if (targetedHandler != null)
                {
                    targetedHandler(this, EventArgs.Empty);
                }
            }
            else if (missedHandler != null)
            {
                missedHandler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called while a modal popup is open; enableUI undoes both steps.
        /// </summary>
        private void disableUI()
        {
            IsHitTestVisible = false;
            if (ApplicationBar != null)
            {
                ApplicationBar.IsVisible = false;
            }
        }

        private void enableUI()
        {
            if (ApplicationBar != null)
            {
                ApplicationBar.IsVisible = true;
            }

            IsHitTestVisible = true;
        }
    }
}
