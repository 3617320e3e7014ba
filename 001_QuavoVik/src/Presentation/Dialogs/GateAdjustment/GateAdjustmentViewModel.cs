/*
 * Drives a valve through the gate-adjustment dialog: it closes the valve, shows the allowed range
 * for a measured distance, then writes a home offset computed from the distance the user enters.
 * Device steps that wait on the valve run on one BackgroundWorker. CloseValveAsync or AdjustAsync
 * is attached to DoWork just before a run and detached when that run ends. WaitForParameterValue
 * polls a parameter until a condition is met, a timeout passes, or cancellation is requested. Init
 * needs to run after construction, since it saves the maximal speed and, on clusters, the freeze
 * flag that OnClosing writes back in local mode.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.Controls.LedDisplay;
using QuavoVik.Presentation.Helpers;

namespace QuavoVik.Presentation.Dialogs.GateAdjustment
{
    internal class GateAdjustmentViewModel : LocalRemoteBaseViewModel
    {
        /// <summary>
        /// Progress lights for the three stages; WaitForParameterValue blinks them yellow, and each
        /// stage ends with green or red.
        /// </summary>
        public LedViewModel LedHomingDone { get; private set; }

        public LedViewModel LedValveClosed { get; private set; }

        public LedViewModel LedReadyForMeasurement { get; private set; }

        public string SerialNumber { get; private set; }

        private readonly IDevice _device;
        private readonly IGateAdjustmentParameters _gateAdjustment;
        private readonly BackgroundWorker _backgroundWorker;
        private readonly GateAdjustmentCalculation _calculation;
        private double _measuredDistance;
        private double _measuredDistanceMin;
        private double _measuredDistanceMax;
        private Visibility _startButtonVisibility;
        private Visibility _adjustButtonVisibility;
        /// <summary>
        /// Speed read in Init before the reduced speed is written; OnClosing restores it or
        /// compares against it.
        /// </summary>
        private float _oldMaximalSpeed;
        /// <summary>
        /// Freeze flag, saved in Init on cluster devices only and written back on a local close.
        /// </summary>
        private bool _oldFreeze;
        /// <summary>
        /// Tolerance for every float comparison here: positions, speeds, and the measured distance
        /// against its default.
        /// </summary>
        private const double Epsilon = 0.00001;
        /// <summary>
        /// Reduced speed written to MaximalSpeed in Init and again before the close sequence.
        /// </summary>
        private const double MaximalSpeed = 0.2;

        public GateAdjustmentViewModel(IDevice device)
            : base(device, "Gate Adjustment")
        {
            _device = device;
            // Must be set before ReadNominalDiameter below, which reads through it.
            _gateAdjustment = _device.GetGateAdjustmentParameters();

            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.WorkerSupportsCancellation = true;
            // Only the completion handler is attached here; the DoWork handler is attached per run
            // by Start or Adjust.
            _backgroundWorker.RunWorkerCompleted += BackgroundWorker_OnRunWorkerCompleted;

            AddHelpToolBarButton(HelpTopic.GateAdjustment);

            Version = "Version 1.0";
            LedHomingDone = new LedViewModel("Homing Done");
            LedValveClosed = new LedViewModel("Valve Closed");
            LedReadyForMeasurement = new LedViewModel("Ready for Measurement");
            StartButtonVisibility = Visibility.Visible;
            AdjustButtonVisibility = Visibility.Hidden;

            SerialNumber = _device.GetSerialNumber();
            int nominalDiameter = ReadNominalDiameter();
            // The nominal diameter is read once here; _calculation later supplies the distance
            // limits, the default distance and the new home offset.
            _calculation = new GateAdjustmentCalculation(nominalDiameter);
        }

        public void Init()
        {
            // Saves the current speed so OnClosing can restore it, then switches to MaximalSpeed.
            _oldMaximalSpeed = _device.Read(_gateAdjustment.MaximalSpeed).ToFloat();
            _device.WriteVolatile(_gateAdjustment.MaximalSpeed, new ParameterValue(MaximalSpeed));
            if (_gateAdjustment.IsCluster)
            {
                _oldFreeze = _device.Read(_gateAdjustment.Freeze).ToBool();
            }

            // If the valve is already homed and isolated, the close sequence is skipped and the
            // dialog goes straight to measurement; otherwise Start stays visible for the close
            // sequence.
            if (_gateAdjustment.IsHomingStatusCompletedSuccessfully())
            {
                LedHomingDone.LedColor = LedColor.Green;
                if (_gateAdjustment.IsIsolationStateIsolated())
                {
                    LedValveClosed.LedColor = LedColor.Green;
                    StartButtonVisibility = Visibility.Hidden;
                    MeasureDistance();
                }
            }
        }

        public override void OnClosing(CancelEventArgs args)
        {
            // Only requests cancellation; WaitForParameterValue sees CancellationPending at its
            // next check and returns false.
            if (_backgroundWorker.IsBusy)
            {
                _backgroundWorker.CancelAsync();
            }

            // In local mode, the saved speed and freeze flag are written back. In remote mode
            // nothing is written; if the device's speed differs from the saved one, the user is
            // told to restart.
            if (_device.GetAccessMode() == Communication.Modules.AccessMode.Local)
            {
                _device.WriteVolatile(_gateAdjustment.MaximalSpeed, new ParameterValue(_oldMaximalSpeed));

                if (_gateAdjustment.IsCluster)
                {
                    _device.WriteVolatile(_gateAdjustment.Freeze, new ParameterValue(_oldFreeze));
                }
            }
            else
            {
                var currentMaximalSpeed = _device.Read(_gateAdjustment.MaximalSpeed);
                if (!CompareFloat(currentMaximalSpeed, _oldMaximalSpeed))
                {
                    ShowRemoteCloseMessage();
                }
            }
        }

        /// <summary>
        /// A device error ends a sequence before it shows its result and detaches itself, so both
        /// are done here: every LED not yet green turns red and the error is shown.
        /// </summary>
        private void BackgroundWorker_OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
        {
            if (args.Error != null)
            {
                _backgroundWorker.DoWork -= CloseValveAsync;
                _backgroundWorker.DoWork -= AdjustAsync;
                foreach (LedViewModel led in new[] { LedHomingDone, LedValveClosed, LedReadyForMeasurement })
                {
                    if (led.LedColor != LedColor.Green)
                    {
                        led.LedColor = LedColor.Red;
                    }
                }

                MessageBox.Show(args.Error.Message, "Gate Adjustment", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Re-evaluates Start and Adjust, whose canExecute depends on IsBusy, now that the
            // worker has finished.
            CommandManager.InvalidateRequerySuggested();
        }

        public double MeasuredDistance
        {
            get { return _measuredDistance; }
            set
            {
                _measuredDistance = value;
                OnPropertyChanged(() => MeasuredDistance);
                // The Adjust button appears only once the distance differs from the default by
                // more than Epsilon: with a default of 5.0, entering 5.2 shows it, and entering
                // 5.0 hides it again.
                AdjustButtonVisibility = Math.Abs(value - _calculation.DefaultMeasuredDistance) > Epsilon
                    ? Visibility.Visible
                    : Visibility.Hidden;
            }
        }

        public double MeasuredDistanceMin
        {
            get { return _measuredDistanceMin; }
            set { _measuredDistanceMin = value; OnPropertyChanged(() => MeasuredDistanceMin); }
        }

        public double MeasuredDistanceMax
        {
            get { return _measuredDistanceMax; }
            set { _measuredDistanceMax = value; OnPropertyChanged(() => MeasuredDistanceMax); }
        }

        public Visibility StartButtonVisibility
        {
            get { return _startButtonVisibility; }
            set { _startButtonVisibility = value; OnPropertyChanged(() => StartButtonVisibility); }
        }

        public Visibility AdjustButtonVisibility
        {
            get { return _adjustButtonVisibility; }
            set { _adjustButtonVisibility = value; OnPropertyChanged(() => AdjustButtonVisibility); }
        }

        #region StartCommand

        private ICommand _startCommand;
        public ICommand StartCommand
        {
            get
            {
                if (_startCommand == null)
                {
                    // Disabled while any sequence runs, since one worker serves both commands.
                    _startCommand = new BaseCommand(Start, canExecute => !_backgroundWorker.IsBusy);
                }
                return _startCommand;
            }
        }

        private void Start(object args)
        {
            // Each write runs only if the warning was confirmed and the previous write succeeded;
            // a false result leaves the worker idle.
            var ok = ShowWarningMessageStart();
            if (ok)
            {
                ok = _device.WriteVolatile(_gateAdjustment.MaximalSpeed, new ParameterValue(MaximalSpeed));
            }

            if (ok && _gateAdjustment.IsCluster)
            {
                ok = _device.WriteVolatile(_gateAdjustment.Freeze, new ParameterValue(1));
            }

            if (ok)
            {
                // Attached just before each run and detached by the handler itself, or by the
                // completion handler on an exception, so the worker carries one sequence at a
                // time.
                _backgroundWorker.DoWork += CloseValveAsync;
                _backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on the worker thread: it homes the valve if needed, moves it to position 0, then
        /// closes it, stopping at the first step that times out or is cancelled.
        /// </summary>
        private void CloseValveAsync(object sender, DoWorkEventArgs args)
        {
            var ok = true;

            if (!_gateAdjustment.IsHomingStatusCompletedSuccessfully())
            {
                // Non-cluster devices home through the Homing control mode; clusters instead set
                // the homing start condition and a target of 0 in Position mode.
                if (!_gateAdjustment.IsCluster)
                {
                    _device.Write(_gateAdjustment.ControlMode, new ParameterValue((int)ControlMode.Homing));
                }
                else
                {
                    _device.WriteVolatile(
                        _gateAdjustment.HomingStartCondition, 
                        new ParameterValue((int)HomingStartCondition.AtStartup));
                    _device.Write(_gateAdjustment.TargetPosition, new ParameterValue(0));
                    _device.Write(_gateAdjustment.ControlMode, new ParameterValue((int)ControlMode.Position));
                }

                ok = WaitForParameterValue(
                        _gateAdjustment.HomingStatus,
                        p => _gateAdjustment.IsHomingStatusCompletedSuccessfully(),
                        TimeSpan.FromSeconds(50),
                        LedHomingDone);

                // A homing failure also leaves ok false, so LedValveClosed turns red below as
                // well.
                LedHomingDone.LedColor = ok ? LedColor.Green : LedColor.Red;
            }

            if (ok)
            {
                _device.Write(_gateAdjustment.ControlMode, new ParameterValue((int)ControlMode.Position));
                _device.Write(_gateAdjustment.TargetPosition, new ParameterValue(0));
                // Position 0 counts as reached when ActualPosition is within Epsilon of 0, checked
                // for up to 40 seconds.
                ok = WaitForParameterValue(
                        _gateAdjustment.ActualPosition,
                        p => CompareFloat(p.Value, 0),
                        TimeSpan.FromSeconds(40),
                        LedValveClosed);
            }

            if (ok)
            {
                _device.Write(_gateAdjustment.ControlMode, new ParameterValue((int)ControlMode.Close));
                ok = WaitForParameterValue(
                        _gateAdjustment.IsolationState,
                        p => _gateAdjustment.IsIsolationStateIsolated(),
                        TimeSpan.FromSeconds(10),
                        LedValveClosed);
            }

            if (ok)
            {
                StartButtonVisibility = Visibility.Hidden;
                MeasureDistance();
            }

            LedValveClosed.LedColor = ok ? LedColor.Green : LedColor.Red;
            _backgroundWorker.DoWork -= CloseValveAsync;
        }

        /// <summary>
        /// Reads the current home offset to set the allowed distance range, then resets the
        /// distance to its default, which also hides the Adjust button.
        /// </summary>
        private void MeasureDistance()
        {
            LedReadyForMeasurement.LedColor = LedColor.Green;
            double homeOffset = _device.Read(_gateAdjustment.HomeOffset).ToDouble();
            MeasuredDistanceMin = _calculation.CalculateMeasuredDistanceMin(homeOffset);
            MeasuredDistanceMax = _calculation.CalculateMeasuredDistanceMax(homeOffset);
            MeasuredDistance = _calculation.DefaultMeasuredDistance;
        }

        private bool WaitForParameterValue(
            IParameter parameter,
            Func<IParameter, bool> targetCondition, 
            TimeSpan timespan,
            LedViewModel led)
        {
            var conditionFulfilled = false;
            // Each pass blinks, waits 500 ms and reads the parameter, so a 10-second limit allows
            // about 20 reads. The timeout is checked before the condition, so a value that arrives
            // after the deadline still counts as failure.
            var endTime = DateTime.Now.Add(timespan);
            do
            {
                led.BlinkLed(LedColor.Yellow);
                Thread.Sleep(500);
                // The read's return value is discarded; the condition inspects the parameter
                // object or _gateAdjustment state.
                _device.Read(parameter);
                if (DateTime.Now > endTime)
                {
                    break;
                }

                conditionFulfilled = targetCondition(parameter);
            }
            while (!conditionFulfilled && !_backgroundWorker.CancellationPending);

            return conditionFulfilled;
        }

        #endregion

        #region AdjustCommand

        private ICommand _adjustCommand;
        public ICommand AdjustCommand
        {
            get
            {
                if (_adjustCommand == null)
                {
                    _adjustCommand = new BaseCommand(Adjust, CanAdjust);
                }
                return _adjustCommand;
            }
        }

        private void Adjust(object args)
        {
            if (ShowWarningMessageAdjust())
            {
                _backgroundWorker.DoWork += AdjustAsync;
                _backgroundWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Adjust writes to the device, so it is offered only in local access mode and while no
        /// sequence runs.
        /// </summary>
        private bool CanAdjust(object args)
        {
            return
                _device.GetAccessMode() == Communication.Modules.AccessMode.Local
                && !_backgroundWorker.IsBusy;
        }

        /// <summary>
        /// Runs on the worker thread: it moves the valve off 0 and back, writes the new home
        /// offset, closes the valve, and re-measures.
        /// </summary>
        private void AdjustAsync(object sender, DoWorkEventArgs args)
        {
            bool ok = true;
            double currentHomeOffset = _device.Read(_gateAdjustment.HomeOffset).ToDouble();
            // Position expected after the unscaled write below: a TargetPosition.MaxValue of 1000
            // gives 1.0.
            var newPosition = _gateAdjustment.TargetPosition.MaxValue.ToFloat() * 0.001f;
            _device.Write(_gateAdjustment.ControlMode, new ParameterValue((int)ControlMode.Position));
            _device.WriteWithoutScale(_gateAdjustment.TargetPosition, new ParameterValue(0.001));
            ok = WaitForParameterValue(
                _gateAdjustment.ActualPosition,
                p => CompareFloat(p.Value, newPosition),
                TimeSpan.FromSeconds(10),
                LedReadyForMeasurement);

            if (ok)
            {
                _device.Write(_gateAdjustment.ControlMode, new ParameterValue((int)ControlMode.Position));
                _device.Write(_gateAdjustment.TargetPosition, new ParameterValue(0));
                ok = WaitForParameterValue(
                    _gateAdjustment.ActualPosition,
                    p => CompareFloat(p.Value, 0),
                    TimeSpan.FromSeconds(10),
                    LedReadyForMeasurement);
            }

            if (ok)
            {
                // Computed from the offset read at the start and the distance the user entered.
                double newHomeOffset = _calculation.CalculateHomeOffsetAdaptation(currentHomeOffset, MeasuredDistance);
                _device.Write(_gateAdjustment.HomeOffset, new ParameterValue(newHomeOffset));
            }

            if (ok)
            {
                // Two blinks spread over about one second before the valve is closed again.
                LedReadyForMeasurement.BlinkLed(LedColor.Yellow);
                Thread.Sleep(500);
                LedReadyForMeasurement.BlinkLed(LedColor.Yellow);
                Thread.Sleep(500);
            }

            if (ok)
            {
                _device.Write(_gateAdjustment.ControlMode, new ParameterValue((int)ControlMode.Close));
                ok = WaitForParameterValue(
                        _gateAdjustment.IsolationState,
                        p => _gateAdjustment.IsIsolationStateIsolated(),
                        TimeSpan.FromSeconds(10),
                        LedReadyForMeasurement);
                // If the valve does not isolate after the new offset is written, the offset read
                // at the start is written back; earlier failures never wrote one.
                if (!ok)
                {
                    _device.Write(_gateAdjustment.HomeOffset, new ParameterValue(currentHomeOffset));
                }
            }

            if (ok)
            {
                // Re-reads the new home offset and resets the range and the default distance.
                MeasureDistance();
            }

            LedReadyForMeasurement.LedColor = ok ? LedColor.Green : LedColor.Red;
            _backgroundWorker.DoWork -= AdjustAsync;
        }

        #endregion

        /// <summary>
        /// Parses the number after a leading "DN" in the display text, so "DN100" gives 100. Text
        /// without that prefix gives 0, and a non-numeric remainder makes Int32.Parse throw from
        /// the constructor.
        /// </summary>
        private int ReadNominalDiameter()
        {
            int nominalDiameter = 0;
            _device.Read(_gateAdjustment.NominalDiameter);
            string text = _gateAdjustment.NominalDiameter.DisplayValue;
            if (text.StartsWith("DN"))
            {
                nominalDiameter = Int32.Parse(text.Substring(2));
            }

            return nominalDiameter;
        }

        private bool ShowWarningMessageStart()
        {
            return System.Windows.MessageBox.Show(
                            "Valve is moving",
                            "Warning",
                            System.Windows.MessageBoxButton.OKCancel,
                            System.Windows.MessageBoxImage.Warning) == MessageBoxResult.OK;
        }

        private bool ShowWarningMessageAdjust()
        {
            return System.Windows.MessageBox.Show(
                "Valve is moving, center is going to be adjusted",
                "Warning",
                MessageBoxButton.OKCancel,
                MessageBoxImage.Warning) == MessageBoxResult.OK;
        }

        private void ShowRemoteCloseMessage()
        {
            System.Windows.MessageBox.Show(
                "Valve moves with maintanance speed.\r\nDo a restart for operation speed",
                "Warning",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);
        }

        /// <summary>
        /// True when the two values differ by less than 0.00001, so a read of 0.000004 counts as 0.
        /// </summary>
        private bool CompareFloat(ParameterValue sourceValue, float targetValue)
        {
            return Math.Abs(sourceValue.ToFloat() - targetValue) < Epsilon;
        }
    }
}
