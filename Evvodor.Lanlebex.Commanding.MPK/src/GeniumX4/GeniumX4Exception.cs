/*
 * Exception for GeniumX4 failures that can carry an InterfaceError code and a slider key besides
 * the usual message and inner exception.
 */
namespace Evvodor.Lanlebex.Commanding.MPK.GeniumX4
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    [ExcludeFromCodeCoverage]
    public class GeniumX4Exception : Exception
    {
        public GeniumX4Exception() : base() { }

        public GeniumX4Exception(string message) : base(message) { }

        public GeniumX4Exception(string message, int sliderKey, InterfaceError error) : base(message)
        {
            SliderKey = sliderKey;
            ErrorCode = error;
        }

        public GeniumX4Exception(string message, Exception innerException) : base(message, innerException) { }
        public InterfaceError ErrorCode { get; set; }
        /// <summary>
        /// Nullable, so it stays null unless the constructor taking a slider key sets it; ErrorCode
        /// otherwise keeps its default value.
        /// </summary>
        public int? SliderKey { get; set; }
    }
}
