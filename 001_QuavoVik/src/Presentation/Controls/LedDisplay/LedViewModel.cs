using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.LedDisplay
{
    /// <summary>
    /// One named LED. Calling BlinkLed at intervals makes it blink in the given colour.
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

        /// <summary>
        /// Switches between the colour and Off.
        /// </summary>
        public void BlinkLed(LedColor ledColor)
        {
            LedColor = LedColor == ledColor ? LedColor.Off : ledColor;
        }
    }
}
