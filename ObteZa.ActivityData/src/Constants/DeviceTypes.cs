/*
 * Fixed integer codes for device kinds, with Unknown as the zero default value.
 */
#pragma warning disable SA1649 // File name must match first type name

namespace ObteZa.ActivityData.Constants
  {
  /// <summary>
  /// Device type.
  /// </summary>
  public enum DeviceTypes
    {
    Unknown = 0,

    Genium = 1,

    GeniumX4 = 2,

    CLeg = 3,

    Aos = 4
    }
  }
