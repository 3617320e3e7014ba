/*
 * Combines PressureSensor objects 1 and 2 with the settings that act across sensors. These are the
 * zero-adjust sensor choice, target pressure and execute command, and the crossover mode with its
 * high and low thresholds and delay. The shared pressure unit is included too. Everything is
 * fetched from one ParameterDictionary in the constructor and never reassigned.
 */
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    class PressureSensorParameters : IPressureSensorParameters
    {
        public IPressureSensor Sensor1 { get; private set; }
        public IPressureSensor Sensor2 { get; private set; }
        /// <summary>
        /// These zero-adjust ids take no sensor number; the per-sensor enable and offset live in
        /// each PressureSensor.
        /// </summary>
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

            ZeroAdjustSensorSelection = parameterDictionary[ParameterId.PressureSensor.ZeroAdjustSensorSelection];
            ZeroAdjustTargetPressure = parameterDictionary[ParameterId.PressureSensor.ZeroAdjustTargetPressure];
            ZeroAdjustExecute = parameterDictionary[ParameterId.PressureSensor.ZeroAdjustExecute];
            CrossoverMode = parameterDictionary[ParameterId.PressureSensor.CrossoverMode];
            CrossoverThresholdHigh = parameterDictionary[ParameterId.PressureSensor.CrossoverThresholdHigh];
            CrossoverThresholdLow = parameterDictionary[ParameterId.PressureSensor.CrossoverThresholdLow];
            CrossoverDelay = parameterDictionary[ParameterId.PressureSensor.CrossoverDelay];
            // This is the same Cpa pressure unit id that the controller and adaptive-learn objects
            // use.
            Unit = parameterDictionary[ParameterId.Cpa.SettingsPressureUnit];
        }
    }
}
