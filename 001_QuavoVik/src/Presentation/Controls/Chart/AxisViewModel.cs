using System;
using QuavoVik.Data;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.Chart
{
    /// <summary>
    /// Mirrors one AxisSettings for binding to a chart axis and reloads from it each time the
    /// settings raise SettingsChanged.
    /// </summary>
    public class AxisViewModel : BaseViewModel
    {
        private readonly AxisSettings _axis;
        private bool _autoScale;
        private double _min;
        private double _max;
        private bool _isLog;
        private bool _visible;

        public AxisViewModel(AxisSettings axis)
        {
            _axis = axis;
            _axis.SettingsChanged += AxisSettingsChanged;
            UpdateValues();
            _visible = true;
        }

        public bool AutoScale
        {
            get { return _autoScale; }
            set
            {
                _autoScale = value;
                OnPropertyChanged(() => AutoScale);
            }
        }

        public double Min
        {
            get { return _min; }
            set
            {
                _min = value;
                OnPropertyChanged(() => Min);
            }
        }

        public double Max
        {
            get { return _max; }
            set
            {
                _max = value;
                OnPropertyChanged(() => Max);
            }
        }

        public bool IsLog
        {
            get { return _isLog; }
            set
            {
                _isLog = value;
                OnPropertyChanged(() => IsLog);
                // LogBase is derived from IsLog, so it has to be raised together with it or the
                // bound axis keeps its old scale type.
                OnPropertyChanged(() => LogBase);
            }
        }

        /// <summary>
        /// NaN leaves the bound C1 axis linear. Any true IsLog gives base 10.
        /// </summary>
        public double LogBase
        {
            get
            {
                if (!_isLog)
                {
                    return Double.NaN;
                }

                return 10;
            }
        }

        private void UpdateValues()
        {
            AutoScale = _axis.AutoScale;
            // In auto scale the stored Min and Max are not applied. ChartViewModel fills them from
            // the data on each update instead.
            if (!AutoScale)
            {
                Min = _axis.Min;
                Max = _axis.Max;
            }
            IsLog = _axis.IsLog;
        }

        private void AxisSettingsChanged(object sender, EventArgs args)
        {
            UpdateValues();
        }

        public AxisSettings AxisSettings
        {
            get
            {
                return _axis;
            }
        }

        /// <summary>
        /// Workaround to hide the unnecessary axises.
        /// Normally axises will be bound to ChartView with RelativeSource.AncestorLevel or with ElementName
        /// However these binding methods didn't work with preloaded ChartView for the Hot Viewer. Same version
        /// ChartViewModel is being used for active chart and the Hot Viewer and Autoupdate must be manual.
        /// Therefore we are using simple bool visible to hide and unhide the axises manually. 
        /// </summary>
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                OnPropertyChanged(() => Visible);
            }
        }
    }
}
