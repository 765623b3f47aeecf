/*
 * Main page showing the current coordinates and a pivot of daily prayer schedules, switching its
 * background while the detector reports Mecca targeted. When the page is ready and after any
 * settings change, it refreshes. A refresh moves the detector's position into the calendar when
 * one is available, rebuilds the first five days of schedules from now, and resets the alarm
 * manager so its countdown follows the new times.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Resources;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Mecca.Helpers;
using Mecca.Models;
using System.Device.Location;
using System.Linq;

namespace Mecca
{
    public partial class MainPage : MeccaPage
    {
        public const int ScheduleDays = 5;        

        public MainPage()
        {            
            InitializeComponent();

            UseDefaultAppBar();
            
            BindDetectorEvents(meccaTargeted, meccaMissed, null);            
        }

        protected override void OnReady()
        {
            // Shows the calendar's stored location with four decimals until a refresh finds a
            // detector position.
            LatLngBox.Text = Calendar.Location.Latitude.ToString("0.0000") + "," + Calendar.Location.Longitude.ToString("0.0000");

            ViewSwitchArea.MouseLeftButtonDown += (_, e) =>
            {
                NavigationService.Navigate(Pages.CompassPage);
            };            
         
            // Any property change, including the north angle saved on stop, triggers a full
            // refresh.
            Settings.PropertyChanged += (_, e) => { refresh(); };

            refresh();
        }

        void refresh()
        {
            if (Detector.PositionAvailable)
            {
                var pos = Detector.Position;

                Calendar.Location = pos;
                LatLngBox.Text = pos.Latitude.ToString("0.0000") + "," + pos.Longitude.ToString("0.0000");
            }

            SchedulePivot.ItemsSource = Calendar.AllSchedules(DateTime.Now).Take(ScheduleDays).ToList();

            Alarms.Reset(); // reschedule            
        }

        void meccaMissed(object sender, EventArgs e)
        {
            BgImageBrush.ImageSource = new BitmapImage(Images.bg_main);
        }

        void meccaTargeted(object sender, EventArgs e)
        {
            BgImageBrush.ImageSource = new BitmapImage(Images.bg_main_lit);
        }
    }
}
