namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// The numeric values are fixed because they are exchanged with the controller.
    /// </summary>
    public enum AccessMode
    {
        Local = 0,
        Remote = 1,
        Locked = 2
    }
    }
