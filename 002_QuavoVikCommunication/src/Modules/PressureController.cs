/*
 * Bundles the settings of one numbered pressure controller. For each setting it asks
 * ParameterId.PressureController for the id belonging to that number, then fetches the result from
 * the ParameterDictionary. One number therefore selects a matching set of algorithm, gains, sensor
 * delay, learn data selection, direction, enable, time, slope, mode, start value and type. Unit is
 * the exception: it comes from the shared Cpa pressure unit setting, so every controller object
 * looks up the same unit id.
 */
using QuavoVik.Communication.Parameters;
using QuavoVik.Communication.Interface;

namespace QuavoVik.Communication.Modules
{
    internal class PressureController : IPressureController
    {
        public IParameter ControlAlgorithm { get; private set; }
        public IParameter GainP { get; private set; }
        public IParameter GainI { get; private set; }
        public IParameter GainFactor { get; private set; }
        public IParameter SensorDelay { get; private set; }
        public IParameter LearnDataSelection { get; private set; }
        public IParameter ControlDirection { get; private set; }
        public IParameter Enable { get; private set; }
        public IParameter Time { get; private set; }
        public IParameter Slope { get; private set; }
        public IParameter Mode { get; private set; }
        public IParameter StartValue { get; private set; }
        public IParameter Type { get; private set; }
        public IParameter Unit { get; private set; }

        /// <summary>
        /// controller is passed unchanged to each id function; PressureControllerParameters builds
        /// controllers 1 to 4 this way.
        /// </summary>
        public PressureController(ParameterDictionary parameterDictionary, int controller)
        {
            ControlAlgorithm = parameterDictionary[ParameterId.PressureController.ControlAlgorithm(controller)];
            GainP = parameterDictionary[ParameterId.PressureController.GainP(controller)];
            GainI = parameterDictionary[ParameterId.PressureController.GainI(controller)];
            GainFactor = parameterDictionary[ParameterId.PressureController.GainFactor(controller)];
            SensorDelay = parameterDictionary[ParameterId.PressureController.SensorDelay(controller)];
            LearnDataSelection = parameterDictionary[ParameterId.PressureController.LearnDataSelection(controller)];
            ControlDirection = parameterDictionary[ParameterId.PressureController.ControlDirection(controller)];
            Enable = parameterDictionary[ParameterId.PressureController.Enable(controller)];
            Time = parameterDictionary[ParameterId.PressureController.Time(controller)];
            Slope = parameterDictionary[ParameterId.PressureController.Slope(controller)];
            Mode = parameterDictionary[ParameterId.PressureController.Mode(controller)];
            StartValue = parameterDictionary[ParameterId.PressureController.StartValue(controller)];
            Type = parameterDictionary[ParameterId.PressureController.Type(controller)];
            // Not specific to one controller; all instances use the same SettingsPressureUnit id.
            Unit = parameterDictionary[ParameterId.Cpa.SettingsPressureUnit];
        }
    }
}
