using System;
using System.Windows.Forms;

namespace Calveria
{
    /// <summary>
    /// Same two-phase scheme as clsWriteAI, for digital outputs. Step counts come from
    /// clsGlobal.vtag instead of a fixed maximum, and there is no single-channel final step.
    /// </summary>
    public class clsWriteDO
    {
        public delegate void Write_DO_one();
        public delegate void Write_DO_Finish();
        public Write_DO_one write_DO;
        public Write_DO_Finish write_all_DO;

        uint cur_crit_start;
        uint cur_prom_start;

        byte DO_NCA_No = 0;
        byte DO_CA_No = 0;

        public clsWriteDO() { }
        public clsWriteDO(Write_DO_one d1, Write_DO_Finish d2)
        {
            write_DO = d1;
            write_all_DO = d2;
        }
        /// <summary>
        /// Start_Write_CA uses the cur_crit_start set by this call, so this path must run first.
        /// </summary>
        public void Start_Write_NCA()
        {
            set_current_ver_addr_DO();
            Write_DO_CFG_NCA();
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(clsComm_OnComm_NCA);
        }
        public void Start_Write_CA()
        {
            Write_DO_CFG_CA();
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(clsComm_OnComm_CA);
        }

        /// <summary>
        /// Each 32-byte slot holds ChannelID at bytes 0-1 and DisplayText, cut or space-padded to
        /// 20 bytes, at 2-21. Bytes 22-31 stay zero. Convert.ToByte throws for characters above
        /// U+00FF.
        /// </summary>
        private void Write_DO_CFG_NCA()
        {
            uint Modbus_Address = (uint)(cur_prom_start + (DO_NCA_No * 64));

            byte[] msg = new byte[64];

            byte chanin = (byte)(DO_NCA_No * 2);

            for (int i = 0; i < 2; i++)
            {
                int ptr = i * 32;

                clsTools.Word16_to_Bytes(clsGlobal.DONonCachedArray[chanin + i].ChannelID, ref msg[ptr], ref msg[ptr + 1]);
                ptr += 2;

                int cc = clsGlobal.DONonCachedArray[chanin + i].DisplayText.Length;
                if (cc > 20)
                    cc = 20;
                char[] displaytext = clsGlobal.DONonCachedArray[chanin + i].DisplayText.ToCharArray(0, cc);
                for (byte j = 0; j < cc; j++)
                {
                    msg[ptr] = Convert.ToByte(displaytext[j]);
                    ptr++;
                }
                for (int j = cc; j < 20; j++)
                {
                    msg[ptr] = 0x20;
                    ptr++;
                }
            }

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Modbus_Address, 64, 2, msg);
        }

        public void set_current_ver_addr_DO()
        {
            cur_crit_start = clsModbus.curraddr("DO_Chan_Crit_start");
            cur_prom_start = clsModbus.curraddr("DO_Chan_Prom_start");
        }
        private void clsComm_OnComm_NCA(object sender, EventArgs e)
        {
            byte[] msg_rx = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            write_DO();

            // This uses integer division. A DO_Chan_Prom_count of 8 gives steps 0 to 3, four
            // messages of two channels each. An odd count leaves the last channel unwritten.
            if (DO_NCA_No < clsGlobal.vtag("DO_Chan_Prom_count") / 2 - 1)
            {
                DO_NCA_No++;
                Write_DO_CFG_NCA();
            }
            else
            {
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_NCA);
                // Reset so the cached phase starts at its first block.
                DO_CA_No = 0;
                Start_Write_CA();
            }
        }
        private void clsComm_OnComm_CA(object sender, EventArgs e)
        {
            byte[] msg_rx = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            // Each step covers eight channels, so a DO_Chan_Crit_count of 16 gives steps 0 and 1.
            // Unlike the non-cached phase, write_DO is not called per response here.
            if (DO_CA_No < clsGlobal.vtag("DO_Chan_Crit_count") / 8 - 1)
            {
                DO_CA_No++;
                Write_DO_CFG_CA();
            }
            else
            {
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_CA);
                write_all_DO();
            }
        }
        private void Write_DO_CFG_CA()
        {
            uint Modbus_Address = (uint)(cur_crit_start + (DO_CA_No * 64));

            byte index = 0;
            byte chanin = (byte)(DO_CA_No * 8);
            byte[] msg = new byte[64];

            for (byte i = 0; i < 8; i++)
            {

                // Each channel takes an 8-byte slot. Two words and three bytes fill offsets 0-6,
                // and offset 7 stays zero.
                index = (byte)(i * 8);

                clsTools.Word16_to_Bytes(clsGlobal.DOCachedArray[chanin + i].DelayTimeGT, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.DOCachedArray[chanin + i].DelayTimeLT, ref msg[index], ref msg[index + 1]);
                index += 2;

                msg[index] = clsGlobal.DOCachedArray[chanin + i].OptionModes;
                index += 1;

                msg[index] = clsGlobal.DOCachedArray[chanin + i].OptionETLSCDS;
                index += 1;

                msg[index] = clsGlobal.DOCachedArray[chanin + i].OutputAssign;
                index += 1;
            }

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Modbus_Address, 64, 2, msg);
        }



    }
}
