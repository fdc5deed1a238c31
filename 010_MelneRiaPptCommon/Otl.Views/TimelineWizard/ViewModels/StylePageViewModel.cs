/*
 * Holds the choices made on the wizard's style page and writes them into the document in
 * ApplyToDocument. Each choice is nullable and stays null until the user picks something, and only
 * choices that were made are applied. Setters for Plus-only values go through
 * LicensingHelpers.CheckPlusFeature, which may show the upgrade dialog; a refused choice keeps the
 * previous value. The gallery lists are the shared static lists from ImageListResources.
 */
using System.Collections.Generic;
using System.Drawing;
using Brabetro.Views.Common;
using Otl.Views.Common;
using DataObjects;
using LanlaRo;
using MelneRia;

namespace Otl.Views.TimelineWizard.ViewModels
{
    /// <summary>The wizard's style page: tabs timeline type, milestone shape, task shape and positions; applied on Finish.</summary>
    public class StylePageViewModel : ViewModelBase
    {
        /// <summary>
        /// The two entries marked (Plus) are the two types that the SelectedTimelineType setter
        /// guards.
        /// </summary>
        public static readonly List<KeyValuePair<string, TimeLineType>> TimelineTypes = new List<KeyValuePair<string, TimeLineType>>
        {
            new KeyValuePair<string, TimeLineType>("Standard", TimeLineType.Standard),
            new KeyValuePair<string, TimeLineType>("Gantt", TimeLineType.Gantt),
            new KeyValuePair<string, TimeLineType>("Phases", TimeLineType.Phases),
            new KeyValuePair<string, TimeLineType>("Intervals", TimeLineType.Intervals),
            new KeyValuePair<string, TimeLineType>("Modern (Plus)", TimeLineType.ModernTimelineFlatStyle),
            new KeyValuePair<string, TimeLineType>("Leaf (Plus)", TimeLineType.ModernTimelineLeafStyle)
        };

        private readonly OtlDocument _document;
        private int _selectedTabIndex;
        private TimeLineType? _timelineType;
        private MilestoneStyle? _milestoneStyle;
        private TaskShape? _taskShape;

        public StylePageViewModel(OtlDocument document)
        {
            _document = document;
            TaskStyle = new TaskStyleViewModel(document);
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                _selectedTabIndex = value;
                OnPropertyChanged();
            }
        }

        public TaskStyleViewModel TaskStyle { get; private set; }

        public List<ImageListItem<MilestoneStyle>> MilestoneStyles
        {
            get { return ImageListResources.MilestoneShapeItemsSource; }
        }

        public List<ImageListItem<TaskShape>> TaskShapes
        {
            get { return ImageListResources.TaskShapeItemsSource; }
        }

        public TimeLineType SelectedTimelineType
        {
            // Until a type is chosen, the document's current type is shown.
            get { return _timelineType ?? _document.TimeLineType; }
            set
            {
                var isPlusOnly = value == TimeLineType.ModernTimelineFlatStyle || value == TimeLineType.ModernTimelineLeafStyle;
                if (!isPlusOnly || LicensingHelpers.CheckPlusFeature("Timeline style " + value))
                {
                    _timelineType = value;
                }
                // Raised even when the value was refused, so bindings read the kept value back.
                OnPropertyChanged();
            }
        }

        public MilestoneStyle? SelectedMilestoneStyle
        {
            get { return _milestoneStyle; }
            set
            {
                // Null clears the choice without a check, and a free shape passes without asking;
                // any other shape needs Plus.
                if (value == null || ImageListResources.FreeMilestoneStyles.Contains(value.Value) || LicensingHelpers.CheckPlusFeature("Change milestones shape"))
                {
                    _milestoneStyle = value;
                }
                OnPropertyChanged();
            }
        }

        public TaskShape? SelectedTaskShape
        {
            get { return _taskShape; }
            set
            {
                if (value == null || ImageListResources.FreeTaskShapes.Contains(value.Value) || LicensingHelpers.CheckPlusFeature("Change tasks shape"))
                {
                    _taskShape = value;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// isPlusEdition comes from the caller, not from LicenseManager. The type changes first,
        /// then the milestones, then the tasks, then the task style settings.
        /// </summary>
        internal void ApplyToDocument(string themeFontName, int[,] themeColors, Color slideBackgroundColor, bool isPlusEdition)
        {
            if (_timelineType.HasValue)
            {
                _document.ChangeTimelineType(_timelineType.Value, themeFontName, themeColors, OtlUserSettings.GetUseEuropeanDateFormat(), isPlusEdition, slideBackgroundColor);
            }

            // Flag goes through MakeAllMilestonesFlags instead of setting Style. A null choice is
            // not equal to Flag and fails HasValue, so the milestones are left untouched.
            if (_milestoneStyle == MilestoneStyle.Flag)
            {
                _document.MakeAllMilestonesFlags();
            }
            else if (_milestoneStyle.HasValue)
            {
                _document.Milestones.ForEach(m => m.Style = _milestoneStyle.Value);
            }

            if (_taskShape.HasValue)
            {
                _document.Tasks.ForEach(t => t.Shape = _taskShape.Value);
            }

            TaskStyle.ApplyToDocument(slideBackgroundColor, isPlusEdition);
        }
    }
}
