/*
 * Handler signatures for device information, online data for all symbols, and single symbol
 * information.
 */
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;

namespace MELTAZA.LANLEBEX.Pnp
{
	/// <summary>
	/// Sender is a VirtualDevice here, unlike the PnpDevice senders below.
	/// </summary>
	public delegate void NewDeviceInformationReceivedEventHandler(VirtualDevice sender, DeviceInformation info);

	public delegate void OnlineDataForAllSymbolsReceivedEventHandler(PnpDevice sender, PnpSymbolInfoItemCollection items);

	public delegate void NewSymbolInfoReceivedEventHandler(PnpDevice sender, PnpSymbolInfo info);
}
