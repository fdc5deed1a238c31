/*
 * Builds small timeline documents, each with one milestone "Launch" and one task "Build", and
 * checks them against the style builders and the conversion and cloning code. For every concrete
 * timeline type the default task and milestone shapes must match what StyleBuilderFactory reports.
 * Converting to any other type must re-apply that type's task shape, and converting to None must
 * throw. NewDocument is also used by SettingsAndTemplatesTests.
 */
using System;
using System.Linq;
using DataObjects;
using LanlaRo;
using LanlaRo.Styles;
using Xunit;

namespace MelneRia.Tests.Libraries
{
    public class DocumentModelTests
    {
        /// <summary>
        /// The six concrete timeline types; TimeLineType.None is left out because
        /// ChangeTimelineType throws ArgumentException for it.
        /// </summary>
        private static readonly TimeLineType[] Types =
            { TimeLineType.Standard, TimeLineType.Gantt, TimeLineType.Phases, TimeLineType.Intervals, TimeLineType.Modern, TimeLineType.Leaf };

        /// <summary>
        /// The milestone and task are added before SetDefaultDocumentSettings runs, so the defaults
        /// can reach them; the working-days test expects them in the task's CustomSettings.
        /// </summary>
        internal static OtlDocument NewDocument(TimeLineType type, bool isPlusEdition = false)
        {
            var builder = new BrabetroDocumentBuilder();
            builder.Initialize(OtlDocument.Create(type, "Calibri", null, isPlusEdition, false));
            var milestone = builder.NewMilestone();
            milestone.Title = "Launch";
            // NewMilestone and NewTask only create the items, so each is added to its list by
            // hand; the tests then rely on Single() finding exactly one of each.
            builder.Document.Milestones.Add(milestone);
            var task = builder.NewTask();
            task.Title = "Build";
            builder.Document.Tasks.Add(task);
            builder.SetDefaultDocumentSettings();
            return builder.Document;
        }

        [Fact]
        public void EachTypeIsBuiltWithItsStyleAndConvertsToEveryOther()
        {
            foreach (var from in Types)
            {
                var doc = NewDocument(from);
                var fromBuilder = StyleBuilderFactory.Create(from, false);
                Assert.Equal(fromBuilder.DefaultTaskShape, doc.Tasks.Single().Shape);
                // A milestone's default shape is held in its Style property, unlike a task's
                // Shape.
                Assert.Equal(fromBuilder.DefaultMilestoneShape, doc.Milestones.Single().Style);

                foreach (var to in Types.Where(t => t != from))
                {
                    // A fresh document for each target means every conversion starts from the
                    // source type's defaults. Six types give 30 conversions in all.
                    var converted = NewDocument(from);
                    converted.ChangeTimelineType(to, "Calibri", null, false, false, System.Drawing.Color.White);
                    Assert.Equal(to, converted.TimeLineType);
                    Assert.Equal(StyleBuilderFactory.Create(to, false).DefaultTaskShape, converted.Tasks.Single().Shape);
                }
            }
        }

        [Fact]
        public void UnsetTypeIsRejected()
        {
            Assert.Throws<ArgumentException>(() => NewDocument(TimeLineType.Standard).ChangeTimelineType(TimeLineType.None, "Calibri", null, false, false, System.Drawing.Color.White));
        }

        [Fact]
        public void DeepCloneCopiesTheWholeDocument()
        {
            // The document is built as a Plus edition, so the Edition comparison checks the value
            // that came through Create's flag.
            var doc = NewDocument(TimeLineType.Phases, isPlusEdition: true);
            var clone = doc.DeepClone();

            // NotSame on the document and on its first task shows the copy is deep at least one
            // level. The equality checks then reach nested values such as the task title font
            // name.
            Assert.NotSame(doc, clone);
            Assert.NotSame(doc.Tasks[0], clone.Tasks[0]);
            Assert.Equal(doc.TimeLineType, clone.TimeLineType);
            Assert.Equal(doc.Edition, clone.Edition);
            Assert.Equal(doc.Milestones[0].Title, clone.Milestones[0].Title);
            Assert.Equal(doc.Milestones[0].UtcDate, clone.Milestones[0].UtcDate);
            Assert.Equal(doc.Tasks[0].UtcEndDate, clone.Tasks[0].UtcEndDate);
            Assert.Equal(doc.Style.DefaultTaskSettings.TitleFontSettings.FontName, clone.Style.DefaultTaskSettings.TitleFontSettings.FontName);
        }
    }
}
