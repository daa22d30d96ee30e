namespace Calveria
{
	using System;
	using System.Threading;

	/// <summary>
	/// Modbus RTU master of the panel link. Register window (address below 0x2000): function 3/16/6;
	/// file window (EEPROM, logs, diagnostics): function 20/21 on 64-byte pages, the reply
	/// carrying the page's leading skip bytes before the wanted data.
	/// </summary>
	public class clsModbus
	{
		public struct MbParams
		{
			public byte sub;
			public bool regWindow;
			public ushort reg;
			public ushort file;
			public ushort record;
			public uint skip;
		}

		public const uint REG_WINDOW = 0x2000;
		public const int PAGE_LEN = 64;
		public AxMSCommLib.AxMSComm clsComm;
		public MbParams command;
		public static string[] exception_code = { "", "Illegal function", "Illegal data address",
													"Illegal data value", "Slave device failure", "Acknowledge",
													"Slave device busy", "Negative acknowledge", "Memory parity error",
													"No response or short response", "CRC error", "Wrong slave ID or function" };
		private readonly object sync = new object();

		public clsModbus()
		{
		}

		public static uint curraddr(string tag)
		{
			return ((uint)(MainForm._current_sub_slave & 0xF) << 28) | clsGlobal.vtag(tag);
		}

		public byte init_port(byte connectType)
		{
			if (connectType != 1 && connectType != 2)
				return 0;
			try
			{
				if (clsComm.PortOpen)
					clsComm.PortOpen = false;
				string[] parity = { ",n,8,1", ",n,8,2", ",e,8,1", ",o,8,1" };
				if (connectType == 1)
				{
					clsComm.CommPort = clsPort.current_serial_port;
					clsComm.Settings = clsGlobal.Baudrate_str[clsGlobal.serial_baud_rate] + parity[clsGlobal.serial_parity];
					clsComm.InputMode = MSCommLib.InputModeConstants.comInputModeBinary;
				}
				else
				{
					clsComm.CommPort = clsPort.current_modem_port;
					clsComm.Settings = clsGlobal.Baudrate_str[clsGlobal.modem_baud_rate] + parity[0];
					clsComm.InputMode = MSCommLib.InputModeConstants.comInputModeText;
				}
				clsComm.InputLen = 0;
				clsComm.RThreshold = 1;
				clsComm.PortOpen = true;
				clsComm.InBufferCount = 0;
				return 1;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public void v_modbus_addr(uint vaddr, out int file, out int rec, out int skip)
		{
			uint sub = vaddr >> 28;
			uint addr = vaddr & 0x0FFFFFFF;
			if (addr < REG_WINDOW)
			{
				skip = (int)(addr & 1);
				file = 0;
				rec = (int)((sub << 12) | ((addr - (uint)skip) >> 1));
			}
			else
			{
				skip = (int)(addr & (PAGE_LEN - 1));
				uint start = addr - (uint)skip;
				file = (int)((sub << 12) | ((start >> 16) & 0x0FFF));
				rec = (int)((start & 0xFFFF) >> 1);
			}
		}

		public void mbparms_from_vaddr(uint vaddr)
		{
			int file, rec, skip;
			v_modbus_addr(vaddr, out file, out rec, out skip);
			command.sub = (byte)(vaddr >> 28);
			command.regWindow = (vaddr & 0x0FFFFFFF) < REG_WINDOW;
			command.reg = command.regWindow ? (ushort)rec : (ushort)0;
			command.file = (ushort)file;
			command.record = command.regWindow ? (ushort)0 : (ushort)rec;
			command.skip = (uint)skip;
		}

		public void verReadWrite(byte sid, uint vaddr, int len, byte rw)
		{
			verReadWrite(sid, vaddr, len, rw, null);
		}

		public void verReadWrite(byte sid, uint vaddr, int len, byte rw, byte[] data)
		{
			lock (sync)
			{
				if (clsComm == null || !clsComm.PortOpen)
					return;
				mbparms_from_vaddr(vaddr);
				int count = (rw == clsGlobal.WRITE) ? len : len + (int)command.skip;
				int words = (count + 1) / 2;
				byte[] payload = new byte[words * 2];
				if (rw == clsGlobal.WRITE && data != null)
					Array.Copy(data, payload, Math.Min(data.Length, payload.Length));
				byte[] frame;
				int reply;
				if (command.regWindow)
				{
					if (rw == clsGlobal.WRITE)
					{
						frame = new byte[7 + payload.Length];
						frame[1] = 0x10;
						frame[6] = (byte)payload.Length;
						Array.Copy(payload, 0, frame, 7, payload.Length);
						reply = 8;
					}
					else
					{
						frame = new byte[6];
						frame[1] = 0x03;
						reply = words * 2 + 5;
					}
					frame[2] = (byte)(command.reg >> 8);
					frame[3] = (byte)command.reg;
					frame[4] = (byte)(words >> 8);
					frame[5] = (byte)words;
				}
				else
				{
					int body = (rw == clsGlobal.WRITE) ? payload.Length : 0;
					frame = new byte[10 + body];
					frame[1] = (byte)((rw == clsGlobal.WRITE) ? 0x15 : 0x14);
					frame[2] = (byte)(7 + body);
					frame[3] = 6;
					frame[4] = (byte)(command.file >> 8);
					frame[5] = (byte)command.file;
					frame[6] = (byte)(command.record >> 8);
					frame[7] = (byte)command.record;
					frame[8] = (byte)(words >> 8);
					frame[9] = (byte)words;
					Array.Copy(payload, 0, frame, 10, body);
					reply = (rw == clsGlobal.WRITE) ? frame.Length + 2 : words * 2 + 7;
				}
				frame[0] = sid;
				Send(frame, reply);
			}
		}

		public void S_Set(byte sid, short value, ushort reg)
		{
			lock (sync)
			{
				if (clsComm == null || !clsComm.PortOpen)
					return;
				byte[] frame = { sid, 0x06, (byte)(reg >> 8), (byte)reg, (byte)(value >> 8), (byte)value };
				Send(frame, 8);
			}
		}

		public void RegRead(short reg, int count)
		{
			lock (sync)
			{
				if (clsComm == null || !clsComm.PortOpen)
					return;
				byte[] frame = { clsGlobal.curSID, 0x03, (byte)(reg >> 8), (byte)reg, (byte)(count >> 8), (byte)count };
				Send(frame, count * 2 + 5);
			}
		}

		private void Send(byte[] frame, int reply)
		{
			byte[] full = new byte[frame.Length + 2];
			Array.Copy(frame, full, frame.Length);
			ushort crc = crc16(frame, frame.Length);
			full[frame.Length] = (byte)crc;
			full[frame.Length + 1] = (byte)(crc >> 8);
			clsComm.InBufferCount = 0;
			clsComm.RThreshold = (short)reply;
			clsComm.Output = full;
		}

		public static ushort crc16(byte[] data, int len)
		{
			ushort crc = 0xFFFF;
			for (int i = 0; i < len; i++)
			{
				crc ^= data[i];
				for (int b = 0; b < 8; b++)
					crc = (ushort)(((crc & 1) != 0) ? ((crc >> 1) ^ 0xA001) : (crc >> 1));
			}
			return crc;
		}

		public int crc_validate(byte[] frame)
		{
			if (frame == null || frame.Length < 3)
				return 1;
			ushort crc = crc16(frame, frame.Length - 2);
			return (frame[frame.Length - 2] == (byte)crc && frame[frame.Length - 1] == (byte)(crc >> 8)) ? 0 : 1;
		}

		public byte IsValidResp(byte[] resp, byte sid)
		{
			if (resp == null || resp.Length < 5)
				return 9;
			if (crc_validate(resp) != 0)
				return 10;
			if (resp[0] != sid)
				return 11;
			if ((resp[1] & 0x80) != 0)
				return resp[2];
			return 0;
		}

		public byte Valid_Resp(byte[] resp, byte sid, int fc)
		{
			byte err = IsValidResp(resp, sid);
			if (err == 0 && resp[1] != fc)
				return 11;
			return err;
		}

		public byte recv_sub_panelType(byte genIndex)
		{
			byte[] reply = Transact(curraddr("Reg_Panel_Type"), 2);
			return (reply == null) ? (byte)255 : reply[reply.Length - 3];
		}

		public int waitRS_S_Reg(byte sid, uint addr, int len, int rw)
		{
			mbparms_from_vaddr(addr);
			int offset = command.regWindow ? 3 : 5;
			byte[] reply = Transact(addr, len, sid);
			if (reply == null)
				return -1;
			return (reply[offset + command.skip] << 8) | reply[offset + command.skip + 1];
		}

		private byte[] Transact(uint addr, int len)
		{
			return Transact(addr, len, clsGlobal.curSID);
		}

		/// <summary>Sends a read and waits up to a second for a valid reply; null when none came.</summary>
		private byte[] Transact(uint addr, int len, byte sid)
		{
			verReadWrite(sid, addr, len, clsGlobal.READ);
			short expected = clsComm.RThreshold;
			for (int t = 0; t < 100 && clsComm.InBufferCount < expected; t++)
				Thread.Sleep(10);
			byte[] reply = clsComm.Input;
			return (IsValidResp(reply, sid) == 0) ? reply : null;
		}
	}
}
