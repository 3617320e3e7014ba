/*
 * Immutable flow unit: a display name and a conversion factor, both set once in the constructor.
 * ToString returns the name, so text built from the object shows the name.
 */
namespace QuavoVik.Business.AdaptiveLearn
{
    internal class FlowUnit
    {
        public string Name { get; private set; }

        public double ConversionFactor { get; private set; }

        public FlowUnit(string name, double conversionFactor)
        {
            Name = name;
            ConversionFactor = conversionFactor;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
