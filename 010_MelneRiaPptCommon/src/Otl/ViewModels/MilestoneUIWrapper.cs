/*
 * Binds the milestone task pane to a Milestone. Each property reads and writes a field of the
 * wrapped object, mostly its CustomSettings font and connector settings, through SetProperty. The
 * nested DateFormat wrapper edits data.DateFormat, and every change it reports is raised again
 * here as a DateFormat change, so bindings on this object see it. Color is the setter with a side
 * rule: it also overwrites the connector colour and raises ConnectorColor as an internal-rule
 * change before Color.
 */
using System.Drawing;
using LanlaRo;

namespace Otl.ViewModels
{
    /// <summary>The milestone shown in the milestone task pane.</summary>
    public class MilestoneUIWrapper : UIWrapperBase
    {
        public MilestoneUIWrapper(Milestone data)
        {
            Data = data;
            DateFormat = new DateFormatUIWrapper(data.DateFormat);
            // Whatever date-format property changes, listeners of this milestone get a single
            // DateFormat notification.
            DateFormat.PropertyChanged += (sender, e) => OnPropertyChanged(nameof(DateFormat));
        }

        public Milestone Data { get; private set; }

        #region Title

        /// <summary>
        /// The title properties all target Data.CustomSettings.TitleFontSettings. The Date region
        /// below mirrors them on DateFontSettings.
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

        #region Date

        public Color DateForegroundColor
        {
            get { return Data.CustomSettings.DateFontSettings.ForegroundColor; }
            set { SetProperty(DateForegroundColor, value, v => Data.CustomSettings.DateFontSettings.ForegroundColor = v); }
        }

        public string DateFontName
        {
            get { return Data.CustomSettings.DateFontSettings.FontName; }
            set { SetProperty(DateFontName, value, v => Data.CustomSettings.DateFontSettings.FontName = v); }
        }

        public int DateFontSize
        {
            get { return Data.CustomSettings.DateFontSettings.FontSize; }
            set { SetProperty(DateFontSize, value, v => Data.CustomSettings.DateFontSettings.FontSize = v); }
        }

        public bool DateFontIsBold
        {
            get { return Data.CustomSettings.DateFontSettings.IsBold; }
            set { SetProperty(DateFontIsBold, value, v => Data.CustomSettings.DateFontSettings.IsBold = v); }
        }

        public bool DateFontIsItalic
        {
            get { return Data.CustomSettings.DateFontSettings.IsItalic; }
            set { SetProperty(DateFontIsItalic, value, v => Data.CustomSettings.DateFontSettings.IsItalic = v); }
        }

        public bool DateFontIsUnderlined
        {
            get { return Data.CustomSettings.DateFontSettings.IsUnderlined; }
            set { SetProperty(DateFontIsUnderlined, value, v => Data.CustomSettings.DateFontSettings.IsUnderlined = v); }
        }

        /// <summary>
        /// Whether the date shows is a field of the milestone itself, not of its font settings.
        /// </summary>
        public bool DateIsVisible
        {
            get { return Data.ShowDate; }
            set { SetProperty(DateIsVisible, value, v => Data.ShowDate = v); }
        }

        public DateFormatUIWrapper DateFormat { get; private set; }

        #endregion

        #region Shape

        public MilestoneShapeSize ShapeSize
        {
            get { return Data.QuickShapeSize; }
            set { SetProperty(ShapeSize, value, v => Data.QuickShapeSize = v); }
        }

        /// <summary>The connector takes the milestone colour too, raised as an internal-rule change.</summary>
        public Color Color
        {
            get { return Data.Color; }
            set
            {
                // An equal colour returns early, so the connector colour is not overwritten and no
                // event is raised.
                if (Data.Color == value)
                {
                    return;
                }

                Data.Color = value;
                // Milestone and connector colour are set together. For example, picking red makes
                // both red, and setting ConnectorColor afterwards changes only the connector.
                Data.CustomSettings.ConnectorSettings.Color = value;
                // ConnectorColor is announced before Color, so both bindings refresh after one
                // pick.
                OnPropertyChangedByInternalRules(nameof(ConnectorColor));
                OnPropertyChanged(nameof(Color));
            }
        }

        public MilestoneStyle MilestoneShape
        {
            get { return Data.Style; }
            set { SetProperty(MilestoneShape, value, v => Data.Style = v); }
        }

        public bool AboveTimeband
        {
            get { return Data.AboveTimeband; }
            set { SetProperty(AboveTimeband, value, v => Data.AboveTimeband = v); }
        }

        #endregion

        /// <summary>
        /// Can differ from Color, because this setter touches only the connector settings; the next
        /// Color change overwrites it again.
        /// </summary>
        public Color ConnectorColor
        {
            get { return Data.CustomSettings.ConnectorSettings.Color; }
            set { SetProperty(ConnectorColor, value, v => Data.CustomSettings.ConnectorSettings.Color = v); }
        }
    }
}
