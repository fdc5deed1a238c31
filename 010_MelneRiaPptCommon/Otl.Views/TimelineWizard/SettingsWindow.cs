/*
 * A dialog listing the user settings as checkboxes, each pre-set from OtlUserSettings, plus one
 * box per working day. SaveSettings writes every box back, but nothing in this class calls it, so
 * the code showing the window must call it when the user confirms. The Plus-only option is read,
 * enabled and saved according to the edition found when the window is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DataObjects;
using MelneRia;
using Otl.Views.Common;
using OtlLicenseManagement;

namespace Brabetro.Views.TimelineWizard
{
    /// <summary>
    /// The user's MelneRia settings (OtlUserSettings); SaveSettings writes them back.
    /// </summary>
    public class SettingsWindow : InfoWindow
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so the edition is fixed once per
        /// window; a licence change while the window is open is not picked up.
        /// </summary>
        private readonly bool _isPlusEdition = LicenseManager.IsPlusEdition();
        private readonly CheckBox _checkForUpdates;
        private readonly CheckBox _sendUsageCounters;
        private readonly CheckBox _showOverlapWarning;
        private readonly CheckBox _useEuropeanDateFormat;
        private readonly CheckBox _showTaskPane;
        private readonly CheckBox _showMilestoneTooltip;
        private readonly CheckBox _showTaskTooltip;
        private readonly CheckBox _includeNonWorkingDays;
        private readonly Dictionary<WorkingDays, CheckBox> _workingDays = new Dictionary<WorkingDays, CheckBox>();

        public SettingsWindow()
            : base("MelneRia Settings", "Choose how MelneRia works:", "OK", "Cancel")
        {
            _checkForUpdates = AddCheckBox("Check for updates automatically", OtlUserSettings.GetAutomaticallyCheckForUpdates());
            _sendUsageCounters = AddCheckBox("Send usage statistics", OtlUserSettings.GetSendUsageCounters());
            _showOverlapWarning = AddCheckBox("Warn when milestones overlap", OtlUserSettings.GetShowOverlapWarning());
            _useEuropeanDateFormat = AddCheckBox("Use the European date format (day before month)", OtlUserSettings.GetUseEuropeanDateFormat());
            _showTaskPane = AddCheckBox("Show the task pane when creating or editing a timeline", OtlUserSettings.GetAutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane());
            _showMilestoneTooltip = AddCheckBox("Show a tooltip over milestones", OtlUserSettings.GetShowMilestoneTooltip());
            _showTaskTooltip = AddCheckBox("Show a tooltip over tasks", OtlUserSettings.GetShowTaskTooltip());
            // In the free edition this box is disabled and its state is not saved, so the stored
            // value stays as it was.
            _includeNonWorkingDays = AddCheckBox("Include non-working days in task durations (Plus)", OtlUserSettings.GetIncludeNonWorkingDaysInTasksDuration(_isPlusEdition));
            _includeNonWorkingDays.IsEnabled = _isPlusEdition;

            Body.Children.Add(new Label { Content = "Working days:" });
            // The stored int is cast to the WorkingDays flags. None gets no box; every other value
            // becomes a box in enum value order, labelled with its name and ticked when its flag
            // is set.
            var workingDays = (WorkingDays)OtlUserSettings.GetWorkingDays();
            foreach (var day in Enum.GetValues(typeof(WorkingDays)).Cast<WorkingDays>().Where(d => d != WorkingDays.None))
            {
                _workingDays[day] = AddCheckBox(day.ToString(), workingDays.HasFlag(day));
            }
        }

        public void SaveSettings()
        {
            // IsChecked == true treats an indeterminate (null) box as unchecked.
            OtlUserSettings.SetCheckAutomaticUpdates(_checkForUpdates.IsChecked == true);
            OtlUserSettings.SetCheckSendUsageCounters(_sendUsageCounters.IsChecked == true);
            OtlUserSettings.SetShowOverlapWarning(_showOverlapWarning.IsChecked == true);
            OtlUserSettings.SetUseEuropeanDateFormat(_useEuropeanDateFormat.IsChecked == true);
            OtlUserSettings.SetAutomaticallyShowTaskPaneWhenCreatingOrEditingATaskPane(_showTaskPane.IsChecked == true);
            OtlUserSettings.SetShowMilestoneTooltip(_showMilestoneTooltip.IsChecked == true);
            OtlUserSettings.SetShowTaskTooltip(_showTaskTooltip.IsChecked == true);
            if (_isPlusEdition)
            {
                OtlUserSettings.SetIncludeNonWorkingDaysInTasksDuration(_includeNonWorkingDays.IsChecked == true);
            }

            // ORs together the keys of the ticked boxes: with boxes A and B ticked the result is A
            // | B, and with none ticked it is None.
            var workingDays = _workingDays.Where(d => d.Value.IsChecked == true).Aggregate(WorkingDays.None, (days, d) => days | d.Key);
            OtlUserSettings.SetWorkingDays((int)workingDays);
        }

        /// <summary>
        /// Boxes appear in Body in the order they are added.
        /// </summary>
        private CheckBox AddCheckBox(string text, bool isChecked)
        {
            var checkBox = new CheckBox { Content = text, IsChecked = isChecked, Margin = new System.Windows.Thickness(0, 2, 0, 2) };
            Body.Children.Add(checkBox);
            return checkBox;
        }
    }
}
