/*
 * A user control whose code only loads its markup through InitializeComponent.
 */
namespace Mecca
{
    using System.Device.Location;
    using System.Windows.Controls;
    using Mecca.Models;

    public partial class PrayerTimeGauge : UserControl
    {
        public PrayerTimeGauge()
        {
            this.InitializeComponent();
        }
    }
}
