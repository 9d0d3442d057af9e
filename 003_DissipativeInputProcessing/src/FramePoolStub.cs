using System.Collections.Generic;
using InputParsing;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Empty pool: lookups and palette builders return null and CommonPalette ignores assignment.
    /// Frames is a real empty list, so callers can still iterate it.
    /// </summary>
    class FramePoolStub : IFramePool
    {
        private IList<IFrame> _frames = new List<IFrame>();

        public FramePalette CommonPalette
        {
            get
            {
                return null;
            }
            set { }
        }

        public IList<IFrame> Frames
        {
            get
            {
                return _frames;
            }
        }

        public void Clear()
        {
        }

        public IFrame GetFrame(double number)
        {
            return null;
        }

        public FramePalette CreatePaletteAccordingToFrame(IFrame frame)
        {
            return null;
        }

        public FramePalette CreateCommonPalette()
        {
            return null;
        }
    }
}
