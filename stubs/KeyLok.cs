// Stand-in for the KEYLOK licence dongle library (KeyLokDongle.clsKeyLok). This machine has no
// dongle: IsPresent always answers false, and the other calls refuse, so the licence check holds.
namespace KeyLokDongle
{
	using System;

	public static class clsKeyLok
	{
		public static bool IsPresent()
		{
			return false;
		}

		public static void AuthorizeRead()
		{
			throw new InvalidOperationException("No KEYLOK dongle present");
		}

		public static ushort ReadSerialNo()
		{
			throw new InvalidOperationException("No KEYLOK dongle present");
		}

		public static ushort ReadRegister(int address)
		{
			throw new InvalidOperationException("No KEYLOK dongle present");
		}
	}
}
