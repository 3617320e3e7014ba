/*
 * Describes one scale settings group: name, unit, user-specific min and max, an active flag, and
 * IsUserSpecific, which tests a string.
 */
using QuavoVik.Communication.Parameters;

namespace QuavoVik.Communication.Interface
{
    public interface IScaleParameters
    {
        string GroupName { get; }
        IParameter Unit { get; }
        IParameter UserSpecificMin { get; }
        IParameter UserSpecificMax { get; }

        bool IsUserSpecific(string text);

        bool IsActive { get; }
    }
}
