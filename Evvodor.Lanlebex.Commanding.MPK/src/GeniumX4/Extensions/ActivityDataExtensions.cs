#if DEVICE_CLIENT_X4

using System;
using Evvodor.Lanlebex.Commanding.LogData.ActivityData;

namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4.Extensions
{
    public static class ActivityDataExtensions
    {
        private static readonly DateTime baseDateTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long? GetValueAsLong(this IActivityDataItemValue value)
        {
            if (value.Value == null) { return null; }

            switch (value.DataType)
            {
                case Lanlebex.Commanding.LogData.LogDataType.U8:
                    if (value.TryGettingRefinedValue(out byte u8)) { return u8; }
                    break;
                case Lanlebex.Commanding.LogData.LogDataType.U16:
                    if (value.TryGettingRefinedValue(out ushort u16)) { return u16; }
                    break;
                case Lanlebex.Commanding.LogData.LogDataType.U32:
                    if (value.TryGettingRefinedValue(out uint u32)) { return u32; }
                    break;
                case Lanlebex.Commanding.LogData.LogDataType.S8:
                    if (value.TryGettingRefinedValue(out sbyte s8)) { return s8; }
                    break;
                case Lanlebex.Commanding.LogData.LogDataType.S16:
                    if (value.TryGettingRefinedValue(out short s16)) { return s16; }
                    break;
                case Lanlebex.Commanding.LogData.LogDataType.S32:
                    if (value.TryGettingRefinedValue(out int s32)) { return s32; }
                    break;
                case Lanlebex.Commanding.LogData.LogDataType.F32:
                case Lanlebex.Commanding.LogData.LogDataType.F64:
                    throw new ArgumentException("Floating Point Number LogDataTypes are currently not supported");
                default:
                    throw new ArgumentOutOfRangeException("DataType");
            }

            return null;
        }

        public static DateTime AsUtcTime(this uint value)
        {
            return baseDateTime.AddSeconds(value);
        }
    }
}
#endif
