/*
 * Compass view that rotates the compass face to the north pointer's angle, and the hand by that
 * angle minus the Mecca bearing. It swaps to lit images while the detector reports Mecca targeted
 * and vibrates briefly when targeting begins. Each pointer AngleUpdated event drives an update,
 * which also writes the angle back to the detector so later pages and saved settings keep it.
 * Tapping the switch area goes back, or to the main page when there is no history.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Mecca.Helpers;
using Mecca.Models;
using Microsoft.Devices;

namespace Mecca
{
    public partial class CompassPage : MeccaPage
    {
        public CompassPage()
        {
            InitializeComponent();               

            UseDefaultAppBar();

            // assign init angle
            // http://social.msdn.microsoft.com/Forums/en-US/Offlineapps7/thread/e021f9f4-5d30-4525-9a53-e296f5449c57
            this.NorthPointer.AngleUpdated += northPointerUpdated;
            this.NorthPointer.Angle = Detector.NorthAngle;
                        
            BindDetectorEvents(meccaTargeted, meccaMissed, meccaAngleUpdated);
        }

        protected override void OnReady()
        {
            // Reapplied when ready so the pointer reflects the detector's latest angle rather than
            // the one seen at construction.
            this.NorthPointer.Angle = Detector.NorthAngle;

            ViewSwitchArea.MouseLeftButtonDown += (_, e) =>
            {
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
                else NavigationService.Navigate(Pages.MainPage);
            };
        }

        void northPointerUpdated(object sender, EventArgs e)
        {
            CompassTransform.Angle = this.NorthPointer.Angle;
            meccaAngleUpdated(this, EventArgs.Empty);
        }
        
        void meccaMissed(object sender, EventArgs e)
        {
            BgImageBrush.ImageSource = new BitmapImage(Images.bg_compass);
            CompassHoleImage.Source = new BitmapImage(Images.bg_compass_hole);
        }

        void meccaTargeted(object sender, EventArgs e)
        {
            BgImageBrush.ImageSource = new BitmapImage(Images.bg_compass_lit);
            CompassHoleImage.Source = new BitmapImage(Images.bg_compass_hole_lit);
        }

        void meccaAngleUpdated(object sender, EventArgs e)
        {
            // The targeted state is read before the angle changes so that a false-to-true
            // transition can be detected below. Example: north 30 and Mecca 290 give a hand angle
            // of 30 - 290 = -260, which draws the same as 100 degrees.
            var targeted = Detector.IsMeccaTargeted;

            // set north angle for next accesses
            CompassHandTransform.Angle =
                (Detector.NorthAngle = CompassTransform.Angle = this.NorthPointer.Angle)
                - Detector.MeccaAngle; // apply meccaAngle as offset

            // Vibrates only when the state read before this update was not targeted and the state
            // read after it is.
            if (!targeted && Detector.IsMeccaTargeted)
            {
                VibrateController.Default.Start(TimeSpan.FromSeconds(0.2));
            }                        
        }
    }
}
