using System;
using System.Text;
using System.Timers;
using MSCommLib;
namespace Calveria
{
	/// <summary>
	/// Reads and writes the analog-input configuration of device curSID over Modbus, two channels
	/// per packet. It covers two blocks: NCA (channel ID, display text, units) and CA (setpoints,
	/// coefficients, delays, option bytes). Progress is driven by OnComm callbacks and an 1100 ms
	/// reply timer.
	/// </summary>
	public class clsReadAICFG : IDisposable
	{
          
		protected clsReadAICFG.NotifyDelegate read_one_ok;

		protected clsReadAICFG.NotifyDelegate1 read_all_ok;

        public clsReadAICFG.Write_Statue write_one;
		
           public clsReadAICFG.Write_Finish write_all;

		public clsReadAICFG.Read_back_OK read_back_ok;

		protected clsReadAICFG.timeout timeout_notify;

		/// <summary>
		/// Static, so every instance shares one receive buffer. The update methods parse whatever
		/// frame any instance stored there last.
		/// </summary>
		private static byte[] buff_recv;

		private byte current_ch_no = 0;

		private byte AI_NCA_No = 0;

		private byte AI_CA_No = 0;

		private byte pac_CA = 0;

		private uint cur_crit_start;

		private uint cur_prom_start;

		private System.Timers.Timer time_out = new System.Timers.Timer(1100.0);

		private byte err_count = 0;

		/// <summary>
		/// Counts the outstanding OnComm subscriptions per handler: 0 read_NCA, 1 read_CA, 2 NCA
		/// write, 3 CA write, 4 NCA readback, 5 CA readback. Every += on OnComm is paired with an
		/// increment here and every -= with a decrement, so release_res can detach exactly the
		/// handlers still attached.
		/// </summary>
		private byte[] res_count = new byte[6];

		private int pac_number = clsGlobal.AI_CHANNEL_MAX / 2;

		private byte _type;

        public byte Current_ChNo
        {
            get { return current_ch_no; }
            set { current_ch_no = value; }
        }

		public clsReadAICFG()
		{
		}

		public clsReadAICFG(clsReadAICFG.NotifyDelegate d, clsReadAICFG.NotifyDelegate1 d1)
		{
			this.read_one_ok = d;
			this.read_all_ok = d1;
			this.set_current_ver_addr();
		}

		/// <summary>
		/// A type of 0, which the other constructors also leave in place, makes the read continue
		/// from the NCA packets into the CA packets. Any other value stops after the NCA packets.
		/// </summary>
		public clsReadAICFG(clsReadAICFG.NotifyDelegate d, clsReadAICFG.NotifyDelegate1 d1, byte type)
		{
			this.read_one_ok = d;
			this.read_all_ok = d1;
			this._type = type;
			this.set_current_ver_addr();
		}

		/// <summary>
		/// timeout_notify is set only here. With the other constructors, a read that exhausts its
		/// retries ends without notification.
		/// </summary>
		public clsReadAICFG(clsReadAICFG.NotifyDelegate d, clsReadAICFG.NotifyDelegate1 d1, clsReadAICFG.timeout time_out)
		{
			this.read_one_ok = d;
			this.read_all_ok = d1;
			this.set_current_ver_addr();
			this.timeout_notify = time_out;
		}

		/// <summary>
		/// Only the NCA packet index is reset. err_count, AI_CA_No and pac_CA keep their values.
		/// </summary>
		public void clear()
		{
			this.AI_NCA_No = 0;
		}

		public void set_current_ver_addr()
		{
			this.cur_crit_start = clsModbus.curraddr("AI_Chan_Crit_start");
			this.cur_prom_start = clsModbus.curraddr("AI_Chan_Prom_start");
		}

		/// <summary>
		/// Only this constructor sets write_one, write_all and read_back_ok. With the others they
		/// stay null, so write and readback completions must not be used. It also leaves the start
		/// addresses unloaded. Write_AI_NCA loads them itself, while Write_AI_CA and the readbacks
		/// use whatever values were loaded last.
		/// </summary>
		public clsReadAICFG(clsReadAICFG.Write_Statue d, clsReadAICFG.Write_Finish d1, clsReadAICFG.Read_back_OK d2)
		{
			this.write_one = d;
			this.write_all = d1;
			this.read_back_ok = d2;
		}

