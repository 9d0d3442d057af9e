/*
 * Wraps a palette editor built over the min/max text boxes and buttons, and pushes the palettes it
 * produces into the frame pool as the common palette. Checking the check box installs the edited
 * palette and unchecking clears it. The two create buttons compute a palette from the whole pool
 * or from the current frame and load it into the editor. After each change the control raises
 * PaletteUpdated so the host can redraw. The host must assign FramePool before these handlers run,
 * because they write to it without a null check.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ComputationVisualizer
{
    public partial class CommonPaletteControl : UserControl
    {
        /// <summary>
        /// Every palette this control reads or loads passes through this editor.
        /// </summary>
        private CommonPaletteCreator _paletteCreator;

        public CommonPaletteControl()
            : base()
        {
            InitializeComponent();

            // Created after InitializeComponent because the named controls it receives exist only
            // once the XAML is loaded.
            _paletteCreator = new CommonPaletteCreator(paletteMinValTB, paletteMaxValTB, paletteMinBtn, paletteMaxBtn);
            _paletteCreator.PaletteUpdated += new RoutedEventHandler(_paletteCreator_PaletteUpdated);
        }

        public DissipativeInputProcessing.IFramePool FramePool { get; set; }
        /// <summary>
        /// Frame the local-palette button works from; null makes that button do nothing.
        /// </summary>
        public DissipativeInputProcessing.IFrame CurrentFrame { get; set; }

        public DissipativeInputProcessing.FramePalette Palette
        {
            get
            {
                // Generated anew from the editor on each read; nothing is cached here.
                return _paletteCreator.GenerateCurrentPalette();
            }
        }

        /// <summary>
        /// Backing delegate kept private so it can be passed to RaiseEvent; the public event only
        /// exposes add and remove.
        /// </summary>
        private event EventHandler _paletteUpdated;

        public event EventHandler PaletteUpdated
        {
            add { _paletteUpdated += value; }
            remove { _paletteUpdated -= value; }
        }

        /// <summary>
        /// Calls the given delegate with this control as sender and null arguments; a null delegate
        /// means there are no subscribers, so it is skipped.
        /// </summary>
        private void RaiseEvent(EventHandler handler)
        {
            if (handler != null)
                handler(this, null);
        }

        /// <summary>
        /// Обработчик установки общей палитры
        /// </summary>
        private void commonPaletteCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Generation errors are shown in a message box and not propagated; FormatException and
            // ArgumentException each get their own message, and any other exception shows its own
            // text.
            try
            {
                FramePool.CommonPalette = _paletteCreator.GenerateCurrentPalette();
            }
            catch (FormatException)
            {
                MessageBox.Show("Введены некорректные значения.");
            }
            catch (ArgumentException)
            {
                MessageBox.Show("Некорректные цвета");
            }
            catch (Exception exc)
            {
                MessageBox.Show("Непредвиденная ошибка:\n" + exc.Message + 
                                "\nПожалуйста, сообщите об этой ошибке");
            }

            // Raised even when generation failed, in which case CommonPalette keeps its previous
            // value.
            RaiseEvent(_paletteUpdated);
        }

        /// <summary>
        /// Обработчик сброса общей палитры
        /// </summary>
        private void commonPaletteCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            FramePool.CommonPalette = null;

            RaiseEvent(_paletteUpdated);
        }

        /// <summary>
        /// Обработчик создания общей палитры
        /// </summary>
        private void createCommonPaletteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog defaults to No; only Yes starts the palette computation over the whole
            // pool.
            if (MessageBox.Show("Эта операция может зянять пару минут. Продолжить?",
                                "Внимание!",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Exclamation,
                                MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // The computed palette is loaded into the editor; this handler does not write
                // FramePool.CommonPalette itself.
                _paletteCreator.SetPalette(FramePool.CreateCommonPalette());
                RaiseEvent(_paletteUpdated);
            }
        }

        /// <summary>
        /// Обработчик создания локальной палитры
        /// </summary>
        private void createFramePaletteBtn_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentFrame == null)
                return;

            // Unlike the common-palette button, this handler raises no PaletteUpdated itself.
            _paletteCreator.SetPalette(FramePool.CreatePaletteAccordingToFrame(CurrentFrame));
        }

        /// <summary>
        /// Обработчик изменения значений минимума и максимума палитр
        /// </summary>
        private void _paletteCreator_PaletteUpdated(object sender, RoutedEventArgs e)
        {
            DissipativeInputProcessing.FramePalette currentPalette = _paletteCreator.GenerateCurrentPalette();
            // A null palette leaves the pool's common palette unchanged, but subscribers are still
            // notified.
            if(currentPalette != null)
                FramePool.CommonPalette = currentPalette;

            RaiseEvent(_paletteUpdated);
        }
    }
}
