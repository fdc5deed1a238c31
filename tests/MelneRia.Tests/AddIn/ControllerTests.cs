/*
 * Tests that draw a timeline onto a slide, edit the drawn shapes and check what
 * AcceptChangesProcessor reads back into the document model. With the third argument set to false,
 * titles are still read but the timeband position is not. Two tests reach private static
 * OtlController methods through reflection: one upgrades a tag-based slide under a day-first
 * culture, the other downgrades a Plus document. Both then read the result back from the slide
 * through PresentationDom. The last test checks the wizard's row validation and date checks, and
 * one test swaps the current culture and restores it in a finally block.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DataObjects;
using DataObjects.Model;
using LanlaRo;
using MelneRia.Controller;
using MelneRia.Dom;
using MelneRia.Tests.Libraries;
using Otl.Views.Common;
using Otl.Views.TimelineWizard.ViewModels;
using Xunit;

namespace MelneRia.Tests.AddIn
{
    public class ControllerTests
    {
        [Fact]
        public void AcceptChangesReadsMovedAndRetitledShapesBackIntoTheDocument()
        {
            var slide = PptStreamTests.NewSlide();
            var doc = DocumentModelTests.NewDocument(TimeLineType.Standard, isPlusEdition: true);
            // Rendering fills doc.RenderingMap, and the tests use its shape names to find the
            // drawn title, date and timeband shapes on the slide.
            new RendererV2(slide, doc).RenderTimeline();

            var milestoneTitle = slide.Shapes[doc.RenderingMap.Milestones.Single().TitleShapeName];
            var taskTitle = slide.Shapes[doc.RenderingMap.Tasks.Single().TitleShapeName];
            var timeband = slide.Shapes[doc.RenderingMap.Timeband.SegmentShapesNames[0]];
            // ten 0.1 pt nudges down and a 1 pt nudge up bring the timeband back, short only of float rounding
            var quickPosition = doc.TimebandVerticalPosition.QuickPosition;
            for (int i = 0; i < 10; i++) timeband.Top += 0.1f;
            timeband.Top -= 1;
            new AcceptChangesProcessor(slide, doc, true).AcceptChanges();
            // This first AcceptChanges sees a timeband that is off only by float drift, and the
            // assertion requires QuickPosition to stay as it was rather than turn into a custom
            // position.
            Assert.Equal(quickPosition, doc.TimebandVerticalPosition.QuickPosition);
            milestoneTitle.TextFrame2.TextRange.Text = "Go live";
            milestoneTitle.Left += 40;
            taskTitle.TextFrame2.TextRange.Text = "Build and test";
            // Unlike the drift above, this 30 pt move must be stored as an absolute position with
            // QuickPosition set to Custom, as the asserts further down check.
            timeband.Top -= 30;
            // edited dates in the "MMM d" format take the year of the date they replace
            var task = doc.Tasks.Single();
            // The years are kept before the edits because AcceptChanges replaces these dates. The
            // asserts take the month and day from the edited text and the year from these values.
            int milestoneYear = doc.Milestones.Single().UtcDate.Year, startYear = task.UtcStartDate.Year, endYear = task.UtcEndDate.Year;
            slide.Shapes[doc.RenderingMap.Milestones.Single().DateShapeName].TextFrame2.TextRange.Text = "Mar 15";
            // The left-date box holds the range as "start – end", so this one text sets the task's
            // start to March 15 and its end to April 1.
            slide.Shapes[doc.RenderingMap.Tasks.Single().LeftDateShapeName].TextFrame2.TextRange.Text = "Mar 15 – Apr 1";

            new AcceptChangesProcessor(slide, doc, true).AcceptChanges();

            Assert.Equal("Go live", doc.Milestones.Single().Title);
            // TitleLeft must equal the moved shape's Left, so the 40 pt drag is stored in the
            // model.
            Assert.Equal(milestoneTitle.Left, doc.Milestones.Single().TitleLeft);
            Assert.Equal("Build and test", doc.Tasks.Single().Title);
            Assert.Equal(timeband.Top, doc.TimebandVerticalPosition.AbsolutePosition);
            Assert.Equal(TimebandPositionDefinition.Custom, doc.TimebandVerticalPosition.QuickPosition);
            Assert.Equal(new DateTime(milestoneYear, 3, 15), doc.Milestones.Single().UtcDate);
            Assert.Equal(new DateTime(startYear, 3, 15), task.UtcStartDate);
            Assert.Equal(new DateTime(endYear, 4, 1), task.UtcEndDate);
        }

        [Fact]
        public void AcceptChangesInTheFreeEditionReadsTitlesButNotPositions()
        {
            var slide = PptStreamTests.NewSlide();
            var doc = DocumentModelTests.NewDocument(TimeLineType.Standard);
            new RendererV2(slide, doc).RenderTimeline();
            // Kept before the edits: the segment is moved up 30 pt below, yet with the false flag
            // the stored top must not change.
            float storedTimebandTop = doc.TimebandVerticalPosition.AbsolutePosition;

            slide.Shapes[doc.RenderingMap.Tasks.Single().TitleShapeName].TextFrame2.TextRange.Text = "Build and test";
            slide.Shapes[doc.RenderingMap.Timeband.SegmentShapesNames[0]].Top -= 30;

            new AcceptChangesProcessor(slide, doc, false).AcceptChanges();

            Assert.Equal("Build and test", doc.Tasks.Single().Title);
            Assert.Equal(storedTimebandTop, doc.TimebandVerticalPosition.AbsolutePosition);
        }

        [Fact]
        public void AcceptChangesSkipsADeletedEndDateWhenTheCombinedDateDidNotFitInsideTheTask()
        {
            var slide = PptStreamTests.NewSlide();
            var doc = DocumentModelTests.NewDocument(TimeLineType.Standard, isPlusEdition: true);
            doc.Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.CombinedDateCentered;
            var task = doc.Tasks.Single();
            task.UtcEndDate = task.UtcStartDate.AddDays(1); // the date is drawn in the end-date box, the start-date box is hidden
            new RendererV2(slide, doc).RenderTimeline();
            var map = doc.RenderingMap.Tasks.Single();
            // The deleted end-date box held the only visible date. The test passes only if
            // AcceptChanges gets past the missing shape and still reads the title edit.
            slide.Shapes[map.RightDateShapeName].Delete();
            slide.Shapes[map.TitleShapeName].TextFrame2.TextRange.Text = "Build and test";

            new AcceptChangesProcessor(slide, doc, true).AcceptChanges();

            Assert.Equal("Build and test", task.Title);
        }

        [Fact]
        public void ATagsBasedTimelineKeepsItsTaskDatesWhenUpgradedUnderADayFirstCulture()
        {
            var saved = CultureInfo.CurrentCulture;
            // Under en-GB, 05/06/2020 would read as 5 June and 07/01/2020 as 7 January. The
            // asserts expect May 6 and July 1, so the tag dates must not be parsed with the
            // current culture.
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                var slide = PptStreamTests.NewSlide();
                // Only two tags are set as input for the upgrade: this version tag on the slide
                // and the INTERVAL1 task tag on the shape below.
                slide.Tags.Add(MelneRia.Model.TagsNames.TagVersion, "1.0");
                var shape = slide.Shapes.AddShape(Microsoft.Office.Core.MsoAutoShapeType.msoShapeRectangle, 10, 10, 100, 20);
                // task tags hold their dates in the invariant culture (TagData.FormatTaskTag)
                shape.Tags.Add("INTERVAL1", "79,129,189,-11579203,false;;05/06/2020 00:00:00;07/01/2020 00:00:00;Build;5;Shape;;Calibri;11;Calibri;10;Calibri;10;1;0;0;0;False;0;False;False;False;False;False;False;False;False");
                // If this private method is renamed, GetMethod returns null and the Invoke call
                // throws before any assert runs.
                var upgrade = typeof(OtlController).GetMethod("UpgradeTagsBasedTimelineNoRender", BindingFlags.NonPublic | BindingFlags.Static);

                Assert.True((bool)upgrade.Invoke(null, new object[] { slide }));

                // The upgraded task is read back from the slide, which shows the upgrade wrote its
                // result to the slide.
                var task = PresentationDom.GetTimelineDomFromSlide(slide).Tasks.Single();
                Assert.Equal(new DateTime(2020, 5, 6), task.UtcStartDate);
                Assert.Equal(new DateTime(2020, 7, 1), task.UtcEndDate);
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void APlusDocumentIsDowngradedToTheFreeEditionWhenPlusIsNotLicensed()
        {
            var slide = PptStreamTests.NewSlide();
            var doc = DocumentModelTests.NewDocument(TimeLineType.Standard, isPlusEdition: true);
            // The asserts below only check that these values end up among the free-edition lists,
            // whatever they are replaced with.
            doc.Tasks.Single().Shape = TaskShape.Chevron;
            doc.Milestones.Single().Style = MilestoneStyle.Heart;
            var check = typeof(OtlController).GetMethod("CheckDowngradeSlideToFreeEdition_NoRender", BindingFlags.NonPublic | BindingFlags.Static);

            Assert.True((bool)check.Invoke(null, new object[] { slide, doc }));

            Assert.Equal(BrabetroEdition.Free, doc.Edition);
            Assert.Contains(doc.Tasks.Single().Shape, ImageListResources.FreeTaskShapes);
            Assert.Contains(doc.Milestones.Single().Style, ImageListResources.FreeMilestoneStyles);
            // Reading the DOM back from the slide shows that the downgrade reached the slide and
            // not only the doc object.
            Assert.Equal(BrabetroEdition.Free, PresentationDom.GetTimelineDomFromSlide(slide).Edition);
        }

        [Fact]
        public void TheWizardRefusesRowsThatBreakTheTitleAndDateRules()
        {
            var wizard = new WizardViewModel(OtlDocument.Create(TimeLineType.Standard, "Calibri", null, false, false), null);
            wizard.AddMilestone();
            wizard.AddMilestone();
            wizard.AddTask();
            wizard.Milestones[0].Title = "Launch";
            wizard.Tasks[0].Title = "Build";
            Assert.Null(wizard.GetInvalidRowMessage()); // the untitled milestone is dropped on Finish

            // A whitespace-only title, a title with a semicolon and a 201-character title each
            // make the second milestone invalid. The message prefix numbers rows from 1.
            foreach (var title in new[] { "   ", "Launch;v2", new string('a', 201) })
            {
                wizard.Milestones[1].Title = title;
                Assert.StartsWith("Milestone 2:", wizard.GetInvalidRowMessage());
            }
            wizard.Milestones[1].Title = "Go live";
            // For the task, only the semicolon and length cases are checked, and the whole message
            // text must match exactly.
            foreach (var title in new[] { "Build;test", new string('a', 201) })
            {
                wizard.Tasks[0].Title = title;
                Assert.Equal("Task 1: Please enter a valid Title.", wizard.GetInvalidRowMessage());
            }

            var original = new DateTime(2024, 3, 15);
            var us = new CultureInfo("en-US");
            // DateTextIsValid takes the text, the date it replaces and a culture. "next week"
            // fails to parse, while 1/1/2099 parses under en-US but is still refused.
            Assert.True(WizardViewModel.DateTextIsValid("3/15/2024", original, us));
            Assert.True(WizardViewModel.DateTextIsValid("4/1/2025", original, us));
            Assert.False(WizardViewModel.DateTextIsValid("next week", original, us));
            Assert.False(WizardViewModel.DateTextIsValid("1/1/2099", original, us));
        }
    }
}
