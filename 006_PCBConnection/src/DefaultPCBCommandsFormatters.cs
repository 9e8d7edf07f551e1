namespace PCBConnection
{
	/// <summary>
	/// Built-in command formats, differing only in count field width.
	/// </summary>
	public enum DefaultPCBCommandsFormatters
	{
		ExtendedAddressing_8BitsCount,
		ExtendedAddressing_16BitsCount
	}
}
