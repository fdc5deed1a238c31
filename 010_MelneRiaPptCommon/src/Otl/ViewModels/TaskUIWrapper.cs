/*
 * Binds the task pane to a Task. Most properties read and write a field of the wrapped Task or its
 * CustomSettings through SetProperty. Some keep rules between fields: DurationFormat recomputes
 * the duration value, the date font properties write the start and end fonts together, and
 * ShapeBorderColor gives a border with no line a thickness. The date format and both connectors
 * are child wrappers, and their change events are raised again under this task's own flat property
 * names, such as VerticalConnectorColor, so a pane bound to those names still refreshes. Several
 * properties are read-only views of those children or of Data.Color.
 */
using System;
using System.Drawing;
using DataObjects.Model;
using LanlaRo;

namespace Otl.ViewModels
{
    /// <summary>The task shown in the task pane.</summary>
    public class TaskUIWrapper : UIWrapperBase
    {
        public TaskUIWrapper(Task data)
        {
            Data = data;
            DateFormat = new DateFormatUIWrapper(data.DateFormat);
            // Any change to the date format surfaces as one DateFormat notification.
            DateFormat.PropertyChanged += (sender, e) => OnPropertyChanged(nameof(DateFormat));

            // Each connector wrapper edits its own settings object. ForwardChanges maps its Color,
            // IsHidden and Thickness events to the names passed here; for example, a change to the
            // vertical connector's hidden state is raised as HideVerticalConnector.
            VerticalConnector = ForwardChanges(new ConnectorSettingsUIWrapper(data.CustomSettings.VerticalConnectorSettings),
                nameof(VerticalConnectorColor), nameof(HideVerticalConnector), nameof(VerticalConnectorThickness));
            HorizontalConnector = ForwardChanges(new ConnectorSettingsUIWrapper(data.CustomSettings.HorizontalConnectorSettings),
                nameof(HorizontalConnectorColor), nameof(HideHorizontalConnector), nameof(HorizontalConnectorThickness));
        }

        /// <summary>
        /// The task being edited; every setter modifies it in place.
        /// </summary>
        public Task Data { get; private set; }

        /// <summary>A task whose start date is after its end date is not rendered from the pane.</summary>
        public bool IsValid()
        {
            // Equal dates count as valid, so a task that starts and ends at the same instant still
            // renders. The comparison uses the UTC values.
            return Data.UtcStartDate <= Data.UtcEndDate;
        }

        /// <summary>True when both dates show in one text box (every date position but Split).</summary>
        public bool IsDateJoined()
        {
            return Data.TaskDatePosition != IntervalDatePosition.Split;
        }

        #region Title

        /// <summary>
        /// The title, duration and percentage-completed font properties each target one font
        /// settings object in CustomSettings. Only the date region below writes two.
        /// </summary>
        public Color TitleForegroundColor
        {
            get { return Data.CustomSettings.TitleFontSettings.ForegroundColor; }
            set { SetProperty(TitleForegroundColor, value, v => Data.CustomSettings.TitleFontSettings.ForegroundColor = v); }
        }

        public string TitleFontName
        {
            get { return Data.CustomSettings.TitleFontSettings.FontName; }
            set { SetProperty(TitleFontName, value, v => Data.CustomSettings.TitleFontSettings.FontName = v); }
        }

        public int TitleFontSize
        {
            get { return Data.CustomSettings.TitleFontSettings.FontSize; }
            set { SetProperty(TitleFontSize, value, v => Data.CustomSettings.TitleFontSettings.FontSize = v); }
        }

        public bool TitleFontIsBold
        {
            get { return Data.CustomSettings.TitleFontSettings.IsBold; }
            set { SetProperty(TitleFontIsBold, value, v => Data.CustomSettings.TitleFontSettings.IsBold = v); }
        }

        public bool TitleFontIsItalic
        {
            get { return Data.CustomSettings.TitleFontSettings.IsItalic; }
            set { SetProperty(TitleFontIsItalic, value, v => Data.CustomSettings.TitleFontSettings.IsItalic = v); }
        }

