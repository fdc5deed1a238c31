/*
 * Each test wraps a deep clone of a document element in its UI wrapper. It records every
 * PropertyChanged name together with the wrapper's PropertyChangedByInternalRules flag at that
 * moment, sets one property, and checks the names in order, the flags and the wrapped data. The
 * clone leaves the original element untouched, which the duration test asserts.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DataObjects;
using LanlaRo;
using MelneRia.Tests.Libraries;
using Otl.ViewModels;
using Xunit;

namespace MelneRia.Tests.AddIn
{
    // The task panes' view models (Otl.ViewModels, in the add-in): a property write changes the wrapped
    // copy of the document element and raises the name the pane's handler map looks up; changes that
    // follow from it are raised as internal-rule changes, which the panes skip.
    public class ViewModelTests
    {
        /// <summary>
        /// The flag is read inside the handler because it describes only the change being raised.
        /// Both lists grow in step, so entry i of one matches entry i of the other.
        /// </summary>
        private static List<string> Record(UIWrapperBase wrapper, List<bool> internalFlags)
        {
            var names = new List<string>();
            wrapper.PropertyChanged += (sender, e) =>
            {
                names.Add(e.PropertyName);
                internalFlags.Add(wrapper.PropertyChangedByInternalRules);
            };
            return names;
        }

        [Fact]
        public void TaskDurationFormatRecomputesTheDurationInTheNewUnit()
        {
            var doc = DocumentModelTests.NewDocument(TimeLineType.Gantt);
            var task = doc.Tasks.Single();
            task.UtcStartDate = new System.DateTime(2024, 1, 1);
            task.UtcEndDate = new System.DateTime(2024, 3, 31);
            task.CustomSettings.IncludeNonWorkingDaysInDuration = true;
            task.DurationFormat = TaskDurationFormat.months;
            // Worked example: 1 January to 31 March 2024, counting non-working days, is 31 + 29 +
            // 31 = 91 days, the value expected after switching to days. Switching back gives 3
            // months again.
            task.DurationValue = 3;
            var wrapper = new TaskUIWrapper(ObjectCopier.DeepClone(task));
            var flags = new List<bool>();
            var names = Record(wrapper, flags);

            wrapper.DurationFormat = TaskDurationFormat.days;

            // Only DurationFormat is raised; the recomputed value is not announced separately.
            Assert.Equal(new[] { Nameof<TaskUIWrapper>.Property(i => i.DurationFormat) }, names);
            Assert.Equal(TaskDurationFormat.days, wrapper.Data.DurationFormat);
            Assert.Equal(91, wrapper.Data.DurationValue);
            Assert.Equal(TaskDurationFormat.months, task.DurationFormat);

            wrapper.DurationFormat = TaskDurationFormat.months;
            Assert.Equal(3, wrapper.Data.DurationValue);
        }

        [Fact]
        public void MilestoneColourAlsoColoursItsConnectorAsAnInternalRule()
        {
            var doc = DocumentModelTests.NewDocument(TimeLineType.Standard);
            var wrapper = new MilestoneUIWrapper(ObjectCopier.DeepClone(doc.Milestones.Single()));
            var flags = new List<bool>();
            var names = Record(wrapper, flags);

            wrapper.Color = Color.Teal;

            // The connector change is raised first and flagged as internal, before the colour
            // change itself.
            Assert.Equal(new[] { "ConnectorColor", "Color" }, names);
            Assert.Equal(new[] { true, false }, flags);
            Assert.Equal(Color.Teal, wrapper.Data.Color);
            Assert.Equal(Color.Teal, wrapper.Data.CustomSettings.ConnectorSettings.Color);
        }

        [Fact]
        public void TaskBorderColourGivesALinelessBorderALineAndConnectorChangesReachTheTask()
        {
            var doc = DocumentModelTests.NewDocument(TimeLineType.Gantt);
            var wrapper = new TaskUIWrapper(ObjectCopier.DeepClone(doc.Tasks.Single()));
            // Starting from NoLine, so that setting a colour must also give the border a line.
            wrapper.Data.CustomSettings.TaskShapeBorderSettings.SetShapeBorderThickness(ShapeBorderLineThickness.NoLine);
            var flags = new List<bool>();
            var names = Record(wrapper, flags);

            wrapper.ShapeBorderColor = Color.Navy;
            // Toggling the connector through its sub-object must raise HideVerticalConnector on
            // the task wrapper and write the visibility into the task's settings.
            wrapper.VerticalConnector.IsHidden = !wrapper.HideVerticalConnector;

            Assert.Equal(new[] { "ShapeBorderThickness", "ShapeBorderColor", "HideVerticalConnector" }, names);
            Assert.Equal(new[] { true, false, false }, flags);
            // OnePointAndHalf is the thickness expected for a border that had no line before the
            // colour was set.
            Assert.Equal(ShapeBorderLineThickness.OnePointAndHalf, wrapper.ShapeBorderThickness);
            Assert.Equal(Color.Navy, wrapper.Data.CustomSettings.TaskShapeBorderSettings.Color);
            Assert.Equal(!wrapper.HideVerticalConnector, wrapper.Data.CustomSettings.VerticalConnectorSettings.IsVisible);
        }
    }
}
