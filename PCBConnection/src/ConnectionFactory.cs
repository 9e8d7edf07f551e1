using System;

namespace PCBConnection
{
    /// <summary>
    /// Factory class to create connection instances.
    /// </summary>
    public static class ConnectionFactory
    {
        /// <summary>
        /// Creates a connection for communicating with the target device.
        /// </summary>
        /// <param name="connType">Connection type as specified in ConnectionTypes documentation.</param>
        /// <param name="connConf">Connection parameters for selected connection type. For each connection type please refer to the relative connection type class.</param>
        /// <returns>Returns IByteSenderReceiver object for operations with PCB connection</returns>
        /// <exception cref="ConnectionException">ConnectionException is thrown if requested connection parameters cannot be validated with selected connection type.</exception>
        public static IByteSenderReceiver CreateConnection(ConnectionTypes connType, PCBConnectionConfig connConf)
        {
            // Every branch wraps the physical link in a Connection, apart from Emulation, whose
            // EmulatedConnection also implements IEmulator so that recording works.
            IByteSenderReceiver byteSender;
            switch (connType)
            {
                case ConnectionTypes.SerialPort:
                    SerialPortConfig config = new SerialPortConfig();
                    // Enum.Parse throws when the configuration value is not a member name or
                    // number of the enum, and a missing key makes the indexer fail before that
                    // point.
                    config.BaudRate = (SerialPortConfig.BaudRatesEnum)Enum.Parse(typeof(SerialPortConfig.BaudRatesEnum)
                        , connConf["BaudRate"]);
                    config.ByteSize = (SerialPortConfig.ByteSizeEnum)Enum.Parse(typeof(SerialPortConfig.ByteSizeEnum)
                        , connConf["ByteSize"]);
                    config.Parity = (SerialPortConfig.ParityEnum)Enum.Parse(typeof(SerialPortConfig.ParityEnum)
                        , connConf["Parity"]);
                    config.StopBits = (SerialPortConfig.StopBitsEnum)Enum.Parse(typeof(SerialPortConfig.StopBitsEnum)
                        , connConf["StopBits"]);
                    // PortName is taken as given, so an empty or wrong name fails only later, when
                    // the port is opened.
                    config.PortName = connConf["PortName"];
                    SerialPort port = new SerialPort(config);
                    byteSender = new Connection(port);
                    break;
                // The remaining link types are given the whole configuration and read their own
                // keys, so any errors in those keys come from their constructors.
                case ConnectionTypes.CP210x_USB:
                    CP210xUSB cp210 = new CP210xUSB(connConf);
                    byteSender = new Connection(cp210);
                    break;
                case ConnectionTypes.Tcp:
                    Tcp tcp = new Tcp(connConf);
                    byteSender = new Connection(tcp);
                    break;
                case ConnectionTypes.TcpOverSSH:
                    TcpOverSSH tcpOverSSH = new TcpOverSSH(connConf);
                    byteSender = new Connection(tcpOverSSH);
                    break;
                case ConnectionTypes.Emulation:
                    Emulation emul = new Emulation(connConf);
                    byteSender = new EmulatedConnection(emul);
                    break;
                default:
                    throw new ConnectionException("ConnectionFactory: Invalid connection type was specified.");
            }

            return byteSender;
        }

        /// <summary>
        /// Creates a connection for communicating with the target device.
        /// </summary>
        /// <param name="connDecorator">Connection decorator type as specified in ConnectionDecorators documentation.</param>
        /// <param name="wrapped">An already existing connection (unencrypted) that will be wrapped with the chiper.</param>
        /// <returns>Returns IByteSenderReceiver object for operations with PCB connection</returns>
        /// <exception cref="ConnectionException">ConnectionException is thrown if requested connection parameters cannot be validated with selected connection type.</exception>
        public static IByteSenderReceiver CreateConnection(ConnectionDecorators connDecorator, IByteSenderReceiver wrapped)
        {
            // The check runs before the switch, so a null wrapped connection fails even when the
            // decorator value is invalid.
            if (wrapped == null)
                throw new ArgumentNullException("wrapped");

            IByteSenderReceiver byteSender;
            switch (connDecorator)
            {
                case ConnectionDecorators.TEA_Encryption:
                    // Wraps the existing connection without opening or replacing it; the wrapped
                    // connection stays in use underneath.
                    byteSender = new TEAByteSenderReceiver(wrapped);
                    break;
                default:
                    throw new ConnectionException("ConnectionFactory: Invalid connection decorator was specified.");
            }

            return byteSender;
        }    
    }
}
