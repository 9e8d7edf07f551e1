namespace PCBConnection
{
	/// <summary>
	/// Built-in command formats, differing only in count field width.
	/// </summary>
	public enum DefaultPCBCommandsFormatters
	{
		ExtendedAddressing_8BitsCount,
		ExtendedAddressing_16BitsCount,
		// VelviBex's name: 16 bits, since file-system blocks carry more than 255 bytes.
		DefaultFormatter = ExtendedAddressing_16BitsCount
	}
}
