/*
 * Rendering tests for RendererV2 on a fresh slide. Each test builds a document, renders it, then
 * finds the drawn shapes through doc.RenderingMap and checks their autoshape type, text or
 * geometry. The first test renders twice, to show that a second render replaces every shape with
 * newly named ones instead of adding to them. Computed positions are compared in points to three
 * decimal places.
 */
using System.Collections.Generic;
using System.Linq;
using DataObjects;
using DataObjects.Model;
using LanlaRo;
using MelneRia.Tests.Libraries;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;

namespace MelneRia.Tests.AddIn
{
    public class RendererTests
    {
        /// <summary>
        /// Supplies each of the six timeline types as one row for the theory below.
        /// </summary>
        public static IEnumerable<object[]> Types() =>
            new[] { TimeLineType.Standard, TimeLineType.Gantt, TimeLineType.Phases, TimeLineType.Intervals, TimeLineType.Modern, TimeLineType.Leaf }
                .Select(t => new object[] { t });

        [Theory]
        [MemberData(nameof(Types))]
        public void RendersEachTimelineTypeAndReplacesItOnTheNextRender(TimeLineType type)
        {
            var slide = PptStreamTests.NewSlide();
            var doc = DocumentModelTests.NewDocument(type);
            doc.Milestones[0].UtcDate = doc.Milestones[0].UtcDate.AddDays(-40); // today lies inside the timeline

            new RendererV2(slide, doc).RenderTimeline();
            var first = ShapeNames(slide);

            var map = doc.RenderingMap;
            var milestone = map.Milestones.Single();
            var task = map.Tasks.Single();
            // The timeband segments, the milestone's marker and title, and the task's bar and
            // title are expected for every type. The today marker and the elapsed-time shape are
            // expected only when the style shows them.
            var expected = map.Timeband.SegmentShapesNames.Concat(new[] { milestone.MarkerShapeName, milestone.TitleShapeName, task.SegmentShapeName, task.TitleShapeName });
            if (doc.Style.TimelineSettings.TodayMarkerIsVisible)
                expected = expected.Concat(new[] { map.Timeband.TodayMarkerShapeName, map.Timeband.TodayMarkerTextShapeName });
            if (doc.Style.TimelineSettings.ElapsedTimeStyle != ElapsedTimeStyle.Hide)
                expected = expected.Concat(new[] { map.Timeband.ElapsedTimeShapeName });

            Assert.NotEmpty(map.Timeband.SegmentShapesNames);
            Assert.All(expected, name => Assert.Contains(name, first));
            // Checks every shape on the slide for the OtlMarkerShape tag, not only the shapes
            // named in the map.
            Assert.All(slide.Shapes.Cast<Shape>(), shape => Assert.Equal("OTL", shape.Tags["OtlMarkerShape"]));
            Assert.Equal("Launch", slide.Shapes[milestone.TitleShapeName].TextFrame2.TextRange.Text);
            Assert.Equal("Build", slide.Shapes[task.TitleShapeName].TextFrame2.TextRange.Text);

            new RendererV2(slide, doc).RenderTimeline();
            var second = ShapeNames(slide);

            // Equal counts with no shared name mean the second render removed the first set and
            // drew a fresh one. A leftover shape would make the intersection non-empty.
            Assert.Equal(first.Count, second.Count);
            Assert.Empty(first.Intersect(second));
        }

        [Fact]
        public void CenteredTitlesAreDrawnOnceAndFarLeftTitlesAtTheSlideEdge()
        {
            // For FarLeft the title is expected at a left of 16 points, and for Center at the
            // bar's left. Single shows that a centred title is not drawn twice.
            foreach (var position in new[] { IntervalTextPosition.Center, IntervalTextPosition.FarLeft })
            {
                var slide = PptStreamTests.NewSlide();
                var doc = DocumentModelTests.NewDocument(TimeLineType.Gantt);
                doc.Style.DefaultTaskSettings.IntervalTextPosition = position;

                new RendererV2(slide, doc).RenderTimeline();

                // Titles are found by their text, so any duplicate text box holding "Build" would
                // show up.
                var titles = slide.Shapes.Cast<Shape>().Where(s => s.HasTextFrame == MsoTriState.msoTrue && s.TextFrame2.TextRange.Text == "Build").ToList();
                var segment = slide.Shapes[doc.RenderingMap.Tasks.Single().SegmentShapeName];
                Assert.Single(titles);
                Assert.Equal(position == IntervalTextPosition.FarLeft ? 16f : segment.Left, titles[0].Left);
            }
        }

        [Fact]
        public void ElementsMovedOutOfANarrowTaskGoBackInsideAfterTheRender()
        {
            var slide = PptStreamTests.NewSlide();
            var doc = DocumentModelTests.NewDocument(TimeLineType.Standard);
            var task = doc.Tasks.Single();
            task.Title = "A task title far wider than its one-day bar";
            // A zero-length task with a long title makes both the title and the date wider than
            // the bar.
            task.UtcEndDate = task.UtcStartDate;
            doc.Style.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Inside;
            doc.Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.Inside;

            new RendererV2(slide, doc).RenderTimeline();

            // The renderer flags both on the task but leaves the document-wide Inside positions
            // unchanged.
            Assert.True(task.TaskTitleIsWider && task.TaskDateIsWider);
            Assert.Equal(IntervalTextPosition.Inside, doc.Style.DefaultTaskSettings.IntervalTextPosition);
            Assert.Equal(IntervalDatePosition.Inside, doc.Style.DefaultTaskSettings.IntervalDatePosition);
        }

