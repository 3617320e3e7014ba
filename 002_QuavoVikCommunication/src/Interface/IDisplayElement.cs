/*
 * State of one display element: whether it is shown and active, its parameters, button values,
 * unit and PreAction parameter, with a change event.
 */
using System;
using System.Collections.Generic;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface IDisplayElement
    {
        bool Visible { get; }
        bool Active { get; }
        IList<IParameter> Parameters { get; }
        IEnumerable<float> ButtonValues { get; }
        string Unit { get; }

        IParameter PreAction { get; }

        event EventHandler ParametersChanged;
    }
}
