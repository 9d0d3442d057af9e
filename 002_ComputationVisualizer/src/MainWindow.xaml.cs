/*
 * The main window loads frames from a folder or a single file on a background task, swaps in the
 * new frame pool, and fills the player and the frame list. Every UI change made by the worker goes
 * through Dispatcher.Invoke at Background priority, so the worker waits for each step to finish.
 * Starting a new load cancels the previous token; the old worker then stops between list items,
 * and its OperationCanceledException is swallowed. Selecting a list item moves the player and
 * tells the palette control which frame is current, and palette changes refresh the selected item.
 * The export handlers write the pool's frames out as JPEG files or pass them to a video export
 * window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DissipativeInputProcessing;
using System.IO;
using System.Windows.Input;

using WinForms = System.Windows.Forms;
using Draw = System.Drawing;
using ComputationVisualizer.Encoder;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Threading;

namespace ComputationVisualizer
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shown by both export handlers when the pool holds no frames.
        /// </summary>
        private const string EmptyFramePoolMsg = "Список кадров пуст.";

        /// <summary>
        /// Replaced by AssignPool on the worker thread; the player's frame provider and the export
        /// handlers read it at the time they run.
        /// </summary>
        private IFramePool _framePool;
        private Task _addingTask;
        /// <summary>
        /// One source per load; a new one is created after any unfinished previous load is
        /// cancelled.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;

        /// <summary>
        /// Обработчик сворачивания/разворачивания плеера и палитры при двойном щелчке на разделитель
        /// </summary>
        private void GridSplitter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A height near zero counts as collapsed. The first double click on a visible row
            // stores its size in Tag and collapses it, and the next one restores that stored size.
            if (Math.Abs(paletteGridRow.Height.Value - 0) < 0.0001)
            {
               paletteGridRow.Height = (GridLength)paletteGridRow.Tag;
            }
            else
            {
                paletteGridRow.Tag = paletteGridRow.Height;
                // A zero star size hides the row.
                paletteGridRow.Height = new GridLength(0d, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Обработчик сворачивания/разворачивания списка кадров при двойном щелчке на разделитель
        /// </summary>
        private void GridSplitter_MouseDoubleClick_1(object sender, MouseButtonEventArgs e)
        {
            // Same toggle for the frame-list column, with Tag remembering its width.
            if (Math.Abs(mainGridCadresClmn.Width.Value - 0) < 0.0001)
            {
                mainGridCadresClmn.Width = (GridLength)mainGridCadresClmn.Tag;
            }
            else
            {
                mainGridCadresClmn.Tag = mainGridCadresClmn.Width;
                mainGridCadresClmn.Width = new GridLength(0d, GridUnitType.Star);
            }
        }

        public MainWindow()
        {
            InitializeComponent();

            // The stub pool gives _framePool and the palette control a value before any folder or
            // file is opened.
            _framePool = FramePoolFactory.Instance.CreateStub();
            commonPaletteControl.FramePool = _framePool;

            commonPaletteControl.PaletteUpdated += new EventHandler(commonPaletteControl_PaletteUpdated);
        }

        private void CloseCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void CloseCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OpenCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WinForms.FolderBrowserDialog dialog = new WinForms.FolderBrowserDialog();
            if (dialog.ShowDialog() == WinForms.DialogResult.OK)
            {
                string folder = dialog.SelectedPath;

                // A previous load that has not run to completion is cancelled; its worker notices
                // this only between list items in UpdateUIAfterAssigning.
                if (_addingTask != null && _cancelTokenSource != null && _addingTask.Status != TaskStatus.RanToCompletion)
                {
                    _cancelTokenSource.Cancel();
                }

                _cancelTokenSource = new CancellationTokenSource();
                // The token is also passed to StartNew, so a load cancelled before it starts never
                // runs.
                _addingTask = Task.Factory.StartNew(() => AssignFolder(folder, _cancelTokenSource.Token), _cancelTokenSource.Token);
            }
        }

        private void OpenCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Opens a single file as the frame source, using the same cancel-and-restart sequence as
        /// the folder command.
        /// </summary>
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WinForms.OpenFileDialog dialog = new WinForms.OpenFileDialog();
            if (dialog.ShowDialog() == WinForms.DialogResult.OK)
            {
                if (_addingTask != null && _cancelTokenSource != null && _addingTask.Status != TaskStatus.RanToCompletion)
                {
                    _cancelTokenSource.Cancel();
                }

                _cancelTokenSource = new CancellationTokenSource();
                _addingTask = Task.Factory.StartNew(() => AssignFile(dialog.FileName, _cancelTokenSource.Token), _cancelTokenSource.Token);
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Runs on a pool thread. It resets the UI, builds the pool from the folder, then fills the
        /// list; a cancellation ends silently because only a newer load requests it.
        /// </summary>
        private void AssignFolder(string folder, CancellationToken ct)
        {
            try
            {
                UpdateUIBeforeAssigning();
                AssignPool(FramePoolFactory.Instance.CreateFramePool(new DirectoryInfo(folder)));
                UpdateUIAfterAssigning(ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (IOException exc)
            {
                MessageBox.Show(exc.Message + '\n' + exc.Source);
            }
            catch (Exception)
            {
                MessageBox.Show("Не удалось прочитать файл.");
            }
        }

        /// <summary>
        /// Mirror of AssignFolder for one file; here IOException gets the fixed text, and other
        /// exceptions show their message and source.
        /// </summary>
        private void AssignFile(string fileName, CancellationToken ct)
        {
            try
            {
                UpdateUIBeforeAssigning();
                AssignPool(FramePoolFactory.Instance.CreateFramePool(new FileInfo(fileName)));
                UpdateUIAfterAssigning(ct);
            }
            catch (OperationCanceledException)
            {
            }
            catch (IOException)
            {
                MessageBox.Show("Не удалось прочитать файл.");
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message + '\n' + e.Source);
            }
        }

        private void AssignPool(IFramePool newPool)
        {
            // Set before the dispatcher call. The provider handed to the player reads _framePool
            // each time it is called, so it uses whichever pool is current.
            _framePool = newPool;

            this.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
                {
                    // Frames are converted to BitmapSource lazily by index; the player receives
                    // only the frame count up front.
                    player.SetDataSource((index) => BitmapConverter.ToBitmapSource(_framePool.GetFrame(index).Image), _framePool.Frames.Count);
                    commonPaletteControl.FramePool = _framePool;
                });
        }

        private void UpdateUIBeforeAssigning()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
            {
                // Playback is stopped before the pool under the player is replaced.
                player.PlayerModel.StopPlaying();

                loadingLabel.Content = "Загрузка...";
            });
        }

        private void UpdateUIAfterAssigning(CancellationToken ct)
        {
            this.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
                {
                    // Old items are removed before the new pool's frames are added.
                    framesListView.Items.Clear();
                });

            // Builds one list item per frame on the UI thread; selecting the item shows the
            // frame's image, and deselecting it shows the frame's description.
            Action<IFrame> addFunc = delegate(IFrame frame)
            {

                FrameItem frameItem = new FrameItem
                {
                    Frame = frame
                };

                ListViewItem item = new ListViewItem();
                item.Selected += delegate(object sender, RoutedEventArgs e)
                {
                    ((FrameItem)item.Content).SetContentImage();
                };
                item.Unselected += delegate(object sender, RoutedEventArgs e)
                {
                    ((FrameItem)item.Content).ShowDescription();
                };
                item.Content = frameItem;
                framesListView.Items.Add(item);
            };

            // Each frame is added in its own Invoke, so other dispatcher work can run between
            // items, and cancellation is checked after each add. For example, if a new load starts
            // while item 100 of 500 is being added, the old worker stops right after that item.
            foreach (IFrame frame in _framePool.Frames)
            {
                this.Dispatcher.Invoke(DispatcherPriority.Background, addFunc, frame); 
                if (ct.IsCancellationRequested)
                {
                    // The label is cleared before throwing because the catch blocks in
                    // AssignFolder and AssignFile do not reset it.
                    this.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate
                    {
                        loadingLabel.Content = null;
                    });
                    ct.ThrowIfCancellationRequested(); 
                }
            }

            this.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
                {
                    loadingLabel.Content = null;
                });
        }

        private void framesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Items were added in Frames order, so the selected list index is also the frame index
            // the player uses.
            if (framesListView.SelectedIndex != -1)
            {
                player.PlayerModel.CurrentTimeValue = framesListView.SelectedIndex;

                commonPaletteControl.CurrentFrame = 
                    ((FrameItem) ((ListViewItem) framesListView.SelectedItem).Content).Frame;
            }
            else
                commonPaletteControl.CurrentFrame = null;
        }

        /// <summary>
        /// Обработчик обновления состояния элементов управления палитром
        /// </summary>
        private void commonPaletteControl_PaletteUpdated(object sender, EventArgs e)
        {
            // With no selection nothing is refreshed. Otherwise the item's image is reconverted
            // and the player is set to that index again.
            if (framesListView.SelectedItem != null)
            {
                ListViewItem item = (ListViewItem)framesListView.SelectedItem;
                ((FrameItem)item.Content).UpdateImage();

                player.PlayerModel.CurrentTimeValue = framesListView.SelectedIndex;
            }
        }

        /// <summary>
        /// Обработчик экспорта изображений
        /// </summary>
        private void imagesExprtMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // An empty pool ends here with a message, before any dialog opens.
            if (_framePool.Frames.Count == 0)
            {
                MessageBox.Show(EmptyFramePoolMsg);
                return;
            }

            WinForms.FolderBrowserDialog dialog = new WinForms.FolderBrowserDialog();
            if (dialog.ShowDialog() == WinForms.DialogResult.OK)
            {
                foreach (IFrame frame in _framePool.Frames)
                {
                    // Runs synchronously on the UI thread. File names come from frame
                    // descriptions, so frames with equal descriptions map to the same path.
                    frame.Image.Save(dialog.SelectedPath + '\\' + frame.Description + ".jpg", Draw.Imaging.ImageFormat.Jpeg);
                }
            }
        }

        /// <summary>
        /// Обработчик экспорта видеозаписи
        /// </summary>
        private void videoExprtMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (_framePool.Frames.Count <= 0)
            {
                MessageBox.Show(EmptyFramePoolMsg);
                return;
            }

            // The window receives the whole pool and is shown modally; only a true result starts
            // the export.
            VideoExportingWindow expWindow = new VideoExportingWindow();
            expWindow.Frames = _framePool;
            if (expWindow.ShowDialog() == true)
            {
                // Export runs off the UI thread. The loading label is set before the export and
                // cleared afterwards, even when Export throws, because that exception is caught
                // and shown here.
                Task.Factory.StartNew(() =>
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
                        {
                            loadingLabel.Content = "Экспорт видео...";
                        });
                    
                    try
                    {
                        expWindow.Export();
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(exc.Message + '\n' + exc.Source);
                    }

                    this.Dispatcher.Invoke(DispatcherPriority.Background, (Action)delegate()
                        {
                            loadingLabel.Content = null;
                        });
                });
            }
        }
    }
}
