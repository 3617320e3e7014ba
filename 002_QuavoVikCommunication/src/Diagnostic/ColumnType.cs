// ReSharper disable once CheckNamespace

namespace QuavoVik.Communication.Diagnostic
{
    /// <summary>
    /// Thirteen of its sixteen columns mirror an IParameter member (Min for MinValue, Volatile for
    /// IsNonVolatile); FullName, DiagnosticName and Description do not.
    /// </summary>
    internal enum ColumnType
    {
        Name,
        Id,
        FullName,
        DataType,
        Value,
        Min,
        Max,
        Default,
        NumberOfElements,
        State,
        Options,
        Volatile,
        Access,
        EnumStrings,
        DiagnosticName,
        Description,
    }
}
