/*
 * Probes serial ports COM1 to COM7 through the shared clsGlobal.Modbus_comm.clsComm object to tell
 * modems from direct connections. It sends an AT command to each port and treats any reply as a
 * modem. A text label is added to port_list for each port, and modem port numbers are stored in
 * clsGlobal.m_modem_port_list.
 */
using System;
using System.IO.Ports;
using System.Collections;


namespace Calveria
{
    public class clsPort
    {
        #region initialization
        public static byte current_serial_port;  //current com port
        public static byte current_modem_port;  //current com port
        public System.Collections.ArrayList port_list = new System.Collections.ArrayList();
        /// <summary>
        /// Index of the next free slot in clsGlobal.m_modem_port_list; it is not reset between
        /// calls on the same instance.
        /// </summary>
        private byte modem_count = 0;
        #endregion

        public clsPort()
        {
        }

        public void Detect_modem_port()
        {

            for (byte i = 1; i < 8; i++)
            {
                try
                {

                    clsGlobal.Modbus_comm.clsComm.CommPort = i;
                    if (clsGlobal.Modbus_comm.clsComm.PortOpen == false)
                    {
                        clsGlobal.Modbus_comm.clsComm.PortOpen = true;
                    }

                    // AT plus a carriage return (char 13); any bytes that come back count as a
                    // modem reply.
                    clsGlobal.Modbus_comm.clsComm.Output = "AT" + Convert.ToChar(13);

                    // Gives the device time to answer before the input buffer is checked.
                    System.Threading.Thread.Sleep(400);
                    if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
                    {
                        port_list.Add("Modem Port COM" + i.ToString());
                        // If COM3 and COM5 answer, slots 0 and 1 hold 3 and 5.
                        clsGlobal.m_modem_port_list[modem_count] = i;
                        modem_count++;
                    }
                    else
                    {
                        port_list.Add("Direct Connect Port COM" + i.ToString());
                    }
                    if (clsGlobal.Modbus_comm.clsComm.PortOpen == true)
                    {
                        clsGlobal.Modbus_comm.clsComm.PortOpen = false;
                    }
                }
                // When Serial Port doesn't present
                catch (Exception e)
                {
                    // Any failure, such as a port that is not present, is swallowed, and that port
                    // gets no port_list entry if it fails before one is added.
                    e.ToString();
                }
            }
        }
    }
}