        [Fact]
        public void EachTaskShapeIsDrawnAsItsPowerPointShape()
        {
            // Maps each TaskShape to the autoshape it should be drawn as. Ellipse shares the
            // rounded rectangle and is told apart by its first adjustment being 1.
            var expected = new Dictionary<TaskShape, MsoAutoShapeType>
            {
                { TaskShape.Rectangle, MsoAutoShapeType.msoShapeRectangle },
                { TaskShape.RoundedRectangle, MsoAutoShapeType.msoShapeRoundedRectangle },
                { TaskShape.Ellipse, MsoAutoShapeType.msoShapeRoundedRectangle }, // a pill: fully rounded corners
                { TaskShape.Pentagon, MsoAutoShapeType.msoShapePentagon },
                { TaskShape.Chevron, MsoAutoShapeType.msoShapeChevron },
                { TaskShape.RightArrow, MsoAutoShapeType.msoShapeRightArrow },
                { TaskShape.DoubleArrow, MsoAutoShapeType.msoShapeLeftRightArrow },
                { TaskShape.SnipDiagonalCornerRectangle, MsoAutoShapeType.msoShapeSnip2DiagRectangle },
                { TaskShape.RoundDiagonalCornerRectangle, MsoAutoShapeType.msoShapeRound2DiagRectangle }
            };
            foreach (var taskShape in expected)
            {
                var slide = PptStreamTests.NewSlide();
                var doc = DocumentModelTests.NewDocument(TimeLineType.Standard, isPlusEdition: true);
                doc.Tasks.Single().Shape = taskShape.Key;

                new RendererV2(slide, doc).RenderTimeline();

                var segment = slide.Shapes[doc.RenderingMap.Tasks.Single().SegmentShapeName];
                Assert.Equal(taskShape.Value, segment.AutoShapeType);
                if (taskShape.Value == MsoAutoShapeType.msoShapeRoundedRectangle)
                    Assert.Equal(taskShape.Key == TaskShape.Ellipse, segment.Adjustments[1] == 1f);
                // the left connector ends at the box edge only where the shape's left side is full height, else at its middle
                var connector = slide.Shapes[doc.RenderingMap.Tasks.Single().VerticalLeftConnectorShapeName];
                // With tasks above the timeband the connector's top is compared, and below it the
                // connector's bottom. Example: a Rectangle with Top 100 and Height 20 above the
                // timeband gives an expected connector top of 120, while a Chevron gives 110.
                var tasksAbove = doc.Style.DefaultTaskSettings.TasksAboveTimeband;
                var straightLeft = taskShape.Key == TaskShape.Rectangle || taskShape.Key == TaskShape.Pentagon;
                Assert.Equal(straightLeft ? (tasksAbove ? segment.Top + segment.Height : segment.Top) : segment.Top + segment.Height / 2,
                    tasksAbove ? connector.Top : connector.Top + connector.Height, 3);
            }
        }

        [Fact]
        public void TitlesAboveOrBelowATaskClearItsBarOnEitherSideOfTheTimeband()
        {
            // Four cases: tasks below or above the timeband, each with the title above or below
            // the bar.
            foreach (var tasksAboveTimeband in new[] { false, true })
                foreach (var position in new[] { IntervalTextPosition.Above, IntervalTextPosition.Below })
                {
                    var slide = PptStreamTests.NewSlide();
                    var doc = DocumentModelTests.NewDocument(TimeLineType.Standard);
                    doc.Style.DefaultTaskSettings.TasksAboveTimeband = tasksAboveTimeband;
                    doc.Style.DefaultTaskSettings.IntervalTextPosition = position;

                    new RendererV2(slide, doc).RenderTimeline();

                    var bar = slide.Shapes[doc.RenderingMap.Tasks.Single().SegmentShapeName];
                    var title = slide.Shapes[doc.RenderingMap.Tasks.Single().TitleShapeName];
                    // Above means the title's bottom meets the bar's top, and Below means the
                    // title's top meets the bar's bottom, on either side of the timeband.
                    if (position == IntervalTextPosition.Above)
                        Assert.Equal(bar.Top, title.Top + title.Height, 3);
                    else
                        Assert.Equal(bar.Top + bar.Height, title.Top, 3);
                }
        }

        [Fact]
        public void TheTaskPanesElapsedTimeRedrawMatchesTheFullRender()
        {
            // After ApplyElapsedTimeStyleChange, the elapsed shape's type and whether an elapsed
            // rectangle exists must match what the full render drew.
            foreach (var type in new[] { TimeLineType.Phases, TimeLineType.Intervals })
            {
                var slide = PptStreamTests.NewSlide();
                var doc = DocumentModelTests.NewDocument(type);
                doc.Milestones[0].UtcDate = doc.Milestones[0].UtcDate.AddDays(-40); // today lies inside the timeline
                new RendererV2(slide, doc).RenderTimeline();
                var timeband = doc.RenderingMap.Timeband;
                var elapsedShapeType = slide.Shapes[timeband.ElapsedTimeShapeName].AutoShapeType;
                var hasElapsedRectangle = timeband.ElapsedRectangleShapeName != null;

                RendererV2.ApplyElapsedTimeStyleChange(slide, doc);

                Assert.Equal(elapsedShapeType, slide.Shapes[timeband.ElapsedTimeShapeName].AutoShapeType);
                Assert.Equal(hasElapsedRectangle, timeband.ElapsedRectangleShapeName != null);
                Assert.Equal(type == TimeLineType.Phases, hasElapsedRectangle); // the Phases style's gradient area
            }
        }

        /// <summary>
        /// Shape names in slide order, used to compare the shape sets of two renders.
        /// </summary>
        private static List<string> ShapeNames(Slide slide) => slide.Shapes.Cast<Shape>().Select(s => s.Name).ToList();
    }
}
