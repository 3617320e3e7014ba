/*
 * Value types a parameter can carry: bool, signed and unsigned 8- to 64-bit integers, Float32,
 * Double and String.
 */
namespace QuavoVik.Communication.Parameters
{
    public enum DataType
    {
        Bool,
        UInt8,
        SInt8,
        UInt16,
        SInt16,
        UInt32,
        SInt32,
        UInt64,
        SInt64,
        Float32,
        Double,
        String
    }
}
