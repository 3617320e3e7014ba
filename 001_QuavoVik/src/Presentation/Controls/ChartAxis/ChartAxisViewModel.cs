using System.Windows.Input;
using QuavoVik.Data;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.ChartAxis
{
    /// <summary>
    /// Edits one axis' settings; the changes reach the settings only on Save.
    /// </summary>
    internal class ChartAxisViewModel : BaseViewModel
    {
        private readonly AxisSettings _settings;
        private bool _autoScale;
        private double _min;
        private double _max;
        private bool _isLog;

        public ChartAxisViewModel(AxisSettings settings, ICommand saveCommand)
        {
            _settings = settings;
            _autoScale = settings.AutoScale;
            _min = settings.Min;
            _max = settings.Max;
            _isLog = settings.IsLog;
            SaveCommand = saveCommand;
        }

        public ICommand SaveCommand { get; private set; }

        public bool HasChanged { get; private set; }

        public bool AutoScale
        {
            get { return _autoScale; }
            set
            {
                _autoScale = value;
                HasChanged = true;
                OnPropertyChanged(() => AutoScale);
            }
        }

        public double Min
        {
            get { return _min; }
            set
            {
                _min = value;
                HasChanged = true;
                OnPropertyChanged(() => Min);
            }
        }

        public double Max
        {
            get { return _max; }
            set
            {
                _max = value;
                HasChanged = true;
                OnPropertyChanged(() => Max);
            }
        }

        public bool IsLog
        {
            get { return _isLog; }
            set
            {
                _isLog = value;
                HasChanged = true;
                OnPropertyChanged(() => IsLog);
            }
        }

        /// <summary>
        /// Writes the values to the axis settings; a fixed scale needs Min below Max, else nothing
        /// is written and false is returned.
        /// </summary>
        public bool Save()
        {
            if (!_autoScale && _min >= _max)
            {
                return false;
            }
            _settings.Update(_autoScale, _min, _max, _isLog);
            HasChanged = false;
            return true;
        }
    }
}
