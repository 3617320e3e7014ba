/*
 * Pairs two sensor sets with the shared zero adjust and crossover parameters and a unit;
 * ParameterId.PressureSensor.Sensor accepts only 1 and 2.
 */
using QuavoVik.Communication.Parameters;
namespace QuavoVik.Communication.Interface
{
    public interface IPressureSensorParameters
    {
        IPressureSensor Sensor1 { get; }
        IPressureSensor Sensor2 { get; }

        IParameter ZeroAdjustSensorSelection { get; }
        IParameter ZeroAdjustTargetPressure { get; }
        IParameter ZeroAdjustExecute { get; }

        IParameter CrossoverMode { get; }
        IParameter CrossoverThresholdHigh { get; }
        IParameter CrossoverThresholdLow { get; }
        IParameter CrossoverDelay { get; }

        IParameter Unit { get; }
    }
}
