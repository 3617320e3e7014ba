using System;

namespace QuavoVik.Communication.Parameters
{
    // ReSharper disable once CheckNamespace
    [Flags]
    public enum ParameterOptions : ushort
    {
        /// <summary>
        /// At most the four scale group bits, 0x20 to 0x100, select a scale group.
        /// </summary>
        ScaleGroupA = 0x0020,
        ScaleGroupB = 0x0040,
        ScaleGroupC = 0x0080,
        ScaleGroupD = 0x0100,
        /// <summary>
        /// HexDisplay is 0x2000, outside the scale group bits.
        /// </summary>
        HexDisplay = 0x2000
    }
}
