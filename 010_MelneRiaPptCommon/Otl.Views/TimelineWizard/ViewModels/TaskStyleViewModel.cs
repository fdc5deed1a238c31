/*
 * Holds the task style tab's pending choice of where task durations and percentage-complete labels
 * are placed, and writes it into the document's style only when ApplyToDocument runs.
 * SelectedElement decides which of the two labels Positions and Position refer to. Reading
 * Position gives the pending choice for that label, or the document's current default task setting
 * when there is none. Writing Position stores a pending override. ApplyToDocument deep-clones the
 * document style, lays the overrides that were set over the copy and passes it to the document, so
 * this class edits no part of the document's style before then.
 */
using System.Collections.Generic;
using System.Drawing;
using Brabetro.Views.Common;
using LanlaRo;

namespace Otl.Views.TimelineWizard.ViewModels
{
    /// <summary>The wizard's task style tab: where the selected task element is shown; applied on Finish.</summary>
    public class TaskStyleViewModel : ViewModelBase
    {
        /// <summary>
        /// Pairs each display label with a duration position value. The values are boxed as object
        /// so Positions can return this list or the percentage list through one type.
        /// </summary>
        private static readonly List<KeyValuePair<string, object>> DurationPositions = new List<KeyValuePair<string, object>>
        {
            new KeyValuePair<string, object>("Hidden", TaskDurationPosition.Hide),
            new KeyValuePair<string, object>("Inside", TaskDurationPosition.Inside),
            new KeyValuePair<string, object>("Above", TaskDurationPosition.Above),
            new KeyValuePair<string, object>("Below", TaskDurationPosition.Below),
            new KeyValuePair<string, object>("Left", TaskDurationPosition.Left),
            new KeyValuePair<string, object>("Right", TaskDurationPosition.Right)
        };

        /// <summary>
        /// These are the same six labels in the same order as the duration list, backed by the
        /// percentage-complete enum. Both lists are static, so every instance shares them.
        /// </summary>
        private static readonly List<KeyValuePair<string, object>> PercentageCompletePositions = new List<KeyValuePair<string, object>>
        {
            new KeyValuePair<string, object>("Hidden", TaskPercentageCompletedPosition.Hide),
            new KeyValuePair<string, object>("Inside", TaskPercentageCompletedPosition.Inside),
            new KeyValuePair<string, object>("Above", TaskPercentageCompletedPosition.Above),
            new KeyValuePair<string, object>("Below", TaskPercentageCompletedPosition.Below),
            new KeyValuePair<string, object>("Left", TaskPercentageCompletedPosition.Left),
            new KeyValuePair<string, object>("Right", TaskPercentageCompletedPosition.Right)
        };

        private readonly OtlDocument _document;
        private TaskStyleElement _selectedElement;
        /// <summary>
        /// Null means no pending choice for that label: Position then shows the document's default,
        /// and ApplyToDocument keeps that default.
        /// </summary>
        private TaskDurationPosition? _durationPosition;
        private TaskPercentageCompletedPosition? _percentageCompletedPosition;

        public TaskStyleViewModel(OtlDocument document)
        {
            _document = document;
        }

        public TaskStyleElement SelectedElement
        {
            get { return _selectedElement; }
            // The setter also raises change events for Positions and Position, because both depend
            // on the selected element. Without them, the list and the chosen entry would keep
            // showing the previous label's values.
            set
            {
                _selectedElement = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Positions));
                OnPropertyChanged(nameof(Position));
            }
        }

        public List<KeyValuePair<string, object>> Positions
        {
            // Every element other than Durations gets the percentage-complete list.
            get { return SelectedElement == TaskStyleElement.Durations ? DurationPositions : PercentageCompletePositions; }
        }

        public object Position
        {
            get
            {
                // The settings are read from the document on every get, so a style change in the
                // document shows through while no override is pending.
                var settings = _document.Style.DefaultTaskSettings;
                // Casting the first branch to object lets the two branches, which hold different
                // enum types, share one result type. For example, with no pending duration and a
                // document default of Inside, the get returns Inside boxed.
                return SelectedElement == TaskStyleElement.Durations
                    ? (object)(_durationPosition ?? settings.DurationPosition)
                    : _percentageCompletedPosition ?? settings.PercentageCompletedPosition;
            }
            set
            {
                // A null write is ignored, so the earlier pending choice stays.
                if (value == null)
                {
                    return;
                }

                // The value is stored for whichever element is selected at the time of the write.
                if (SelectedElement == TaskStyleElement.Durations)
                {
                    _durationPosition = (TaskDurationPosition)value;
                }
                else
                {
                    _percentageCompletedPosition = (TaskPercentageCompletedPosition)value;
                }
                // Only Position is raised, because Positions does not depend on the chosen value.
                OnPropertyChanged();
            }
        }

        internal void ApplyToDocument(Color slideBackgroundColor, bool isPlusEdition)
        {
            // When neither override is set, the method returns before cloning, and the document's
            // style is not replaced.
            if (_durationPosition == null && _percentageCompletedPosition == null)
            {
                return;
            }

            // Working on a clone means the changes reach the document only through ApplyNewStyle,
            // which also receives the background color and the edition.
            var newStyle = ObjectCopier.DeepClone(_document.Style);
            // An unset override keeps the clone's value. For example, if only Above was chosen for
            // durations, the copy gets Above for durations and keeps the current
            // percentage-complete position.
            newStyle.DefaultTaskSettings.DurationPosition = _durationPosition ?? newStyle.DefaultTaskSettings.DurationPosition;
            newStyle.DefaultTaskSettings.PercentageCompletedPosition = _percentageCompletedPosition ?? newStyle.DefaultTaskSettings.PercentageCompletedPosition;
            _document.ApplyNewStyle(newStyle, slideBackgroundColor, isPlusEdition);
        }
    }
}
