/*
 * Settings dialog for the chart analyzer. It wraps each axis setting in an axis view model and
 * exposes the given colors view model and five display flags. Each flag reads and writes the
 * application's chart settings and then calls the supplied callback, so the chart can react at
 * once. Axis edits are kept only through Save, which saves the axes in order and stops at the
 * first failure. OK closes the dialog only when every axis has saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using QuavoVik.Presentation.Controls.ChartAxis;
using QuavoVik.Data;
using QuavoVik.Presentation.Controls.ChartColors;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.ChartAnalyzerSettings
{
    internal class ChartAnalyzerSettingsViewModel : DialogViewModel
    {
        private readonly Action _visibilitySettingsChanged;
        private readonly Data.ChartSettings _chartSettings;
        private ICommand _okCommand;
        private ICommand _saveCommand;

        public ChartColorsViewModel ChartColorsViewModel { get; }

        public IEnumerable<ChartAxisViewModel> AxisViewModels { get; }



        public ChartAnalyzerSettingsViewModel(
            IEnumerable<AxisSettings> axisSettings,
            ChartColorsViewModel colorsViewModel,
            Action visibilitySettingsChanged)
            : base("Settings")
        {
            // ToArray builds the axis view models once, so the CanExecute check and Save work on
            // the same instances. Every axis shares the one SaveCommand.
            AxisViewModels = axisSettings
                .Select(axis => new ChartAxisViewModel(axis, SaveCommand)).ToArray();
            ChartColorsViewModel = colorsViewModel;
            _visibilitySettingsChanged = visibilitySettingsChanged;
            _chartSettings = ApplicationConfig.Instance.Chart;
        }

        public bool ShowComment
        {
            get { return _chartSettings.ShowComment; }
            set
            {
                _chartSettings.ShowComment = value;
                // The callback runs on every set, even when the value is unchanged, and no
                // property change is raised here.
                _visibilitySettingsChanged();
            }
        }

        public bool ShowCursorValues
        {
            get { return _chartSettings.ShowCursorValues; }
            set
            {
                _chartSettings.ShowCursorValues = value;
                _visibilitySettingsChanged();
            }
        }

        public bool ShowDeltaValues
        {
            get { return _chartSettings.ShowDeltaValues; }
            set
            {
                _chartSettings.ShowDeltaValues = value;
                _visibilitySettingsChanged();
            }
        }

        public bool ShowDataPoints
        {
            get { return _chartSettings.ShowDataPoints; }
            set
            {
                _chartSettings.ShowDataPoints = value;
                _visibilitySettingsChanged();
            }
        }

        public bool ShowGrid
        {
            get { return _chartSettings.ShowGrid; }
            set
            {
                _chartSettings.ShowGrid = value;
                _visibilitySettingsChanged();
            }
        }

        public ICommand OkCommand => _okCommand ??
                                     (_okCommand = new BaseCommand(DoOk, canExecute => true));

        private void DoOk(object args)
        {
            if (Save())
            {
                // A failed axis save keeps the dialog open.
                Close(true);
            }
        }

        public ICommand SaveCommand => _saveCommand ??
                                       (_saveCommand = new BaseCommand(DoSave,
                                                                       canExecute => AxisViewModels.Any(axis => axis.HasChanged)));

        private void DoSave(object args)
        {
            Save();
        }

        private bool Save()
        {
            var allSaved = true;
            foreach (var axisViewModel in AxisViewModels)
            {
                // allSaved holds only the latest axis result, and the loop breaks at the first
                // false, leaving later axes unsaved. With no axes the result is true.
                allSaved = axisViewModel.Save();
                if (!allSaved)
                {
                    break;
                }
            }

            return allSaved;
        }
    }
}
