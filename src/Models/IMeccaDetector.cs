/*
 * Contract for a component that tracks the device position and the bearing toward Mecca, raising
 * events on a hit or miss of the target, angle updates and position changes.
 */
using System;
using System.ComponentModel;
using System.Device.Location;

namespace Mecca.Models
{
	public interface IMeccaDetector : INotifyPropertyChanged
	{
		event EventHandler MeccaTargeted;
		event EventHandler MeccaMissed;
		event EventHandler MeccaAngleUpdated;
		event EventHandler PositionChanged;
		event EventHandler PositionAvailabilityChanged;

		bool IsMeccaTargeted { get; }
		double MeccaAngle { get; }
		double NorthAngle { get; set; }
		GeoCoordinate Position { get; }
		bool PositionAvailable { get; }
		bool HasStarted { get; }

		void Start();
	}
}
