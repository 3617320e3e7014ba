/*
 * The running state of a trace log, with a save action and a hook for valve communication errors.
 */
namespace QuavoVik.Business.ValveData
{
    internal interface ITraceLogManager
    {
        bool IsRunning { get; }
        void Save();
        void OnValveCommunicationError();
    }
}
