/*
 * Enumerates connection decorator kinds; its single member names TEA encryption.
 */
namespace PCBConnection
{
	public enum ConnectionDecorators
	{
		TEA_Encryption
	}
}
