/*
 * Shows a fixed, topmost dialog with instructions for creating a virtual port pair. At
 * construction it picks the Vista or XP instruction text from the OS check. Finish starts
 * disabled, and delayFinish enables it after a delay run on a background worker. Clicking Finish
 * closes the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

namespace ViatorCheckBT
{
	/// <summary>
	/// Shows the instructions for the virtual port installation.
	/// </summary>
	public class PortInstallInstr : System.Windows.Forms.Form
	{

		private System.Windows.Forms.Button btnFinish;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox UserInstructionsXP;
        private System.Windows.Forms.Label label3;
		private System.ComponentModel.BackgroundWorker finishBtnDelay;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox UserInstructionsVISTA;

		public PortInstallInstr()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Both instruction boxes share one location and size, so only one is made visible. Any
			// OS other than VISTA gets the XP text.
			if(ProgRegData.ProgramRegistryData.OSCheck() == ProgRegData.ProgramRegistryData.OS.VISTA)
			{
				UserInstructionsXP.Visible = false;
				UserInstructionsVISTA.Visible = true;
			}
			else
			{
				UserInstructionsXP.Visible = true;
				UserInstructionsVISTA.Visible = false;
			}
			

		}


		private void btnFinish_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// require a delay of the given seconds before enabling the Finish button.
		/// </summary>
		/// <param name="delaySec"></param>
		public void delayFinish(int delaySec)
		{
			// If the worker cannot start, for example because an earlier delay is still running,
			// Finish is enabled at once rather than left disabled.
			try
			{
				this.finishBtnDelay.RunWorkerAsync(delaySec);
			}
			catch
			{
				this.btnFinish.Enabled = true;
			}
		
		}

		/// <summary>
		/// this method actually does the work.  It should be started on a seperate thread.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void finishBtnDelay_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// Waits in whole seconds off the UI thread, so a delaySec of 3 gives about three
			// seconds and zero or less gives none.
			for(int i = 0; i < (int) e.Argument; i++)
				Thread.Sleep(1000);
		}

		/// <summary>
		/// this event handler fires when the seperate thread is done, to prevent finish button
		/// reason for dialog from appearing prior to window actually repainting and finishing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void finishBtnDelay_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// Runs when DoWork ends, even if it threw, so Finish becomes enabled in either case.
			this.btnFinish.Enabled = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PortInstallInstr));
			this.btnFinish = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.UserInstructionsXP = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.finishBtnDelay = new System.ComponentModel.BackgroundWorker();
			this.label5 = new System.Windows.Forms.Label();
            this.UserInstructionsVISTA = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btnFinish
			// 
			this.btnFinish.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.btnFinish.Enabled = false;
			this.btnFinish.Location = new System.Drawing.Point(201, 275);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(75, 23);
			this.btnFinish.TabIndex = 0;
			this.btnFinish.Text = "Finish";
			this.btnFinish.UseVisualStyleBackColor = true;
			this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(168, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(172, 20);
			this.label1.TabIndex = 2;
			this.label1.Text = "Virtual Port Creation";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(12, 62);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(0, 13);
			this.label2.TabIndex = 3;
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(21, 45);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(445, 48);
			this.textBox1.TabIndex = 4;
			this.textBox1.Text = resources.GetString("textBox1.Text");
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(188, 29);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(131, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Create port pair for VSPCF";
			// 
			// UserInstructionsXP
			// 
			this.UserInstructionsXP.BackColor = System.Drawing.SystemColors.Control;
			this.UserInstructionsXP.ForeColor = System.Drawing.Color.Blue;
			this.UserInstructionsXP.Location = new System.Drawing.Point(21, 129);
			this.UserInstructionsXP.Multiline = true;
            this.UserInstructionsXP.Name = "UserInstructionsXP";
            this.UserInstructionsXP.ReadOnly = true;
            this.UserInstructionsXP.Size = new System.Drawing.Size(445, 129);
			this.UserInstructionsXP.TabIndex = 7;
            this.UserInstructionsXP.Text = resources.GetString("UserInstructionsXP.Text");
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
			this.label3.ForeColor = System.Drawing.Color.Red;
			this.label3.Location = new System.Drawing.Point(17, 106);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(47, 20);
			this.label3.TabIndex = 8;
			this.label3.Text = "Note:";
			// 
			// finishBtnDelay
			// 
			this.finishBtnDelay.DoWork += new System.ComponentModel.DoWorkEventHandler(this.finishBtnDelay_DoWork);
			this.finishBtnDelay.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.finishBtnDelay_RunWorkerCompleted);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.ForeColor = System.Drawing.Color.Red;
			this.label5.Location = new System.Drawing.Point(169, 113);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(150, 13);
			this.label5.TabIndex = 9;
			this.label5.Text = "com0com - serial port emulator";
			// 
			// UserInstructionsVISTA
			// 
			this.UserInstructionsVISTA.BackColor = System.Drawing.SystemColors.Control;
			this.UserInstructionsVISTA.ForeColor = System.Drawing.Color.Blue;
			this.UserInstructionsVISTA.Location = new System.Drawing.Point(21, 129);
			this.UserInstructionsVISTA.Multiline = true;
			this.UserInstructionsVISTA.Name = "UserInstructionsVISTA";
			this.UserInstructionsVISTA.ReadOnly = true;
			this.UserInstructionsVISTA.Size = new System.Drawing.Size(445, 129);
			this.UserInstructionsVISTA.TabIndex = 10;
			this.UserInstructionsVISTA.Text = resources.GetString("UserInstructionsVISTA.Text");
			this.UserInstructionsVISTA.Visible = false;
			// 
			// PortInstallInstr
			// 
			this.AcceptButton = this.btnFinish;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(485, 310);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnFinish);
			this.Controls.Add(this.UserInstructionsXP);
			this.Controls.Add(this.UserInstructionsVISTA);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PortInstallInstr";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Port Installation Instructions";
			this.TopMost = true;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
