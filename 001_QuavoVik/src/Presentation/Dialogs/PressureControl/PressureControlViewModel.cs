/*
 * Builds a wizard editor for the controller selector and one for each of thirteen settings of each
 * of the four pressure controllers, and gathers them all in _viewModels. When an editor's value
 * changes, that editor writes its parameter and the device is asked to check parameter status. A
 * device ParameterChanged event makes every editor update its state, and a one-second timer
 * re-reads the controller parameters and refreshes the shown values. OnDispose removes the device
 * handler and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.Wizards;

namespace QuavoVik.Presentation.Dialogs.PressureControl
{
    /// <summary>
    /// Edits the controller selection and the settings of the four pressure controllers. Like the
    /// pressure sensor dialog, each edit is written at once and values are refreshed every second.
    /// </summary>
    internal class PressureControlViewModel : LocalRemoteBaseViewModel
    {
        /// <summary>
        /// Both widths are passed to every editor, so all rows use the same two widths.
        /// </summary>
        private const int TextWidth = 200;
        private const int EditorWidth = 150;

        private readonly IDevice _device;
        private readonly List<WizardEditorViewModel> _viewModels;
        private readonly DispatcherTimer _timer;

        public PressureControlViewModel(IDevice device)
            : base(device, "Pressure Control")
        {
            _device = device;
            _device.ParameterChanged += Device_OnParameterChanged;

            var parameters = _device.GetPressureControllerParameters();

            AddHelpToolBarButton(HelpTopic.PressureControl);

            ControllerSelector = new EnumEditorViewModel(parameters.ControllerSelector, TextWidth, EditorWidth);
            Controller1 = CreateViewModels(parameters.Controller1);
            Controller2 = CreateViewModels(parameters.Controller2);
            Controller3 = CreateViewModels(parameters.Controller3);
            Controller4 = CreateViewModels(parameters.Controller4);

            // The selector comes first and the controllers follow in order, so every handler
            // visits the selector, then controller 1 through controller 4.
            _viewModels = new List<WizardEditorViewModel> { ControllerSelector };
            _viewModels.AddRange(Controller1.Concat(Controller2).Concat(Controller3).Concat(Controller4));
            foreach (var viewModel in _viewModels)
            {
                // All editors share one handler; the sender tells it which editor to write.
                viewModel.ValueChanged += Parameter_OnValueChanged;
            }

            // A DispatcherTimer ticks on the UI thread, so the tick handler can update the bound
            // editors directly.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _timer.Tick += Timer_OnTick;
            _timer.Start();
        }

        public EnumEditorViewModel ControllerSelector { get; private set; }

        public IEnumerable<WizardEditorViewModel> Controller1 { get; private set; }

        public IEnumerable<WizardEditorViewModel> Controller2 { get; private set; }

        public IEnumerable<WizardEditorViewModel> Controller3 { get; private set; }

        public IEnumerable<WizardEditorViewModel> Controller4 { get; private set; }

        private static WizardEditorViewModel[] CreateViewModels(IPressureController controller)
        {
            IParameter[] parameters =
            {
                controller.ControlAlgorithm, controller.GainP, controller.GainI, controller.GainFactor,
                controller.SensorDelay, controller.LearnDataSelection, controller.ControlDirection,
                controller.Enable, controller.Time, controller.Slope, controller.Mode, controller.StartValue,
                controller.Type,
            };
            // Create receives the controller's unit with each parameter. This gives 13 editors per
            // controller, and 53 in all once the selector is added.
            return parameters.Select(parameter => WizardEditorViewModel.Create(parameter, controller.Unit, TextWidth, EditorWidth)).ToArray();
        }

        protected override void OnDispose()
        {
            // Without this, the device would keep this view model reachable and keep calling
            // UpdateState on the editors of a closed dialog.
            _device.ParameterChanged -= Device_OnParameterChanged;
            _timer.Stop();
            _timer.Tick -= Timer_OnTick;
            // The base cleanup runs last, after this class's own handlers have been removed.
            base.OnDispose();
        }

        private void Device_OnParameterChanged(object sender, ParameterChangedEventArgs args)
        {
            foreach (var viewModel in _viewModels)
            {
                // Any parameter change on the device, not only one shown in this dialog, makes
                // every editor update its state.
                viewModel.UpdateState();
            }
        }

        private void Parameter_OnValueChanged(object sender, EventArgs args)
        {
            ((WizardEditorViewModel)sender).Write(_device);
            // Runs after every write, whatever the write's outcome.
            _device.CheckForParameterStatusUpdates();
        }

        private void Timer_OnTick(object sender, EventArgs args)
        {
            // Reads the values again; the editors hold the same parameter objects.
            _device.GetPressureControllerParameters();
            foreach (var viewModel in _viewModels)
            {
                // An editor with a pending edit keeps it; the enum editor, for example, only takes
                // the device value while HasChanged is false.
                viewModel.UpdateValue();
            }
        }
    }
}
