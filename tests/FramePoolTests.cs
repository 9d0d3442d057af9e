/*
 * Tests the frame pools that FramePoolFactory builds over a folder of grid files or over one
 * multi-frame file. It covers frame names, how picked frames are kept or released, and how common
 * and per-frame palettes colour the pictures.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using DissipativeInputProcessing;
using Xunit;

namespace Tests
{
    public class FramePoolTests
    {
        private static IFramePool CreateFolderPool(TempFolder folder)
        {
            // Each file holds one row of two values: a.txt spans 0 to 10 and b.txt spans 5 to 20.
            folder.Write("a.txt", "1 2\n0 10");
            folder.Write("b.txt", "1 2\n5 20");
            return FramePoolFactory.Instance.CreateFramePool(new DirectoryInfo(folder.Path));
        }

        [Fact]
        public void FolderPoolReleasesTheLeastRecentlyPickedFrame()
        {
            // AllocatableSize lives on the shared factory instance, so the old value is saved here
            // and restored in finally for the other tests.
            int allocatableSize = FramePoolFactory.Instance.AllocatableSize;
            // Too small for one picture: the pool keeps exactly one.
            FramePoolFactory.Instance.AllocatableSize = 0;
            try
            {
                using (TempFolder folder = new TempFolder())
                {
                    IFramePool pool = CreateFolderPool(folder);
                    Assert.Equal(new[] { "a.txt", "b.txt" }, pool.Frames.Select(frame => frame.Description).OrderBy(name => name));

                    IFrame first = pool.GetFrame(0);
                    IFrame second = pool.GetFrame(1);
                    // Picking b builds it with its own range 5..20, so its 20 at (1, 0) is white,
                    // and a, picked earlier, becomes outdated.
                    Assert.Equal(Color.White.ToArgb(), second.Image.GetPixel(1, 0).ToArgb());
                    Assert.True(first.IsOutdated);
                    Assert.False(second.IsOutdated);

                    // Picking a again gives it its picture back, with 0 shown as black, and now b
                    // is the one released.
                    Assert.Equal(Color.Black.ToArgb(), pool.GetFrame(0).Image.GetPixel(0, 0).ToArgb());
                    Assert.False(first.IsOutdated);
                    Assert.True(second.IsOutdated);
                }
            }
            finally
            {
                FramePoolFactory.Instance.AllocatableSize = allocatableSize;
            }
        }

        [Fact]
        public void CommonPaletteRecoloursEveryFrameAndNullGivesEachItsOwnRange()
        {
            using (TempFolder folder = new TempFolder())
            {
                IFramePool pool = CreateFolderPool(folder);
                IFrame a = pool.Frames.Single(frame => frame.Description == "a.txt");
                IFrame b = pool.Frames.Single(frame => frame.Description == "b.txt");

                // The common palette spans the smallest and largest values over all frames: 0 from
                // a.txt and 20 from b.txt.
                FramePalette common = pool.CreateCommonPalette();
                Assert.Equal(0, common.MinValue);
                Assert.Equal(20, common.MaxValue);

                common.MinColor = Color.Red;
                common.MaxColor = Color.Blue;
                pool.CommonPalette = common;
                // Assigning the palette recolours frames already built: 0 takes the minimum
                // colour, red, and 20 the maximum, blue.
                Assert.Equal(Color.Red.ToArgb(), a.Image.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), b.Image.GetPixel(1, 0).ToArgb());

                // Null removes the common palette, so each frame goes back to black and white over
                // its own range: a's 0 is black and b's 20 is white.
                pool.CommonPalette = null;
                Assert.Equal(Color.Black.ToArgb(), a.Image.GetPixel(0, 0).ToArgb());
                Assert.Equal(Color.White.ToArgb(), b.Image.GetPixel(1, 0).ToArgb());

                FramePalette own = pool.CreatePaletteAccordingToFrame(b);
                Assert.Equal(5, own.MinValue);
                Assert.Equal(20, own.MaxValue);
            }
        }

        [Fact]
        public void FolderFrameRebuildsAfterUpdateAndKeepsAnAssignedImage()
        {
            using (TempFolder folder = new TempFolder())
            {
                IFrame frame = CreateFolderPool(folder).Frames.Single(f => f.Description == "a.txt");
                Assert.Equal(Color.Black.ToArgb(), frame.Image.GetPixel(0, 0).ToArgb());

                // After Update, both with and without true, 10 at (1, 0) is still white.
                frame.Update();
                Assert.Equal(Color.White.ToArgb(), frame.Image.GetPixel(1, 0).ToArgb());
                frame.Update(true);
                Assert.Equal(Color.White.ToArgb(), frame.Image.GetPixel(1, 0).ToArgb());

                Bitmap assigned = new Bitmap(2, 1);
                // An image assigned from outside is returned as the same object.
                frame.Image = assigned;
                Assert.Same(assigned, frame.Image);
            }
        }

        [Fact]
        public void BigFilePoolNamesFramesInOrder()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The header 2 1 2 means two frames of one row by two values, one frame per line.
                // Frames are named frame1 and frame2 in file order, and frame2's 3 at (0, 0) is
                // its maximum, so it is white.
                IFramePool pool = FramePoolFactory.Instance.CreateFramePool(new FileInfo(folder.Write("big.txt", "2 1 2\n0 1\n3 2\n")));

                Assert.Equal(new[] { "frame1", "frame2" }, pool.Frames.Select(frame => frame.Description));
                Assert.Equal(Color.White.ToArgb(), pool.GetFrame(1).Image.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void FrameKeepsItsRangeAfterItsDataIsDropped()
        {
            using (TempFolder folder = new TempFolder())
            {
                IFramePool pool = FramePoolFactory.Instance.CreateFramePool(new FileInfo(folder.Write("big.txt", "1 1 2\n3 7\n")));
                pool.CommonPalette = pool.CreateCommonPalette();
                IFrame frame = pool.GetFrame(0);

                // With the source values dropped, the frame still reports the range 3..7.
                frame.SourceData = null;
                Assert.Equal(3, frame.MinSourceValue);
                Assert.Equal(7, frame.MaxSourceValue);
            }
        }

        [Fact]
        public void StubPoolAnswersEmpty()
        {
            // The stub ignores an assigned palette, has no frames, and returns null for every
            // request.
            IFramePool stub = FramePoolFactory.Instance.CreateStub();
            stub.CommonPalette = new FramePalette();

            Assert.Null(stub.CommonPalette);
            Assert.Empty(stub.Frames);
            Assert.Null(stub.GetFrame(0));
            Assert.Null(stub.CreateCommonPalette());
            Assert.Null(stub.CreatePaletteAccordingToFrame(null));
        }
    }
}
