/*
 * Groups the parameters used for gate homing and isolation, from positions and speed to freeze and
 * homing start condition, with two boolean checks of the homing and isolation states.
 */
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface IGateAdjustmentParameters
    {
        IParameter HomingStatus { get; }
        IParameter IsolationState { get; }
        IParameter ControlMode { get; }
        IParameter ActualPosition { get; }
        IParameter TargetPosition { get; }
        IParameter HomeOffset { get; }
        IParameter MaximalSpeed { get; }
        IParameter NominalDiameter { get; }
        bool IsCluster { get; }
        IParameter Freeze { get; }
        IParameter HomingStartCondition { get; }

        bool IsHomingStatusCompletedSuccessfully();
        bool IsIsolationStateIsolated();
    }
}
