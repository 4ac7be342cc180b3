/*
 * A small progress ring: an arc that grows clockwise from the top as Progress goes from 0 to 100.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Helium.App.UserControls
{
    public partial class RingUserControl
    {
        private int _progress;

        public RingUserControl()
        {
            InitializeComponent();
            SizeChanged += (s, e) => Draw();
        }

        /// <summary>
        /// Percent done, 0 to 100; values outside are clamped.
        /// </summary>
        public int Progress
        {
            get => _progress;
            set
            {
                _progress = Math.Clamp(value, 0, 100);
                Draw();
            }
        }

        /// <summary>
        /// Shows current of total as a percentage; a total of zero shows an empty ring.
        /// </summary>
        public void UpdateProgress(int current, int total)
        {
            Progress = total > 0 ? (int)(current * 100L / total) : 0;
        }

        private void Draw()
        {
            var radius = Math.Max(0, Math.Min(ActualWidth, ActualHeight) / 2 - Arc.StrokeThickness / 2);
            if (_progress == 0 || radius == 0)
            {
                Arc.Data = null;
                return;
            }

            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            // A full circle cannot be one arc segment, so 100% stops just short of the start.
            var angle = Math.Min(_progress, 99.99) / 100 * 2 * Math.PI;
            var start = new Point(center.X, center.Y - radius);
            var end = new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
            var figure = new PathFigure { StartPoint = start };
            figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, angle > Math.PI, SweepDirection.Clockwise, true));
            Arc.Data = new PathGeometry(new[] { figure });
        }
    }
}
