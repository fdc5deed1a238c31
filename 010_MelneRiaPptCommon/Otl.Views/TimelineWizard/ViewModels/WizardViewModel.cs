using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Brabetro.Views.Common;
using LanlaRo;
using MelneRia;
using OtlLicenseManagement;

namespace Otl.Views.TimelineWizard.ViewModels
{
    /// <summary>The timeline wizard: pages template, milestones, tasks and style (FourthPage), over the document it was given.</summary>
    public class WizardViewModel : ViewModelBase
    {
        private readonly BrabetroDocumentBuilder _builder = new BrabetroDocumentBuilder();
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
            Templates = TemplatesManager.GetListOfTemplates().OrderBy(t => t.OrderNumber).ToList();
            FourthPage = new StylePageViewModel(document);
        }

        public OtlDocument Document { get; private set; }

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
            _builder.RemoveTask(task);
            Tasks.Remove(task);
        }

        /// <summary>
        /// Drops untitled milestones and tasks, styles the new ones, applies the style page and places the timeband on the slide.
        /// </summary>
        public void Finish()
        {
            var isPlusEdition = LicenseManager.IsPlusEdition();
            var slideBackgroundColor = _themeColors != null ? Color.FromArgb(_themeColors[0, 0], _themeColors[0, 1], _themeColors[0, 2]) : Color.White;

            _builder.SetDefaultDocumentSettings();
            FourthPage.ApplyToDocument(ThemeDefaultFont, _themeColors, slideBackgroundColor, isPlusEdition);
            if (SlideHeight > 0)
            {
                Document.TimebandVerticalPosition.CalcTimebandVerticalPosition(SlideHeight);
            }

            OtlUserSettings.SetLastUsedStyleDialogTabIndex(FourthPage.SelectedTabIndex);
            _builder.Dispose();
        }
    }
}