        public bool TitleFontIsUnderlined
        {
            get { return Data.CustomSettings.TitleFontSettings.IsUnderlined; }
            set { SetProperty(TitleFontIsUnderlined, value, v => Data.CustomSettings.TitleFontSettings.IsUnderlined = v); }
        }

        #endregion

        #region Duration

        public Color DurationForegroundColor
        {
            get { return Data.CustomSettings.DurationFontSettings.ForegroundColor; }
            set { SetProperty(DurationForegroundColor, value, v => Data.CustomSettings.DurationFontSettings.ForegroundColor = v); }
        }

        public string DurationFontName
        {
            get { return Data.CustomSettings.DurationFontSettings.FontName; }
            set { SetProperty(DurationFontName, value, v => Data.CustomSettings.DurationFontSettings.FontName = v); }
        }

        public int DurationFontSize
        {
            get { return Data.CustomSettings.DurationFontSettings.FontSize; }
            set { SetProperty(DurationFontSize, value, v => Data.CustomSettings.DurationFontSettings.FontSize = v); }
        }

        public bool DurationFontIsBold
        {
            get { return Data.CustomSettings.DurationFontSettings.IsBold; }
            set { SetProperty(DurationFontIsBold, value, v => Data.CustomSettings.DurationFontSettings.IsBold = v); }
        }

        public bool DurationFontIsItalic
        {
            get { return Data.CustomSettings.DurationFontSettings.IsItalic; }
            set { SetProperty(DurationFontIsItalic, value, v => Data.CustomSettings.DurationFontSettings.IsItalic = v); }
        }

        public bool DurationFontIsUnderlined
        {
            get { return Data.CustomSettings.DurationFontSettings.IsUnderlined; }
            set { SetProperty(DurationFontIsUnderlined, value, v => Data.CustomSettings.DurationFontSettings.IsUnderlined = v); }
        }

        /// <summary>The duration unit; the duration value is recomputed in the new unit, as the pane renders both.</summary>
        public TaskDurationFormat DurationFormat
        {
            get { return Data.DurationFormat; }
            set
            {
                // Stores the new unit first, then recomputes DurationValue in that unit from the
                // unchanged start and end dates, the non-working-days flag and the working days.
                // The dates themselves are not touched; only the stored number changes.
                SetProperty(DurationFormat, value, v =>
                {
                    Data.DurationFormat = v;
                    Data.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(v, Data.UtcStartDate, Data.UtcEndDate,
                        Data.CustomSettings.IncludeNonWorkingDaysInDuration, Data.CustomSettings.WorkingDays);
                });
            }
        }

        /// <summary>The units GetDurationValueByEndDateAndDurationFormat supports with and without non-working days.</summary>
        public TaskDurationFormat[] DurationFormats
        {
            get
            {
                // The list offered depends on IncludeNonWorkingDaysInDuration. With it set, the
                // pane offers five units from days to years; without it, only days, wks and mons.
                // Changing the flag therefore changes the choices the pane lists.
                return Data.CustomSettings.IncludeNonWorkingDaysInDuration
                    ? new[] { TaskDurationFormat.days, TaskDurationFormat.weeks, TaskDurationFormat.months, TaskDurationFormat.quarters, TaskDurationFormat.years }
                    : new[] { TaskDurationFormat.days, TaskDurationFormat.wks, TaskDurationFormat.mons };
            }
        }

        #endregion

        #region Dates (start and end dates share one font in the pane)

        public Color DateForegroundColor
        {
            // Reads only the start-date font. The setters keep the end-date font equal by writing
            // both, so if the two ever differ, the pane shows the start-date values.
            get { return Data.CustomSettings.StartDateFontSettings.ForegroundColor; }
            set { SetProperty(DateForegroundColor, value, v => SetDateFonts(f => f.ForegroundColor = v)); }
        }

        public string DateFontName
        {
            get { return Data.CustomSettings.StartDateFontSettings.FontName; }
            set { SetProperty(DateFontName, value, v => SetDateFonts(f => f.FontName = v)); }
        }

