// ReSharper disable once CheckNamespace

namespace QuavoVik.Communication.Modules
{
    /// <summary>
    /// Display layout for values of integer type.
    /// </summary>
    public enum StringFormatInteger
    {
        /// <summary>
        /// Example: Formats 21 as 21.
        /// </summary>
        Decimal = 0,

        /// <summary>
        /// Darstellung als hexadezimale Zahl einer Länge von 8 Zeichen. Example: 0x0000001a.
        /// </summary>
        HexFixedLength = 3
    }
}
