/*
 * Collects the learn banks together with the pressure settings needed to show them: the unit
 * parameter is resolved through PressureUnit into a name and scaling factor, and the full-scale
 * parameter is converted to a float.
 */
using System.Collections.Generic;
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication
{
  public class LearnData
  {
    public IList<ILearnBankData> LearnBanks { get; private set; }

    public string PressureUnit { get; private set; }

    public double ScalingFactor { get; private set; }

    public float PressureFullScale { get; private set; }

    public LearnData(IList<ILearnBankData> learnBanks, IParameter pressureUnit, IParameter pressureFullScale)
    {
      LearnBanks = learnBanks;
      // Name and factor come from the same PressureUnit, so an unknown unit value gives "mbar"
      // with factor 1 here as well.
      var pressureUnitInfo = new PressureUnit(pressureUnit);
      PressureUnit = pressureUnitInfo.Name;
      ScalingFactor = pressureUnitInfo.ScalingFactor;
      PressureFullScale = pressureFullScale.Value.ToFloat();
    }
  }
}
