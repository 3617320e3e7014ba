// ReSharper disable once CheckNamespace

namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// Early firmware doesn't support the firmware updater. In this case the OK flag is set to FALSE.
    /// </summary>
    public enum UpdateFirmwareStateType
    {
        /// <summary>
        /// NotSupported is reported by firmware without updater support.
        /// </summary>
        Valid = 0,
        NotSupported = 1,
        NoAnswer = 2,
        }
}
