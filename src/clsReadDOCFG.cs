using System;
using System.Timers;

namespace Calveria
{
    public class clsReadDOCFG : IDisposable
    {
        public delegate void NotifyDelegate();
        public delegate void Write_Statue();
        public delegate void Write_Finish();
        public delegate void Read_back_OK();
        public delegate void Finish_DO();
        public delegate void timeout();

        protected NotifyDelegate owner;

        public Write_Statue write_one;
        public Write_Finish write_all;
        public Read_back_OK read_back_ok;

        protected Finish_DO DO_F;
        protected timeout timeout_notify;

        private byte[] buff_recv;

        private byte DO_NCA_No;
        private byte DO_CA_No;
       

        private byte current_ch_no;
        public byte Current_ChNo
        {
            get { return current_ch_no; }
            set { current_ch_no = value; }
        }
        private byte _type = 0;//¶ÁÈ¡DOÊ±¶Á²Ù×÷dispÐÅÏ¢»¹ÊÇÉèÖÃÐÅÏ¢ ---0±íÊ¾¶Á²Ù×÷£¬1±íÊ¾¸´º¦²Ù×÷

        private UInt32 cur_crit_start;
        private UInt32 cur_prom_start;

        byte err_count = 0;
        byte pac_CA = 0;
        int res_1 = 0;
        int res_2 = 0;

        System.Timers.Timer time_out = new System.Timers.Timer(1100);
        public clsReadDOCFG() { }
        public clsReadDOCFG(NotifyDelegate d, Finish_DO d1)
        {
            owner = d;
            DO_F = d1;
            //Ìí¼Óõç×ÓÇ©Ãû³ÆµÄÊ±ºòÐèÒªÔÚÕâÀïÉèÖÃÏÂ×î´óºÍ×îÐ¡µÄµØÖ·ºÍ³ÌÐò¼ÆÊýÆ÷¡£
            set_current_ver_addr_DO();
        }
        public clsReadDOCFG(NotifyDelegate d, Finish_DO d1, timeout time_out)
        {
            owner = d;
            DO_F = d1;
            timeout_notify = time_out;
            //Ìí¼Óõç×ÓÇ©Ãû³ÆµÄÊ±ºòÐèÒªÔÚÕâÀïÉèÖÃÏÂ×î´óºÍ×îÐ¡µÄµØÖ·ºÍ³ÌÐò¼ÆÊýÆ÷¡£
            set_current_ver_addr_DO();
        }

        public clsReadDOCFG(NotifyDelegate d, Finish_DO d1, timeout time_out,byte type)
        {
            owner = d;
            DO_F = d1;
            timeout_notify = time_out;
            _type = type;
            //Ìí¼Óõç×ÓÇ©Ãû³ÆµÄÊ±ºòÐèÒªÔÚÕâÀïÉèÖÃÏÂ×î´óºÍ×îÐ¡µÄµØÖ·ºÍ³ÌÐò¼ÆÊýÆ÷¡£
            set_current_ver_addr_DO();
        }

        public clsReadDOCFG(Write_Statue d, Write_Finish d1, Read_back_OK d2)
        {
            write_one = d;
            write_all = d1;
            read_back_ok = d2;
            set_current_ver_addr_DO();
        }

        public void set_current_ver_addr_DO()
        {
            cur_crit_start = clsModbus.curraddr("DO_Chan_Crit_start");
            cur_prom_start = clsModbus.curraddr("DO_Chan_Prom_start");
        }

