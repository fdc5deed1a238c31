/*
 * Writes a 1,200,000-byte payload to a slide through PptStream, which keeps it in the slide's
 * tags. A second PptStream on the same slide reads the payload back, and its Cleanup must leave
 * the slide with no tags. NewSlide starts PowerPoint through COM interop and adds a blank first
 * slide to a new presentation.
 */
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using RenviRo;
using Xunit;

namespace MelneRia.Tests.Libraries
{
    public class PptStreamTests
    {
        internal static Slide NewSlide() =>
            new ApplicationClass().Presentations.Add(MsoTriState.msoTrue).Slides.Add(1, PpSlideLayout.ppLayoutBlank);

        [Fact]
        public void PayloadLargerThanOneTagIsWrittenReadBackAndCleanedUp()
        {
            var slide = NewSlide();
            // Casting i * 7 to byte wraps modulo 256 (i = 37 gives 259, stored as 3), so the
            // content varies and chunks rejoined in the wrong order would fail the comparison.
            var payload = Enumerable.Range(0, 1200000).Select(i => (byte)(i * 7)).ToArray();

            using (var stream = new PptStream(slide))
            {
                stream.Write(payload, 0, payload.Length);
                // Flush comes before the tag count is checked, so the written data has reached the
                // slide.
                stream.Flush();
                Assert.Equal(2, stream.CreatedTags);
            }

            using (var stream = new PptStream(slide))
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                Assert.Equal(payload, copy.ToArray());
                // The slide was blank when created, so after Cleanup no tags may remain.
                stream.Cleanup();
            }
            Assert.Equal(0, slide.Tags.Count);
        }
    }
}
