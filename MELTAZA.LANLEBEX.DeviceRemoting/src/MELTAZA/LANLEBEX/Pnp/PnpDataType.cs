namespace MELTAZA.LANLEBEX.Pnp
{
	/// <summary>
	/// Type codes for symbol values; the byte width of each value follows from its type.
	/// </summary>
	public enum PnpDataType
	{
		/// <summary>
		/// 8 Bit unsigned integer
		/// </summary>
		Byte = 0,
		/// <summary>
		/// 16 Bit unsigned integer
		/// </summary>
		UInt16 = 1,
		/// <summary>
		/// 32 Bit unsigned integer
		/// </summary>
		UInt32 = 2,
		/// <summary>
		/// String type - typically array of 8 bit chars
		/// </summary>
		String = 3,
		/// <summary>
		/// 16 Bit signed integer
		/// </summary>
		Int16 = 4,
		/// <summary>
		/// 32 Bit signed integer
		/// </summary>
		Int32 = 5,
		/// <summary>
		/// Single ( floatingpoint 32 Bit)
		/// </summary>
		Single = 6,
		/// <summary>
		/// Double ( floatingpoint 64 Bit)
		/// </summary>
		Double = 7
	}
}
