namespace Calveria
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Reads the panel's channel configuration (digital inputs, analog inputs, digital output functions,
	/// digital output channel names, log parameters) once after a connect, with progress, so the other forms can use it.
	/// </summary>
	public class frmStartup_loading : System.Windows.Forms.Form
	{
		private const int WATCHDOG_SECONDS = 15;
		private System.Windows.Forms.Label lblStage;
		private System.Windows.Forms.ProgressBar progLoad;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Timer watchdog;
		private System.ComponentModel.IContainer components;
		private byte stage = 0;
		private int count = 0;
		private DateTime last_progress;
		private clsReadIn readDI;
		private clsReadAICFG readAI;
		private clsReadDOCFG readDO;
		private clsDO_CH readDO_CH;

		public frmStartup_loading()
		{
			InitializeComponent();
			this.Icon = clsGlobal.main_form.Icon;
		}

		private void frmStartup_loading_Load(object sender, System.EventArgs e)
		{
			clsGlobal.log_text_done = 0;
			last_progress = DateTime.Now;
			watchdog.Start();
			Next_stage();
		}

		// starts the reader of the current stage
		private void Next_stage()
		{
			count = 0;
			progLoad.Value = 0;
			last_progress = DateTime.Now;
			switch (stage)
			{
				case 0:
					lblStage.Text = "Reading Digital Input Channel Data";
					progLoad.Maximum = clsGlobal.DI_CHANNEL_MAX;
					readDI = new clsReadIn(new clsReadIn.NotifyDelegate(done), new clsReadIn.NotifyOne(step));
					readDI.Process();
					break;
				case 1:
					lblStage.Text = "Reading Analog Channel Data";
					progLoad.Maximum = clsGlobal.AI_CHANNEL_MAX;
					readAI = new clsReadAICFG(new clsReadAICFG.NotifyDelegate(step), new clsReadAICFG.NotifyDelegate1(done), new clsReadAICFG.timeout(fail));
					readAI.Request_AI_CFG_NCA();
					break;
				case 2:
					lblStage.Text = "Reading Digital Output Channel Data";
					progLoad.Maximum = clsGlobal.DO_CHANNEL_MAX;
					readDO = new clsReadDOCFG(new clsReadDOCFG.NotifyDelegate(step), new clsReadDOCFG.Finish_DO(done), new clsReadDOCFG.timeout(fail));
					readDO.Request_DO_CFG_NCA();
					break;
				case 3:
					lblStage.Text = "Reading Digital Output Channel Names";
					progLoad.Maximum = 32;
					readDO_CH = new clsDO_CH(new clsDO_CH.NotifyDelegate(step), new clsDO_CH.Finish_DO_CH(done), new clsDO_CH.timeout(fail));
					readDO_CH.Request_DO_CH();
					break;
				default:
					watchdog.Stop();
					frmLogsetting log_params = new frmLogsetting(frmLogsetting.LogTypes._neither);
					log_params.ReadLogParams();
					log_params.Dispose();
					clsGlobal.log_text_done = 1;
					MainForm.AI_DisplayText_read = MainForm.DI_DisplayText_read = MainForm.DO_DisplayText_read = 1;
					Close();
					break;
			}
		}

		// the readers call back on the UI thread or on a timer thread
		private void step()
		{
			if (stage == 255) return;
			BeginInvoke(new MethodInvoker(Step_UI));
		}

		private void done()
		{
			if (stage == 255) return;
			BeginInvoke(new MethodInvoker(Done_UI));
		}

		private void fail()
		{
			if (stage == 255) return;
			BeginInvoke(new MethodInvoker(Fail_UI));
		}

		private void Step_UI()
		{
			last_progress = DateTime.Now;
			if (count < progLoad.Maximum)
				progLoad.Value = ++count;
		}

		private void Done_UI()
		{
			if (stage == 255) return;
			clsGlobal.Tools.setting_timer(0);
			stage++;
			Next_stage();
		}

		private void Fail_UI()
		{
			if (!Visible)
				return;
			Stop_reading();
			MessageBox.Show("No response from panel while " + lblStage.Text.ToLower() + ".", "ERROR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			Close();
		}

		private void Stop_reading()
		{
			watchdog.Stop();
			if (stage == 0 && readDI != null) readDI.abort_reading();
			if (stage == 1 && readAI != null) readAI.abort_reading();
			if (stage == 2 && readDO != null) readDO.abort_reading_DO();
			if (stage == 3 && readDO_CH != null) readDO_CH.abort_reading_DO();
			stage = 255;
		}

		private void watchdog_Tick(object sender, System.EventArgs e)
		{
			if ((DateTime.Now - last_progress).TotalSeconds > WATCHDOG_SECONDS)
				Fail_UI();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Stop_reading();
			Close();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblStage = new System.Windows.Forms.Label();
			this.progLoad = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.watchdog = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// lblStage
			// 
			this.lblStage.Location = new System.Drawing.Point(12, 12);
			this.lblStage.Name = "lblStage";
			this.lblStage.Size = new System.Drawing.Size(320, 20);
			// 
			// progLoad
			// 
			this.progLoad.Location = new System.Drawing.Point(12, 40);
			this.progLoad.Name = "progLoad";
			this.progLoad.Size = new System.Drawing.Size(320, 20);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(257, 72);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// watchdog
			// 
			this.watchdog.Interval = 1000;
			this.watchdog.Tick += new System.EventHandler(this.watchdog_Tick);
			// 
			// frmStartup_loading
			// 
			this.ClientSize = new System.Drawing.Size(344, 108);
			this.ControlBox = false;
			this.Controls.Add(this.lblStage);
			this.Controls.Add(this.progLoad);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmStartup_loading";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Loading panel configuration";
			this.Load += new System.EventHandler(this.frmStartup_loading_Load);
			this.ResumeLayout(false);
		}
	}
}
