/*
 * Immutable pair of a pressure unit name and a scaling factor, both fixed at construction.
 */
namespace QuavoVik.Business.LearnDataAnalyzer
{
    internal class LearnDataPressureUnit
    {
        public string Name { get; private set; }

        public double ScalingFactor { get; private set; }

        public LearnDataPressureUnit(string name, double scalingFactor)
        {
            Name = name;
            ScalingFactor = scalingFactor;
        }
    }
}
