using System;

namespace QuavoVik.Presentation.ViewModels
{
    /// <summary>
    /// Base class for view models that release resources when their view goes away.
    /// </summary>
    public abstract class DisposableViewModel : BaseViewModel, IDisposable
    {
        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
