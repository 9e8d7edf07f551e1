namespace WELLERO.Helpers
{
	/// <summary>
	/// Kind of value stored in a memory cell
	/// </summary>
	public enum MemCellValueType
	{
		/// <summary>
		/// Values are stored as integers, so existing members must keep their numbers.
		/// </summary>
		Unknown				= 0,
		Bit					= 1,
		Byte				= 2,
		Proc				= 3,
		Light				= 4,
		Temp				= 5,
		Lux					= 6,
		Time				= 7,
		ExtendedDateTime	= 8,
		ExtendedDate		= 9,
		ExtendedText8		= 10,
		ExtendedText16		= 11,
		ExtendedText24		= 12,
		ExtendedText32		= 13,
		ExtendedTempArray24	= 14
	}
}
