using System;
using System.Timers;

namespace Calveria
{
    public class clsReadAllDisplayText
    {
        public delegate void NotifyOne();
        public delegate void Read_All();

        protected Read_All read_all;
        protected NotifyOne prog_notify;

        private Byte[] buff_recv ;

        byte DI_NCA_No = 0;
        byte AI_NCA_No = 0;
        byte DO_NCA_No = 0;


        UInt32 cur_prom_start_AI;
        UInt32 cur_prom_start_DI;
        UInt32 cur_prom_start_DO;


        private const byte CURRENT_S_DI = 0;
        private const byte CURRENT_S_AI = 1;
        private const byte CURRENT_S_DO = 2;


        System.Timers.Timer time_out = new System.Timers.Timer(1100);
        byte pac_s;


        public clsReadAllDisplayText() { }
        public clsReadAllDisplayText(Read_All d,NotifyOne d1)
        {
            read_all = d;
            prog_notify = d1;
            //Ìí¼Óõç×ÓÇ©Ãû³ÆµÄÊ±ºòÐèÒªÔÚÕâÀïÉèÖÃÏÂ×î´óºÍ×îÐ¡µÄµØÖ·ºÍ³ÌÐò¼ÆÊýÆ÷¡£
            set_current_ver_addr();
        }

