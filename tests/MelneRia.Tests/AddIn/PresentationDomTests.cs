/*
 * Round-trips a document through a slide: SaveDocumentToSlide stores it and
 * GetTimelineDomFromSlide rebuilds it. The presentation cache is cleared once before the first
 * check and again after saving. This makes the read come from the slide itself rather than a
 * cached object, which the NotSame assertion confirms.
 */
using System.Linq;
using DataObjects;
using MelneRia.Dom;
using MelneRia.Tests.Libraries;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;

namespace MelneRia.Tests.AddIn
{
    public class PresentationDomTests
    {
        [Fact]
        public void DocumentIsKeptInTheSlideTagsAndReadBackWhileAnEmptySlideHasNone()
        {
            var slide = PptStreamTests.NewSlide();
            var presentationName = ((Presentation)slide.Parent).FullName;
            PresentationDom.Cache.RemovePresentationCache(presentationName); // other tests' stand-in presentations share the name
            Assert.False(PresentationDom.SlideHasTimeline(slide));

            var doc = DocumentModelTests.NewDocument(TimeLineType.Modern, isPlusEdition: true);
            PresentationDom.SaveDocumentToSlide(slide, doc);
            // Without this second clear, the read could hand back the cached doc itself.
            PresentationDom.Cache.RemovePresentationCache(presentationName);

            var back = PresentationDom.GetTimelineDomFromSlide(slide);
            Assert.NotSame(doc, back);
            Assert.Equal(doc.TimeLineType, back.TimeLineType);
            Assert.Equal(doc.Edition, back.Edition);
            // Each element's fields are joined into one string, so both the order and the content
            // of the lists must match.
            Assert.Equal(doc.Milestones.Select(m => m.Title + m.UtcDate), back.Milestones.Select(m => m.Title + m.UtcDate));
            Assert.Equal(doc.Tasks.Select(t => t.Title + t.UtcStartDate + t.UtcEndDate + t.Shape), back.Tasks.Select(t => t.Title + t.UtcStartDate + t.UtcEndDate + t.Shape));
            Assert.Equal(doc.Style.DefaultTaskSettings.IntervalTextPosition, back.Style.DefaultTaskSettings.IntervalTextPosition);
        }
    }
}
