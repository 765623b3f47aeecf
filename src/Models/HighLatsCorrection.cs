namespace Mecca.Models
{
    /// <summary>
    /// Describes the correction used to bring the high latitude placed time back in accordance to the next day timing.
    /// </summary>
    public enum HighLatsCorrection
    {
        /// <summary>
        /// None applies no correction to high-latitude times.
        /// </summary>
        None,
        /// <summary>
        /// Halfing the night time.
        /// </summary>
        MiddleNight,
        /// <summary>
        /// Devides the night time by 7 regardless which Subh made of.
        /// </summary>
        OneSeventhNight,
        /// <summary>
        /// Find out Isha timing by using the night depended angle between Maghrib and Subh.
        /// </summary>
        AngleBased
    }
}