        #region:¾ÖÐøµØÖ·Ë¢ÐÂ
        /// <summary>
        /// ÉèÖÃµ±Ç°ÐÅµÀÃû³ÆµÄÆðÊ¼µØÖ·
        /// </summary>
        public void set_current_ver_addr()
        {
            cur_prom_start_AI = clsModbus.curraddr("AI_Chan_Prom_start");
            cur_prom_start_DI = clsModbus.curraddr("DI_Chan_Prom_start");
            cur_prom_start_DO = clsModbus.curraddr("DO_Chan_Prom_start");
        }
        #endregion
        #region:¿ªÊ¼½ÓÊÕÊý×Ý
        /// <summary>
        /// ¶ÁÈ¡Êý×ÝµÄ¾ßÌåÊµÏÖ,¿ªÊ¼µÚÒ»°ü£¬ÔÚ½ÓÊÕµ½Ò»°üÐÅÏ¢ºóÊ§È¥×÷Óá£
        /// ³É¹¦¶ÁÈ¡½ÓÊÕµ½µÄÐÅÏ¢½ø¶ÁÈ¡³ÌÐòÉè¼ÆºÃµÄµØÖ·¿Õ¼äÖÐ£¬
        /// ·ñÔòÖØÐÂ·¢ËÍÇëÇó°ü¡£¶Á³ö´íÐÅÏ¢£¬Èç:´®¿Ú³¬Ê±µÈ¡£
        /// </summary>
        public void Start_Read_DI()
        {
            pac_s = CURRENT_S_DI;
            UInt32 addr = (UInt32)(cur_prom_start_DI + DI_NCA_No * 64);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new byte[0]);
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_DI);
            time_out.Start();
            time_out.Elapsed += new ElapsedEventHandler(time_out_Elapsed);
        }
        private void Request_DI_CFG_NCA()
        {
            UInt32 addr = (UInt32)(cur_prom_start_DI + DI_NCA_No * 64);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new byte[0]);
            time_out.Start();
        }

        private void clsComm_OnComm_DI(Object sender, EventArgs e)
        {
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                buff_recv = (Byte[])clsGlobal.Modbus_comm.clsComm.Input;
                if (clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID) == 0)
                {
                    time_out.Stop();
                    updateDI_NCA();
                    prog_notify.Invoke();
                    if (DI_NCA_No < clsGlobal.vtag("DI_Chan_Crit_count") / 2 - 1)
                    {
                        DI_NCA_No++;
                        Request_DI_CFG_NCA();
                    }
                    else
                    {
                        clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_DI);
                        Request_AI_CFG_NCA();
                    }
                }
                else
                {
                    Request_DI_CFG_NCA();
                }
            }
        }
        public void Request_AI_CFG_NCA()
        {
            pac_s = CURRENT_S_AI;
            UInt32 addr = (UInt32)(cur_prom_start_AI + AI_NCA_No * 64);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new Byte[0]);
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_AI);
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_AI);
            time_out.Start();
        }

        private void clsComm_OnComm_AI(Object sender, EventArgs e)
        {
            UInt32 addr = (UInt32)(cur_prom_start_AI + AI_NCA_No * 64);
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                buff_recv = (Byte[])clsGlobal.Modbus_comm.clsComm.Input;
                if (clsGlobal.Modbus_comm.Valid_Resp(buff_recv, clsGlobal.curSID, 20) == 0)
                {
                    time_out.Stop();
                    updateAI_NCA();
                    prog_notify.Invoke();
                    if (AI_NCA_No < clsGlobal.vtag("AI_Chan_Crit_count") / 2)
                    {
                        AI_NCA_No++;
                        addr = (UInt32)(cur_prom_start_AI + AI_NCA_No * 64);
                        if (AI_NCA_No == clsGlobal.vtag("AI_Chan_Crit_count") / 2)
                        {
                            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 32, 1, new Byte[0]);
                        }
                        else
                        {
                            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new Byte[0]);
                        }
                        time_out.Start();
                        
                    }
                    else
                    {
                        clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_AI);
                        Start_Read_DO();
                    }
                }
                else
                {
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new Byte[0]);
                }
            }
        }
        public void Start_Read_DO()
        {
            pac_s = CURRENT_S_DO;
            Request_DO_CFG_NCA();
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_DO);
        }
        private void Request_DO_CFG_NCA()
        {
            UInt32 addr = (UInt32)(cur_prom_start_DO + DO_NCA_No * 64);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new byte[0]);
            time_out.Start();
        }

        private void clsComm_OnComm_DO(Object sender, EventArgs e)
        {
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            if (clsGlobal.Modbus_comm.clsComm.InBufferCount > 0)
            {
                buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
                if (clsGlobal.Modbus_comm.crc_validate(buff_recv) == 0)
                {
                    time_out.Stop();
                    updateDO_NCA();
                    prog_notify.Invoke();
                    if (DO_NCA_No < clsGlobal.vtag("DO_Chan_Prom_count") / 2 - 1)
                    {
                        DO_NCA_No++;
                        Request_DO_CFG_NCA();
                    }
                    else
                    {
                        clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_DO);
                        read_all.Invoke();
                    }
                }
            }
        }
        #endregion
        #region:Êý¾Ý¸üÐÂ
        //±¾¶Î³ÌÐòÊÇ¶ÁÈ¡Êý¾Ýºó¸üÐÂÄÚ´æ¡£
        private void updateAI_NCA()
        {
            short A_ch = (short)(AI_NCA_No * 2);
            for (short i = A_ch; i <= (A_ch + 1); i++)
            {
                if (i != clsGlobal.vtag("AI_Chan_Crit_count"))
                {
                    ushort id_pos = (ushort)(((i - A_ch) * 32) + 5 + 1);
                    clsGlobal.AnalogNonCachedArray[i].ChannelID = buff_recv[id_pos];
                    clsGlobal.AnalogNonCachedArray[i].DisplayText = GetString((byte)(i - A_ch), 20);
                    clsGlobal.AnalogNonCachedArray[i].Units = GetString((byte)(i - A_ch), 6);
                }
            }
        }

        private void updateDI_NCA()
        {
            short A_ch = (short)(DI_NCA_No * 2);
            byte i_de_off;
            byte i_page;
            for (short i = A_ch; i <= (A_ch + 1); i++)
            {
                i_page = (byte)(i - A_ch);
                i_de_off = (byte)(i_page * 32 + 5 + 1);
                clsGlobal.DINonCachedArray[i].ChannelID = buff_recv[i_de_off];
                clsGlobal.DINonCachedArray[i].DisplayText = GetString_DI((byte)(i - A_ch), 20);
            }
        }

        private void updateDO_NCA()
        {
            short DO_ch = (short)(DO_NCA_No * 2);
            byte i_de_off;
            byte i_page;
            for (short i = DO_ch; i <= (DO_ch + 1); i++)
            {
                i_page = (byte)(i - DO_ch);
                i_de_off = (byte)(i_page * 32 + 5 + 1);
                clsGlobal.DONonCachedArray[i].ChannelID = buff_recv[i_de_off];
                clsGlobal.DONonCachedArray[i].DisplayText = GetString_DI((byte)(i - DO_ch), 20);
            }
        }
        #endregion
        private string GetString_DI(byte position, byte str_len)
        {
            string temp = "";
            int mBytePos = 0;
            mBytePos = position * clsGlobal.DI_NCA_BYTES_LEN + 7;
            for (int i = 0; i < str_len; i++)
            {
                temp = temp + Convert.ToChar(buff_recv[mBytePos + i]);
            }
            return temp;
        }

        private string GetString(byte position, byte str_len)
        {
            string temp = "";
            int mBytePos = 0;
            switch (str_len)
            {
                case 6:
                    mBytePos = position * clsGlobal.AI_NCA_BYTES_LEN + 27;
                    break;
                case 20:
                    mBytePos = position * clsGlobal.AI_NCA_BYTES_LEN + 7;
                    break;

            }
            for (int i = 0; i < str_len; i++)
            {
                temp = temp + Convert.ToChar(buff_recv[mBytePos + i]);
            }
            return temp;
        }

        void time_out_Elapsed(object sender, ElapsedEventArgs e)
        {
            time_out.Stop();
            switch (pac_s)
            {
                case CURRENT_S_DI:
                    Request_DI_CFG_NCA();
                    break;
                case CURRENT_S_AI:
                    Request_AI_CFG_NCA();
                    break;
                case CURRENT_S_DO:
                    Request_DO_CFG_NCA();
                    break;
            }
            
        }
    }
}
