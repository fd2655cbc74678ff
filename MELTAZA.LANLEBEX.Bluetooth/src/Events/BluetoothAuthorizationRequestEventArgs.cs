/*
 * Carries an authorization request from a data source, with flags telling handlers whether an
 * automatic reply is possible and whether a code is needed.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Events
{
    public class BluetoothAuthorizationRequestEventArgs : EventArgs
    {
        public IBluetoothDataSource Source { get; }
        public bool AutomaticReplyPossible { get; }
        public bool NeedsCode { get; }

        public string SourceAddress { get; }

        public BluetoothAuthorizationRequestEventArgs(IBluetoothDataSource source, bool automaticReplyPossible,
            bool needsCode)
        {
            Source = source;
            // The address is copied once here, so a later change to source.Address does not show
            // in these args.
            SourceAddress = source.Address;
            AutomaticReplyPossible = automaticReplyPossible;
            NeedsCode = needsCode;
        }

        /// <summary>
        /// This overload leaves Source null, so handlers given only an address must not read it.
        /// </summary>
        public BluetoothAuthorizationRequestEventArgs(string sourceAddress, bool automaticReplyPossible,
            bool needsCode)
        {
            SourceAddress = sourceAddress;
            AutomaticReplyPossible = automaticReplyPossible;
            NeedsCode = needsCode;
        }
    }
}
