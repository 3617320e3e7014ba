using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.LedDisplay
{
    /// <summary>
    /// One named LED.
    /// </summary>
    internal class LedViewModel : BaseViewModel
    {
        private LedColor _ledColor;

        public LedViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public LedColor LedColor
        {
            get { return _ledColor; }
            set
            {
                _ledColor = value;
                OnPropertyChanged(() => LedColor);
            }
        }
    }
}
