using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace QuavoVik.Presentation.ViewModels
{
    /// <summary>
    /// Base class for ViewModel classes.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes the property name from a lambda such as () => IsActive, so renaming the property
        /// keeps the notification in step.
        /// </summary>
        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> action)
        {
            MemberExpression expression = (MemberExpression)action.Body;
            OnPropertyChanged(expression.Member.Name);
        }

        protected virtual void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
