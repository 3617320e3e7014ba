/*
 * Raises PropertyChanged for subclasses, either by name or from a lambda such as () => StatusText
 * whose member name is read from the expression tree.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;

namespace QuavoVik.Firmware.Presentation
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> action)
        {
            var propertyName = GetPropertyName(action);

            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private static string GetPropertyName<T>(Expression<Func<T>> action)
        {
            // A lambda whose body is not a plain member access makes this cast throw
            // InvalidCastException.
            return ((MemberExpression)action.Body).Member.Name;
        }
    }
}
