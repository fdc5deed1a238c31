using System.Collections.Generic;
using LanlaRo;
using MelneRia;

namespace Otl.ViewModels
{
    /// <summary>Date format of a milestone or a task, as the task panes edit it.</summary>
    public class DateFormatUIWrapper : UIWrapperBase
    {
        /// <summary>
        /// Edits write straight into data; FormatString raises its own change.
        /// </summary>
        public DateFormatUIWrapper(BrabetroDateFormat data)
        {
            Data = data;
        }

        public BrabetroDateFormat Data { get; private set; }

        public string FormatString
        {
            get { return Data.FormatString; }
            set { SetProperty(FormatString, value, v => Data.FormatString = v); }
        }

        /// <summary>The formats offered for the separator and the US/international choice of this date format.</summary>
        public List<string> SupportedFormats
        {
            // Computed on each read from the current separator and US/international choice. No
            // change for this list is raised here.
            get { return OtlDateFormatManager.GetSupportedDateFormatList(Data.Separator, Data.UseInternationalDateFormat); }
        }
    }
}
