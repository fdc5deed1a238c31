/*
 * Drives the timeline wizard over one document: the template choice, the milestone and task lists,
 * and the style page. Milestones and Tasks are observable copies that the views bind to. Each add
 * or remove goes both to the document (directly or through the builder) and to the copy, so the
 * two stay in step only while edits pass through these methods. Finish writes the default settings
 * through the builder, applies the style page with the theme colors, places the timeband when a
 * slide height is known, saves the style tab and disposes the builder, so Finish must be the last
 * call that uses the builder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Brabetro.Views.Common;
using LanlaRo;
using MelneRia;
using MelneRia.Controller;
using OtlLicenseManagement;

namespace Otl.Views.TimelineWizard.ViewModels
{
    /// <summary>The timeline wizard: pages template, milestones, tasks and style (FourthPage), over the document it was given.</summary>
    public class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// The builder is initialized on the document in the constructor, before any add or remove
        /// uses it, and is disposed in Finish.
        /// </summary>
        private readonly BrabetroDocumentBuilder _builder = new BrabetroDocumentBuilder();
        /// <summary>
        /// Finish reads row 0 of this table as red, green and blue for the slide background. The
        /// table may be null.
        /// </summary>
        private readonly int[,] _themeColors;
        private int _selectedPageIndex;
        private TemplateDataObject _templateData;

        public WizardViewModel(OtlDocument document, int[,] themeColors)
        {
            Document = document;
            _themeColors = themeColors;
            _builder.Initialize(document);
            Milestones = new ObservableCollection<Milestone>(document.Milestones);
            Tasks = new ObservableCollection<Task>(document.Tasks);
            // The templates are listed in ascending OrderNumber.
            Templates = TemplatesManager.GetListOfTemplates().OrderBy(t => t.OrderNumber).ToList();
            FourthPage = new StylePageViewModel(document);
        }

        public OtlDocument Document { get; private set; }

        /// <summary>
        /// When this is zero or negative, Finish skips positioning the timeband.
        /// </summary>
        public float SlideHeight { get; set; }

        public string ThemeDefaultFont { get; set; }

        public int SelectedPageIndex
        {
            get { return _selectedPageIndex; }
            set
            {
                _selectedPageIndex = value;
                OnPropertyChanged();
            }
        }

        public List<TemplateDataObject> Templates { get; private set; }

        public TemplateDataObject TemplateData
        {
            get { return _templateData; }
            set
            {
                // Null clears the choice. A Plus-only template is kept only when the Plus feature
                // check passes; otherwise the previous choice stays. Either way the change events
                // fire, so bindings re-read the value that was kept.
                if (value == null || !value.IsPlusEditionOnly || LicensingHelpers.CheckPlusFeature("Template " + value.Title))
                {
                    _templateData = value;
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsTemplateSelected));
            }
        }

        public bool IsTemplateSelected
        {
            get { return TemplateData != null; }
        }

        public ObservableCollection<Milestone> Milestones { get; private set; }

        public ObservableCollection<Task> Tasks { get; private set; }

        public StylePageViewModel FourthPage { get; private set; }

        public void SelectLastUsedTab()
        {
            // Restores the tab index that Finish saved.
            FourthPage.SelectedTabIndex = OtlUserSettings.GetLastUsedStyleDialogTabIndex();
        }

        public void AddMilestone()
        {
            var milestone = _builder.NewMilestone();
            Document.Milestones.Add(milestone);
            Milestones.Add(milestone);
        }

        public void RemoveMilestone(Milestone milestone)
        {
            Document.Milestones.Remove(milestone);
            Milestones.Remove(milestone);
        }

        public void AddTask()
        {
            var task = _builder.NewTask();
            Document.Tasks.Add(task);
            Tasks.Add(task);
        }

        public void RemoveTask(Task task)
        {
            // The task is removed through the builder at its index in the document's own list, so
            // the argument must be the document's task object.
            _builder.RemoveTaskAt(Document.Tasks.IndexOf(task));
            Tasks.Remove(task);
        }

        /// <summary>
        /// The message for the first milestone or task row whose title breaks the timeline's title rules, or null when
        /// all pass; Finish waits until there is none. Untitled rows pass: Finish drops them.
        /// </summary>
        public string GetInvalidRowMessage()
        {
            // Only empty or null titles are skipped; a title of blanks is not empty, so it is
            // validated.
            var milestone = Milestones.FirstOrDefault(m => !string.IsNullOrEmpty(m.Title) && !TimelineDatesValidation.MilestoneTitleIsValid(m.Title));
            if (milestone != null)
            {
                // The row number is the 1-based position in Milestones: the third row gives
                // "Milestone 3".
                return string.Format("Milestone {0}: please enter a title of at most 200 characters, without ';' and not only blanks.", Milestones.IndexOf(milestone) + 1);
            }

            foreach (var task in Tasks.Where(t => !string.IsNullOrEmpty(t.Title)))
            {
                var message = TimelineDatesValidation.IntervalsValidationTitle(task.Title);
                // "OK" marks success; any other string is the validation message and is shown
                // after the task number.
                if (message != "OK")
                {
                    return string.Format("Task {0}: {1}", Tasks.IndexOf(task) + 1, message);
                }
            }

            return null;
        }

        /// <summary>Whether a date cell's text passes the timeline's date rule in the culture's short date format.</summary>
        public static bool DateTextIsValid(string text, DateTime originalDate, CultureInfo culture)
        {
            var format = culture.DateTimeFormat;
            // Only the first character of the culture's date separator is passed; for en-US, that
            // is '/' with the pattern "M/d/yyyy".
            return TimelineDatesValidation.DateStringIsValid(text, originalDate, format.ShortDatePattern, culture, format.DateSeparator[0]);
        }

        /// <summary>
        /// Drops untitled milestones and tasks, styles the new ones, applies the style page and places the timeband on the slide.
        /// </summary>
        public void Finish()
        {
            var isPlusEdition = LicenseManager.IsPlusEdition();
            // Without theme colors, the background is white. Otherwise the entries [0,0], [0,1]
            // and [0,2] become R, G and B: {255, 255, 255} gives white.
            var slideBackgroundColor = _themeColors != null ? Color.FromArgb(_themeColors[0, 0], _themeColors[0, 1], _themeColors[0, 2]) : Color.White;

            // The document defaults are written before the style page applies its settings.
            _builder.SetDefaultDocumentSettings();
            FourthPage.ApplyToDocument(ThemeDefaultFont, _themeColors, slideBackgroundColor, isPlusEdition);
            if (SlideHeight > 0)
            {
                Document.TimebandVerticalPosition.CalcTimebandVerticalPosition(SlideHeight);
            }

            // This saved index is what SelectLastUsedTab restores the next time.
            OtlUserSettings.SetLastUsedStyleDialogTabIndex(FourthPage.SelectedTabIndex);
            // Disposed last: no builder call may follow.
            _builder.Dispose();
        }
    }
}
