/*
 * Backs the chart settings dialog, which holds per-axis settings, chart colors, and two time-range
 * pickers, one for the chart window and one for the recording length. Each axis model receives the
 * Save command, which is enabled only while some axis reports a change. OK saves every axis in
 * order and closes the dialog with true only when all saves succeed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Presentation.Controls.ChartAxis;
using QuavoVik.Presentation.Controls.ChartColors;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.ChartSettings
{
    internal class ChartSettingsViewModel : DialogViewModel
    {
        public ChartColorsViewModel ChartColorsViewModel { get; }

        public IEnumerable<ChartAxisViewModel> AxisViewModels { get; }

        public IEnumerable<TimeRangeViewModel> ChartTimeRanges { get; }

        /// <summary>
        /// Stays null when the span passed to the constructor matches no entry in ChartTimeRanges.
        /// </summary>
        public TimeRangeViewModel SelectedChartTimeRange { get; set; }

        public IEnumerable<TimeRangeViewModel> RecordTimeRanges { get; }

        public TimeRangeViewModel SelectedRecordTimeRange { get; set; }

        public ChartSettingsViewModel(
            IEnumerable<Data.AxisSettings> axisSettings,
            ChartColorsViewModel colorsViewModel,
            TimeSpan chartTimeRange,
            TimeSpan recordTimeRange)
            : base("Settings")
        {
            // ToArray builds the axis models once; a deferred Select would create fresh models,
            // with fresh change state, each time SaveCommand's canExecute enumerates them. Reading
            // SaveCommand here creates it before AxisViewModels is assigned, which works because
            // its canExecute lambda reads the property only when queried.
            AxisViewModels = axisSettings.Select(axis => new ChartAxisViewModel(axis, SaveCommand)).ToArray();

            ChartColorsViewModel = colorsViewModel;

            ChartTimeRanges = new[]
            {
                new TimeRangeViewModel("30 Seconds", TimeSpan.FromSeconds(30)),
                new TimeRangeViewModel("1 Minute", TimeSpan.FromMinutes(1)),
                new TimeRangeViewModel("2 Minutes", TimeSpan.FromMinutes(2)),
                new TimeRangeViewModel("5 Minutes", TimeSpan.FromMinutes(5)),
                new TimeRangeViewModel("10 Minutes", TimeSpan.FromMinutes(10)),
                new TimeRangeViewModel("1 Hour", TimeSpan.FromHours(1)),
            };
            // Requires an exact TimeSpan match: 2 minutes selects the "2 Minutes" entry, while 90
            // seconds selects nothing.
            SelectedChartTimeRange = ChartTimeRanges.FirstOrDefault(item => item.TimeSpan == chartTimeRange);

            RecordTimeRanges = new[]
            {
                new TimeRangeViewModel("1 Minute", TimeSpan.FromMinutes(1)),
                new TimeRangeViewModel("10 Minutes", TimeSpan.FromMinutes(10)),
                new TimeRangeViewModel("1 Hour", TimeSpan.FromHours(1)),
                new TimeRangeViewModel("1 Day", TimeSpan.FromDays(1)),
                new TimeRangeViewModel("Unlimited", TimeSpan.Zero),
            };
            // A recordTimeRange of TimeSpan.Zero selects the Unlimited entry.
            SelectedRecordTimeRange = RecordTimeRanges.FirstOrDefault(item => item.TimeSpan == recordTimeRange);
        }

        #region OkCommand

        private ICommand _okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    // Always executable; failures show up in Save's result, which keeps the dialog
                    // open.
                    _okCommand = new BaseCommand(DoOk, canExecute => true);
                }
                return _okCommand;
            }
        }

        private void DoOk(object args)
        {
            if (Save())
            {
                Close(true);
            }
        }

        #endregion

        #region Save

        private ICommand _saveCommand;

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new BaseCommand(DoSave, canExecute => AxisViewModels.Any(axis => axis.HasChanged));
                }
                return _saveCommand;
            }
        }

        private void DoSave(object args)
        {
            Save();
        }

        private bool Save()
        {
            var ok = true;
            // Stops at the first axis whose save fails: earlier axes stay saved and later ones are
            // not tried. With no axes, the result is true.
            foreach (var axis in AxisViewModels)
            {
                ok = axis.Save();
                if (!ok)
                {
                    break;
                }
            }

            return ok;
        }

        #endregion
    }

    /// <summary>
    /// Pairs a display label with a span; ToString returns the label, so a list shows it without an
    /// item template.
    /// </summary>
    internal class TimeRangeViewModel
    {
        public string Name { get; }

        public TimeSpan TimeSpan { get; }

        public TimeRangeViewModel(string name, TimeSpan timeSpan)
        {
            Name = name;
            TimeSpan = timeSpan;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
