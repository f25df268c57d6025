namespace ViatorCheckBT
{
    partial class frmNoticeBox
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmNoticeBox));
            this.ComPortNotice1 = new System.Windows.Forms.Label();
            this.lstboxNoticePorts = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ComPortNotice2 = new System.Windows.Forms.Label();
            this.printDialog1 = new System.Windows.Forms.PrintDialog();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.btnNoticeBoxExit = new System.Windows.Forms.Button();
            this.btnPrintComPortMapping = new System.Windows.Forms.Button();
            this.btnDeleteComPortMap = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsslMapMsg = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ComPortNotice1
            // 
            this.ComPortNotice1.AutoSize = true;
            this.ComPortNotice1.Location = new System.Drawing.Point(47, 9);
            this.ComPortNotice1.Name = "ComPortNotice1";
            this.ComPortNotice1.Size = new System.Drawing.Size(194, 13);
            this.ComPortNotice1.TabIndex = 0;
            this.ComPortNotice1.Text = "The following ports have been mapped.";
            // 
            // lstboxNoticePorts
            // 
            this.lstboxNoticePorts.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstboxNoticePorts.FormattingEnabled = true;
            this.lstboxNoticePorts.ItemHeight = 14;
            this.lstboxNoticePorts.Location = new System.Drawing.Point(12, 81);
            this.lstboxNoticePorts.Name = "lstboxNoticePorts";
            this.lstboxNoticePorts.Size = new System.Drawing.Size(179, 172);
            this.lstboxNoticePorts.TabIndex = 1;
            this.lstboxNoticePorts.SelectedIndexChanged += new System.EventHandler(this.lstboxNoticePorts_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(12, 65);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(180, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "HART® Com Port        Win Com Port";
            // 
            // ComPortNotice2
            // 
            this.ComPortNotice2.AutoSize = true;
            this.ComPortNotice2.Location = new System.Drawing.Point(2, 31);
            this.ComPortNotice2.Name = "ComPortNotice2";
            this.ComPortNotice2.Size = new System.Drawing.Size(302, 13);
            this.ComPortNotice2.TabIndex = 3;
            this.ComPortNotice2.Text = "Please use the HART® Com Port instead of the Win Com Port.";
            // 
            // printDialog1
            // 
            this.printDialog1.Document = this.printDocument1;
            this.printDialog1.UseEXDialog = true;
            // 
            // printDocument1
            // 
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.document_PrintPage);
            // 
            // btnNoticeBoxExit
            // 
            this.btnNoticeBoxExit.Location = new System.Drawing.Point(201, 224);
            this.btnNoticeBoxExit.Name = "btnNoticeBoxExit";
            this.btnNoticeBoxExit.Size = new System.Drawing.Size(87, 30);
            this.btnNoticeBoxExit.TabIndex = 4;
            this.btnNoticeBoxExit.Text = "Exit";
            this.btnNoticeBoxExit.UseVisualStyleBackColor = true;
            this.btnNoticeBoxExit.Click += new System.EventHandler(this.btnNoticeBoxExit_Click);
            // 
            // btnPrintComPortMapping
            // 
            this.btnPrintComPortMapping.Location = new System.Drawing.Point(201, 169);
            this.btnPrintComPortMapping.Name = "btnPrintComPortMapping";
            this.btnPrintComPortMapping.Size = new System.Drawing.Size(87, 30);
            this.btnPrintComPortMapping.TabIndex = 5;
            this.btnPrintComPortMapping.Text = "Print";
            this.btnPrintComPortMapping.UseVisualStyleBackColor = true;
            this.btnPrintComPortMapping.Click += new System.EventHandler(this.btnPrintComPortMapping_Click);
            // 
            // btnDeleteComPortMap
            // 
            this.btnDeleteComPortMap.Location = new System.Drawing.Point(201, 114);
            this.btnDeleteComPortMap.Name = "btnDeleteComPortMap";
            this.btnDeleteComPortMap.Size = new System.Drawing.Size(87, 30);
            this.btnDeleteComPortMap.TabIndex = 6;
            this.btnDeleteComPortMap.Text = "Delete Entry";
            this.btnDeleteComPortMap.UseVisualStyleBackColor = true;
            this.btnDeleteComPortMap.Click += new System.EventHandler(this.btnDeleteComPortMap_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslMapMsg});
            this.statusStrip1.Location = new System.Drawing.Point(0, 270);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(300, 22);
            this.statusStrip1.TabIndex = 7;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // tsslMapMsg
            // 
            this.tsslMapMsg.Name = "tsslMapMsg";
            this.tsslMapMsg.Size = new System.Drawing.Size(0, 17);
            // 
            // frmNoticeBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(300, 292);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.btnDeleteComPortMap);
            this.Controls.Add(this.btnPrintComPortMapping);
            this.Controls.Add(this.btnNoticeBoxExit);
            this.Controls.Add(this.ComPortNotice2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lstboxNoticePorts);
            this.Controls.Add(this.ComPortNotice1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmNoticeBox";
            this.Text = "COM Port Mapping";
            this.Load += new System.EventHandler(this.NoticeBox_Load);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label ComPortNotice1;
        private System.Windows.Forms.ListBox lstboxNoticePorts;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label ComPortNotice2;
        private System.Windows.Forms.PrintDialog printDialog1;
        private System.Drawing.Printing.PrintDocument printDocument1;
        private System.Windows.Forms.Button btnNoticeBoxExit;
        private System.Windows.Forms.Button btnPrintComPortMapping;
        private System.Windows.Forms.Button btnDeleteComPortMap;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel tsslMapMsg;
    }
}
