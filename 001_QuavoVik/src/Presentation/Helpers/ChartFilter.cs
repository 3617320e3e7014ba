using System.Collections.Generic;
using System.Linq;

namespace QuavoVik.Presentation.Helpers
{
    /// <summary>
    /// Contains all the logic required to filter charts
    /// </summary>
    /// <remarks>
    /// For internal use only. Not available outside the presentation layer.
    /// </remarks>
    internal class ChartFilter
    {
        /// <summary>
        /// Calculates the filter step
        /// </summary>
        /// <param name="numDataPoints">Number of data points</param>
        /// <param name="maxDataPoints">Maximum number of data points</param>
        /// <returns>Filter step</returns>
        /// <remarks>
        /// The filter step is set to ensure the number of data points never exceeds maxDatapoints.
        /// So if NumDataPoints is 23568 and MaxDatapoints is 1000 then the filtered datapoints
        /// will never exceed 1000.
        /// This will improve the performance of the selected chart types.
        /// </remarks>
        public static int CalculateFilterStep(int numDataPoints, int maxDataPoints)
        {
            int filterStep = 1;
            // The step doubles until the count fits, counted as FilterArray keeps them: every
            // step-th point before the last, and the last. For example, 23568 points with a
            // maximum of 1000 give a step of 32, which leaves 738 points.
            while ((numDataPoints - 2) / filterStep + 2 > maxDataPoints)
            {
                filterStep *= 2;
            }

            return filterStep;
        }

        /// <summary>
        /// Returns a filtered copy of a List
        /// </summary>
        public static IList<T> FilterArray<T>(IList<T> source, int filterStep)
        {
            // This always returns a new list. An empty source gives an empty list.
            var result = new List<T>();
            if (source.Count > 0)
            {
                if (filterStep == 1)
                {
                    result.AddRange(source);
                }
                else
                {
                    // Add first and last items then use filter step to add the rest

                    for (int ii = 0; ii < source.Count - 1; ii += filterStep)
                    {
                        result.Add(source[ii]);
                    }

                    result.Add(source.Last());
                }
            }

            return result;
        }
    }
}
