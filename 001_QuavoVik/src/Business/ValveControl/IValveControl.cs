/*
 * Valve control values: a current reading, a settable target, range limits, the unit and parameter
 * names, preset button values, and events raised when the current value, target or unit changes.
 */
using System;
using System.Collections.Generic;

namespace QuavoVik.Business.ValveControl
{
    public interface IValveControl
    {
        double CurrentValue { get; }

        double TargetValue { get; set; }

        double MinValue { get; }

        double MaxValue { get; }
        
        string Unit { get; }

        string CurrentParameterName { get; }

        string TargetParameterName { get; }

        IList<double> GetButtonValues();

        void SetButtonValues(IList<double> buttonValues);

        event EventHandler CurrentValueChanged;

        event EventHandler TargetValueChanged;

        event EventHandler UnitChanged; 
    }
}
