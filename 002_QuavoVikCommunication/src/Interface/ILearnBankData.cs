/*
 * Pairs a learn bank's name with the parameter holding its data.
 */
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface ILearnBankData
    {
        string Name { get; }

        IParameter Data { get; }
    }
}
