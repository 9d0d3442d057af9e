/*
 * A list entry for one frame that shows the frame's description until it gains focus, and then
 * shows the frame's image converted to a bitmap source. Losing focus switches back to the
 * description. Frame must be set before any display method is called, because each of them reads
 * _frame.
 */
using System.Windows;
using System.Windows.Controls;
using DissipativeInputProcessing;

namespace ComputationVisualizer
{
    public partial class FrameItem : UserControl
    {
        private IFrame _frame;

        public FrameItem()
            : base()
        {
            InitializeComponent();
        }

        public IFrame Frame
        {
            get
            {
                return _frame;
            }
            set
            {
                // Assigning null throws at the Description read, so every item needs a real frame.
                _frame = value;
                textBlock.Text = _frame.Description;
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            SetContentImage();
            base.OnGotFocus(e);
        }

        public void SetContentImage()
        {
            // Converts on each call, so re-showing picks up any change in the frame's image.
            imageBox.Source = BitmapConverter.ToBitmapSource(_frame.Image);
            textBlock.Visibility = Visibility.Collapsed;
            imageBox.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the description instead of the image; the converted source is kept and replaced on
        /// the next show.
        /// </summary>
        public void ShowDescription()
        {
            textBlock.Visibility = Visibility.Visible;
            imageBox.Visibility = Visibility.Collapsed;
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            ShowDescription();
            base.OnLostFocus(e);
        }


        /// <summary>
        /// Reconverts the image without changing which view is visible.
        /// </summary>
        public void UpdateImage()
        {
            imageBox.Source = BitmapConverter.ToBitmapSource(_frame.Image);
        }
    }
}
