using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace ComputationVisualizer
{
    public partial class PlayerControl : UserControl
    {
        /// <summary>
        /// Возвращает изображение кадра по его номеру.
        /// </summary>
        private Func<int, BitmapSource> _dataSource;

        public PlayerControl()
            : base()
        {
            InitializeComponent();

            PlayerModel = new PlayerModel();
            PlayerModel.CurrentTimeChanged += new EventHandler(PlayerModel_CurrentTimeChanged);
        }

        public PlayerModel PlayerModel { get; private set; }

        /// <summary>
        /// Stops playing and shows the first frame of the new source.
        /// </summary>
        public void SetDataSource(Func<int, BitmapSource> dataSource, int frameCount)
        {
            PlayerModel.StopPlaying();
            _dataSource = dataSource;
            PlayerModel.FrameCount = frameCount;
            timeSlider.Maximum = Math.Max(frameCount - 1, 0);
            PlayerModel.CurrentTimeValue = 0;
        }

        private void PlayerModel_CurrentTimeChanged(object sender, EventArgs e)
        {
            // An empty pool has no frame to show.
            frameImage.Source = PlayerModel.FrameCount > 0 ? _dataSource(PlayerModel.CurrentTimeValue) : null;
            timeSlider.Value = PlayerModel.CurrentTimeValue;
        }

        private void playBtn_Click(object sender, RoutedEventArgs e)
        {
            PlayerModel.StartPlaying();
        }

        private void stopBtn_Click(object sender, RoutedEventArgs e)
        {
            PlayerModel.StopPlaying();
        }

        private void timeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The model sets the slider too; only a move by the user changes the frame.
            if ((int)e.NewValue != PlayerModel.CurrentTimeValue)
                PlayerModel.CurrentTimeValue = (int)e.NewValue;
        }
    }
}
