/*
 * Holds one pressure controller's parameters: algorithm, gain and control settings, ramp settings
 * and unit. ParameterId.PressureController derives each id from the controller number, e.g.
 * GainP(2) is 0x07120200 + 1 = 0x07120201.
 */
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface IPressureController
    {
        IParameter ControlAlgorithm { get; }
        IParameter GainP { get; }
        IParameter GainI { get; }
        IParameter GainFactor { get; }
        IParameter SensorDelay { get; }
        IParameter LearnDataSelection { get; }
        IParameter ControlDirection { get; }
        IParameter Enable { get; }
        IParameter Time { get; }
        IParameter Slope { get; }
        IParameter Mode { get; }
        IParameter StartValue { get; }
        IParameter Type { get; }

        IParameter Unit { get; }
    }
}
