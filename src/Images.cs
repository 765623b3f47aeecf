/*
 * Lists the app's image resources as relative URIs, one read-only static property per file. Each
 * path uses the "/Mecca;component/" form, which points at a resource built into the Mecca assembly
 * under its Images folder.
 */
using System;

namespace Mecca
{
    /// <summary>Keep track of all images path.</summary>
    public static class Images
    {
        /// <summary>
        /// Each getter builds a new Uri on every read, so two reads never return the same instance.
        /// </summary>
        public static Uri alarm_off
        {
            get { return new Uri("/Mecca;component/Images/alarm_off.png", UriKind.Relative); }
        }

        public static Uri alarm_on
        {
            get { return new Uri("/Mecca;component/Images/alarm_on.png", UriKind.Relative); }
        }

        /// <summary>
        /// Backgrounds are .jpg files while the icons and overlays are .png. The extension in each
        /// path has to match the file built into the assembly, or loading it fails.
        /// </summary>
        public static Uri bg_compass
        {
            get { return new Uri("/Mecca;component/Images/bg_compass.jpg", UriKind.Relative); }
        }

        public static Uri bg_compass_hole
        {
            get { return new Uri("/Mecca;component/Images/bg_compass_hole.jpg", UriKind.Relative); }
        }

        public static Uri bg_compass_hole_lit
        {
            get { return new Uri("/Mecca;component/Images/bg_compass_hole_lit.jpg", UriKind.Relative); }
        }

        /// <summary>
        /// Each "_lit" property pairs with the property of the same base name, e.g. bg_compass_lit
        /// with bg_compass.
        /// </summary>
        public static Uri bg_compass_lit
        {
            get { return new Uri("/Mecca;component/Images/bg_compass_lit.jpg", UriKind.Relative); }
        }

        public static Uri bg_main
        {
            get { return new Uri("/Mecca;component/Images/bg_main.jpg", UriKind.Relative); }
        }

        public static Uri bg_main_lit
        {
            get { return new Uri("/Mecca;component/Images/bg_main_lit.jpg", UriKind.Relative); }
        }

        public static Uri compass
        {
            get { return new Uri("/Mecca;component/Images/compass.png", UriKind.Relative); }
        }

        public static Uri compass_hand
        {
            get { return new Uri("/Mecca;component/Images/compass_hand.png", UriKind.Relative); }
        }

        public static Uri glow_hint_left
        {
            get { return new Uri("/Mecca;component/Images/glow_hint_left.png", UriKind.Relative); }
        }

        public static Uri glow_hint_right
        {
            get { return new Uri("/Mecca;component/Images/glow_hint_right.png", UriKind.Relative); }
        }

        /// <summary>
        /// The timer_ images form one set of three; any renamed file needs its path changed here as
        /// well.
        /// </summary>
        public static Uri timer_blank
        {
            get { return new Uri("/Mecca;component/Images/timer_blank.png", UriKind.Relative); }
        }

        public static Uri timer_filled
        {
            get { return new Uri("/Mecca;component/Images/timer_filled.png", UriKind.Relative); }
        }

        public static Uri timer_tip
        {
            get { return new Uri("/Mecca;component/Images/timer_tip.png", UriKind.Relative); }
        }
    }
}