        /// <summary>
        /// ¶ÁÈ¡Êý×ÝµÄ¾ßÌåÊµÏÖ,¿ªÊ¼µÚÒ»°ü£¬ÔÚ½ÓÊÕµ½Ò»°üÐÅÏ¢ºóÊ§È¥×÷Óá£
        /// ³É¹¦¶ÁÈ¡½ÓÊÕµ½µÄÐÅÏ¢½ø¶ÁÈ¡³ÌÐòÉè¼ÆºÃµÄµØÖ·¿Õ¼äÖÐ£¬
        /// ·ñÔòÖØÐÂ·¢ËÍÇëÇó°ü¡£¶Á³ö´íÐÅÏ¢£¬Èç:´®¿Ú³¬Ê±µÈ¡£
        /// </summary>
        public void Request_DO_CFG_NCA()
        {
            
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_read_NCA);
            res_1++;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, cur_prom_start, 64, 1, new byte[0]);
            time_out.Elapsed += new ElapsedEventHandler(time_out_Elapsed);
            time_out.Start();
        }

        void time_out_Elapsed(object sender, ElapsedEventArgs e)
        {
            time_out.Stop();
            //modbusÖÐÍ¨Ñ¶ÁÙ³¬Ê±µÄ´ÎÊýÌáÒâÌÎ¼Ó
            MainForm.time_out_count++;
            err_count++;
            clsGlobal.Modbus_comm.clsComm.InBufferCount = 0;//Çå³ý½ÓÊÕËüÊ±ÊÕµ½µÄÐÅÏ¢¡£
            if (err_count < clsGlobal.MAX_ERR_COUNT)
            {
                UInt32 Addr;
                if (pac_CA != 1)
                {
                    Addr = (UInt32)(cur_prom_start + DO_NCA_No * 64);
                }
                else
                {
                    Addr = (UInt32)(cur_crit_start + DO_CA_No * 64);
                }

                clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, Addr, 64, 1, new byte[0]);
                time_out.Start();
            }
            else
            {
                //Èç¹ûÓÐ³¬¸ß10´ÎÒÔÉÏµÄ³¬Ê±ÌáÊ¾£¬ÊÇÒ»ÈÏÎªÊÇ´®¿Ú²»ÓÃÁË¡£¡£
                if (timeout_notify != null)
                    timeout_notify.Invoke();
            }
        }
        private void clsComm_OnComm_read_NCA(Object sender, EventArgs e)
        {

            time_out.Stop();
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            buff_recv = (Byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID) == 0)
            {
                updateDO_NCA();
                owner.Invoke();
                err_count = 0;
                UInt32 addr;
                if (DO_NCA_No < clsGlobal.vtag("DO_Chan_Crit_count") / 2 - 1)
                {
                    DO_NCA_No++;

                    addr = (UInt32)(cur_prom_start + DO_NCA_No * 64);
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new byte[0]);
                    time_out.Start();

                }
                else
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_read_NCA);
                    res_1--;
                    if (_type != 0)//_type=0±íÊ¾¶Á²Ù×÷£¬_type=1±íÊ¾¸´º¦²Ù×÷¡£
                    {
                        DO_F.Invoke();
                    }
                    else
                    {
                        DO_CA_No = 0;
                        pac_CA = 1;
                        Request_DO_CFG_CA();
                    }
                }
            }
            else
            {
                UInt32 eDT_Addr = (UInt32)(cur_prom_start + DO_NCA_No * 64);
                err_count++;
                if (err_count < clsGlobal.MAX_ERR_COUNT)
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, eDT_Addr, 64, 1, new byte[0]);
                time_out.Start();
            }
        }

        private void Request_DO_CFG_CA()
        {
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_read_CA);
            res_2++;
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, cur_crit_start, 64, 1, new byte[0]);
            time_out.Start();
        }
        private void clsComm_OnComm_read_CA(Object sender, EventArgs e)
        {
            time_out.Stop();
            System.Threading.Thread.Sleep(clsGlobal.delay_test);
            buff_recv = (Byte[])clsGlobal.Modbus_comm.clsComm.Input;
            if (clsGlobal.Modbus_comm.IsValidResp(buff_recv, clsGlobal.curSID) == 0)
            {
                updateDO_CA();
                owner.Invoke();
                err_count = 0;
                UInt32 addr;
                if (DO_CA_No < clsGlobal.DO_CA_CH_No_64 - 1)
                {
                    DO_CA_No++;

                    addr = (UInt32)(cur_crit_start + DO_CA_No * 64);
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, 64, 1, new byte[0]);
                    time_out.Start();
                }
                else
                {
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_read_CA);
                    res_2--;
                    DO_F.Invoke();
                }
            }
            else
            {
                UInt32 eDT_Addr = (UInt32)(cur_crit_start + DO_CA_No * 64);
                err_count++;
                if (err_count < clsGlobal.MAX_ERR_COUNT)
                    clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, eDT_Addr, 64, 1, new byte[0]);
                time_out.Start();

            }
        }

        private void updateDO_NCA()
        {
            short DO_ch = (short)(DO_NCA_No * 2);
            try
            {
                byte i_de_off;
                byte i_page;
                for (short i = DO_ch; i <= (DO_ch + 1); i++)
                {
                    i_page = (byte)(i - DO_ch);
                    i_de_off = (byte)(i_page * 32 + 5);
                    clsGlobal.DONonCachedArray[i].ChannelID = (short)clsTools.Bytes_to_Word16(buff_recv[i_de_off], buff_recv[i_de_off + 1]);
                    clsGlobal.DONonCachedArray[i].DisplayText = GetString(i_page, 20);
                }
            }
            catch { }
        }

        private void updateDO_CA()
        {
            short DO_ch = (short)(DO_CA_No * 8);
            try
            {
                byte ioffset, i_page;
                for (short i = DO_ch; i < DO_ch + 8; i++)
                {
                    i_page = (byte)(i - DO_ch);
                    ioffset = (byte)(i_page * clsGlobal.vtag("DO_Chan_Crit_size") + 5);
                    clsGlobal.DOCachedArray[i].DelayTimeGT = clsTools.Bytes_to_Word16(buff_recv[ioffset], buff_recv[ioffset + 1]);
                    ioffset += 2;
                    clsGlobal.DOCachedArray[i].DelayTimeLT = clsTools.Bytes_to_Word16(buff_recv[ioffset], buff_recv[ioffset + 1]);
                    ioffset += 2;
                    clsGlobal.DOCachedArray[i].OptionModes = buff_recv[ioffset];
                    ioffset += 1;
                    clsGlobal.DOCachedArray[i].OptionETLSCDS = buff_recv[ioffset];
                    ioffset += 1;
                    clsGlobal.DOCachedArray[i].OutputAssign = buff_recv[ioffset];
                    ioffset += 2;
                }
            }
            catch { }
        }
        #region:Êý¾Ýšž·”
        /// <summary>
        /// Ð´ÄÚ´æÊý¾Ý¸ø°å×Ó¡£
        /// </summary>
        /// <param name="ChNo"></param>
        public void Write_DO_NCA(byte ChNo)
        {
            byte dLen = 32, protocal_ad = 0, pktLen = 0;
            set_current_ver_addr_DO();
            cur_prom_start = (UInt32)(cur_prom_start + ChNo / 2 * 64);  //¶ÔÓ¦µØÖ·´îÉÏµ±Ç°¼ÆÊýÆ÷
            if (ChNo % 2 == 0) { dLen = 32; protocal_ad = 0; pktLen = 0; }//Ä¿±êAÆ¶¿à
            else { dLen = 64; protocal_ad = 1; pktLen = 1; }//Ä¿±êAÆ¶¿à
            byte[] v = new byte[dLen];
            if (pktLen == 0)
            {
                protocal_ad = 0;

                    clsTools.Word16_to_Bytes((Int16)clsGlobal.DONonCachedArray[ChNo].ChannelID, ref v[protocal_ad], ref v[protocal_ad + 1]);
                    int len = clsGlobal.DONonCachedArray[ChNo].DisplayText.Length;
                    char[] str = clsGlobal.DONonCachedArray[ChNo].DisplayText.ToCharArray(0, len);
                    for (byte j = 0; j < len; j++)
                    {
                        v[j + 2 + protocal_ad] = Convert.ToByte(str[j]);
                    }
                    if (len < 19)
                    {
                        for (Int32 j = len; j < 20; j++)
                        {
                            v[j + 2 + protocal_ad] = 32;//ÔÚÉ¨ÏÂÃæ´î¼Ü
                        }
                    }
            }
            else
            {
                for (Int32 i = pktLen + 1; i > 0; i--)
                {
                    protocal_ad = (byte)((2 - i) * 32);
                    clsTools.Word16_to_Bytes((Int16)clsGlobal.DONonCachedArray[ChNo + 1 - i].ChannelID, ref v[protocal_ad], ref v[1 + protocal_ad]);
                    int len = clsGlobal.DONonCachedArray[ChNo + 1 - i].DisplayText.Length;
                    char[] str = clsGlobal.DONonCachedArray[ChNo + 1 - i].DisplayText.ToCharArray(0, len);
                    for (byte j = 0; j < len; j++)
                    {
                        v[j + 2 + protocal_ad] = Convert.ToByte(str[j]);
                    }
                    for (Int32 j = len; j < 20; j++)
                    {
                        v[j + 2 + protocal_ad] = 32;//ÔÚÉ¨ÏÂÃæ´î¼Ü
                    }
                }
            }
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_NCA);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, cur_prom_start, dLen, 2, v);
        }

        /// <summary>
        /// Ð´EE¡ª¡ªFALSH Êý¾Ý¡£
        /// </summary>
        /// <param name="ChNo"></param>
        public void Write_DO_CA(byte ChNo)
        {
            byte protocal_ad = 0;
            byte dLen;
            byte pktNum = (byte)(ChNo % (64 / clsGlobal.vtag("DO_Chan_Crit_size")));

            dLen = (byte)((ChNo % (64 / clsGlobal.vtag("DO_Chan_Crit_size")) + 1) * clsGlobal.vtag("DO_Chan_Crit_size"));
            set_current_ver_addr_DO();

            cur_crit_start = (UInt32)(cur_crit_start + ChNo / 8 * 64);  //¶ÔÓ¦µØÖ·´îÉÏµ±Ç°¼ÆÊýÆ÷
            byte Ch;
            byte[] v = new byte[dLen];
            for (byte i = 0; i < pktNum + 1; i++)
            {
                Ch = (byte)(pktNum - i);
                clsGlobal.vtag("DO_Chan_Crit_size");
                clsTools.Word16_to_Bytes(clsGlobal.DOCachedArray[ChNo - Ch].DelayTimeGT, ref v[protocal_ad], ref v[protocal_ad + 1]);
                protocal_ad += 2;
                clsTools.Word16_to_Bytes(clsGlobal.DOCachedArray[ChNo - Ch].DelayTimeLT, ref v[protocal_ad], ref v[protocal_ad + 1]);
                protocal_ad += 2;
                v[protocal_ad] = clsGlobal.DOCachedArray[ChNo - Ch].OptionModes;
                protocal_ad++;
                v[protocal_ad] = clsGlobal.DOCachedArray[ChNo - Ch].OptionETLSCDS;
                protocal_ad++;
                v[protocal_ad] = clsGlobal.DOCachedArray[ChNo - Ch].OutputAssign;
                protocal_ad += 2;
            }
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(clsComm_OnComm_CA);
            clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, cur_crit_start, dLen, 2, v);
        }

        private void clsComm_OnComm_NCA(object sender, EventArgs e)
        {
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_NCA);
            Byte[] b = (Byte[])clsGlobal.Modbus_comm.clsComm.Input;
            write_one.Invoke();
        }

        private void clsComm_OnComm_CA(object sender, EventArgs e)
        {
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_CA);
            Byte[] b = (Byte[])clsGlobal.Modbus_comm.clsComm.Input;
            write_all.Invoke();
        }


        #endregion
        //°ÑÊý¾Ý×ª±äÎª×Ö·û´®¡££¿¡£
        #region:Ó¦¸Ã×Ó¹¦ÄÜ×÷ÈÕ³£ÊÇÓÐÐèÒªÅúÅÐ
        private string GetString(byte position, byte str_len)
        {
            string temp = "";
            int mBytePos = 0;
            mBytePos = position * clsGlobal.DO_NCA_BYTES_LEN + 7;
            byte it;
            for (int i = 0; i < str_len; i++)
            {
                it = buff_recv[mBytePos + i];
                if (it > 25 && it < 123)
                {
                    temp = temp + Convert.ToChar(it);
                }
            }
            temp = temp.Trim();

            return temp;
        }
        #endregion
        #region:ÔÚÎÄµµÍ£ÊÂÒ¥«æïÜÊý×ÙÊÇ¶ÁÈ¡Ï²Àâ¼«ÇåÊý×ÙÇåÊý×ÙÎÒ»¹¼ÇµÃÎÒ¹Ø±ÕÊ±»áÏÔÊ¾ÎÄµµÒÑ¸ü¸Ä¡£
        public void abort_reading_DO()
        {
            time_out.Stop();
            //ÊÍ·Å·¢ËÍÇëÇóËù»ñµÃµÄ×ÊÔ´¡£
            time_out.Elapsed -= new ElapsedEventHandler(time_out_Elapsed);
            release_res();
            this.Dispose();
        }

        /// <summary>
        /// ùÜÀíÕâ¸öÀàµÄ·ÖÅä¡£
        /// </summary>
        void release_res()
        {
            if(res_1>0)
            {
                for (int i = 0; i < res_1;i++ )
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_read_NCA);
            }
            if (res_2 > 0)
            {
                for (int i = 0; i < res_2; i++ )
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(clsComm_OnComm_read_CA);
            }
        }
        public void Dispose()
        {

        }
        #endregion
    }
}
