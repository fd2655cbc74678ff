/*
 * Type codes 0 through 7 for dump values, stored as one byte.
 */
namespace Evvodor.Lanlebex.Commanding.Dump
{
    public enum DumpDataType : byte
    {
        UInt8,
        UInt16,
        UInt32,
        Int8,
        Int16,
        Int32,
        Float32,
        Float64
    }
}
