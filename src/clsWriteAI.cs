using System;
using System.Windows.Forms;

namespace Calveria
{
    /// <summary>
    /// Sends the analog input configuration one Modbus write at a time. The non-cached phase goes
    /// to the AI_Chan_Prom_start area, then the cached phase goes to AI_Chan_Crit_start. Each next
    /// write is issued from the OnComm handler, so only one request is outstanding at a time.
    /// </summary>
    public class clsWriteAI
    {
        /// <summary>
        /// write_AI runs after every response in both phases. write_all_AI runs once, after the
        /// last cached-phase response.
        /// </summary>
        public delegate void Write_AI_one();
        public delegate void Write_AI_Finish();
        public Write_AI_one write_AI;
        public Write_AI_Finish write_all_AI;

        uint cur_crit_start;
        uint cur_prom_start;

        /// <summary>
        /// These are step counters. Each step covers two channels and moves the target address on
        /// by 64. AI_NCA_No is reset nowhere in this class, so it is 0 only on a new instance.
        /// </summary>
        byte AI_NCA_No = 0;
        byte AI_CA_No = 0;

        public clsWriteAI() { }
        public clsWriteAI(Write_AI_one d1, Write_AI_Finish d2)
        {
            write_AI = d1;
            write_all_AI = d2;
        }
        /// <summary>
        /// Start_Write_CA does not call this, so it relies on cur_crit_start having been set here
        /// through Start_Write_NCA.
        /// </summary>
        public void set_current_ver_addr_AI()
        {
            cur_crit_start = clsModbus.curraddr("AI_Chan_Crit_start");
            cur_prom_start = clsModbus.curraddr("AI_Chan_Prom_start");
        }

        public void Start_Write_NCA()
        {
            // The first write goes out before the handler is attached. Every later write is sent
            // from clsComm_OnComm_NCA when a response arrives.
            set_current_ver_addr_AI();
            Write_AI_CFG_NCA();
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(clsComm_OnComm_NCA);     
        }
        public void Start_Write_CA()
        {
            Write_AI_CFG_CA();
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(clsComm_OnComm_CA);
        }
        /// <summary>
        /// Starting from 0, this runs AI_CHANNEL_MAX / 2 + 1 times. With AI_CHANNEL_MAX of 8: steps
        /// 0 to 3 write channel pairs, step 4 writes the single channel 8, and the response after
        /// that switches to the cached phase.
        /// </summary>
        private void clsComm_OnComm_NCA(object sender, EventArgs e)
        {
            byte[] msg_rx = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            write_AI();
            if (AI_NCA_No < (clsGlobal.AI_CHANNEL_MAX / 2))
            {
                AI_NCA_No++;
                if (AI_NCA_No == (clsGlobal.AI_CHANNEL_MAX / 2))
                    Write_AI_CFG_NCA_Last();
                else
                    Write_AI_CFG_NCA();
            }
            else
            {
                // A new delegate removes the handler because delegates compare equal by target and
                // method. Without this, the NCA handler would also fire on every cached-phase
                // response.
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_NCA);
                // Reset so the cached phase starts at its first pair even if the counter was left
                // advanced.
                AI_CA_No = 0;
                Start_Write_CA();
            }
        }

