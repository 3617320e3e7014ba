/*
 * Builds one LedViewModel for each non-null parameter of the device's LED display element, keyed
 * by that parameter. Each LED's colour follows its parameter through ValueChanged events. Dispose
 * removes those handlers; until it runs, the parameters hold references to this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoVik.Communication;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;
using QuavoVik.Presentation.ViewModels;

namespace QuavoVik.Presentation.Controls.LedDisplay
{
    /// <summary>
    /// One LED per member of the LED display element; the member's value is the LedColor.
    /// </summary>
    internal class LedDisplayViewModel : BaseViewModel
    {
        private readonly Dictionary<IParameter, LedViewModel> _leds;

        public LedDisplayViewModel(IDevice device)
        {
            // ToDictionary throws if the same parameter object appears twice in the element's
            // list.
            _leds = device.GetDisplayElement(DisplayElementType.LedDisplay).Parameters
                .Where(item => item != null)
                .ToDictionary(item => item, item => new LedViewModel(item.Name));
            foreach (IParameter parameter in _leds.Keys)
            {
                parameter.ValueChanged += Parameter_OnValueChanged;
                // Sets the colour from the current value at once rather than waiting for the first
                // ValueChanged.
                UpdateLed(parameter);
            }
        }

        public IEnumerable<LedViewModel> Leds
        {
            get { return _leds.Values; }
        }

        public void Dispose()
        {
            foreach (IParameter parameter in _leds.Keys)
            {
                parameter.ValueChanged -= Parameter_OnValueChanged;
            }
        }

        private void UpdateLed(IParameter parameter)
        {
            // The value is read as a signed 32-bit integer and cast straight to LedColor; a number
            // with no named LedColor member still casts without error.
            _leds[parameter].LedColor = (LedColor)parameter.Value.ToSInt32();
        }

        private void Parameter_OnValueChanged(object sender, EventArgs args)
        {
            // The sender is the parameter that raised the event, and it is always a key, because
            // only the keys were subscribed.
            UpdateLed((IParameter)sender);
        }
    }
}
