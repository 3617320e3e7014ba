/*
 * Decodes a parameter's option flags into a scale group, a pressure marker and a hex-display
 * switch.
 */
namespace QuavoVik.Communication.Parameters
{
    using System;

    [Flags]
    public enum ParameterOptions
    {
        ChangeDependsOfSafetyMode = 0x0008,

        ScaleGroupA = 0x0010,

        ScaleGroupB = 0x0020,

        ScaleGroupC = 0x0040,

        ScaleGroupD = 0x0080,

        HexDisplay = 0x2000
    }

    public static class ParameterOptionsHelper
    {
        /// <summary>
        /// True whenever ScaleGroupB is set, whatever the other bits are.
        /// </summary>
        public static bool IsPressureParameter(this ParameterOptions options)
        {
            return (((options & ParameterOptions.ScaleGroupB) == ParameterOptions.ScaleGroupB));
        }

        /// <summary>
        /// Returns -1 when no scale bit is set, and otherwise 0 to 3 for A to D. The checks run in
        /// order and each overwrites the last, so the last set group wins; e.g. A|C gives 2.
        /// </summary>
        public static int GetScaleGroup(this ParameterOptions options)
        {
            int result = -1;
            if ((options & ParameterOptions.ScaleGroupA) == ParameterOptions.ScaleGroupA)
            {
                result = 0;
            }
            if ((options & ParameterOptions.ScaleGroupB) == ParameterOptions.ScaleGroupB)
            {
                result = 1;
            }
            if ((options & ParameterOptions.ScaleGroupC) == ParameterOptions.ScaleGroupC)
            {
                result = 2;
            }
            if ((options & ParameterOptions.ScaleGroupD) == ParameterOptions.ScaleGroupD)
            {
                result = 3;
            }
            return result;
        }

        public static bool IsHexDisplay(this ParameterOptions options)
        {
            return (options & ParameterOptions.HexDisplay) == ParameterOptions.HexDisplay;
        }
    }
}
