/*
 * Exposes two position settings of a DefaultTaskSettings object for binding: the getters read Data
 * directly, and the setters write through to it and raise PropertyChanged only when the value
 * actually differs.
 */
using DataObjects.Model;
using LanlaRo;
using Otl.ViewModels;

namespace WizardDialog.Decorators
{
    /// <summary>The document's default task settings, as the ribbon's task date and title position combos change them.</summary>
    public class DefaultTaskSettingsUIWrapper : UIWrapperBase
    {
        public DefaultTaskSettingsUIWrapper(DefaultTaskSettings data)
        {
            Data = data;
        }

        public DefaultTaskSettings Data { get; private set; }

        public IntervalDatePosition IntervalDatePosition
        {
            get { return Data.IntervalDatePosition; }
            // Assigning the value Data already holds changes nothing and raises no event.
            set { SetProperty(IntervalDatePosition, value, v => Data.IntervalDatePosition = v); }
        }

        public IntervalTextPosition IntervalTextPosition
        {
            get { return Data.IntervalTextPosition; }
            set { SetProperty(IntervalTextPosition, value, v => Data.IntervalTextPosition = v); }
        }
    }
}
