// Stand-in for the maker's COM firmware loader (GPanelLoaderLib.LoaderInterfaceClass), which cannot
// be had. It checks its arguments and answers, through the ref error, as the loader does when no
// panel answers its bootloader: nothing is programmed.
namespace GPanelLoaderLib
{
	public class LoaderInterfaceClass
	{
		public const uint LDR_INVALID_SLAVE_ADDRESS = 2;
		public const uint LDR_FAILED_PORT_OPEN = 9;
		public const uint LDR_GPANEL_RESPONSE_FAILED = 16;

		public uint LastSlaveAddress;
		public uint LastPort;

		public void StartLoaderInterface(uint slaveAddress, uint port, uint mode, string text, string setString, ref uint error)
		{
			LastSlaveAddress = slaveAddress;
			LastPort = port;
			if (slaveAddress < 1 || slaveAddress > 247)
				error = LDR_INVALID_SLAVE_ADDRESS;
			else if (port < 1)
				error = LDR_FAILED_PORT_OPEN;
			else
				error = LDR_GPANEL_RESPONSE_FAILED;
		}
	}
}
