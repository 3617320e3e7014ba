/*
 * Turns a pressure-unit parameter into a display name and a scaling factor: the name is the
 * parameter's display text, and its integer value selects one of seven fixed factors.
 */
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication
{
  internal class PressureUnit
  {
    public string Name { get; private set; }

    public double ScalingFactor { get; private set; }

    public PressureUnit(IParameter pressureUnit)
    {
      SetPressureValues(pressureUnit);
    }

    void SetPressureValues(IParameter pressureUnit)
    {
      Name = pressureUnit.DisplayValue;
      // The raw value, not the display text, picks the factor, so the two can differ only if the
      // device reports them inconsistently.
      switch (pressureUnit.Value.ToSInt32())
      {
        case 0:
          ScalingFactor = 100;
          break;
        case 1:
          ScalingFactor = 0.1;
          break;
        case 2:
          ScalingFactor = 0.001;
          break;
        case 3:
          ScalingFactor = 1;
          break;
        case 4:
          ScalingFactor = 0.7500616827;
          break;
        case 5:
          ScalingFactor = 750.0616827;
          break;
        case 6:
          ScalingFactor = 0.01450377377;
          break;
        // Any value outside 0 to 6 falls back to factor 1 and replaces the display text with
        // "mbar".
        default:
          ScalingFactor = 1;
          Name = "mbar";
          break;
      }
    }
  }
}
