namespace Calveria
{
	using System;
	using System.Threading;

	/// <summary>
	/// Reads or writes the engine, governor, generator, regulator and bi-fuel blocks
	/// between the panel and clsGlobal (all configuration except AI, DI, DO and PM).
	/// </summary>
	public class clsAll_config
	{
		public delegate void NotifyDelegate();
		public delegate void write_done();

		public enum block_id { eng, gov, gen, reg, bifuel }
		private static readonly string[] block_tag = { "EN_Transfer_Enable", "Gov_Standby_KP", "RPM_Num_Flywheel_Teeth_start", "Reg_Voltage_KP", "_BiFuel_Prom" };

		private NotifyDelegate notify;
		private write_done done;

		public clsAll_config(NotifyDelegate notify)
		{
			this.notify = notify;
		}

		public clsAll_config(write_done done)
		{
			this.done = done;
		}

		public void GetGenData()
		{
			for (block_id id = block_id.eng; id <= block_id.bifuel; id++)
			{
				if ((id != block_id.bifuel) || !clsGlobal.isHPanel())
				{
					if (!Read_block(id))
					{
						clsGlobal.Tools.Display_err("No response from panel", "GetGenData");
						return;
					}
				}
			}
			this.notify();
		}

		public void SetGenData()
		{
			for (block_id id = block_id.eng; id <= block_id.bifuel; id++)
			{
				if ((id != block_id.bifuel) || !clsGlobal.isHPanel())
				{
					if (!Write_block(id))
					{
						clsGlobal.Tools.Display_err("No response from panel", "SetGenData");
						return;
					}
				}
			}
			this.done();
		}

		/// <summary>Reads one block from the panel into clsGlobal; false when the panel did not answer.</summary>
		public static bool Read_block(block_id id)
		{
			byte[] data = read_panel(clsModbus.curraddr(block_tag[(int) id]), block_size(id));
			if (data != null)
			{
				map(id, data, false);
			}
			return (data != null);
		}

		/// <summary>Writes one block from clsGlobal to the panel.</summary>
		public static bool Write_block(block_id id)
		{
			byte[] data = new byte[block_size(id)];
			map(id, data, true);
			return write_panel(clsModbus.curraddr(block_tag[(int) id]), data);
		}

