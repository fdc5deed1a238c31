/*
 * Extends the standard property-change arguments with the old and new values, boxed as object, so
 * PropertyChanged listeners can cast the arguments to read both values.
 */
using System.ComponentModel;

namespace LanlaRo
{

    public class ExtendedPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public ExtendedPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
            : base(propertyName)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public object OldValue
        {
            get;
            set;
        }

        public object NewValue
        {
            get;
            set;
        }
    }

}
