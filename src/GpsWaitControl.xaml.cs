/*
 * Code-behind for a user control whose constructor just loads its XAML layout.
 */
using System.Windows.Controls;

namespace Mecca
{
	public partial class GpsWaitControl : UserControl
	{
		public GpsWaitControl()
		{
			InitializeComponent();
		}
	}
}
