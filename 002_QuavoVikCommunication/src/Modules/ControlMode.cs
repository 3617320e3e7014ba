// ReSharper disable once CheckNamespace

namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// CPA4 control modes are used for the main control state.
    /// </summary>
    public enum ControlMode
    {
        /// <summary>
        /// Homing mode. Find mechanical stops, determine home position and isolate cluster valve.
        /// </summary>
        Homing = 1,

        /// <summary>
        /// Position mode. Control CPA valve via position controller.
        /// </summary>
        Position = 2,

        /// <summary>
        /// Close mode. Close valve via dc current.
        /// </summary>
        Close = 3,

        /// <summary>
        /// Error mode. Something has gone wrong and the controller is waiting for RESET.
        /// </summary>
        Error = 14
    }
    }
