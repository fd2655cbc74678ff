/*
 * Handler shape for an exception raised by a data source; it passes the source and the exception.
 */
namespace MELTAZA.LANLEBEX.DeviceRemoting
{
    using System;

    public delegate void ExceptionOccurredEventHandler(IVirtualDataSource source, Exception ex);
}
