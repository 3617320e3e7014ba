/*
 * Holds one pressure sensor's parameters: availability, enable, input source and value, analog
 * range and scaling, digital sensor limits, zero adjust and filter settings.
 * ParameterId.PressureSensor builds these ids from a sensor base, e.g. sensor 2 has base
 * 0x12020000, range 0x12020300 and UpperLimitDataValue 0x12020302.
 */
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface IPressureSensor
    {
        IParameter Available { get; }
        IParameter Enable { get; }
        IParameter InputSource { get; }
        IParameter Value { get; }

        IParameter DataUnit { get; }
        IParameter UpperLimitDataValue { get; }
        IParameter LowerLimitDataValue { get; }
        IParameter UpperLimitVoltageValue { get; }
        IParameter LowerLimitVoltageValue { get; }
        IParameter Scale { get; }
        IParameter VoltagePerDecade { get; }

        IParameter DigitalSensorPressureUnit { get; }
        IParameter DigitalSensorUpperLimit { get; }
        IParameter DigitalSensorLowerLimit { get; }

        IParameter ZeroAdjustEnable { get; }
        IParameter ZeroAdjustOffsetValue { get; }

        IParameter FilterEnable { get; }
        IParameter FilterType { get; }
        IParameter FilterTime { get; }
    }
}
