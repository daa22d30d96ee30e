/*
 * Gives a fixed 10-byte buffer five named fields of two bytes each. Every property calls
 * initialize first, so the buffer is created on first use and a default struct can be read or
 * written without setup. Boolean and 16-bit values are packed into or out of their byte pair in
 * place. A copy of the struct made after the buffer exists shares the same array, while a copy
 * made before then creates its own array.
 */
namespace Calveria
{
    public struct AirFuel_struct
    {
        private const int _enable_startbyte = 0;
        private const int _enable_bytes = 2;

        private const int _PulseWidth_startbyte = 2;
        private const int _PulseWidth_bytes = 2;

        private const int _KpUp_startbyte = 4;
        private const int _KpUp_bytes = 2;

        private const int _KpDown_startbyte = 6;
        private const int _KpDown_bytes = 2;

        private const int _step_startbyte = 8;
        private const int _step_bytes = 2;

        /// <summary>
        /// The last field ends the layout, so the buffer size is 8 + 2 = 10 bytes.
        /// </summary>
        public const int _total_bytes = _step_startbyte + _step_bytes;

        public byte[] Air_Fuel_array;

        public void initialize()
        {
            // This does nothing when an array is already assigned, so an array placed in
            // Air_Fuel_array from outside is used as it is.
            if (Air_Fuel_array == null) Air_Fuel_array = new byte[_total_bytes];
        }

        /// <summary>
        /// Reading returns true if either byte is nonzero, so a stored 0x0100 also reads as true.
        /// Writing always stores 0x00 in the first byte and 1 or 0 in the second.
        /// </summary>
        public bool enable { get { initialize(); return ((Air_Fuel_array[0] != 0) || (Air_Fuel_array[1] != 0)); } set { initialize(); Air_Fuel_array[0] = 0x00; Air_Fuel_array[1] = value ? (byte)1 : (byte)0; } }
        public ushort PulseWidth { get { initialize(); return clsTools.Bytes_to_Word16(Air_Fuel_array[_PulseWidth_startbyte + 0], Air_Fuel_array[_PulseWidth_startbyte + 1]); } set { initialize(); clsTools.Word16_to_Bytes(value, ref Air_Fuel_array[_PulseWidth_startbyte + 0], ref Air_Fuel_array[_PulseWidth_startbyte + 1]); } }
        public ushort KpUp { get { initialize(); return clsTools.Bytes_to_Word16(Air_Fuel_array[_KpUp_startbyte + 0], Air_Fuel_array[_KpUp_startbyte + 1]); } set { initialize(); clsTools.Word16_to_Bytes(value, ref Air_Fuel_array[_KpUp_startbyte + 0], ref Air_Fuel_array[_KpUp_startbyte + 1]); } }
        public ushort KpDown { get { initialize(); return clsTools.Bytes_to_Word16(Air_Fuel_array[_KpDown_startbyte + 0], Air_Fuel_array[_KpDown_startbyte + 1]); } set { initialize(); clsTools.Word16_to_Bytes(value, ref Air_Fuel_array[_KpDown_startbyte + 0], ref Air_Fuel_array[_KpDown_startbyte + 1]); } }
        public ushort step { get { initialize(); return clsTools.Bytes_to_Word16(Air_Fuel_array[_step_startbyte + 0], Air_Fuel_array[_step_startbyte + 1]); } set { initialize(); clsTools.Word16_to_Bytes(value, ref Air_Fuel_array[_step_startbyte + 0], ref Air_Fuel_array[_step_startbyte + 1]); } }
    }
}
