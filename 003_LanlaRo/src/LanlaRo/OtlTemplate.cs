/*
 * A serializable observable holder for a template name, whose Name setter goes through
 * SetObservableProperty.
 */
using System;

namespace LanlaRo
{
    [Serializable]
    public class OtlTemplate : ObservableObject
    {
        #region AUTO-GENERATED PROPERTIES

        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetObservableProperty(ref _name, value, () => Name); }
        }
        #endregion
    }
}
