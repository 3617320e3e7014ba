/*
 * Exposes the controller selector together with four PressureController objects numbered 1 to 4.
 * All of them are built in the constructor from one ParameterDictionary.
 */
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    class PressureControllerParameters : IPressureControllerParameters
    {
        public IParameter ControllerSelector { get; private set; }
        public IPressureController Controller1 { get; private set; }
        public IPressureController Controller2 { get; private set; }
        public IPressureController Controller3 { get; private set; }
        public IPressureController Controller4 { get; private set; }

        public PressureControllerParameters(ParameterDictionary parameterDictionary)
        {
            // The selector is a single parameter, separate from the four per-controller sets.
            ControllerSelector = parameterDictionary[ParameterId.PressureController.ControllerSelector];
            Controller1 = new PressureController(parameterDictionary, 1);
            Controller2 = new PressureController(parameterDictionary, 2);
            Controller3 = new PressureController(parameterDictionary, 3);
            Controller4 = new PressureController(parameterDictionary, 4);
        }
    }
}
