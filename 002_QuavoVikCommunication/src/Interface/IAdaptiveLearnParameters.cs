/*
 * Groups the device parameters an adaptive learn run works with: valve identity, learn settings,
 * status, the start and delete commands, and the pressure unit with its scaling factor.
 */
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    // ReSharper disable once InconsistentNaming
    public interface IAdaptiveLearnParameters
    {
        IParameter ValveSeries { get; }
        IParameter ValveVariant { get; }
        IParameter NominalDiameter { get; }
        IParameter MinConductance { get; }
        IParameter MinConductanceWpt { get; }
        IParameter PressureLimit { get; }
        IParameter OpenSpeed { get; }
        IParameter BankSelection { get; }
        IParameter RecommendedGasFlow { get; }
        IParameter Status { get; }
        IParameter WarningInfo { get; }
        /// <summary>
        /// Per ParameterId.AdaptiveLearn, the sub index of StartLearn (0x07501000) selects the
        /// bank, 0 to 9.
        /// </summary>
        IParameter StartLearn { get; }
        IParameter ControlMode { get; }
        /// <summary>
        /// Per ParameterId.AdaptiveLearn, the controller deletes bank data only while ControlMode
        /// reads homing (1).
        /// </summary>
        IParameter DeleteAllLearnBankData { get; }

        IParameter PressureUnit { get; }
        double PressureScalingFactor { get; }
    }
}
