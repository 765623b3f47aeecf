/*
 * Contract for an observable countdown to the next pray time, with start and reset controls and
 * change notifications.
 */
using System.ComponentModel;

namespace Mecca.Models
{
    public interface IAlarmManager : INotifyPropertyChanged
    {
        PrayTime NextPrayTime { get; }
        bool IsNearNextPrayTime { get; }
        int SecondsUntilNextPrayTime { get; }
        bool HasStarted { get; }

        void Start();
        void Reset();
    }
}
