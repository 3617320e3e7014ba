namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// The numeric values are fixed because they are exchanged with the controller.
    /// </summary>
    public enum AccessMode
    {
        Local = 0,
        Remote = 1,
        Locked = 2,

        /// <summary>
        /// The update tool offers to switch this mode to Local; the controller's number for it is not
        /// known from the code.
        /// </summary>
        LocalLocked = 3
    }
    }
