/*
 * This dialog collects an AVI file name and a frame rate and checks them on OK. After the dialog
 * closes, the caller runs Export to write every frame of the assigned pool through AviEncoder.
 */
using System.Windows;
using DissipativeInputProcessing;

using WinForms = System.Windows.Forms;

namespace ComputationVisualizer.Encoder
{
    public partial class VideoExportingWindow : Window
    {
        /// <summary>
        /// Kept outside the controls, so Export can run on a worker thread.
        /// </summary>
        private string _fileName;
        private int _frameRate;

        public VideoExportingWindow()
            : base()
        {
            InitializeComponent();
        }

        public IFramePool Frames { get; set; }

        /// <summary>
        /// Frames are taken through GetFrame, so a folder pool keeps releasing old pictures.
        /// </summary>
        public void Export()
        {
            AviEncoder.Write(_fileName, _frameRate, Frames.Frames.Count, (index) => Frames.GetFrame(index).Image);
        }

        private void browseBtn_Click(object sender, RoutedEventArgs e)
        {
            WinForms.SaveFileDialog dialog = new WinForms.SaveFileDialog() { Filter = "AVI (*.avi)|*.avi", DefaultExt = "avi" };
            if (dialog.ShowDialog() == WinForms.DialogResult.OK)
            {
                fileNameTB.Text = dialog.FileName;
            }
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // An empty name, or a rate that is not a positive integer, is rejected. A rate of zero
            // would otherwise reach the microseconds-per-frame division in AviEncoder.
            if (fileNameTB.Text.Length == 0 || !int.TryParse(frameRateTB.Text, out _frameRate) || _frameRate <= 0)
            {
                MessageBox.Show("Введены некорректные значения.");
                return;
            }
            _fileName = fileNameTB.Text;
            // Setting DialogResult closes a dialog opened with ShowDialog and hands true back to
            // the caller.
            DialogResult = true;
        }
    }
}