        public int DateFontSize
        {
            get { return Data.CustomSettings.StartDateFontSettings.FontSize; }
            set { SetProperty(DateFontSize, value, v => SetDateFonts(f => f.FontSize = v)); }
        }

        public bool DateFontIsBold
        {
            get { return Data.CustomSettings.StartDateFontSettings.IsBold; }
            set { SetProperty(DateFontIsBold, value, v => SetDateFonts(f => f.IsBold = v)); }
        }

        public bool DateFontIsItalic
        {
            get { return Data.CustomSettings.StartDateFontSettings.IsItalic; }
            set { SetProperty(DateFontIsItalic, value, v => SetDateFonts(f => f.IsItalic = v)); }
        }

        public bool DateFontIsUnderlined
        {
            get { return Data.CustomSettings.StartDateFontSettings.IsUnderlined; }
            set { SetProperty(DateFontIsUnderlined, value, v => SetDateFonts(f => f.IsUnderlined = v)); }
        }

        public DateFormatUIWrapper DateFormat { get; private set; }

        /// <summary>
        /// Applies one change to both the start-date and end-date font settings, start first. For
        /// example, setting DateFontSize to 12 sets FontSize to 12 on each.
        /// </summary>
        private void SetDateFonts(Action<OtlFontSettings> set)
        {
            set(Data.CustomSettings.StartDateFontSettings);
            set(Data.CustomSettings.EndDateFontSettings);
        }

        #endregion

        #region Shape

        /// <summary>
        /// Read-only view of the task colour. ShapeColor below is the editable property on the same
        /// Data.Color field.
        /// </summary>
        public Color Color
        {
            get { return Data.Color; }
        }

        public Color ShapeColor
        {
            get { return Data.Color; }
            set { SetProperty(ShapeColor, value, v => Data.Color = v); }
        }

        public TaskShape TaskShape
        {
            get { return Data.Shape; }
            set { SetProperty(TaskShape, value, v => Data.Shape = v); }
        }

        public TaskShapeThickness TaskShapeThickness
        {
            // Thickness and spacing go through get and set methods on the task rather than through
            // plain fields.
            get { return Data.GetTaskShapeThickness(); }
            set { SetProperty(TaskShapeThickness, value, v => Data.SetTaskShapeThickness(v)); }
        }

        public TasksSpacing TaskSpacing
        {
            get { return Data.GetTaskSpacing(); }
            set { SetProperty(TaskSpacing, value, v => Data.SetTasksSpacing(v)); }
        }

        /// <summary>A border with no line gets the 1.5 pt line, raised as an internal-rule change.</summary>
        public Color ShapeBorderColor
        {
            get { return Data.CustomSettings.TaskShapeBorderSettings.Color; }
            set
            {
                // An equal colour returns early, so the thickness rule below runs only on a real
                // change.
                if (ShapeBorderColor == value)
                {
                    return;
                }

                Data.CustomSettings.TaskShapeBorderSettings.Color = value;
                // A colour picked while the thickness is None also sets the thickness to
                // OnePointAndHalf, and ShapeBorderThickness is announced before ShapeBorderColor.
                // Any other thickness is left unchanged.
                if (ShapeBorderThickness == ShapeBorderLineThickness.None)
                {
                    Data.CustomSettings.TaskShapeBorderSettings.SetShapeBorderThickness(ShapeBorderLineThickness.OnePointAndHalf);
                    OnPropertyChangedByInternalRules(nameof(ShapeBorderThickness));
                }
                OnPropertyChanged(nameof(ShapeBorderColor));
            }
        }

        public ShapeBorderLineThickness ShapeBorderThickness
        {
            get { return Data.CustomSettings.TaskShapeBorderSettings.GetShapeBorderThickness(); }
            set { SetProperty(ShapeBorderThickness, value, v => Data.CustomSettings.TaskShapeBorderSettings.SetShapeBorderThickness(v)); }
        }

        #endregion

        #region Connectors

        /// <summary>
        /// Exposed for the connector control to bind to; the flat connector properties below read
        /// through these two.
        /// </summary>
        public ConnectorSettingsUIWrapper VerticalConnector { get; private set; }