		/// <summary>Reads len bytes at a page-aligned address, retrying up to 10 times; null on failure.</summary>
		public static byte[] read_panel(uint addr, int len)
		{
			for (int retry = 0; retry < 10; retry++)
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, len, 1);
				byte[] buff = wait_reply();
				if ((buff.Length >= (len + 7)) && (clsGlobal.Modbus_comm.IsValidResp(buff, clsGlobal.curSID) == 0))
				{
					byte[] data = new byte[len];
					Array.Copy(buff, 5, data, 0, len);
					return data;
				}
			}
			return null;
		}

		/// <summary>Writes data at a page-aligned address, retrying up to 10 times.</summary>
		public static bool write_panel(uint addr, byte[] data)
		{
			for (int retry = 0; retry < 10; retry++)
			{
				clsGlobal.Modbus_comm.verReadWrite(clsGlobal.curSID, addr, data.Length, 2, data);
				if (clsGlobal.Modbus_comm.IsValidResp(wait_reply(), clsGlobal.curSID) == 0)
				{
					return true;
				}
			}
			return false;
		}

		private static byte[] wait_reply()
		{
			for (int i = 0; (i < 20) && (clsGlobal.Modbus_comm.clsComm.InBufferCount < clsGlobal.Modbus_comm.clsComm.RThreshold); i++)
			{
				Thread.Sleep(50);
			}
			Thread.Sleep(clsGlobal.delay_test);
			return (byte[]) clsGlobal.Modbus_comm.clsComm.Input;
		}

		private static int block_size(block_id id)
		{
			switch (id)
			{
				case block_id.eng:
					return clsGlobal.eng.RWsize;
				case block_id.gov:
					return clsGlobal.gov.RWsize;
				case block_id.gen:
					return clsGlobal.gen.RWsize;
				case block_id.reg:
					return clsGlobal.reg.RWsize;
				default:
					return clsGlobal.Bi_fuel.RWsize;
			}
		}

		// Panel byte layout of each block <-> clsGlobal (big-endian words).
		private static void map(block_id id, byte[] d, bool to_panel)
		{
			switch (id)
			{
				case block_id.eng:
					words(clsGlobal.eng.EngArray, 0, 12, d, 0, to_panel);
					break;
				case block_id.gov:
					words(clsGlobal.gov.GovArray, 0, 16, d, 0, to_panel);
					if (to_panel)
					{
						clsTools.Word32_to_Bytes(clsGlobal.gov.GovArray_Windup_Parameter, ref d[32], ref d[33], ref d[34], ref d[35]);
					}
					else
					{
						clsGlobal.gov.GovArray_Windup_Parameter = clsTools.Bytes_to_Word32(d[32], d[33], d[34], d[35]);
					}
					words(clsGlobal.gov.GovArray, 16, 9, d, 36, to_panel);
					break;
				case block_id.gen:
					ushort[] gen = { clsGlobal.gen.RPM1_Num_Flywheel_Teeth, clsGlobal.gen.RPM2_Num_Flywheel_Teeth, clsGlobal.gen.RPM3_Num_Flywheel_Teeth, clsGlobal.gen.UTIL_CT_Ratio, clsGlobal.gen.GEN_CT_Ratio, clsGlobal.gen.target_gen_RPM, clsGlobal.gen.lowspeed_RPM };
					words(gen, 0, 5, d, 0, to_panel);
					words(gen, 5, 2, d, 13, to_panel);
					if (to_panel)
					{
						d[10] = clsGlobal.gen.UTIL_Phase_to_Neutral;
						d[11] = clsGlobal.gen.GEN_Phase_to_Neutral;
						d[12] = clsGlobal.gen.Phase;
					}
					else
					{
						clsGlobal.gen.RPM1_Num_Flywheel_Teeth = gen[0];
						clsGlobal.gen.RPM2_Num_Flywheel_Teeth = gen[1];
						clsGlobal.gen.RPM3_Num_Flywheel_Teeth = gen[2];
						clsGlobal.gen.UTIL_CT_Ratio = gen[3];
						clsGlobal.gen.GEN_CT_Ratio = gen[4];
						clsGlobal.gen.UTIL_Phase_to_Neutral = d[10];
						clsGlobal.gen.GEN_Phase_to_Neutral = d[11];
						clsGlobal.gen.Phase = d[12];
						clsGlobal.gen.target_gen_RPM = gen[5];
						clsGlobal.gen.lowspeed_RPM = gen[6];
					}
					break;
				case block_id.reg:
					words(clsGlobal.reg.RegArray, 0, 20, d, 0, to_panel);
					break;
				default:
					words(clsGlobal.Bi_fuel.BifuelArray, 0, 4, d, 0, to_panel);
					for (int i = 4; i < 6; i++)
					{
						if (to_panel)
						{
							d[4 + i] = (byte) clsGlobal.Bi_fuel.BifuelArray[i];
						}
						else
						{
							clsGlobal.Bi_fuel.BifuelArray[i] = d[4 + i];
						}
					}
					break;
			}
		}

		private static void words(ushort[] arr, int first, int count, byte[] d, int at, bool to_panel)
		{
			for (int i = first; i < (first + count); i++, at += 2)
			{
				if (to_panel)
				{
					clsTools.Word16_to_Bytes(arr[i], ref d[at], ref d[at + 1]);
				}
				else
				{
					arr[i] = clsTools.Bytes_to_Word16(d[at], d[at + 1]);
				}
			}
		}
	}
}
