/*
 * Wraps one display element of a device as a valve set-point control. The element's first
 * parameter is read as the actual value and its second as the target, and their ValueChanged
 * events are forwarded as CurrentValueChanged and TargetValueChanged. The constructor binds the
 * parameters once; Refresh rebinds them from the same cached element and then raises UnitChanged
 * so listeners re-read unit, names and limits. Writing TargetValue first writes 1 to the element's
 * pre-action parameter and writes the target only when that write succeeds. Button values go
 * straight to and from the device by element type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Business.ValveControl
{
    class ValveControlManager : IValveControl
    {
        private readonly IDevice _device;
        private IParameter _actualParameter;
        private IParameter _targetParameter;
        private IParameter _preActionParameter;
        private readonly IDisplayElement _displayElement;
        private readonly DisplayElementType _displayElementType;

        public ValveControlManager(IDevice device, DisplayElementType displayElementType)
        {
            _device = device;
            _displayElementType = displayElementType;
            _displayElement = device.GetDisplayElement(displayElementType);
            UpdateParameters();
        }

        /// <summary>
        /// Detaches the handlers from the previously bound parameters before binding the current
        /// ones, so repeated Refresh calls leave one handler per parameter. On the first call both
        /// fields are null and nothing is detached. The element must have at least two parameters
        /// for the indexing below.
        /// </summary>
        private void UpdateParameters()
        {
            if (_actualParameter != null)
            {
                _actualParameter.ValueChanged -= ActualParameterValueChanged;
            }
            if (_targetParameter != null)
            {
                _targetParameter.ValueChanged -= TargetParameterValueChanged;
            }
            _actualParameter = _displayElement.Parameters[0];
            _actualParameter.ValueChanged += ActualParameterValueChanged;
            _targetParameter = _displayElement.Parameters[1];
            _targetParameter.ValueChanged += TargetParameterValueChanged;
            _preActionParameter = _displayElement.PreAction;
        }

        public void Refresh()
        {
            UpdateParameters();

            // Raised after rebinding so handlers can re-read Unit and the parameter-backed
            // properties such as names and limits.
            OnUnitChanged(new EventArgs());
        }

        public double CurrentValue => _actualParameter.Value.ToDouble();

        public double TargetValue
        {
            get { return _targetParameter.Value.ToDouble(); }
            set
            {
                // The target is written only if the pre-action write of 1 reports success;
                // otherwise the new value is not written.
                if (_device.Write(_preActionParameter, new ParameterValue(1)))
                {
                    _device.Write(_targetParameter, new ParameterValue(value));
                }
            }
        }

        public double MinValue => _targetParameter.MinValue.ToDouble();

        public double MaxValue => _targetParameter.MaxValue.ToDouble();

        public string Unit => _displayElement.Unit;

        public string CurrentParameterName => _actualParameter.Name;

        public string TargetParameterName => _targetParameter.Name;

        private void ActualParameterValueChanged(object sender, EventArgs args)
        {
            OnCurrentValueChanged(EventArgs.Empty);
        }

        private void TargetParameterValueChanged(object sender, EventArgs args)
        {
            OnTargetValueChanged(EventArgs.Empty);
        }

        public event EventHandler CurrentValueChanged;

        protected void OnCurrentValueChanged(EventArgs args)
        {
            CurrentValueChanged?.Invoke(this, args);
        }

        public event EventHandler TargetValueChanged;

        protected void OnTargetValueChanged(EventArgs args)
        {
            TargetValueChanged?.Invoke(this, args);
        }

        public IList<double> GetButtonValues()
        {
            // Looks the element up on the device again instead of using the cached one, and
            // returns an array converted to double.
            return _device.GetDisplayElement(_displayElementType).ButtonValues.Select(value => (double) value).ToArray();
        }

        public void SetButtonValues(IList<double> buttonValues)
        {
            // Values are narrowed to float before writing, so a value such as 0.1 is sent as the
            // nearest float, not the exact double.
            _device.WriteButtonValues(_displayElementType, buttonValues.Select(value => (float) value));
        }

        public event EventHandler UnitChanged;

        protected void OnUnitChanged(EventArgs args)
        {
            UnitChanged?.Invoke(this, args);
        }
    }
}
