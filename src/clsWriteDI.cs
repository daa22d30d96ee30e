using System;
using System.Windows.Forms;
using System.Threading;
using System.Timers;

namespace Calveria
{
    public class clsWriteDI
    {
        public delegate void Write_DI_one();
        public delegate void Write_DI_Finish();
        public Write_DI_one write_DI;
        public Write_DI_Finish write_all_DI;

        uint cur_crit_start;
        uint cur_prom_start;


        byte DI_NCA_No = 0;
        byte DI_CA_No = 0;
        byte pac_CA = 0;

        bool isH;

        int max_DI_NCA_pac;
        int DI_Crit_size;

        int max_CA_pac;
        int last_CA_len;

        byte err_count = 0;
        System.Timers.Timer time_out = new System.Timers.Timer(1100);

        private void time_out_Elapsed(object sender, ElapsedEventArgs e)
        {
            time_out.Stop();          
            err_count++;
            clsGlobal.Modbus_comm.clsComm.InBufferCount = 0;
            if (err_count < clsGlobal.MAX_ERR_COUNT)
            {
                if (pac_CA != 1 && isH && DI_NCA_No == max_DI_NCA_pac)
                    Write_DI_CFG_NCA_Last();
                else if (pac_CA != 1)
                    Write_DI_CFG_NCA();
                else if (DI_CA_No == max_CA_pac)
                    write_last_CA();
                else
                    Write_DI_CFG_CA();
            }
        }

        public clsWriteDI() { time_out.Elapsed += new ElapsedEventHandler(time_out_Elapsed); }
        public clsWriteDI(Write_DI_one d1, Write_DI_Finish d2) : this()
        {
            write_DI = d1;
            write_all_DI = d2;

            DI_Crit_size = (int)clsGlobal.vtag("DI_Chan_Crit_size");
            max_CA_pac = (clsGlobal.DI_CHANNEL_MAX - 1) / DI_Crit_size;
            last_CA_len = (clsGlobal.DI_CHANNEL_MAX - 1) % DI_Crit_size + 1;

            isH = clsGlobal.isHPanel();
            if (isH)
                max_DI_NCA_pac = clsGlobal.DI_CHANNEL_MAX / 2;
            else
                max_DI_NCA_pac = clsGlobal.DI_CHANNEL_MAX / 2 - 1;
        }
        public void Start_Write_NCA()
        {
            pac_CA = 0;
            set_current_ver_addr_DI();
            Write_DI_CFG_NCA();
            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(clsComm_OnComm_NCA);
        }
        public void Start_Write_CA()
        {
            pac_CA = 1;
            Write_DI_CFG_CA();

            clsGlobal.Modbus_comm.clsComm.OnComm += new System.EventHandler(clsComm_OnComm_CA);

        }

        private void Write_DI_CFG_NCA()
        {
            uint modbus_ADDress = (uint)(cur_prom_start + (DI_NCA_No * 64));

            byte[] msg = Get_set_data(DI_NCA_No);

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, modbus_ADDress, 64, 2, msg);

            time_out.Start();
        }

        private byte[] Get_set_data(byte NCA_No)
        {
            byte[] msg = new byte[64];

            for (int i = 0; i < 2; i++)
            {
                byte chanin = (byte)(NCA_No * 2 + i);

                int ptr = i * 32;

                clsTools.Word16_to_Bytes(clsGlobal.DINonCachedArray[chanin].ChannelID, ref msg[ptr], ref msg[ptr + 1]);
                ptr += 2;

                int c = clsGlobal.DINonCachedArray[chanin].DisplayText.Length;
                if (c > 20)
                    c = 20;
                char[] displaytext = clsGlobal.DINonCachedArray[chanin].DisplayText.ToCharArray(0, c);
                for (byte j = 0; j < c; j++)
                {
                    msg[ptr] = Convert.ToByte(displaytext[j]);
                    ptr++;
                }
                for (int j = c; j < 20; j++)
                {
                    msg[ptr] = 0x20;
                    ptr++;
                }
            }
            return msg;
        }

