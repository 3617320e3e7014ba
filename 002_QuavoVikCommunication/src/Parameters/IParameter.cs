/*
 * Read-only view of one device parameter: id, name, type, current and display value, element
 * count, enum values, limits and default, access rights, state, options and bitmap, volatility and
 * password flags, with an event raised on value change.
 */
using System;
using System.Collections.Generic;

namespace QuavoVik.Communication.Parameters
{
    public interface IParameter
    {
        UInt32 Id { get; }
        string Name { get; }
        DataType DataType { get; }

        ParameterValue Value { get; }

        int NumberOfElements { get; }
        EnumValues EnumValues { get; }
        string DisplayValue { get; }
        ParameterValue MinValue { get; }
        ParameterValue MaxValue { get; }
        ParameterValue DefaultValue { get; }
        AccessRights AccessRights { get; }
        ParameterState State { get; }
        bool IsBitmap { get; }
        IEnumerable<string> GetBitmapStrings();
        bool IsNonVolatile { get; }
        ParameterOptions Options { get; }
        bool IsPassword { get; }

        event EventHandler ValueChanged;
    }
}
