using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Otl.ViewModels
{
    /// <summary>Base of the task pane view models: each property raises PropertyChanged under its own name.</summary>
    public abstract class UIWrapperBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>True while the wrapper raises changes that follow from another change (the panes ignore those).</summary>
        public bool PropertyChangedByInternalRules { get; private set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Writes a changed value through setter and raises PropertyChanged; returns whether it changed.</summary>
        protected bool SetProperty<T>(T oldValue, T newValue, Action<T> setter, [CallerMemberName] string propertyName = null)
        {
            // Two nulls compare equal. An unchanged value neither calls setter nor raises the
            // event.
            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                return false;
            }

            // The value is written first and then notified, so handlers that read the property
            // back see the new value.
            setter(newValue);
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChangedByInternalRules(string propertyName)
        {
            PropertyChangedByInternalRules = true;
            // The finally clears the flag even if a handler throws, so later changes are not taken
            // as internal.
            try
            {
                OnPropertyChanged(propertyName);
            }
            finally
            {
                PropertyChangedByInternalRules = false;
            }
        }
    }
}
