// Stand-in for the maker's COM firmware loader program (GPanelLoaderLib.LoaderInterfaceClass), which
// cannot be had. It checks its arguments and, as the loader does when no panel answers its bootloader,
// reports the failure to the user and through the ref error: nothing is programmed.
namespace GPanelLoaderLib
{
	using System.Windows.Forms;

	public class LoaderInterfaceClass
	{
		public const uint LDR_INVALID_SLAVE_ADDRESS = 2;
		public const uint LDR_FAILED_PORT_OPEN = 9;
		public const uint LDR_GPANEL_RESPONSE_FAILED = 16;

		public void StartLoaderInterface(uint slaveAddress, uint port, uint mode, string text, string setString, ref uint error)
		{
			string message;
			if (slaveAddress < 1 || slaveAddress > 247)
			{
				error = LDR_INVALID_SLAVE_ADDRESS;
				message = "Invalid slave address " + slaveAddress + ".";
			}
			else if (port < 1)
			{
				error = LDR_FAILED_PORT_OPEN;
				message = "Cannot open port COM" + port + ".";
			}
			else
			{
				error = LDR_GPANEL_RESPONSE_FAILED;
				message = "No panel answered the bootloader at slave address " + slaveAddress + " on COM" + port + ".";
			}
			MessageBox.Show(message + " Nothing was programmed.", "Firmware loader", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}
	}
}
