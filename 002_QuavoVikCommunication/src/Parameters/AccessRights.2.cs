using System;

namespace QuavoVik.Communication.Parameters
{
    /// <summary>
    /// Flags are combined bitwise, and each set bit removes a capability.
    /// </summary>
    [Flags]
    public enum AccessRights
    {
        NoDefault = 1,
        NoSet = 2,
        NoInitialValue = 4,
        NoGet = 8
    }
}
