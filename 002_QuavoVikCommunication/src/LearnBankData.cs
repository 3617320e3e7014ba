/*
 * Represents one learn bank: the bank number selects its parameter in a ParameterDictionary, and
 * ReadBankData reads that parameter from the device and keeps it.
 */
using QuavoVik.Communication.Interface;
using QuavoVik.Communication.Modules;
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication
{
  class LearnBankData : ILearnBankData
  {
    readonly int _bank;

    public string Name { get; private set; }

    public IParameter Data { get; private set; }

    public LearnBankData(int bank)
    {
      _bank = bank;
      // For bank 2 the name is "Valve Learn Bank 2".
      Name = string.Format("Valve Learn Bank {0}",bank);
    }

    public void ReadBankData(ICommunication communication, ParameterDictionary parameterDictionary)
    {
      var data = parameterDictionary[ParameterId.LearnData.DataId(_bank)];
      data.Read(communication);
      // Data stays null until ReadBankData has completed; if the read throws, it keeps its earlier
      // value.
      Data = data;
    }
  }
}
