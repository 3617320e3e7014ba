using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// Two sensors plus the zero adjust and crossover settings they share.
    /// </summary>
    class PressureSensorParameters : IPressureSensorParameters
    {
        public IPressureSensor Sensor1 { get; private set; }
        public IPressureSensor Sensor2 { get; private set; }
        public IParameter ZeroAdjustSensorSelection { get; private set; }
        public IParameter ZeroAdjustTargetPressure { get; private set; }
        public IParameter ZeroAdjustExecute { get; private set; }
        public IParameter CrossoverMode { get; private set; }
        public IParameter CrossoverThresholdHigh { get; private set; }
        public IParameter CrossoverThresholdLow { get; private set; }
        public IParameter CrossoverDelay { get; private set; }
        public IParameter Unit { get; private set; }

        public PressureSensorParameters(ParameterDictionary parameterDictionary)
        {
            Sensor1 = new PressureSensor(parameterDictionary, 1);
            Sensor2 = new PressureSensor(parameterDictionary, 2);

            ZeroAdjustSensorSelection = parameterDictionary[302252288u];
            ZeroAdjustTargetPressure = parameterDictionary[302252800u];
            ZeroAdjustExecute = parameterDictionary[302253056u];
            // Crossover ids are not in high/low order: the low threshold id is below the high one.
            CrossoverMode = parameterDictionary[302317824u];
            CrossoverThresholdHigh = parameterDictionary[302318336u];
            CrossoverThresholdLow = parameterDictionary[302318080u];
            CrossoverDelay = parameterDictionary[302318592u];
            Unit = parameterDictionary[503579137u];
        }
    }
}
