/*
 * Tests for the timeline wizard's Finish step and for the ribbon's image galleries. The wizard
 * test drives WizardViewModel the way the dialog would: it jumps to a page, adds and removes rows,
 * and picks styles. It then checks that Finish writes only the titled rows, the chosen styles and
 * the chosen type into the same document object it was given, and records the style tab used. The
 * gallery test pairs each item-count callback with its image callback and requires an image for
 * every index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DataObjects;
using LanlaRo;
using Microsoft.Office.Core;
using Otl.Views.TimelineWizard.ViewModels;
using Xunit;

namespace MelneRia.Tests.AddIn
{
    public class DialogRulesTests
    {
        [Fact]
        public void WizardFinishKeepsTitledEntriesAndAppliesTheChosenType()
        {
            // Called first because Finish records the last used style tab in the user settings,
            // which is checked at the end.
            OtlUserSettings.EnsureUserSettingsExist();
            var document = OtlDocument.Create(TimeLineType.Standard, "Calibri", null, false, false);
            var wizard = new WizardViewModel(document, null) { SlideHeight = 540 };
            // The selector moves the wizard to the fourth page (zero-based index 3) and selects
            // the task-duration element there.
            new TaskDurationPositionSelector().Apply(wizard);
            Assert.Equal(3, wizard.SelectedPageIndex);
            Assert.Equal(Brabetro.Views.Common.TaskStyleElement.Durations, wizard.FourthPage.TaskStyle.SelectedElement);

            wizard.AddMilestone();
            wizard.Milestones[0].Title = "Kick-off";
            wizard.AddMilestone();
            wizard.AddTask();
            wizard.AddTask();
            // Removing the first of two new tasks leaves one task to title. Together with the
            // untitled second milestone, this gives Finish rows it must drop.
            wizard.RemoveTask(wizard.Tasks[0]);
            wizard.Tasks[0].Title = "Design";
            wizard.FourthPage.SelectedTimelineType = TimeLineType.Gantt;
            wizard.FourthPage.SelectedMilestoneStyle = MilestoneStyle.Diamond;
            wizard.FourthPage.TaskStyle.Position = TaskDurationPosition.Above;
            wizard.Finish();

            // Finish keeps the document passed in rather than replacing it with a template.
            Assert.False(wizard.IsTemplateSelected);
            Assert.Same(document, wizard.Document);
            Assert.Equal(new[] { "Kick-off" }, document.Milestones.ConvertAll(m => m.Title));
            Assert.Equal(new[] { "Design" }, document.Tasks.ConvertAll(t => t.Title));
            Assert.Equal(1, document.Tasks[0].Index);
            Assert.Equal(MilestoneStyle.Diamond, document.Milestones[0].Style);
            Assert.Equal(TaskDurationPosition.Above, document.Style.DefaultTaskSettings.DurationPosition);
            Assert.Equal(TimeLineType.Gantt, document.TimeLineType);
            Assert.Equal(2, OtlUserSettings.GetLastUsedStyleDialogTabIndex());
        }

        [Fact]
        public void EveryRibbonGalleryItemHasItsImage()
        {
            var ribbon = new Ribbon();
            var galleries = new List<Tuple<Func<IRibbonControl, int>, Func<IRibbonControl, int, Bitmap>>>
            {
                Tuple.Create<Func<IRibbonControl, int>, Func<IRibbonControl, int, Bitmap>>(ribbon.OnGetMilestoneStyleItemCount, ribbon.OnGetMilestoneStyleItemImage),
                Tuple.Create<Func<IRibbonControl, int>, Func<IRibbonControl, int, Bitmap>>(ribbon.OnGetTaskShapeItemCount, ribbon.OnGetTaskShapeItemImage),
                Tuple.Create<Func<IRibbonControl, int>, Func<IRibbonControl, int, Bitmap>>(ribbon.OnGetConvertTimelineStyleItemCount, ribbon.OnGetConvertTimelineStyleItemImage)
            };

            // The image callback is called for every index below the count, so a count larger than
            // the images available fails here.
            foreach (var gallery in galleries)
            {
                // A null control is passed, so these callbacks must give their counts and images
                // without reading it.
                int count = gallery.Item1(null);
                Assert.NotEqual(0, count);
                for (int index = 0; index < count; index++)
                    Assert.NotNull(gallery.Item2(null, index));
            }
        }
    }
}