        /// <summary>
        /// Same layout as one slot of Write_AI_CFG_NCA, but only for channel AI_NCA_No * 2. The
        /// address still steps 64 per counter, so step 4 writes at cur_prom_start + 256.
        /// </summary>
        private void Write_AI_CFG_NCA_Last()
        {
            uint Modbus_Address = (uint)(cur_prom_start + (AI_NCA_No * 64));
            
            // The 32-byte record holds ChannelID at bytes 0-1, DisplayText at 2-21 and Units at
            // 22-27. Bytes 28-31 stay zero.
            byte[] msg = new byte[32];

            byte ptr=0;
            int cc;

            byte chanin = (byte)(AI_NCA_No * 2);
           
            ptr = 0;
            clsTools.Word16_to_Bytes(clsGlobal.AnalogNonCachedArray[chanin].ChannelID, ref msg[ptr], ref msg[ptr + 1]);
            ptr += 2;

            // Text longer than 20 characters is cut, and shorter text is padded with spaces
            // (0x20). A null DisplayText throws here.
            cc = clsGlobal.AnalogNonCachedArray[chanin].DisplayText.Length;             
            if (cc > 20)
                cc = 20;
            char[] displaytext = clsGlobal.AnalogNonCachedArray[chanin].DisplayText.ToCharArray(0, cc);

            for (byte j = 0; j < cc; j++)
            {
                // Convert.ToByte(char) throws OverflowException for characters above U+00FF.
                msg[ptr] = Convert.ToByte(displaytext[j]);
                ptr++;
            }
            for (int j = cc; j < 20; j++)
            {
                msg[ptr] = 0x20;
                ptr++;
            }

            // Units is cut or space-padded to exactly 6 bytes, the same way as DisplayText.
            cc = clsGlobal.AnalogNonCachedArray[chanin].Units.Length;     
            if (cc > 6)
                cc = 6;
            displaytext = clsGlobal.AnalogNonCachedArray[chanin].Units.ToCharArray(0, cc);

            for (byte j = 0; j < cc; j++)
            {
                msg[ptr] = Convert.ToByte(displaytext[j]);
                ptr++;
            }
            for (int j = cc; j < 6; j++)
            {
                msg[ptr] = 0x20;
                ptr++;
            }

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Modbus_Address, 32, 2, msg);
        }

        /// <summary>
        /// Packs channels AI_NCA_No * 2 and AI_NCA_No * 2 + 1 into one 64-byte message, each in its
        /// own 32-byte slot.
        /// </summary>
        private void Write_AI_CFG_NCA()
        {

            uint Modbus_Address = (uint)(cur_prom_start + (AI_NCA_No * 64));

            byte[] msg = new byte[64];  

            int cc,ptr;
            // The byte cast wraps if AI_NCA_No * 2 exceeds 255.
            byte chanin = (byte)(AI_NCA_No * 2);
            for (int i = 0; i < 2; i++)
            {
                ptr = i * 32;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogNonCachedArray[chanin + i].ChannelID, ref msg[ptr], ref msg[ptr + 1]);
                ptr += 2;

                cc = clsGlobal.AnalogNonCachedArray[chanin + i].DisplayText.Length;             
                    if (cc > 20)
                        cc = 20;
                char[] displaytext = clsGlobal.AnalogNonCachedArray[chanin + i].DisplayText.ToCharArray(0, cc);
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
                cc = clsGlobal.AnalogNonCachedArray[chanin + i].Units.Length;     
                if (cc > 6)
                    cc = 6;
                displaytext = clsGlobal.AnalogNonCachedArray[chanin + i].Units.ToCharArray(0, cc);
                for (byte j = 0; j < cc; j++)
                {
           
                        msg[ptr] = Convert.ToByte(displaytext[j]);
                        ptr++;
                }
                for (int j = cc; j < 6; j++)
                {
                        msg[ptr] = 0x20;
                        ptr++;
                }
            }

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Modbus_Address, 64, 2, msg);
        }


        /// <summary>
        /// Mirrors clsComm_OnComm_NCA, except that the final response unhooks the handler and
        /// reports completion through write_all_AI.
        /// </summary>
        private void clsComm_OnComm_CA(object sender, EventArgs e)
        {
            byte[] msg_rx = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            write_AI();
            if (AI_CA_No < clsGlobal.AI_CHANNEL_MAX / 2)
            {
                AI_CA_No++;
                if (AI_CA_No == clsGlobal.AI_CHANNEL_MAX / 2)
                    Write_AI_CFG_CA_last();
                else
                    Write_AI_CFG_CA();
            }
            else
            {
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_CA);
                write_all_AI();
            }
        }

      
            


        /// <summary>
        /// Each cached record fills its 32-byte slot exactly. 13 words take offsets 0-25, then 6
        /// single bytes take offsets 26-31, so Delay_spec lands on offset 31.
        /// </summary>
        private void Write_AI_CFG_CA()
        {

            
            uint Modbus_Address = (uint)(cur_crit_start + (AI_CA_No * 64));

            byte index = 0;
            byte chanin = (byte)(AI_CA_No * 2);
            byte[] msg = new byte[64];

            for (byte i = 0; i < 2; i++)
            {

                // index is a byte, and the largest offset written, 32 + 31 = 63, fits.
                index = (byte)(i * 32);
                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].EventSetpoint, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].Coefficients1, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].Coefficients2, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].Coefficients3, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].Calibration, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].Scaling, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].DelayTimeGT, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].DelayTimeLT, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].SetptGT1, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].SetptLT1, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].SetptGT2, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].SetptLT2, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin + i].Hysteresis, ref msg[index], ref msg[index + 1]);
                index += 2;

                msg[index] = clsGlobal.AnalogCachedArray[chanin + i].SetptType;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin + i].Function;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin + i].AnalogAssign;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin + i].OpetionModes;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin + i].OpetionETLSCDS;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin + i].Delay_spec;
            }

          

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Modbus_Address, 64, 2, msg);
        }


        /// <summary>
        /// Single-channel variant for the final step. It writes only channel AI_CA_No * 2, as a
        /// 32-byte message at cur_crit_start + AI_CA_No * 64.
        /// </summary>
        private void Write_AI_CFG_CA_last()
        {

            uint Modbus_Address = (uint)(cur_crit_start + (AI_CA_No * 64));

            byte index = 0;

            byte chanin = (byte)(AI_CA_No * 2);
            byte[] msg = new byte[32] ; 
            
                index = 0;
                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].EventSetpoint, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].Coefficients1, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].Coefficients2, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].Coefficients3, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].Calibration, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].Scaling, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].DelayTimeGT, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].DelayTimeLT, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].SetptGT1, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].SetptLT1, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].SetptGT2, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].SetptLT2, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[chanin].Hysteresis, ref msg[index], ref msg[index + 1]);
                index += 2;

                msg[index] = clsGlobal.AnalogCachedArray[chanin].SetptType;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin].Function;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin].AnalogAssign;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin].OpetionModes;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin].OpetionETLSCDS;
                index += 1;

                msg[index] = clsGlobal.AnalogCachedArray[chanin].Delay_spec;


            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Modbus_Address, 32, 2, msg);
        }



    }
}
