/*
 * Shows the bundled About HTML asset in the page's browser control once the page reports that it
 * is ready.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Mecca.Helpers;

namespace Mecca
{
    public partial class AboutPage : MeccaPage
    {
        public AboutPage()
        {
            InitializeComponent();            
        }

        protected override void OnReady()
        {            
            Util.InitBrowser(Browser, @"Assets\About.html");            
        }
    }
}
