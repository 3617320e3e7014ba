using System;
using System.Collections.Generic;

namespace QuavoVik.Business.LearnDataAnalyzer
{
    /// <summary>
    /// Decodes learn bank words whose bits are IEEE single-precision floats.
    /// </summary>
    internal static class LearnDataConverter
    {
        /// <summary>
        /// Pressures occupy words 4..63 and positions words 64..123, so data needs at least 124
        /// words or the loops throw.
        /// </summary>
        private const int StartPressureIndex = 4;        // Index of first learn data pressure value in learn bank data
        private const int PressureCount = 60;            // Max count of pressure values
        private const int StartPositionIndex = 64;       // Index of first learn data position value in learn bank data
        private const int PositionCount = 60;            // Max count of position values
        private const int TimeConstantIndex = 1;         // Index of time constant value in learn bank data

        public static double[] GetPressureValues(uint[] data, double scalingFactor)
        {
            var pressures = new List<double>();
            for (int i = 0; i < PressureCount; i++)
            {
                double pressure = ConvertToFloat(data[StartPressureIndex + i]);
                // Zero or negative pressures are dropped, so the result can hold fewer than 60
                // values and indexes need not match slots.
                if(pressure > 0.0)
                {
                    pressure *= scalingFactor;
                    pressures.Add(pressure);
                }
            }
            return pressures.ToArray();
        }
        
        public static double[] GetPositionValues(uint[] data)
        {
            var positions = new List<double>();
            for (int i = 0; i < PositionCount; i++)
            {
                double position = ConvertToFloat(data[StartPositionIndex + i]);
                // Unlike pressures, a position of exactly 0 is kept; only negative values are
                // dropped.
                if (position >= 0.0)
                {
                    // Stored positions are fractions; 0.25 becomes 25, so the result reads as
                    // percent.
                    position *= 100.0;
                    positions.Add(position);
                }
            }
            return positions.ToArray();
        }

        public static float GetTimeConstant(uint[] data)
        {
            return ConvertToFloat(data[TimeConstantIndex]);
        }

        private static float ConvertToFloat(uint intValue)
        {
            // Reuses the bit pattern rather than converting the number: 0x3F800000 gives 1.0f, not
            // 1065353216.
            return BitConverter.ToSingle(BitConverter.GetBytes(intValue), 0);
        }
    }
}
