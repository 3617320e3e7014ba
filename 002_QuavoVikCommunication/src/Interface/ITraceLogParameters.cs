/*
 * Holds the trace log's availability flag and its mode, enable and data string parameters.
 */
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface ITraceLogParameters
    {
        bool Available { get; }
        IParameter Mode { get; }
        IParameter Enable { get; }
        IParameter DataString { get; }
    }
}
