using System;
using System.Windows.Threading;

namespace ComputationVisualizer
{
    /// <summary>
    /// Хранит номер текущего кадра и проигрывает кадры по таймеру.
    /// </summary>
    public class PlayerModel
    {
        private readonly DispatcherTimer _timer = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(100) };

        private int _currentTimeValue;

        public PlayerModel()
        {
            _timer.Tick += delegate(object sender, EventArgs e)
            {
                if (CurrentTimeValue + 1 < FrameCount)
                    CurrentTimeValue++;
                else
                    StopPlaying();
            };
        }

        /// <summary>
        /// Количество кадров.
        /// </summary>
        public int FrameCount { get; set; }

        /// <summary>
        /// Raised on every set, even to the same value, so that the frame is shown again.
        /// </summary>
        public event EventHandler CurrentTimeChanged;

        /// <summary>
        /// Номер текущего кадра.
        /// </summary>
        public int CurrentTimeValue
        {
            get
            {
                return _currentTimeValue;
            }
            set
            {
                _currentTimeValue = value;
                if (CurrentTimeChanged != null)
                    CurrentTimeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Starts from the first frame when the last one is shown.
        /// </summary>
        public void StartPlaying()
        {
            if (CurrentTimeValue + 1 >= FrameCount)
                CurrentTimeValue = 0;
            _timer.Start();
        }

        public void StopPlaying()
        {
            _timer.Stop();
        }
    }
}
