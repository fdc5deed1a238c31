/*
 * Opens a wizard view model at a chosen page and then applies page-specific settings. Apply sets
 * the page index first and then calls a virtual hook. By default the hook restores the last used
 * tab. The two subclasses open the timeline style page instead and pick one task style element.
 */
namespace MelneRia
{
    using Otl.Views.TimelineWizard.ViewModels;

    public class WizardPageSelector
    {
        private readonly int _pageIndex;

        /// <summary>
        /// Lets subclasses default to page 0.
        /// </summary>
        protected WizardPageSelector()
            : this(0)
        {
        }

        public WizardPageSelector(int pageIndex)
        {
            _pageIndex = pageIndex;
        }

        public void Apply(WizardViewModel viewModel)
        {
            viewModel.SelectedPageIndex = _pageIndex;
            // Runs after the page index is set, so overrides act on the page just selected.
            ApplyCustomSettings(viewModel);
        }

        protected virtual void ApplyCustomSettings(WizardViewModel viewModel)
        {
            viewModel.SelectLastUsedTab();
        }
    }

    public class TaskDurationPositionSelector : WizardPageSelector
    {
        public TaskDurationPositionSelector()
            : base(Ribbon.TimelineStylePageIndex)
        {
        }

        protected override void ApplyCustomSettings(WizardViewModel viewModel)
        {
            // Replaces the base hook, so the last used tab is not restored; index 2 is the third
            // tab.
            viewModel.FourthPage.SelectedTabIndex = 2;
            viewModel.FourthPage.TaskStyle.SelectedElement = Brabetro.Views.Common.TaskStyleElement.Durations;
        }
    }

    public class TaskPercentageCompletePositionSelector : WizardPageSelector
    {
        public TaskPercentageCompletePositionSelector()
            : base(Ribbon.TimelineStylePageIndex)
        {
        }

        protected override void ApplyCustomSettings(WizardViewModel viewModel)
        {
            viewModel.FourthPage.SelectedTabIndex = 2;
            viewModel.FourthPage.TaskStyle.SelectedElement = Brabetro.Views.Common.TaskStyleElement.PercentageComplete;
        }
    }
}
