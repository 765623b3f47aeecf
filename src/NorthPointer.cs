/*
 * A user control that turns when dragged on HitArea. A drag start records the touch point's angle
 * about the RotateTransform centre. Each delta adds, in degrees, how far that angle has turned
 * since the last event, then makes the new angle the reference. The Angle setter writes the
 * dependency property and the transform, then raises AngleUpdated.
 */
namespace Mecca
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    public partial class NorthPointer : UserControl
    {
        public const double RadianToDegree = 180 / Math.PI;

        private double _angleRef;
        private EventHandler angleUpdatedEvent;

        public event EventHandler AngleUpdated
        {
            add { this.angleUpdatedEvent += value; }
            remove { this.angleUpdatedEvent -= value; }
        }

        public double Angle
        {
            get { return (double)this.GetValue(AngleProperty); }
            // Bindings or styles that set AngleProperty directly skip this setter, so the
            // transform and the event follow only assignments made through Angle.
            set
            {
                this.SetValue(AngleProperty, value);
                this.RotateTransform.Angle = value;
                if (this.angleUpdatedEvent != null) this.angleUpdatedEvent(this, EventArgs.Empty);
            }
        }

        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register(
              "Angle", typeof(double), typeof(NorthPointer),
              new PropertyMetadata(default(double)));

        public NorthPointer()
        {
            this.InitializeComponent();

            this.HitArea.ManipulationStarted += this.manipulationStarted;
            this.HitArea.ManipulationDelta += this.manipulationDelta;
        }

        private void manipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            var o = e.ManipulationOrigin;
            var d = e.CumulativeManipulation.Translation;
            // The current point is the origin plus the cumulative translation. Take centre
            // (100,100) and a start at (200,100), which gives reference 0. Dragging by (-100,100)
            // reaches (100,200), atan2 gives π/2, and the pointer turns 90 degrees, clockwise on
            // screen because y grows downward.
            var newAngle = Math.Atan2(o.Y + d.Y - this.RotateTransform.CenterY,
                                      o.X + d.X - this.RotateTransform.CenterX);
            var rt = RotateTransform;
            this.Angle = rt.Angle = rt.Angle + RadianToDegree * (newAngle - this._angleRef);

            this._angleRef = newAngle;
        }

        private void manipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            var o = e.ManipulationOrigin;
            this._angleRef = Math.Atan2(o.Y - RotateTransform.CenterY,
                                        o.X - RotateTransform.CenterX);
        }
    }
}
