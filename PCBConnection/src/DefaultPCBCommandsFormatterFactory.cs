namespace PCBConnection
{
	/// <summary>
	/// Creates the built-in command formatters over a connection made by ConnectionFactory.
	/// </summary>
	public static class DefaultPCBCommandsFormatterFactory
	{
		/// <summary>
		/// Creates a formatter of the given kind; it subscribes to con's received data at once.
		/// </summary>
		/// <exception cref="ConnectionException">The kind is not one of DefaultPCBCommandsFormatters.</exception>
		public static IDefaultPCBCommandsFormatter CreateDefaultPCBCommandsFormatter(DefaultPCBCommandsFormatters formatter,
			IByteSenderReceiver con)
		{
			switch (formatter)
			{
				case DefaultPCBCommandsFormatters.ExtendedAddressing_8BitsCount:
					return new ExtendedAddressingPCBCommandsFormatter(con, 1);
				case DefaultPCBCommandsFormatters.ExtendedAddressing_16BitsCount:
					return new ExtendedAddressingPCBCommandsFormatter(con, 2);
				default:
					throw new ConnectionException("DefaultPCBCommandsFormatterFactory: Invalid formatter was specified.");
			}
		}
	}
}
