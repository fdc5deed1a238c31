/*
 * Base for observable domain objects that track whether they are new and whether they changed.
 * Property setters call SetObservableProperty, which stores a differing value, sets IsChanged and
 * raises PropertyChanged with the old and new values. The general overload also moves a child
 * listener from the old value to the new one, so a change inside a nested observable marks the
 * owner changed too. AcceptChanges and MarkOld reset the two flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using DataObjects.Model;
using MelneRia;

namespace LanlaRo
{
    /// <summary>
    /// The base class for all domain classes
    /// </summary>
    [Serializable()]
	public abstract class ObservableObject : IChangeTracking, INotifyPropertyChanged
	{

        #region events
   
        /// <summary>
        /// The field is excluded from serialization, so subscribers are not saved and a
        /// deserialized object starts with no listeners.
        /// </summary>
        [field : NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;

		#endregion

        #region ctor

        /// <summary>
        /// Construct a new instance of the class that is marked as IsNew
        /// </summary>
        public ObservableObject()
        {
            IsNew = true;
        }

        /// <summary>
        /// Copies only the two flags; subscribers to the source's PropertyChanged are not carried
        /// over.
        /// </summary>
        public ObservableObject(ObservableObject observableObject)
        {
            IsChanged = observableObject.IsChanged;
            IsNew = observableObject.IsNew;
        }

        #endregion

        #region properties

        /// <summary>
        /// Excluded from data-contract serialization, as is IsChanged.
        /// </summary>
        [IgnoreDataMember]
        public bool IsNew { get; set; }

        public virtual void MarkOld()
        {
            IsNew = false;
        }

        public void AcceptChanges()
        {
            IsChanged = false;
        }

        [IgnoreDataMember]
        public bool IsChanged { get; private set; }

        #endregion

        #region methods

        /// <summary>
        /// Notifies that the property changed
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected virtual void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            PropertyChangedEventHandler temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, new ExtendedPropertyChangedEventArgs(propertyName, oldValue, newValue));
            }
        }

        protected virtual void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            string propertyName = GetPropertyName(propertyExpression);
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> propertyExpression, object oldValue, object newValue)
        {
            string propertyName = GetPropertyName(propertyExpression);
            OnPropertyChanged(propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Accepts only a lambda whose body reads a property, such as () =&gt; Color. A field
        /// access throws "Argument is not a property", and any other body, such as a method call,
        /// throws "Invalid argument".
        /// </summary>
        protected string GetPropertyName<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException(@"Invalid argument", "propertyExpression");
            }

            var property = memberExpression.Member as System.Reflection.PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException(@"Argument is not a property", "propertyExpression");
            }

            return property.Name;
        }

        /// <summary>
        /// Returns true only when the value differed; equal values, as judged by
        /// EqualityComparer&lt;T&gt;.Default, leave IsChanged and the listeners untouched.
        /// </summary>
        protected bool SetObservableProperty<T>(ref T oldValue, T newValue, Expression<Func<T>> propertyexExpression)
        {
            //compare using default comparer
            if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                T temp = oldValue;
                oldValue = newValue;
                // IsChanged is set before the event is raised, so handlers already see the object
                // as changed.
                IsChanged = true;
                OnPropertyChanged(propertyexExpression, temp, newValue);
                // Runs after the event and on the old value kept in temp, so a replaced child no
                // longer marks this object changed while the new child now does.
                TryRemoveChildPropertyChangedHandler(ref temp);
                TryAddChildPropertyChangedHandler(ref newValue);

                return true;
            }

            return false;
        }

        private void TryRemoveChildPropertyChangedHandler<T>(ref T value)
        {
            INotifyPropertyChanged valueNotifiable = value as INotifyPropertyChanged;
            if (valueNotifiable != null)
            {
                valueNotifiable.PropertyChanged -= HandleChildPropertyChanged;
            }
        }

        private void TryAddChildPropertyChangedHandler<T>(ref T value)
        {
            INotifyPropertyChanged valueNotifiable = value as INotifyPropertyChanged;
            if (valueNotifiable != null)
            {
                valueNotifiable.PropertyChanged += HandleChildPropertyChanged;
            }
        }

        /// <summary>
        /// Nullable overload: null and non-null differ, two nulls are equal, and otherwise the
        /// values compare by EqualityComparer&lt;T&gt;.Default. It attaches no child handlers and
        /// raises the event before setting IsChanged, so handlers still see the prior IsChanged.
        /// </summary>
        protected bool SetObservableProperty<T>(ref T? oldValue, T? newValue, Expression<Func<T?>> propertyexExpression) where T : struct
        {
            //compare using default comparer
            if (oldValue.HasValue != newValue.HasValue ||
                (oldValue.HasValue && newValue.HasValue &&
                !EqualityComparer<T>.Default.Equals(oldValue.Value, newValue.Value)))
            {
                T? temp = oldValue;
                oldValue = newValue;
                OnPropertyChanged(propertyexExpression, temp, newValue);
                IsChanged = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only sets the flag; the child's event is not re-raised on this object's PropertyChanged.
        /// </summary>
        void HandleChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsChanged = true;
        }

        #endregion

	}
}
