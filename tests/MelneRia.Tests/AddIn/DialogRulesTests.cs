using System;
using DataObjects;
using LanlaRo;
using Microsoft.Win32;
using Otl.Views.Common;
using Otl.Views.Misc.TrialExperience;
using Otl.Views.TimelineWizard.ViewModels;
using Xunit;

namespace MelneRia.Tests.AddIn
{
    public class DialogRulesTests
    {
        [Fact]
        public void TrialNotificationsAreRecordedOnceEach()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(OtlUserSettings.OtlRegKey))
            {
                key.DeleteValue("TrialStarted", false);
                key.DeleteValue("TrialFinished", false);
            }

            Assert.False(TrialConfiguration.IsTrialStartedRegistryKeyPresent());
            Assert.False(TrialConfiguration.IsTrialFinishedRegistryKeyPresent());

            TrialConfiguration.SetTrialStartedRegistryData();
            Assert.True(TrialConfiguration.IsTrialStartedRegistryKeyPresent());
            Assert.False(TrialConfiguration.IsTrialFinishedRegistryKeyPresent());

            TrialConfiguration.SetTrialFinishedRegistryData();
            Assert.True(TrialConfiguration.IsTrialFinishedRegistryKeyPresent());
        }

        [Fact]
        public void WizardFinishKeepsTitledEntriesAndAppliesTheChosenType()
        {
            OtlUserSettings.EnsureUserSettingsExist();
            var document = OtlDocument.Create(TimeLineType.Standard, "Calibri", null, false, false);
            var wizard = new WizardViewModel(document, null) { SlideHeight = 540 };
            new TaskDurationPositionSelector().Apply(wizard);
            Assert.Equal(3, wizard.SelectedPageIndex);
            Assert.Equal(Brabetro.Views.Common.TaskStyleElement.Durations, wizard.FourthPage.TaskStyle.SelectedElement);

            wizard.AddMilestone();
            wizard.Milestones[0].Title = "Kick-off";
            wizard.AddMilestone();
            wizard.AddTask();
            wizard.AddTask();
            wizard.RemoveTask(wizard.Tasks[0]);
            wizard.Tasks[0].Title = "Design";
            wizard.FourthPage.SelectedTimelineType = TimeLineType.Gantt;
            wizard.FourthPage.SelectedMilestoneStyle = MilestoneStyle.Diamond;
            wizard.FourthPage.TaskStyle.Position = TaskDurationPosition.Above;
            wizard.Finish();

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
            var assembly = typeof(ImageListResources).Assembly;
            var milestoneImages = Ribbon.GetResourceNames(assembly, "resources/milestoneshapes/");
            var taskImages = Ribbon.GetResourceNames(assembly, "resources/taskshapeimages/");
            var conversionImages = Ribbon.GetResourceNames(assembly, "resources/buttons/converttimeline/");

            Assert.All(ImageListResources.MilestoneShapeItemsSource, i => Assert.Contains(String.Format("16X16_{0}.png", i.Value).ToLower(), milestoneImages.Keys));
            Assert.All(ImageListResources.TaskShapeItemsSource, i => Assert.Contains(String.Format("{0}.ico", i.Value).ToLower(), taskImages.Keys));
            Assert.All(ImageListResources.TimelineConversionShapeItemsSource, i =>
            {
                Assert.Contains(String.Format("changestyle_{0}.png", i.Value).ToLower(), conversionImages.Keys);
                Assert.True(!i.IsPlusEditionOnly || conversionImages.ContainsKey(String.Format("changestyle_{0}_basic.png", i.Value).ToLower()));
            });
        }
    }
}
