// ReSharper disable once CheckNamespace

namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// Format of an input or output value.
    /// </summary>
    public enum ValueFormat
    {
        /// <summary>
        /// Hexadecimal is 0, so a default value of this enum means hexadecimal.
        /// </summary>
        Hexadecimal = 0,
        Decimal = 1
	}
}