		public void Write_AI_NCA(byte ChNo)
		{
			this.set_current_ver_addr();
			byte byteCount;
			byte pairFlag;
			// An even channel is sent alone as one 32-byte record. An odd one is sent as a 64-byte
			// pair together with the preceding even channel.
			if (ChNo % 2 == 0)
			{
				byteCount = 32;
				pairFlag = 0;
			}
			else
			{
				byteCount = 64;
				pairFlag = 1;
			}
			byte[] buffer = new byte[(int)byteCount];
			if (pairFlag == 0)
			{
				// Record layout: bytes 0-1 ChannelID, 2-21 display text padded with spaces, 22-27
				// units. Units shorter than 6 leave zeros, since the array starts zeroed.
				byte offset = 0;
				clsTools.Word16_to_Bytes(clsGlobal.AnalogNonCachedArray[(int)ChNo].ChannelID, ref buffer[0], ref buffer[1]);
				int len = clsGlobal.AnalogNonCachedArray[(int)ChNo].DisplayText.Length;
				if (len > 20)
				{
					len = 20;
				}
				char[] textChars = clsGlobal.AnalogNonCachedArray[(int)ChNo].DisplayText.ToCharArray(0, len);
				for (byte idx = 0; idx < (byte)len; idx += 1)
				{
					// Convert.ToByte throws OverflowException for any character above 255.
					buffer[(int)(idx + 2 + offset)] = Convert.ToByte(textChars[(int)idx]);
				}
				if (len < 19)
				{
					for (int i = len; i < 20; i++)
					{
						buffer[i + 2 + (int)offset] = 32;
					}
				}
				len = clsGlobal.AnalogNonCachedArray[(int)ChNo].Units.Length;
				if (len > 6)
				{
					len = 6;
				}
				for (byte idx = 0; idx < (byte)len; idx += 1)
				{
					buffer[(int)(idx + 22 + offset)] = Convert.ToByte(clsGlobal.AnalogNonCachedArray[(int)ChNo].Units.ToCharArray(0, len)[(int)idx]);
				}
			}
			else
			{
				for (int j = (int)(pairFlag + 1); j > 0; j--)
				{
					// j = 2 fills offset 0 with channel ChNo - 1, and j = 1 fills offset 32 with
					// ChNo.
					byte offset = (byte)((2 - j) * 32);
					clsTools.Word16_to_Bytes(clsGlobal.AnalogNonCachedArray[ChNo + 1 - j].ChannelID, ref buffer[(int)offset], ref buffer[1 + (int)offset]);
					int len = clsGlobal.AnalogNonCachedArray[ChNo + 1 - j].DisplayText.Length;
					if (len > 20)
					{
						len = 20;
					}
					char[] textChars = clsGlobal.AnalogNonCachedArray[ChNo + 1 - j].DisplayText.ToCharArray(0, len);
					for (byte idx = 0; idx < (byte)len; idx += 1)
					{
						buffer[(int)(idx + 2 + offset)] = Convert.ToByte(textChars[(int)idx]);
					}
					for (int k = len; k < 20; k++)
					{
						buffer[k + 2 + (int)offset] = 32;
					}
					len = clsGlobal.AnalogNonCachedArray[ChNo + 1 - j].Units.Length;
					if (len > 6)
					{
						len = 6;
					}
					for (byte idx = 0; idx < (byte)len; idx += 1)
					{
						buffer[(int)(idx + 22 + offset)] = Convert.ToByte(clsGlobal.AnalogNonCachedArray[ChNo + 1 - j].Units.ToCharArray(0, len)[(int)idx]);
					}
				}
			}
			uint address = this.cur_prom_start + (uint)ChNo * 32u;
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_NCA);
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, byteCount, 2, buffer);
			this.res_count[2] += 1;
		}

		public void Write_AI_CA(byte ChNo)
		{
			byte pos = 0;
			byte slot = (byte)(ChNo % (64 / clsGlobal.vtag("AI_Chan_Crit_size")));
			// Each channel record is 32 bytes (13 words plus 6 single bytes), and a packet holds
			// 64 / size records. The write covers this channel and the earlier ones in its group.
			// With size 32, ChNo 5 gives slot 1 and 64 bytes, covering channels 4 and 5. The size
			// must be at least 32 for the records to fit the buffer.
			byte byteCount = (byte)((ChNo % (64 / clsGlobal.vtag("AI_Chan_Crit_size")) + 1) * clsGlobal.vtag("AI_Chan_Crit_size"));
			byte[] buffer = new byte[(int)byteCount];
			uint address = this.cur_crit_start + (uint)ChNo * 32u;
			for (byte idx = 0; idx < slot + 1; idx += 1)
			{
				byte back = (byte)(slot - idx);
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].EventSetpoint, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].Coefficients1, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].Coefficients2, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].Coefficients3, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].Calibration, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].Scaling, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[(int)(ChNo - back)].DelayTimeGT, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes(clsGlobal.AnalogCachedArray[(int)(ChNo - back)].DelayTimeLT, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].SetptGT1, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].SetptLT1, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].SetptGT2, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].SetptLT2, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				clsTools.Word16_to_Bytes((ushort)clsGlobal.AnalogCachedArray[(int)(ChNo - back)].Hysteresis, ref buffer[(int)pos], ref buffer[(int)(pos + 1)]);
				pos += 2;
				buffer[(int)pos] = clsGlobal.AnalogCachedArray[(int)(ChNo - back)].SetptType;
				pos += 1;
				buffer[(int)pos] = clsGlobal.AnalogCachedArray[(int)(ChNo - back)].Function;
				pos += 1;
				buffer[(int)pos] = clsGlobal.AnalogCachedArray[(int)(ChNo - back)].AnalogAssign;
				pos += 1;
				buffer[(int)pos] = clsGlobal.AnalogCachedArray[(int)(ChNo - back)].OpetionModes;
				pos += 1;
				buffer[(int)pos] = clsGlobal.AnalogCachedArray[(int)(ChNo - back)].OpetionETLSCDS;
				pos += 1;
				buffer[(int)pos] = clsGlobal.AnalogCachedArray[(int)(ChNo - back)].Delay_spec;
				pos += 1;
			}
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, byteCount, 2, buffer);
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_CA);
			this.res_count[3] += 1;
		}

		private void clsComm_OnComm_NCA(object sender, EventArgs e)
		{
			System.Threading.Thread.Sleep(clsGlobal.delay_test);
			byte[] response = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			this.write_one();
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_NCA);
			this.res_count[2] -= 1;
		}

		/// <summary>
		/// Starts a two-step readback: this NCA read, then the CA read issued from its handler,
		/// then read_back_ok. Both handlers use Current_ChNo rather than ChNo, so set it to the
		/// same channel first.
		/// </summary>
		public void ReadBack(byte ChNo)
		{
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_readBack_NCA);
			this.res_count[4] += 1;
			// The address is aligned to the even channel of the pair. ChNo 7 reads 64 bytes at
			// cur_prom_start + 192, covering channels 6 and 7.
			uint address = this.cur_prom_start + (uint)(ChNo - ChNo % 2) * 32u;
			if (ChNo % 2 == 0)
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 32, 1, new byte[0]);
				return;
			}
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 64, 1, new byte[0]);
		}

		public void ReadBack_CA(byte ChNo)
		{
			uint address = this.cur_crit_start + (uint)ChNo * 8u;
			// mbparms_from_vaddr fills command.skip for this address, so it must run before skip
			// is read. The request length is that skip plus 8 bytes.
			clsGlobal.Modbus_comm.mbparms_from_vaddr(address);
			int skip = (int)clsGlobal.Modbus_comm.command.skip;
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_readBack_CA);
			this.res_count[5] += 1;
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, (byte)(skip + 8), 1, new byte[0]);
		}

		private void clsComm_OnComm_readBack_NCA(object sender, EventArgs e)
		{
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_readBack_NCA);
			this.res_count[4] -= 1;
			this.update_readBack_NCA(current_ch_no);
			this.ReadBack_CA(current_ch_no);
		}

		private void clsComm_OnComm_readBack_CA(object sender, EventArgs e)
		{
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_readBack_CA);
			this.res_count[5] -= 1;
			this.update_readBack_CA(current_ch_no);
			this.read_back_ok();
		}

		private void clsComm_OnComm_CA(object sender, EventArgs e)
		{
            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_CA);
			this.res_count[3] -= 1;
			this.write_all();
		}

		/// <summary>
		/// Reads the NCA block in packets of two channels. Packet n is at cur_prom_start + n * 64,
		/// and n runs from 0 to pac_number inclusive. The last packet reads only 32 bytes. With
		/// AI_CHANNEL_MAX 9, pac_number is 4 and packet 4 reads channel 8 alone at offset 256.
		/// </summary>
		public void Request_AI_CFG_NCA()
		{
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_read_NCA);
			this.res_count[0] += 1;
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.cur_prom_start, 64, 1, new byte[0]);
			// Removing before adding keeps exactly one Elapsed handler, however often a read is
			// started.
			this.time_out.Elapsed -= new ElapsedEventHandler(this.time_out_Elapsed);
			this.time_out.Elapsed += new ElapsedEventHandler(this.time_out_Elapsed);
			this.time_out.Start();
		}

		private void clsComm_OnComm_read_NCA(object sender, EventArgs e)
		{
			this.time_out.Stop();
			System.Threading.Thread.Sleep(clsGlobal.delay_test);
			clsReadAICFG.buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			if (clsGlobal.Modbus_comm.IsValidResp(clsReadAICFG.buff_recv, clsGlobal.curSID) == 0)
			{
				this.updateAI_NCA();
				this.read_one_ok();
				this.err_count = 0;
				// pac_number is the last packet index, so the loop ends once packet pac_number has
				// been parsed.
				if (this.AI_NCA_No < (byte)this.pac_number)
				{
					this.AI_NCA_No += 1;
					System.Threading.Thread.Sleep(clsGlobal.delay_test);
					uint address = this.cur_prom_start + (uint)this.AI_NCA_No * 64u;
					if (this.AI_NCA_No == (byte)this.pac_number)
					{
						clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 32, 1, new byte[0]);
					}
					else
					{
						clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 64, 1, new byte[0]);
					}
					this.time_out.Start();
				}
				else
				{
                    clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_read_NCA);
					this.res_count[0] -= 1;
					if (this._type == 0)
					{
						this.AI_CA_No = 0;
						System.Threading.Thread.Sleep(clsGlobal.delay_test);
						this.Request_AI_CFG_CA();
						this.pac_CA = 1;
					}
					else
					{
						this.AI_NCA_No = 0;
						this.read_all_ok();
					}
				}
			}
			else
			{
				this.err_count += 1;
				// At the limit nothing is resent. The timer is restarted instead, so
				// time_out_Elapsed finds err_count still at or above the limit and reports the
				// timeout.
				if (this.err_count >= clsGlobal.MAX_ERR_COUNT)
				{
					this.time_out.Start();
					return;
				}
				uint address = this.cur_prom_start + (uint)this.AI_NCA_No * 64u;
				if (this.AI_NCA_No == (byte)this.pac_number)
				{
					clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 32, 1, new byte[0]);
				}
				else
				{
					clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 64, 1, new byte[0]);
				}
				this.time_out.Start();
			}
		}

		/// <summary>
		/// Counts the lost reply, discards pending input and detaches the current phase's handler.
		/// Below MAX_ERR_COUNT it reattaches the handler and resends the same packet, keeping
		/// res_count balanced. read_one_ok fires on each retry as well as on each success.
		/// </summary>
		private void time_out_Elapsed(object sender, ElapsedEventArgs e)
		{
			this.time_out.Stop();
			MainForm.time_out_count += 1;
			System.Threading.Thread.Sleep(clsGlobal.delay_test);
			this.err_count += 1;
			clsGlobal.Modbus_comm.clsComm.InBufferCount = 0;
			// pac_CA is 1 once the CA phase has started. It selects which handler, counter and
			// start address the retry uses.
			if (this.pac_CA != 1)
			{
                clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_read_NCA);
				this.res_count[0] -= 1;
			}
			else
			{
                clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_read_CA);
				this.res_count[1] -= 1;
			}
			if (this.err_count < clsGlobal.MAX_ERR_COUNT)
			{
				this.read_one_ok();
				if (this.pac_CA != 1)
				{
                    clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_read_NCA);
					this.res_count[0] += 1;
					uint address = this.cur_prom_start + (uint)this.AI_NCA_No * 64u;
					if (this.AI_NCA_No == (byte)this.pac_number)
					{
						clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 32, 1, new byte[0]);
					}
					else
					{
						clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 64, 1, new byte[0]);
					}
				}
				else
				{
                    clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_read_CA);
					this.res_count[1] += 1;
					uint address = this.cur_crit_start + (uint)this.AI_CA_No * 64u;
					if (this.AI_CA_No == (byte)this.pac_number)
					{
						clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 32, 1, new byte[0]);
					}
					else
					{
						clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 64, 1, new byte[0]);
					}
				}
				System.Threading.Thread.Sleep(clsGlobal.delay_test);
				this.time_out.Start();
				return;
			}
			if (this.timeout_notify != null)
				this.timeout_notify();
		}

		private void update_readBack_NCA(byte ChNo)
		{
		}

		private void update_readBack_CA(byte ChNo)
		{
		}

		private void updateAI_NCA()
		{
			short first = (short)(this.AI_NCA_No * 2);
			for (short ch = first; ch <= first + 1; ch += 1)
			{
				// Skips index AI_CHANNEL_MAX, which the second slot of the last, single-channel
				// packet would point at.
				if (ch != (short)clsGlobal.AI_CHANNEL_MAX)
				{
					byte position = (byte)(ch - first);
					byte idx = (byte)(position * 32 + 6);
					// Only one byte of the frame is taken as ChannelID.
					clsGlobal.AnalogNonCachedArray[(int)ch].ChannelID = clsReadAICFG.buff_recv[(int)idx];
					clsGlobal.AnalogNonCachedArray[(int)ch].DisplayText = this.GetString(position, 20);
					clsGlobal.AnalogNonCachedArray[(int)ch].Units = this.GetString(position, 6);
				}
			}
		}

		private void updateAI_CA()
		{
			short first = (short)(this.AI_CA_No * 2);
			// Any exception, such as one from a frame shorter than the records, is swallowed.
			// Channels and fields assigned before it keep their new values.
			try
			{
				for (short ch = first; ch <= first + 1; ch += 1)
				{
					if (ch != (short)clsGlobal.AI_CHANNEL_MAX)
					{
						byte position = (byte)(ch - first);
						byte idx = (byte)(position * 32 + 5);
						// Fields are read in the same order Write_AI_CA writes them, starting 5
						// bytes into the frame.
						clsGlobal.AnalogCachedArray[(int)ch].EventSetpoint = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].Coefficients1 = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].Coefficients2 = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].Coefficients3 = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].Calibration = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].Scaling = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].DelayTimeGT = clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].DelayTimeLT = clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].SetptGT1 = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].SetptLT1 = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].SetptGT2 = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].SetptLT2 = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].Hysteresis = (short)clsTools.Bytes_to_Word16(clsReadAICFG.buff_recv[(int)idx], clsReadAICFG.buff_recv[(int)(idx + 1)]);
						idx += 2;
						clsGlobal.AnalogCachedArray[(int)ch].SetptType = clsReadAICFG.buff_recv[(int)idx];
						idx += 1;
						clsGlobal.AnalogCachedArray[(int)ch].Function = clsReadAICFG.buff_recv[(int)idx];
						idx += 1;
						clsGlobal.AnalogCachedArray[(int)ch].AnalogAssign = clsReadAICFG.buff_recv[(int)idx];
						idx += 1;
						clsGlobal.AnalogCachedArray[(int)ch].OpetionModes = clsReadAICFG.buff_recv[(int)idx];
						idx += 1;
						clsGlobal.AnalogCachedArray[(int)ch].OpetionETLSCDS = clsReadAICFG.buff_recv[(int)idx];
						idx += 1;
						clsGlobal.AnalogCachedArray[(int)ch].Delay_spec = clsReadAICFG.buff_recv[(int)idx];
					}
				}
			}
			catch
			{
			}
		}

		private void Request_AI_CFG_CA()
		{
            clsGlobal.Modbus_comm.clsComm.OnComm += new EventHandler(this.clsComm_OnComm_read_CA);
			this.res_count[1] += 1;
			clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, this.cur_crit_start, 64, 1, new byte[0]);
			this.time_out.Start();
			this.time_out.Elapsed -= new ElapsedEventHandler(this.time_out_Elapsed);
			this.time_out.Elapsed += new ElapsedEventHandler(this.time_out_Elapsed);
		}

		private void clsComm_OnComm_read_CA(object sender, EventArgs e)
		{
			this.time_out.Stop();
			System.Threading.Thread.Sleep(clsGlobal.delay_test);
			clsReadAICFG.buff_recv = (byte[])clsGlobal.Modbus_comm.clsComm.Input;
			this.updateAI_CA();
			this.read_one_ok();
			this.err_count = 0;
			if (this.AI_CA_No < (byte)this.pac_number)
			{
				this.AI_CA_No += 1;
				System.Threading.Thread.Sleep(clsGlobal.delay_test);
				uint address = this.cur_crit_start + (uint)this.AI_CA_No * 64u;
				if (this.AI_CA_No == (byte)this.pac_number)
				{
					clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 32, 1, new byte[0]);
				}
				else
				{
					clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, address, 64, 1, new byte[0]);
				}
				this.time_out.Start();
			}
			else
			{
				this.AI_CA_No = 0;
				this.read_all_ok();
				clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_read_CA);
				this.res_count[1] -= 1;
			}
		}

		private string GetString(byte position, byte str_len)
		{
			string text = "";
            int start = 0;
			// Only lengths 6 and 20 have an offset. Any other length reads from the start of the
			// frame.
			switch (str_len)
			{
			case 6:
				start = (int)position * clsGlobal.AI_NCA_BYTES_LEN + 27;
				break;
			case 20:
				start = (int)position * clsGlobal.AI_NCA_BYTES_LEN + 7;
				break;
			}
			for (int i = 0; i < (int)str_len; i++)
			{
				byte ch = clsReadAICFG.buff_recv[start + i];
				// Bytes 26 to 122 are kept and all others dropped. Padding spaces (32) therefore
				// stay and zero bytes vanish, so the result can be shorter than str_len.
				if (ch > 25 && ch < 123)
				{
					text += Convert.ToChar(ch);
				}
			}
			return text;
		}

		public void release_res()
		{
			// Each += on OnComm adds another invocation and each -= removes one, so a handler is
			// detached as many times as its counter shows.
			for (int i = 0; i < 6; i++)
			{
				if (this.res_count[i] != 0)
				{
					int j;
					switch (i)
					{
					case 0:
						j = 0;
						while (j < (int)this.res_count[i])
						{
                            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_read_NCA);
							j++;
						}
						break;
					case 1:
						j = 0;
						while (j < (int)this.res_count[i])
						{
                            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_read_CA);
							j++;
						}
						break;
					case 2:
						j = 0;
						while (j < (int)this.res_count[i])
						{
                            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_NCA);
							j++;
						}
						break;
					case 3:
						j = 0;
						while (j < (int)this.res_count[i])
						{
                            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_CA);
							j++;
						}
						break;
					case 4:
						j = 0;
						while (j < (int)this.res_count[i])
						{
                            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_readBack_NCA);
							j++;
						}
						break;
					case 5:
						j = 0;
						while (j < (int)this.res_count[i])
						{
                            clsGlobal.Modbus_comm.clsComm.OnComm -= new EventHandler(this.clsComm_OnComm_readBack_CA);
							j++;
						}
						break;
					}
				}
			}
		}

		public void abort_reading()
		{
			this.time_out.Stop();
			this.time_out.Elapsed -= new ElapsedEventHandler(this.time_out_Elapsed);
			this.release_res();
			this.Dispose();
		}

		public void Dispose()
		{
		}

		public delegate void NotifyDelegate();

		public delegate void NotifyDelegate1();

		public delegate void Read_back_OK();

		public delegate void Write_Finish();

		public delegate void Write_Statue();

		public delegate void timeout();
	}
}
