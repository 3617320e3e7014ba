using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// Groups the adaptive learning settings; every member is resolved once, in the constructor,
    /// from a shared parameter dictionary.
    /// </summary>
    class AdaptiveLearnParameters : IAdaptiveLearnParameters
    {
        public IParameter ValveSeries { get; private set; }

        public IParameter ValveVariant { get; private set; }

        public IParameter NominalDiameter { get; private set; }
        public IParameter MinConductance { get; private set; }
        public IParameter MinConductanceWpt { get; private set; }

        public IParameter PressureLimit { get; private set; }
        public IParameter OpenSpeed { get; private set; }
        public IParameter BankSelection { get; private set; }
        public IParameter RecommendedGasFlow { get; private set; }
        public IParameter Status { get; private set; }
        public IParameter WarningInfo { get; private set; }
        public IParameter StartLearn { get; private set; }

        public IParameter ControlMode { get; private set; }

        public IParameter DeleteAllLearnBankData { get; private set; }
        public IParameter PressureUnit { get; private set; }
        public double PressureScalingFactor { get; private set; }

        /// <summary>
        /// Each id is looked up by indexer, so every one of them must already exist in the
        /// dictionary when this runs.
        /// </summary>
        public AdaptiveLearnParameters(ParameterDictionary parameterDictionary)
        {
            ValveSeries = parameterDictionary[252707329u];
            ValveVariant = parameterDictionary[252707330u];
            NominalDiameter = parameterDictionary[252707331u];
            MinConductance = parameterDictionary[503709952u];
            MinConductanceWpt = parameterDictionary[503710208u];
            PressureLimit = parameterDictionary[122685440u];
            OpenSpeed = parameterDictionary[122684416u];
            BankSelection = parameterDictionary[122683904u];
            RecommendedGasFlow = parameterDictionary[503710464u];
            Status = parameterDictionary[122684928u];
            WarningInfo = parameterDictionary[122685184u];
            StartLearn = parameterDictionary[122687488u];
            ControlMode = parameterDictionary[251789312u];
            DeleteAllLearnBankData = parameterDictionary[122716160u];
            // The pressure unit id is shared with the pressure controller and pressure sensor
            // groups, so all of them read the same unit parameter.
            PressureUnit = parameterDictionary[503579137u];
            // The scaling factor is captured once here; changing the unit afterwards does not
            // update PressureScalingFactor.
            var pressureUnit = new PressureUnit(PressureUnit as Parameter);
            PressureScalingFactor = pressureUnit.ScalingFactor;
        }
    }
}
