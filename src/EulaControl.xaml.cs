/*
 * License control that loads the bundled license HTML into its browser once loaded, and turns
 * Accept and Decline clicks into Accepted and Declined events for the host to handle.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Mecca.Helpers;

namespace Mecca
{
    public partial class EulaControl : UserControl
    {
        public event EventHandler Accepted;
        public event EventHandler Declined;

        public EulaControl()
        {
            InitializeComponent();

            this.Loaded += (_, e) =>
            {
                Util.InitBrowser(Browser, "Assets\\License.html");
            };

            AcceptButton.Click += (_, e) =>
            {
                // Raised only when a handler is subscribed; a click with no subscriber does
                // nothing.
                if (Accepted != null) Accepted(this, EventArgs.Empty);
            };

            DeclineButton.Click += (_, e) =>
            {
                if (Declined != null) Declined(this, EventArgs.Empty);
            };
        }
    }
}