        public ConnectorSettingsUIWrapper HorizontalConnector { get; private set; }

        /// <summary>
        /// Read-only. Edits go through VerticalConnector and come back here as events by way of
        /// ForwardChanges.
        /// </summary>
        public Color VerticalConnectorColor
        {
            get { return VerticalConnector.Color; }
        }

        public bool HideVerticalConnector
        {
            get { return VerticalConnector.IsHidden; }
        }

        public TaskConnectorThickness VerticalConnectorThickness
        {
            get { return VerticalConnector.Thickness; }
        }

        public Color HorizontalConnectorColor
        {
            get { return HorizontalConnector.Color; }
        }

        public bool HideHorizontalConnector
        {
            get { return HorizontalConnector.IsHidden; }
        }

        public TaskConnectorThickness HorizontalConnectorThickness
        {
            get { return HorizontalConnector.Thickness; }
        }

        /// <summary>Raises a connector's Color, IsHidden and Thickness changes under this task's names for them.</summary>
        private ConnectorSettingsUIWrapper ForwardChanges(ConnectorSettingsUIWrapper connector, string color, string isHidden, string thickness)
        {
            // Any property name other than Color or IsHidden is raised under the thickness name,
            // including a null name. For example, a Thickness change on the horizontal connector
            // arrives as HorizontalConnectorThickness.
            connector.PropertyChanged += (sender, e) => OnPropertyChanged(
                e.PropertyName == nameof(connector.Color) ? color : e.PropertyName == nameof(connector.IsHidden) ? isHidden : thickness);
            return connector;
        }

        #endregion

        #region Percentage completed

        public Color PercentageCompletedForegroundColor
        {
            get { return Data.CustomSettings.PercentageCompletedFontSettings.ForegroundColor; }
            set { SetProperty(PercentageCompletedForegroundColor, value, v => Data.CustomSettings.PercentageCompletedFontSettings.ForegroundColor = v); }
        }

        /// <summary>The highlight colour; without one of its own the task shows the default for its position.</summary>
        public Color PercentageCompletedBackColor
        {
            // The getter reads through GetPercentageCompletedDefaultBackColor, not the BackColor
            // field the setter writes, so SetProperty compares the new value against that computed
            // colour.
            get { return Data.GetPercentageCompletedDefaultBackColor(); }
            set { SetProperty(PercentageCompletedBackColor, value, v => Data.CustomSettings.PercentageCompletedFontSettings.BackColor = v); }
        }

        public string PercentageCompletedFontName
        {
            get { return Data.CustomSettings.PercentageCompletedFontSettings.FontName; }
            set { SetProperty(PercentageCompletedFontName, value, v => Data.CustomSettings.PercentageCompletedFontSettings.FontName = v); }
        }

        public int PercentageCompletedFontSize
        {
            get { return Data.CustomSettings.PercentageCompletedFontSettings.FontSize; }
            set { SetProperty(PercentageCompletedFontSize, value, v => Data.CustomSettings.PercentageCompletedFontSettings.FontSize = v); }
        }

        public bool PercentageCompletedFontIsBold
        {
            get { return Data.CustomSettings.PercentageCompletedFontSettings.IsBold; }
            set { SetProperty(PercentageCompletedFontIsBold, value, v => Data.CustomSettings.PercentageCompletedFontSettings.IsBold = v); }
        }

        public bool PercentageCompletedFontIsItalic
        {
            get { return Data.CustomSettings.PercentageCompletedFontSettings.IsItalic; }
            set { SetProperty(PercentageCompletedFontIsItalic, value, v => Data.CustomSettings.PercentageCompletedFontSettings.IsItalic = v); }
        }

        public bool PercentageCompletedFontIsUnderlined
        {
            get { return Data.CustomSettings.PercentageCompletedFontSettings.IsUnderlined; }
            set { SetProperty(PercentageCompletedFontIsUnderlined, value, v => Data.CustomSettings.PercentageCompletedFontSettings.IsUnderlined = v); }
        }

        #endregion
    }
}
