/*
 * Gathers the parameters an adaptive-learn view works with by looking each one up by id in a
 * shared ParameterDictionary, once, in the constructor. These cover valve identity, conductance
 * limits, learn settings and commands, status and warnings, control mode and pressure unit. The
 * properties hold whatever the dictionary returns for each id, so reads and writes made through
 * them go to those same objects. The pressure scaling factor is worked out a single time from the
 * unit parameter and is not assigned anywhere else afterwards.
 */
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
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
        /// <summary>
        /// A snapshot taken in the constructor from the unit parameter's current value; it does not
        /// follow later changes to PressureUnit.
        /// </summary>
        public double PressureScalingFactor { get; private set; }

        /// <summary>
        /// The ids come from several groups (System, InterfaceService, AdaptiveLearn and Cpa), not
        /// from one contiguous block, so each must be present in the dictionary this object is
        /// built from.
        /// </summary>
        public AdaptiveLearnParameters(ParameterDictionary parameterDictionary)
        {
            ValveSeries = parameterDictionary[ParameterId.System.ValveSeries];
            ValveVariant = parameterDictionary[ParameterId.System.ValveVariant];
            NominalDiameter = parameterDictionary[ParameterId.System.NominalDiameter];
            MinConductance = parameterDictionary[ParameterId.InterfaceService.MinConductance];
            MinConductanceWpt = parameterDictionary[ParameterId.InterfaceService.MinConductanceWpt];
            PressureLimit = parameterDictionary[ParameterId.AdaptiveLearn.PressureLimit];
            OpenSpeed = parameterDictionary[ParameterId.AdaptiveLearn.OpenSpeed];
            BankSelection = parameterDictionary[ParameterId.AdaptiveLearn.BankSelection];
            RecommendedGasFlow = parameterDictionary[ParameterId.InterfaceService.RecommendedGasFlow];
            Status = parameterDictionary[ParameterId.AdaptiveLearn.Status];
            WarningInfo = parameterDictionary[ParameterId.AdaptiveLearn.WarningInfo];
            StartLearn = parameterDictionary[ParameterId.AdaptiveLearn.StartLearn];
            ControlMode = parameterDictionary[ParameterId.System.ControlMode];
            DeleteAllLearnBankData = parameterDictionary[ParameterId.AdaptiveLearn.DeleteAllLearnBankData];
            PressureUnit = parameterDictionary[ParameterId.Cpa.SettingsPressureUnit];
            // PressureUnit needs the concrete Parameter type, so the looked-up unit is cast with
            // as before the scaling factor is read from it.
            var pressureUnit = new PressureUnit(PressureUnit as Parameter);
            PressureScalingFactor = pressureUnit.ScalingFactor;
        }
    }
}
