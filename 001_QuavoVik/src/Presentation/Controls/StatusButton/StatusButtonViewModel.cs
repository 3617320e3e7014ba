using QuavoVik.Presentation.Helpers;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.StatusButton
{
    /// <summary>
    /// A button that shows whether what it switches is active, such as the chart's recording.
    /// </summary>
    internal class StatusButtonViewModel : BaseViewModel
    {
        private bool _isActive;

        public StatusButtonViewModel(string text, BaseCommand command)
        {
            Text = text;
            Command = command;
        }

        public string Text { get; private set; }

        public BaseCommand Command { get; private set; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                OnPropertyChanged(() => IsActive);
            }
        }
    }
}
