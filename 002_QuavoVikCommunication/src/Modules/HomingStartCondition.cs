// ReSharper disable once CheckNamespace

namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// CPA4.5 Valve Controller Homing Start Condition.
    /// </summary>
    public enum HomingStartCondition
    {
        /// <summary>
        /// CPA4.5 executes Homing at startup of the controller.
        /// </summary>
        AtStartup = 3
    }
}
