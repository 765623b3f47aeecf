/*
 * Finds the device position from a GPS watcher and turns it into the qibla bearing in degrees.
 * StartCore merges status and position events into a stream of valid coordinates. It races that
 * stream against a timeout that supplies a fixed fallback coordinate. For each result, it sets
 * Position, PositionAvailable and MeccaAngle on the dispatcher thread.
 */
using System;
using System.Device.Location;
using System.Windows;
using Microsoft.Phone.Reactive;
using Mecca.Helpers;

namespace Mecca.Models
{
	public class MeccaDetector : DetectorBase
	{
		MeccaSettings _settings;
		bool _started;

		
		public MeccaDetector(MeccaSettings settings)
		{
			this._settings = Check.NotNull(settings);
			this._started = false;
		}
		
		protected override void StartCore()
		{
			// Repeated starts return early, so a second call adds no watcher and no subscriptions.
			if (_started)
				return;

			_started = true;
			var gps = new GeoCoordinateWatcher();

			// Each event reads the other half of the pair from the watcher, so status events and
			// position events have the same shape and can be merged.
			var status =
				Observable
				.FromEvent<GeoPositionStatusChangedEventArgs>(
					h => gps.StatusChanged += h,
					h => gps.StatusChanged -= h)
				.Select(e => new { Status = e.EventArgs.Status, Position = gps.Position });

			var positions =
				Observable
				.FromEvent<GeoPositionChangedEventArgs<GeoCoordinate>>(
					h => gps.PositionChanged += h,
					h => gps.PositionChanged -= h)
				.Select(e => new { Status = gps.Status, Position = e.EventArgs.Position });
					

			// Readings are kept while the status is Initializing or Ready, or Disabled when UseLastGps
			// is set, and only with non-NaN coordinates.
			var coords =
				Observable
				.Merge(status, positions)
				.Where(e => (_settings.UseLastGps && e.Status == GeoPositionStatus.Disabled) || e.Status == GeoPositionStatus.Initializing || e.Status == GeoPositionStatus.Ready)
				.Where(e => e.Position != null)
				.Where(e => IsValidLocation(e.Position.Location))
				.Select(e => e.Position.Location);

			// Fires once after GpsWaitTimeout seconds with the fallback coordinate. TakeUntil
			// drops it when a valid reading comes first; e.g. with a fix at 3 s and a 10 s
			// timeout, the fallback never appears.
			var timeout =
				Observable
				.Timer(TimeSpan.FromSeconds(_settings.GpsWaitTimeout))
				.Select(_ => new GeoCoordinate(BangkokLatitude, BangkokLongitude))
				.TakeUntil(coords);

			// Either source may fire; the fallback only when no reading came before it.
			Observable
				.Merge(coords, timeout)
				.SubscribeOn(Scheduler.ThreadPool)
				.ObserveOn(Scheduler.Dispatcher)
				.Subscribe(position =>
				{
					// Later readings also land here, so Position and MeccaAngle keep following the
					// GPS after the first fix.
					Position = position;
					PositionAvailable = true;
					
					updateMeccaAngle();
				});
				

			gps.Start();
		}

		private void updateMeccaAngle()
		{
			// The CalculateQibla result is treated as radians and converted to degrees.
			MeccaAngle = Util.ToDegree(CalculateQibla(Position.Latitude, Position.Longitude));
		}

		bool IsValidLocation(GeoCoordinate location)
		{
			return location != null && 
				!double.IsNaN(location.Latitude) && 
				!double.IsNaN(location.Longitude);
		}
		
	}


}
