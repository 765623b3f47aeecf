/*
 * Static helpers for the phone UI and for angle math. They load packaged HTML into a browser, snap
 * slider values to whole numbers, split sequences into fixed-size groups, and convert between
 * degrees and radians.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System.Windows.Controls;

namespace Mecca.Helpers
{
    public static class Util
    {
        public static void InitBrowser(WebBrowser browser, string htmlUrl)
        {
            // The path is resolved relative to the application package.
            var htmlUri = new Uri(htmlUrl, UriKind.Relative);
            using (var stream = Application.GetResourceStream(htmlUri).Stream)
            using (var reader = new StreamReader(stream))
            {
                browser.NavigateToString(reader.ReadToEnd());
                reader.Close();
                stream.Close();
            }

            // Any navigation other than a mailto link is cancelled and opened in the external
            // browser, so links do not replace the loaded page.
            browser.Navigating += (sender, e) =>
            {
                var uri = e.Uri.ToString();
                if (!uri.StartsWith("mailto"))
                {
                    var task = new WebBrowserTask {URL = uri};
                    task.Show();
                    e.Cancel = true;
                }
            };
        }

        public static void FixIntSlider(Slider slider)
        {
            slider.ValueChanged += (sender, e) =>
            {
                // Setting the rounded value raises ValueChanged again, which then passes the check
                // and stops; e.g. 3.6 becomes 4.
                if (e.NewValue % 1 != 0)
                    slider.Value = Math.Round(e.NewValue);
            };
        }
            
        /// <summary>
        /// Yields consecutive groups of exactly count elements and drops a trailing partial group;
        /// e.g. seven items with count 3 give two groups.
        /// </summary>
        public static IEnumerable<IEnumerable<TElem>> TakeEvery<TElem>(this IEnumerable<TElem> set, int count)
        {
            var en = set.GetEnumerator();
            var buffer = new TElem[count];
            var bufferIdx = 0;
            while (en.MoveNext())
            {
                buffer[bufferIdx++] = en.Current;
                if (bufferIdx == buffer.Length)
                {
                    yield return (buffer);
                    // A fresh array for each group keeps groups already yielded from being
                    // overwritten.
                    buffer = new TElem[count];
                    bufferIdx = 0;
                }
            }
        }
            

        /// <summary>
        /// E.g. 90 degrees gives π/2, about 1.5708.
        /// </summary>
        public static double ToRadian(double degree)
        {
            return Math.PI * degree / 180;
        }

        public static double ToDegree(double radian)
        {
            return radian * 180 / Math.PI;
        }

    }
}
