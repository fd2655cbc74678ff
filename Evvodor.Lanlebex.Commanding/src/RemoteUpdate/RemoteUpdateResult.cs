/*
 * Remote update result codes read as one byte, where 0x00 means success and the other values name
 * failures.
 */
namespace Evvodor.Lanlebex.Commanding.RemoteUpdate
{
    public enum RemoteUpdateResult : byte
    {
        Success = 0x00,
        NoServiceFound = 0x01,
        ServiceBusy = 0x02,
        CorruptRequest = 0x03,
        CorruptRequestBundleNotFound = 0x04,
        ProhibitedByApplication = 0x3a
    }
}
