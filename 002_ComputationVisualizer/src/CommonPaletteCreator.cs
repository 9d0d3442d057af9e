using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DissipativeInputProcessing;

using WinForms = System.Windows.Forms;
using Draw = System.Drawing;

namespace ComputationVisualizer
{
    /// <summary>
    /// Строит палитру по полям минимума и максимума и кнопкам выбора цветов.
    /// </summary>
    public class CommonPaletteCreator
    {
        /// <summary>
        /// A fixed en-US format makes '.' the decimal separator, as in the input files.
        /// </summary>
        private static NumberFormatInfo _numberFormat = new CultureInfo("en-US", false).NumberFormat;

        private TextBox _minValueTB;
        private TextBox _maxValueTB;
        private Button _minColorBtn;
        private Button _maxColorBtn;
        private Draw.Color _minColor = Draw.Color.Black;
        private Draw.Color _maxColor = Draw.Color.White;

        public CommonPaletteCreator(TextBox minValueTB, TextBox maxValueTB, Button minColorBtn, Button maxColorBtn)
        {
            _minValueTB = minValueTB;
            _maxValueTB = maxValueTB;
            _minColorBtn = minColorBtn;
            _maxColorBtn = maxColorBtn;

            foreach (TextBox textBox in new TextBox[] { _minValueTB, _maxValueTB })
            {
                textBox.LostFocus += new RoutedEventHandler(Commit);
                textBox.KeyDown += delegate(object sender, KeyEventArgs e)
                {
                    if (e.Key == Key.Enter)
                        Commit(sender, e);
                };
            }
            _minColorBtn.Click += delegate(object sender, RoutedEventArgs e)
            {
                if (PickColor(ref _minColor))
                    Commit(sender, e);
            };
            _maxColorBtn.Click += delegate(object sender, RoutedEventArgs e)
            {
                if (PickColor(ref _maxColor))
                    Commit(sender, e);
            };
            ShowColors();
        }

        /// <summary>
        /// Raised when the user commits a value or picks a colour.
        /// </summary>
        public event RoutedEventHandler PaletteUpdated;

        /// <summary>
        /// Null while a box is empty; a value that does not parse throws FormatException.
        /// </summary>
        public FramePalette GenerateCurrentPalette()
        {
            if (String.IsNullOrWhiteSpace(_minValueTB.Text) || String.IsNullOrWhiteSpace(_maxValueTB.Text))
                return null;

            return new FramePalette()
                {
                    MinValue = float.Parse(_minValueTB.Text, _numberFormat),
                    MaxValue = float.Parse(_maxValueTB.Text, _numberFormat),
                    MinColor = _minColor,
                    MaxColor = _maxColor
                };
        }

        /// <summary>
        /// Only fills the fields; PaletteUpdated is not raised. A null palette is ignored.
        /// </summary>
        public void SetPalette(FramePalette palette)
        {
            if (palette == null)
                return;

            _minValueTB.Text = palette.MinValue.ToString(_numberFormat);
            _maxValueTB.Text = palette.MaxValue.ToString(_numberFormat);
            _minColor = palette.MinColor;
            _maxColor = palette.MaxColor;
            ShowColors();
        }

        private bool PickColor(ref Draw.Color color)
        {
            WinForms.ColorDialog dialog = new WinForms.ColorDialog() { Color = color };
            if (dialog.ShowDialog() != WinForms.DialogResult.OK)
                return false;

            color = dialog.Color;
            ShowColors();
            return true;
        }

        private void ShowColors()
        {
            _minColorBtn.Background = new SolidColorBrush(Color.FromRgb(_minColor.R, _minColor.G, _minColor.B));
            _maxColorBtn.Background = new SolidColorBrush(Color.FromRgb(_maxColor.R, _maxColor.G, _maxColor.B));
        }

        private void Commit(object sender, RoutedEventArgs e)
        {
            // A bad value is reported here, so listeners only get palettes that parse.
            try
            {
                GenerateCurrentPalette();
            }
            catch (FormatException)
            {
                MessageBox.Show("Введены некорректные значения.");
                return;
            }

            if (PaletteUpdated != null)
                PaletteUpdated(sender, e);
        }
    }
}
