/*
 * Collects the parameters for valve gate adjustment. Control mode, isolation, positions and freeze
 * use per-valve or cluster-wide ids depending on whether the device is a cluster. Homing status,
 * offset, speed, diameter and start condition always come from the valve and system groups.
 * Parameters returns the whole set as a list for bulk handling, and two helpers interpret the
 * current homing and isolation values. IsSupported limits the feature to one valve series.
 */
using System.Collections.Generic;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Modules
{
    class GateAdjustmentParameters : IGateAdjustmentParameters
    {
        /// <summary>
        /// This is the homing status value treated as success; every other status counts as not
        /// completed.
        /// </summary>
        private const int HomingStatus_CompletedSuccessfully = 2;

        private const int ValveSeries653 = 653;

        public IParameter HomingStatus { get; private set; }
        public IParameter IsolationState { get; private set; }
        public IParameter ControlMode { get; private set; }
        public IParameter ActualPosition { get; private set; }
        public IParameter TargetPosition { get; private set; }
        public IParameter HomeOffset { get; private set; }
        public IParameter MaximalSpeed { get; private set; }
        public IParameter NominalDiameter { get; private set; }
        public IParameter Freeze { get; private set; }
        public IParameter HomingStartCondition { get; private set; }

        public bool IsCluster { get; private set; }

        /// <summary>
        /// isCluster chooses the id group. Freeze is only looked up for clusters and otherwise
        /// stays null.
        /// </summary>
        public GateAdjustmentParameters(ParameterDictionary parameterDictionary, bool isCluster)
        {
            HomingStatus = parameterDictionary[ParameterId.Valve.HomingStatus];
            HomeOffset = parameterDictionary[ParameterId.Valve.HomeOffset];
            MaximalSpeed = parameterDictionary[ParameterId.Valve.MaximalSpeed];
            NominalDiameter = parameterDictionary[ParameterId.System.NominalDiameter];
            HomingStartCondition = parameterDictionary[ParameterId.Valve.HomingStartCondition];

            if (isCluster)
            {
                ControlMode = parameterDictionary[ParameterId.Cluster.ControlModeSetpoint];
                IsolationState = parameterDictionary[ParameterId.Cluster.Isolated];
                ActualPosition = parameterDictionary[ParameterId.Cluster.ActualPosition];
                TargetPosition = parameterDictionary[ParameterId.Cluster.TargetPosition];
                Freeze = parameterDictionary[ParameterId.Cluster.Freeze];
            }
            else
            {
                ControlMode = parameterDictionary[ParameterId.System.ControlMode];
                IsolationState = parameterDictionary[ParameterId.Valve.IsolationState];
                ActualPosition = parameterDictionary[ParameterId.PositionControl.ActualPosition];
                TargetPosition = parameterDictionary[ParameterId.PositionControl.TargetPosition];
            }
            IsCluster = isCluster;
        }

        /// <summary>
        /// Builds a new list on every access: nine entries, with Freeze added as a tenth only for
        /// clusters, so non-cluster callers never receive the null Freeze.
        /// </summary>
        public IEnumerable<IParameter> Parameters
        {
            get
            {
                var parameters = new List<IParameter>
                                     {
                                         HomingStatus,
                                         HomeOffset,
                                         MaximalSpeed,
                                         NominalDiameter,
                                         HomingStartCondition,
                                         ControlMode,
                                         IsolationState,
                                         ActualPosition,
                                         TargetPosition
                                     };

                if (IsCluster)
                {
                    parameters.Add(Freeze);
                }

                return parameters;
            }
        }

        /// <summary>
        /// Uses the parameter's current Value as a signed 16-bit number; no device read happens
        /// here.
        /// </summary>
        public bool IsHomingStatusCompletedSuccessfully()
        {
            return (HomingStatus.Value.ToSInt16() == HomingStatus_CompletedSuccessfully);
        }

        /// <summary>
        /// Returns true when the isolation value converts to true. For clusters, this value comes
        /// from the Cluster.Isolated parameter.
        /// </summary>
        public bool IsIsolationStateIsolated()
        {
            return (IsolationState.Value.ToBool());
        }

        /// <summary>
        /// Only series 653 passes; every other series returns false.
        /// </summary>
        public static bool IsSupported(int valveSeries)
        {
            return (valveSeries == ValveSeries653);
        }
    }
}
