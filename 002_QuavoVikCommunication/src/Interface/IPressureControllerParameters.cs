/*
 * Holds the selector and four controller sets; ParameterId.PressureController accepts numbers 1 to
 * 4 and throws ArgumentException otherwise.
 */
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface IPressureControllerParameters
    {
        IParameter ControllerSelector { get; }

        IPressureController Controller1 { get; }
        IPressureController Controller2 { get; }
        IPressureController Controller3 { get; }
        IPressureController Controller4 { get; }
    }
}
