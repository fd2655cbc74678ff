namespace MELTAZA.LANLEBEX.Pnp {
	public enum PnpCmd
	{
		/// <summary>
		/// CommandOffset equals AppCmdOffset, so these codes are read relative to that base.
		/// </summary>
		CommandOffset = 1500,
		DeviceInfo = 0,
		SymbolInformation = 1,
		EnableSymbolAutoSend = 2,
		SymbolData = 3,
		SetVersion = 6,
		Reset = 7,
		AllSymbolData = 8,
		SlavePassthrough = 9,
		/// <summary>
		/// The names PnpDevice sends and receives under, each another name of a code above; the
		/// device information request doubles as the alive message.
		/// </summary>
		DeviceInformation = DeviceInfo,
		Alive = DeviceInfo,
		GetSymbolInformation = SymbolInformation,
		EnAutoSendForSymbol = EnableSymbolAutoSend,
		WriteSymbolData = SymbolData,
		WriteDeviceInformation = SetVersion,
		ModBusPassThrough = SlavePassthrough
	}
}