        public void set_current_ver_addr_DI()
        {
            cur_crit_start = clsModbus.curraddr("DI_Chan_Crit_start");
            cur_prom_start = clsModbus.curraddr("DI_Chan_Prom_start");
        }
        private void clsComm_OnComm_NCA(object sender, EventArgs e)
        {
            time_out.Stop();
            byte[] msg_rx = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            write_DI();
            if (DI_NCA_No < max_DI_NCA_pac)
            {
                DI_NCA_No++;
                if (isH)
                {
                    if (DI_NCA_No == max_DI_NCA_pac)
                        Write_DI_CFG_NCA_Last();
                    else
                        Write_DI_CFG_NCA();
                }
                else
                    Write_DI_CFG_NCA();
            }
            else
            {
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_NCA);
                DI_CA_No = 0;
                Start_Write_CA();
            }
        }

        private void clsComm_OnComm_CA(object sender, EventArgs e)
        {
            time_out.Stop();
            byte[] msg_rx = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (DI_CA_No < max_CA_pac)
            {
                DI_CA_No++;
                if (DI_CA_No == max_CA_pac)
                    write_last_CA();
                else
                    Write_DI_CFG_CA();
            }

            else
            {
                clsGlobal.Modbus_comm.clsComm.OnComm -= new System.EventHandler(clsComm_OnComm_CA);
                write_all_DI();
            }
        }

        private void write_last_CA()
        {
            uint Modbus_Address = (uint)(cur_crit_start + (DI_CA_No * 64));

            byte index = 0;
            byte chanin = (byte)(DI_CA_No * DI_Crit_size);
            byte[] msg = new byte[last_CA_len * DI_Crit_size];

            for (byte i = 0; i < last_CA_len; i++)
            {

                index = (byte)(i * DI_Crit_size);

                clsTools.Word16_to_Bytes(clsGlobal.DICachedArray[chanin + i].DelayTimeGT, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.DICachedArray[chanin + i].DelayTimeLT, ref msg[index], ref msg[index + 1]);
                index += 2;

                msg[index] = clsGlobal.DICachedArray[chanin + i].OpetionModes;
                index += 1;

                msg[index] = clsGlobal.DICachedArray[chanin + i].OpetionETLSCDS;

                index += 3;
            }

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Modbus_Address, (byte)(last_CA_len * DI_Crit_size), 2, msg);

            time_out.Start();
        }

        private void Write_DI_CFG_NCA_Last()
        {
            byte[] msg = new byte[32];
            uint Modbus_Address = (uint)(cur_prom_start + (DI_NCA_No * 64));

            int cc;

            byte chanin = 10;

            int ptr = 0;
            clsTools.Word16_to_Bytes(clsGlobal.DINonCachedArray[chanin].ChannelID, ref msg[ptr], ref msg[ptr + 1]);
            ptr += 2;

            cc = clsGlobal.DINonCachedArray[chanin].DisplayText.Length;
            if (cc > 20)
                cc = 20;
            char[] displaytext = clsGlobal.DINonCachedArray[chanin].DisplayText.ToCharArray(0, cc);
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
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Modbus_Address, 32, 2, msg);
            time_out.Start();
        }


        private void Write_DI_CFG_CA()
        {

            uint Modbus_Address = (uint)(cur_crit_start + (DI_CA_No * 64));

            byte index = 0;
            byte chanin = (byte)(DI_CA_No * DI_Crit_size);
            byte[] msg = new byte[64];

            for (byte i = 0; i < 8; i++)
            {

                index = (byte)(i * DI_Crit_size);

                clsTools.Word16_to_Bytes(clsGlobal.DICachedArray[chanin + i].DelayTimeGT, ref msg[index], ref msg[index + 1]);
                index += 2;

                clsTools.Word16_to_Bytes(clsGlobal.DICachedArray[chanin + i].DelayTimeLT, ref msg[index], ref msg[index + 1]);
                index += 2;

                msg[index] = clsGlobal.DICachedArray[chanin + i].OpetionModes;
                index += 1;

                msg[index] = clsGlobal.DICachedArray[chanin + i].OpetionETLSCDS;

                index += 3;
            }

            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Modbus_Address, 64, 2, msg);

            time_out.Start();
        }
    }
}
