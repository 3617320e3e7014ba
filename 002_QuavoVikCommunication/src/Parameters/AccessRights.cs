/*
 * Describes which operations a parameter refuses, as flags that each deny one thing, and turns
 * them back into positive yes/no questions. A value of zero denies nothing, so every helper then
 * returns true.
 */
namespace QuavoVik.Communication.Parameters
{
    using System;

    [Flags]
    public enum AccessRights
    {
        NoGet = 1,
        NoSet = 2,
        NoInitialValue = 4,
        NoDefault = 8,
    }

    /// <summary>
    /// Each helper masks one deny bit and answers true when that bit is clear; e.g. NoGet|NoDefault
    /// (9) gives CanRead false and CanWrite true.
    /// </summary>
    public static class AccessRightsHelper
    {
        public static bool HasDefault(this AccessRights accessRights)
        {
            return (accessRights & AccessRights.NoDefault) == 0;
        }

        public static bool CanWrite(this AccessRights accessRights)
        {
            return (accessRights & AccessRights.NoSet) == 0;
        }

        public static bool HasInitialValue(this AccessRights accessRights)
        {
            return (accessRights & AccessRights.NoInitialValue) == 0;
        }

        public static bool CanRead(this AccessRights accessRights)
        {
            return (accessRights & AccessRights.NoGet) == 0;
        }
    }
}
