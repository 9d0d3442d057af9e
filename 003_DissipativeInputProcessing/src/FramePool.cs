/*
 * Base for pools that hold a list of IFrame. It clamps lookups to the list, builds black-to-white
 * palettes from frame value ranges, and pushes a shared palette onto every frame. The pool-wide
 * min and max are computed once and cached in _minValue and _maxValue. Subclasses call ClearCache
 * after loading frames, so the next CreateCommonPalette scans again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InputParsing;
using System.Drawing;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Пул для управления памятью и кадрами.
    /// </summary>
    abstract class FramePool : IFramePool
    {
        /// <summary>
        /// Парсер.
        /// </summary>
        protected InputParser _parser = InputParser.Instance;
        /// <summary>
        /// Информация для создания изображений.
        /// </summary>
        protected FramePalette _palette;

        /// <summary>
        /// Инициализирует массив кадров.
        /// </summary>
        public FramePool()
        {
            Frames = new List<IFrame>();
        }

        /// <summary>
        /// Информация для создания изображений.
        /// </summary>
        public FramePalette CommonPalette
        {
            get
            {
                return _palette;
            }
            set
            {
                _palette = value;
                // Each frame whose palette reference changes marks its image stale, so those
                // frames re-render with the shared range.
                foreach(IFrame frame in Frames)
                {
                    frame.Palette = _palette;
                }
            }
        }

        /// <summary>
        /// Список доступных кадров.
        /// </summary>
        public IList<IFrame> Frames
        {
            get; protected set;
        }

        /// <summary>
        /// Очищает пул кадров.
        /// </summary>
        public void Clear()
        {
            Frames.Clear();
        }

        public virtual IFrame GetFrame(double number)
        {
            // The cast truncates toward zero and the index is then clamped. With 5 frames, 2.7
            // gives 2, -1.5 gives -1 and then 0, and 9 gives 4. An empty list still throws.
            int index = (int)number;
            if (index < 0)
            {
                index = 0;
            }
            else if(index >= Frames.Count)
            {
                index = Frames.Count - 1;
            }
            return Frames[index];
        }

        public FramePalette CreatePaletteAccordingToFrame(IFrame frame)
        {
            // Reading the frame's min and max may first load its data.
            FramePalette palette = new FramePalette()
                {
                    MaxColor = Color.White,
                    MinColor = Color.Black,
                    MaxValue = frame.MaxSourceValue,
                    MinValue = frame.MinSourceValue
                };
            return palette;
        }

        public FramePalette CreateCommonPalette()
        {
            // An empty pool yields null.
            if (Frames.Count > 0)
            {
                // The scan runs only while the cache is empty; reading each frame's min and max
                // may make a file-backed frame reload its data.
                if (_minValue == null || _maxValue == null)
                {
                    float min = Frames[0].MinSourceValue;
                    float max = Frames[0].MaxSourceValue;
                    int i = Frames.Count;
                    // Walks from the last frame down to index 0, so frame 0 is compared again
                    // against its own values, which changes nothing.
                    while (--i >= 0)
                    {
                        if (Frames[i].MaxSourceValue > max)
                            max = Frames[i].MaxSourceValue;

                        if (Frames[i].MinSourceValue < min)
                            min = Frames[i].MinSourceValue;
                    }
                    _minValue = min;
                    _maxValue = max;
                }
                // Each call returns a new palette object built from the cached range.
                FramePalette palette = new FramePalette()
                {
                    MaxColor = Color.White,
                    MinColor = Color.Black,
                    MaxValue = _maxValue.Value,
                    MinValue = _minValue.Value
                };
                return palette;
            }
            
            return null;
        }

        /// <summary>
        /// Минимум пула кадров.
        /// </summary>
        protected float? _minValue = null;
        /// <summary>
        /// Максимум пула кадров.
        /// </summary>
        protected float? _maxValue = null;

        /// <summary>
        /// Удаляет заполненные значения минимального и максимального значений множества кадровю.
        /// </summary>
        protected void ClearCache()
        {
            _minValue = null;
            _maxValue = null;
        }
    }
}
