/*
 * Gives view models property-change notification: the lambda overload reads the member name from
 * the expression body and passes it to the string overload, which raises PropertyChanged only when
 * a handler is attached.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace QuavoVik.Update.Presentation
{
    /// <summary>
    /// Base class for ViewModel classes.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> action)
        {
            string propertyName = GetPropertyName(action);
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        private static string GetPropertyName<T>(Expression<Func<T>> action)
        {
            // The cast throws InvalidCastException when the lambda body is not a plain member
            // access, for example () => a + b.
            MemberExpression expression = (MemberExpression)action.Body;
            return expression.Member.Name;
        }
    }
}
