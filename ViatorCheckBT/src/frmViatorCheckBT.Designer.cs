namespace ViatorCheckBT
{
    partial class frmViatorCheckBT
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
            this.components = new System.ComponentModel.Container();
            this.grpboxComPorts = new System.Windows.Forms.GroupBox();
            this.lstboxComPorts = new System.Windows.Forms.ListBox();
            this.btnComUpdatePortList = new System.Windows.Forms.Button();
            this.btnComPortMapping = new System.Windows.Forms.Button();
            this.grpboxHartDevices = new System.Windows.Forms.GroupBox();
            this.lstboxHartDevices = new System.Windows.Forms.ListBox();
            this.btnHartCheckDevice0 = new System.Windows.Forms.Button();
            this.btnHartCheckAllDevices = new System.Windows.Forms.Button();
            this.tabctrlHart = new System.Windows.Forms.TabControl();
            this.tabpageHartDeviceInfo = new System.Windows.Forms.TabPage();
            this.lblHartTitle0 = new System.Windows.Forms.Label();
            this.lblHartManufacturerIDNum = new System.Windows.Forms.Label();
            this.lblHartTitle1 = new System.Windows.Forms.Label();
            this.lblHartDeviceTypeNum = new System.Windows.Forms.Label();
            this.lblHartTitle2 = new System.Windows.Forms.Label();
            this.lblHartDeviceRevisionNum = new System.Windows.Forms.Label();
            this.lblHartTitle3 = new System.Windows.Forms.Label();
            this.lblHartUniversalRevisionNum = new System.Windows.Forms.Label();
            this.lblHartTitle4 = new System.Windows.Forms.Label();
            this.lblHartSoftwareRevisionNum = new System.Windows.Forms.Label();
            this.lblHartTitle5 = new System.Windows.Forms.Label();
            this.lblHartHardwareRevisionNum = new System.Windows.Forms.Label();
            this.lblHartTitle6 = new System.Windows.Forms.Label();
            this.lblHartDeviceIDNum = new System.Windows.Forms.Label();
            this.lblHartTitle7 = new System.Windows.Forms.Label();
            this.lblHartTagNameText = new System.Windows.Forms.Label();
            this.lblHartTitle8 = new System.Windows.Forms.Label();
            this.lblHartDescriptorText = new System.Windows.Forms.Label();
            this.lblHartManufacturerIDText = new System.Windows.Forms.Label();
            this.lblHartDeviceTypeText = new System.Windows.Forms.Label();
            this.grpboxHartPVLimits = new System.Windows.Forms.GroupBox();
            this.lblHartPVTitle0 = new System.Windows.Forms.Label();
            this.lblHartPVUpperLimit = new System.Windows.Forms.Label();
            this.lblHartPVTitle1 = new System.Windows.Forms.Label();
            this.lblHartPVLowerLimit = new System.Windows.Forms.Label();
            this.lblHartPVTitle2 = new System.Windows.Forms.Label();
            this.lblHartPVMinSpan = new System.Windows.Forms.Label();
            this.lblHartPVTitle3 = new System.Windows.Forms.Label();
            this.lblHartPVLimitUnits = new System.Windows.Forms.Label();
            this.grpboxHartPrimaryVariable = new System.Windows.Forms.GroupBox();
            this.lstboxHartPrimaryVar = new System.Windows.Forms.ListBox();
            this.btnHartReadPrimaryVar = new System.Windows.Forms.Button();
            this.grpboxDeviceSettings = new System.Windows.Forms.GroupBox();
            this.lblFWVersionTitle = new System.Windows.Forms.Label();
            this.lblFWVersion = new System.Windows.Forms.Label();
            this.lblFWDateTitle = new System.Windows.Forms.Label();
            this.lblFWDate = new System.Windows.Forms.Label();
            this.lblStandbyTimeTitle = new System.Windows.Forms.Label();
            this.msktxtboxBTStandbyTime = new System.Windows.Forms.MaskedTextBox();
            this.lblOffTimeTitle = new System.Windows.Forms.Label();
            this.msktxtboxBTOffTime = new System.Windows.Forms.MaskedTextBox();
            this.btnBTApplyTimerChanges = new System.Windows.Forms.Button();
            this.rbtnBTSquawkModeOn = new System.Windows.Forms.RadioButton();
            this.rbtnBTSquawkModeOff = new System.Windows.Forms.RadioButton();
            this.btnBTFactoryDefaults = new System.Windows.Forms.Button();
            this.btnBTPowerOff = new System.Windows.Forms.Button();
            this.grpboxBTBatteryInfo = new System.Windows.Forms.GroupBox();
            this.lblVoltsMin = new System.Windows.Forms.Label();
            this.progbarBatteryVoltage25pct = new Utility.ColorProgressBar();
            this.progbarBatteryVoltage50pct = new Utility.ColorProgressBar();
            this.progbarBatteryVoltage75pct = new Utility.ColorProgressBar();
            this.progbarBatteryVoltage100pct = new Utility.ColorProgressBar();
            this.lblBTBatteryVoltageTitle = new System.Windows.Forms.Label();
            this.lblBTBatteryVoltage = new System.Windows.Forms.Label();
            this.lstboxDbgMonitor = new System.Windows.Forms.ListBox();
            this.btnHartProtocolUnitTest = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tt4VIATOR = new System.Windows.Forms.ToolTip(this.components);
            this.grpboxComPorts.SuspendLayout();
            this.grpboxHartDevices.SuspendLayout();
            this.tabctrlHart.SuspendLayout();
            this.tabpageHartDeviceInfo.SuspendLayout();
            this.grpboxHartPVLimits.SuspendLayout();
            this.grpboxHartPrimaryVariable.SuspendLayout();
            this.grpboxDeviceSettings.SuspendLayout();
            this.grpboxBTBatteryInfo.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpboxComPorts
            // 
            this.grpboxComPorts.Controls.Add(this.lstboxComPorts);
            this.grpboxComPorts.Controls.Add(this.btnComUpdatePortList);
            this.grpboxComPorts.Controls.Add(this.btnComPortMapping);
            this.grpboxComPorts.Location = new System.Drawing.Point(12, 12);
            this.grpboxComPorts.Name = "grpboxComPorts";
            this.grpboxComPorts.Size = new System.Drawing.Size(220, 230);
            this.grpboxComPorts.TabStop = false;
            this.grpboxComPorts.Text = "COM Ports";
            // 
            // lstboxComPorts
            // 
            this.lstboxComPorts.FormattingEnabled = true;
            this.lstboxComPorts.Location = new System.Drawing.Point(10, 20);
            this.lstboxComPorts.Name = "lstboxComPorts";
            this.lstboxComPorts.Size = new System.Drawing.Size(200, 134);
            this.lstboxComPorts.SelectedIndexChanged += new System.EventHandler(this.lstboxComPorts_SelectedIndexChanged);
            // 
            // btnComUpdatePortList
            // 
            this.btnComUpdatePortList.Location = new System.Drawing.Point(10, 163);
            this.btnComUpdatePortList.Name = "btnComUpdatePortList";
            this.btnComUpdatePortList.Size = new System.Drawing.Size(200, 25);
            this.btnComUpdatePortList.Text = "Update Port List";
            this.btnComUpdatePortList.UseVisualStyleBackColor = true;
            this.btnComUpdatePortList.Click += new System.EventHandler(this.btnComUpdatePortList_Click);
            // 
            // btnComPortMapping
            // 
            this.btnComPortMapping.Location = new System.Drawing.Point(10, 195);
            this.btnComPortMapping.Name = "btnComPortMapping";
            this.btnComPortMapping.Size = new System.Drawing.Size(200, 25);
            this.btnComPortMapping.Text = "COM Port Mapping";
            this.btnComPortMapping.UseVisualStyleBackColor = true;
            this.btnComPortMapping.Click += new System.EventHandler(this.btnComPortMapping_Click);
            // 
            // grpboxHartDevices
            // 
            this.grpboxHartDevices.Controls.Add(this.lstboxHartDevices);
            this.grpboxHartDevices.Controls.Add(this.btnHartCheckDevice0);
            this.grpboxHartDevices.Controls.Add(this.btnHartCheckAllDevices);
            this.grpboxHartDevices.Location = new System.Drawing.Point(12, 250);
            this.grpboxHartDevices.Name = "grpboxHartDevices";
            this.grpboxHartDevices.Size = new System.Drawing.Size(220, 260);
            this.grpboxHartDevices.TabStop = false;
            this.grpboxHartDevices.Text = "HART Devices";
            this.grpboxHartDevices.Enabled = false;
            // 
            // lstboxHartDevices
            // 
            this.lstboxHartDevices.FormattingEnabled = true;
            this.lstboxHartDevices.Location = new System.Drawing.Point(10, 20);
            this.lstboxHartDevices.Name = "lstboxHartDevices";
            this.lstboxHartDevices.Size = new System.Drawing.Size(200, 160);
            this.lstboxHartDevices.SelectedIndexChanged += new System.EventHandler(this.lstboxHartDevices_SelectedIndexChanged);
            // 
            // btnHartCheckDevice0
            // 
            this.btnHartCheckDevice0.Location = new System.Drawing.Point(10, 190);
            this.btnHartCheckDevice0.Name = "btnHartCheckDevice0";
            this.btnHartCheckDevice0.Size = new System.Drawing.Size(200, 25);
            this.btnHartCheckDevice0.Text = "Check HART Device 0";
            this.btnHartCheckDevice0.UseVisualStyleBackColor = true;
            this.btnHartCheckDevice0.Click += new System.EventHandler(this.btnHartCheckDevice0_Click);
            // 
            // btnHartCheckAllDevices
            // 
            this.btnHartCheckAllDevices.Location = new System.Drawing.Point(10, 222);
            this.btnHartCheckAllDevices.Name = "btnHartCheckAllDevices";
            this.btnHartCheckAllDevices.Size = new System.Drawing.Size(200, 25);
            this.btnHartCheckAllDevices.Text = "Check All HART Devices";
            this.btnHartCheckAllDevices.UseVisualStyleBackColor = true;
            this.btnHartCheckAllDevices.Click += new System.EventHandler(this.btnHartCheckAllDevices_Click);
            // 
            // tabctrlHart
            // 
            this.tabctrlHart.Controls.Add(this.tabpageHartDeviceInfo);
            this.tabctrlHart.Location = new System.Drawing.Point(245, 12);
            this.tabctrlHart.Name = "tabctrlHart";
            this.tabctrlHart.SelectedIndex = 0;
            this.tabctrlHart.Size = new System.Drawing.Size(470, 270);
            // 
            // tabpageHartDeviceInfo
            // 
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTitle0);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartManufacturerIDNum);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTitle1);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartDeviceTypeNum);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTitle2);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartDeviceRevisionNum);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTitle3);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartUniversalRevisionNum);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTitle4);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartSoftwareRevisionNum);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTitle5);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartHardwareRevisionNum);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTitle6);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartDeviceIDNum);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTitle7);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTagNameText);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartTitle8);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartDescriptorText);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartManufacturerIDText);
            this.tabpageHartDeviceInfo.Controls.Add(this.lblHartDeviceTypeText);
            this.tabpageHartDeviceInfo.Controls.Add(this.grpboxHartPVLimits);
            this.tabpageHartDeviceInfo.Location = new System.Drawing.Point(4, 22);
            this.tabpageHartDeviceInfo.Name = "tabpageHartDeviceInfo";
            this.tabpageHartDeviceInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabpageHartDeviceInfo.Size = new System.Drawing.Size(462, 244);
            this.tabpageHartDeviceInfo.Text = "HART Device Info";
            this.tabpageHartDeviceInfo.UseVisualStyleBackColor = true;
            // 
            // lblHartTitle0
            // 
            this.lblHartTitle0.AutoSize = true;
            this.lblHartTitle0.Location = new System.Drawing.Point(10, 12);
            this.lblHartTitle0.Name = "lblHartTitle0";
            this.lblHartTitle0.Size = new System.Drawing.Size(100, 13);
            this.lblHartTitle0.Text = "Manufacturer ID:";
            // 
            // lblHartManufacturerIDNum
            // 
            this.lblHartManufacturerIDNum.Location = new System.Drawing.Point(120, 12);
            this.lblHartManufacturerIDNum.Name = "lblHartManufacturerIDNum";
            this.lblHartManufacturerIDNum.Size = new System.Drawing.Size(50, 13);
            this.lblHartManufacturerIDNum.Text = "";
            // 
            // lblHartTitle1
            // 
            this.lblHartTitle1.AutoSize = true;
            this.lblHartTitle1.Location = new System.Drawing.Point(10, 36);
            this.lblHartTitle1.Name = "lblHartTitle1";
            this.lblHartTitle1.Size = new System.Drawing.Size(100, 13);
            this.lblHartTitle1.Text = "Device Type:";
            // 
            // lblHartDeviceTypeNum
            // 
            this.lblHartDeviceTypeNum.Location = new System.Drawing.Point(120, 36);
            this.lblHartDeviceTypeNum.Name = "lblHartDeviceTypeNum";
            this.lblHartDeviceTypeNum.Size = new System.Drawing.Size(50, 13);
            this.lblHartDeviceTypeNum.Text = "";
            // 
            // lblHartTitle2
            // 
            this.lblHartTitle2.AutoSize = true;
            this.lblHartTitle2.Location = new System.Drawing.Point(10, 60);
            this.lblHartTitle2.Name = "lblHartTitle2";
            this.lblHartTitle2.Size = new System.Drawing.Size(100, 13);
            this.lblHartTitle2.Text = "Device Revision:";
            // 
            // lblHartDeviceRevisionNum
            // 
            this.lblHartDeviceRevisionNum.Location = new System.Drawing.Point(120, 60);
            this.lblHartDeviceRevisionNum.Name = "lblHartDeviceRevisionNum";
            this.lblHartDeviceRevisionNum.Size = new System.Drawing.Size(50, 13);
            this.lblHartDeviceRevisionNum.Text = "";
            // 
            // lblHartTitle3
            // 
            this.lblHartTitle3.AutoSize = true;
            this.lblHartTitle3.Location = new System.Drawing.Point(10, 84);
            this.lblHartTitle3.Name = "lblHartTitle3";
            this.lblHartTitle3.Size = new System.Drawing.Size(100, 13);
            this.lblHartTitle3.Text = "Universal Revision:";
            // 
            // lblHartUniversalRevisionNum
            // 
            this.lblHartUniversalRevisionNum.Location = new System.Drawing.Point(120, 84);
            this.lblHartUniversalRevisionNum.Name = "lblHartUniversalRevisionNum";
            this.lblHartUniversalRevisionNum.Size = new System.Drawing.Size(50, 13);
            this.lblHartUniversalRevisionNum.Text = "";
            // 
            // lblHartTitle4
            // 
            this.lblHartTitle4.AutoSize = true;
            this.lblHartTitle4.Location = new System.Drawing.Point(10, 108);
            this.lblHartTitle4.Name = "lblHartTitle4";
            this.lblHartTitle4.Size = new System.Drawing.Size(100, 13);
            this.lblHartTitle4.Text = "Software Revision:";
            // 
            // lblHartSoftwareRevisionNum
            // 
            this.lblHartSoftwareRevisionNum.Location = new System.Drawing.Point(120, 108);
            this.lblHartSoftwareRevisionNum.Name = "lblHartSoftwareRevisionNum";
            this.lblHartSoftwareRevisionNum.Size = new System.Drawing.Size(50, 13);
            this.lblHartSoftwareRevisionNum.Text = "";
            // 
            // lblHartTitle5
            // 
            this.lblHartTitle5.AutoSize = true;
            this.lblHartTitle5.Location = new System.Drawing.Point(10, 132);
            this.lblHartTitle5.Name = "lblHartTitle5";
            this.lblHartTitle5.Size = new System.Drawing.Size(100, 13);
            this.lblHartTitle5.Text = "Hardware Revision:";
            // 
            // lblHartHardwareRevisionNum
            // 
            this.lblHartHardwareRevisionNum.Location = new System.Drawing.Point(120, 132);
            this.lblHartHardwareRevisionNum.Name = "lblHartHardwareRevisionNum";
            this.lblHartHardwareRevisionNum.Size = new System.Drawing.Size(50, 13);
            this.lblHartHardwareRevisionNum.Text = "";
            // 
            // lblHartTitle6
            // 
            this.lblHartTitle6.AutoSize = true;
            this.lblHartTitle6.Location = new System.Drawing.Point(10, 156);
            this.lblHartTitle6.Name = "lblHartTitle6";
            this.lblHartTitle6.Size = new System.Drawing.Size(100, 13);
            this.lblHartTitle6.Text = "Device ID:";
            // 
            // lblHartDeviceIDNum
            // 
            this.lblHartDeviceIDNum.Location = new System.Drawing.Point(120, 156);
            this.lblHartDeviceIDNum.Name = "lblHartDeviceIDNum";
            this.lblHartDeviceIDNum.Size = new System.Drawing.Size(50, 13);
            this.lblHartDeviceIDNum.Text = "";
            // 
            // lblHartTitle7
            // 
            this.lblHartTitle7.AutoSize = true;
            this.lblHartTitle7.Location = new System.Drawing.Point(10, 180);
            this.lblHartTitle7.Name = "lblHartTitle7";
            this.lblHartTitle7.Size = new System.Drawing.Size(100, 13);
            this.lblHartTitle7.Text = "Tag:";
            // 
            // lblHartTagNameText
            // 
            this.lblHartTagNameText.Location = new System.Drawing.Point(120, 180);
            this.lblHartTagNameText.Name = "lblHartTagNameText";
            this.lblHartTagNameText.Size = new System.Drawing.Size(150, 13);
            this.lblHartTagNameText.Text = "";
            // 
            // lblHartTitle8
            // 
            this.lblHartTitle8.AutoSize = true;
            this.lblHartTitle8.Location = new System.Drawing.Point(10, 204);
            this.lblHartTitle8.Name = "lblHartTitle8";
            this.lblHartTitle8.Size = new System.Drawing.Size(100, 13);
            this.lblHartTitle8.Text = "Descriptor:";
            // 
            // lblHartDescriptorText
            // 
            this.lblHartDescriptorText.Location = new System.Drawing.Point(120, 204);
            this.lblHartDescriptorText.Name = "lblHartDescriptorText";
            this.lblHartDescriptorText.Size = new System.Drawing.Size(150, 13);
            this.lblHartDescriptorText.Text = "";
            // 
            // lblHartManufacturerIDText
            // 
            this.lblHartManufacturerIDText.Location = new System.Drawing.Point(175, 12);
            this.lblHartManufacturerIDText.Name = "lblHartManufacturerIDText";
            this.lblHartManufacturerIDText.Size = new System.Drawing.Size(280, 13);
            this.lblHartManufacturerIDText.Text = "";
            // 
            // lblHartDeviceTypeText
            // 
            this.lblHartDeviceTypeText.Location = new System.Drawing.Point(175, 36);
            this.lblHartDeviceTypeText.Name = "lblHartDeviceTypeText";
            this.lblHartDeviceTypeText.Size = new System.Drawing.Size(280, 13);
            this.lblHartDeviceTypeText.Text = "";
            // 
            // grpboxHartPVLimits
            // 
            this.grpboxHartPVLimits.Controls.Add(this.lblHartPVTitle0);
            this.grpboxHartPVLimits.Controls.Add(this.lblHartPVUpperLimit);
            this.grpboxHartPVLimits.Controls.Add(this.lblHartPVTitle1);
            this.grpboxHartPVLimits.Controls.Add(this.lblHartPVLowerLimit);
            this.grpboxHartPVLimits.Controls.Add(this.lblHartPVTitle2);
            this.grpboxHartPVLimits.Controls.Add(this.lblHartPVMinSpan);
            this.grpboxHartPVLimits.Controls.Add(this.lblHartPVTitle3);
            this.grpboxHartPVLimits.Controls.Add(this.lblHartPVLimitUnits);
            this.grpboxHartPVLimits.Location = new System.Drawing.Point(290, 70);
            this.grpboxHartPVLimits.Name = "grpboxHartPVLimits";
            this.grpboxHartPVLimits.Size = new System.Drawing.Size(160, 120);
            this.grpboxHartPVLimits.TabStop = false;
            this.grpboxHartPVLimits.Text = "PV Limits";
            // 
            // lblHartPVTitle0
            // 
            this.lblHartPVTitle0.AutoSize = true;
            this.lblHartPVTitle0.Location = new System.Drawing.Point(8, 22);
            this.lblHartPVTitle0.Name = "lblHartPVTitle0";
            this.lblHartPVTitle0.Size = new System.Drawing.Size(60, 13);
            this.lblHartPVTitle0.Text = "Upper:";
            // 
            // lblHartPVUpperLimit
            // 
            this.lblHartPVUpperLimit.Location = new System.Drawing.Point(70, 22);
            this.lblHartPVUpperLimit.Name = "lblHartPVUpperLimit";
            this.lblHartPVUpperLimit.Size = new System.Drawing.Size(85, 13);
            this.lblHartPVUpperLimit.Text = "";
            // 
            // lblHartPVTitle1
            // 
            this.lblHartPVTitle1.AutoSize = true;
            this.lblHartPVTitle1.Location = new System.Drawing.Point(8, 44);
            this.lblHartPVTitle1.Name = "lblHartPVTitle1";
            this.lblHartPVTitle1.Size = new System.Drawing.Size(60, 13);
            this.lblHartPVTitle1.Text = "Lower:";
            // 
            // lblHartPVLowerLimit
            // 
            this.lblHartPVLowerLimit.Location = new System.Drawing.Point(70, 44);
            this.lblHartPVLowerLimit.Name = "lblHartPVLowerLimit";
            this.lblHartPVLowerLimit.Size = new System.Drawing.Size(85, 13);
            this.lblHartPVLowerLimit.Text = "";
            // 
            // lblHartPVTitle2
            // 
            this.lblHartPVTitle2.AutoSize = true;
            this.lblHartPVTitle2.Location = new System.Drawing.Point(8, 66);
            this.lblHartPVTitle2.Name = "lblHartPVTitle2";
            this.lblHartPVTitle2.Size = new System.Drawing.Size(60, 13);
            this.lblHartPVTitle2.Text = "Min Span:";
            // 
            // lblHartPVMinSpan
            // 
            this.lblHartPVMinSpan.Location = new System.Drawing.Point(70, 66);
            this.lblHartPVMinSpan.Name = "lblHartPVMinSpan";
            this.lblHartPVMinSpan.Size = new System.Drawing.Size(85, 13);
            this.lblHartPVMinSpan.Text = "";
            // 
            // lblHartPVTitle3
            // 
            this.lblHartPVTitle3.AutoSize = true;
            this.lblHartPVTitle3.Location = new System.Drawing.Point(8, 88);
            this.lblHartPVTitle3.Name = "lblHartPVTitle3";
            this.lblHartPVTitle3.Size = new System.Drawing.Size(60, 13);
            this.lblHartPVTitle3.Text = "Units:";
            // 
            // lblHartPVLimitUnits
            // 
            this.lblHartPVLimitUnits.Location = new System.Drawing.Point(70, 88);
            this.lblHartPVLimitUnits.Name = "lblHartPVLimitUnits";
            this.lblHartPVLimitUnits.Size = new System.Drawing.Size(85, 13);
            this.lblHartPVLimitUnits.Text = "";
            // 
            // grpboxHartPrimaryVariable
            // 
            this.grpboxHartPrimaryVariable.Controls.Add(this.lstboxHartPrimaryVar);
            this.grpboxHartPrimaryVariable.Controls.Add(this.btnHartReadPrimaryVar);
            this.grpboxHartPrimaryVariable.Location = new System.Drawing.Point(245, 290);
            this.grpboxHartPrimaryVariable.Name = "grpboxHartPrimaryVariable";
            this.grpboxHartPrimaryVariable.Size = new System.Drawing.Size(230, 220);
            this.grpboxHartPrimaryVariable.TabStop = false;
            this.grpboxHartPrimaryVariable.Text = "HART Primary Variable";
            this.grpboxHartPrimaryVariable.Enabled = false;
            // 
            // lstboxHartPrimaryVar
            // 
            this.lstboxHartPrimaryVar.FormattingEnabled = true;
            this.lstboxHartPrimaryVar.Location = new System.Drawing.Point(10, 20);
            this.lstboxHartPrimaryVar.Name = "lstboxHartPrimaryVar";
            this.lstboxHartPrimaryVar.Size = new System.Drawing.Size(210, 160);
            // 
            // btnHartReadPrimaryVar
            // 
            this.btnHartReadPrimaryVar.Location = new System.Drawing.Point(10, 185);
            this.btnHartReadPrimaryVar.Name = "btnHartReadPrimaryVar";
            this.btnHartReadPrimaryVar.Size = new System.Drawing.Size(210, 25);
            this.btnHartReadPrimaryVar.Text = "Read Primary Variable";
            this.btnHartReadPrimaryVar.UseVisualStyleBackColor = true;
            this.btnHartReadPrimaryVar.Enabled = false;
            this.btnHartReadPrimaryVar.Click += new System.EventHandler(this.btnHartReadPrimaryVar_Click);
            // 
            // grpboxDeviceSettings
            // 
            this.grpboxDeviceSettings.Controls.Add(this.lblFWVersionTitle);
            this.grpboxDeviceSettings.Controls.Add(this.lblFWVersion);
            this.grpboxDeviceSettings.Controls.Add(this.lblFWDateTitle);
            this.grpboxDeviceSettings.Controls.Add(this.lblFWDate);
            this.grpboxDeviceSettings.Controls.Add(this.lblStandbyTimeTitle);
            this.grpboxDeviceSettings.Controls.Add(this.msktxtboxBTStandbyTime);
            this.grpboxDeviceSettings.Controls.Add(this.lblOffTimeTitle);
            this.grpboxDeviceSettings.Controls.Add(this.msktxtboxBTOffTime);
            this.grpboxDeviceSettings.Controls.Add(this.btnBTApplyTimerChanges);
            this.grpboxDeviceSettings.Controls.Add(this.rbtnBTSquawkModeOn);
            this.grpboxDeviceSettings.Controls.Add(this.rbtnBTSquawkModeOff);
            this.grpboxDeviceSettings.Controls.Add(this.btnBTFactoryDefaults);
            this.grpboxDeviceSettings.Controls.Add(this.btnBTPowerOff);
            this.grpboxDeviceSettings.Controls.Add(this.grpboxBTBatteryInfo);
            this.grpboxDeviceSettings.Location = new System.Drawing.Point(485, 290);
            this.grpboxDeviceSettings.Name = "grpboxDeviceSettings";
            this.grpboxDeviceSettings.Size = new System.Drawing.Size(230, 310);
            this.grpboxDeviceSettings.TabStop = false;
            this.grpboxDeviceSettings.Text = "VIATOR® Bluetooth Settings";
            this.grpboxDeviceSettings.Enabled = false;
            // 
            // lblFWVersionTitle
            // 
            this.lblFWVersionTitle.AutoSize = true;
            this.lblFWVersionTitle.Location = new System.Drawing.Point(10, 20);
            this.lblFWVersionTitle.Name = "lblFWVersionTitle";
            this.lblFWVersionTitle.Size = new System.Drawing.Size(100, 13);
            this.lblFWVersionTitle.Text = "Firmware Version:";
            // 
            // lblFWVersion
            // 
            this.lblFWVersion.Location = new System.Drawing.Point(120, 20);
            this.lblFWVersion.Name = "lblFWVersion";
            this.lblFWVersion.Size = new System.Drawing.Size(100, 13);
            this.lblFWVersion.Text = "";
            // 
            // lblFWDateTitle
            // 
            this.lblFWDateTitle.AutoSize = true;
            this.lblFWDateTitle.Location = new System.Drawing.Point(10, 42);
            this.lblFWDateTitle.Name = "lblFWDateTitle";
            this.lblFWDateTitle.Size = new System.Drawing.Size(100, 13);
            this.lblFWDateTitle.Text = "Firmware Date:";
            // 
            // lblFWDate
            // 
            this.lblFWDate.Location = new System.Drawing.Point(120, 42);
            this.lblFWDate.Name = "lblFWDate";
            this.lblFWDate.Size = new System.Drawing.Size(100, 13);
            this.lblFWDate.Text = "";
            // 
            // lblStandbyTimeTitle
            // 
            this.lblStandbyTimeTitle.AutoSize = true;
            this.lblStandbyTimeTitle.Location = new System.Drawing.Point(10, 68);
            this.lblStandbyTimeTitle.Name = "lblStandbyTimeTitle";
            this.lblStandbyTimeTitle.Size = new System.Drawing.Size(100, 13);
            this.lblStandbyTimeTitle.Text = "Standby (min):";
            // 
            // msktxtboxBTStandbyTime
            // 
            this.msktxtboxBTStandbyTime.Location = new System.Drawing.Point(120, 65);
            this.msktxtboxBTStandbyTime.Mask = "9999";
            this.msktxtboxBTStandbyTime.Name = "msktxtboxBTStandbyTime";
            this.msktxtboxBTStandbyTime.Size = new System.Drawing.Size(50, 20);
            this.msktxtboxBTStandbyTime.ValidatingType = typeof(int);
            this.msktxtboxBTStandbyTime.TextChanged += new System.EventHandler(this.msktxtboxStandbyTime_TextChanged);
            this.msktxtboxBTStandbyTime.Click += new System.EventHandler(this.msktxtboxStandbyTime_Click);
            this.msktxtboxBTStandbyTime.TypeValidationCompleted += new System.Windows.Forms.TypeValidationEventHandler(this.msktxtboxStandbyTime_ValidateComplete);
            // 
            // lblOffTimeTitle
            // 
            this.lblOffTimeTitle.AutoSize = true;
            this.lblOffTimeTitle.Location = new System.Drawing.Point(10, 94);
            this.lblOffTimeTitle.Name = "lblOffTimeTitle";
            this.lblOffTimeTitle.Size = new System.Drawing.Size(100, 13);
            this.lblOffTimeTitle.Text = "Power Off (min):";
            // 
            // msktxtboxBTOffTime
            // 
            this.msktxtboxBTOffTime.Location = new System.Drawing.Point(120, 91);
            this.msktxtboxBTOffTime.Mask = "9999";
            this.msktxtboxBTOffTime.Name = "msktxtboxBTOffTime";
            this.msktxtboxBTOffTime.Size = new System.Drawing.Size(50, 20);
            this.msktxtboxBTOffTime.TextChanged += new System.EventHandler(this.msktxtboxOffTime_TextChanged);
            this.msktxtboxBTOffTime.Click += new System.EventHandler(this.msktxtboxOffTime_Click);
            // 
            // btnBTApplyTimerChanges
            // 
            this.btnBTApplyTimerChanges.Location = new System.Drawing.Point(10, 117);
            this.btnBTApplyTimerChanges.Name = "btnBTApplyTimerChanges";
            this.btnBTApplyTimerChanges.Size = new System.Drawing.Size(210, 23);
            this.btnBTApplyTimerChanges.Text = "Apply Timer Changes";
            this.btnBTApplyTimerChanges.UseVisualStyleBackColor = true;
            this.btnBTApplyTimerChanges.Enabled = false;
            this.btnBTApplyTimerChanges.Click += new System.EventHandler(this.btnBTApplyTimerChanges_Click);
            // 
            // rbtnBTSquawkModeOn
            // 
            this.rbtnBTSquawkModeOn.AutoSize = true;
            this.rbtnBTSquawkModeOn.Location = new System.Drawing.Point(10, 146);
            this.rbtnBTSquawkModeOn.Name = "rbtnBTSquawkModeOn";
            this.rbtnBTSquawkModeOn.Size = new System.Drawing.Size(80, 17);
            this.rbtnBTSquawkModeOn.Text = "Squawk On";
            this.rbtnBTSquawkModeOn.UseVisualStyleBackColor = true;
            this.rbtnBTSquawkModeOn.CheckedChanged += new System.EventHandler(this.rbtnBTSquawkModeOn_CheckedChanged);
            // 
            // rbtnBTSquawkModeOff
            // 
            this.rbtnBTSquawkModeOff.AutoSize = true;
            this.rbtnBTSquawkModeOff.Location = new System.Drawing.Point(120, 146);
            this.rbtnBTSquawkModeOff.Name = "rbtnBTSquawkModeOff";
            this.rbtnBTSquawkModeOff.Size = new System.Drawing.Size(80, 17);
            this.rbtnBTSquawkModeOff.Text = "Squawk Off";
            this.rbtnBTSquawkModeOff.UseVisualStyleBackColor = true;
            this.rbtnBTSquawkModeOff.Checked = true;
            this.rbtnBTSquawkModeOff.TabStop = true;
            this.rbtnBTSquawkModeOff.CheckedChanged += new System.EventHandler(this.rbtnBTSquawkModeOff_CheckedChanged);
            // 
            // btnBTFactoryDefaults
            // 
            this.btnBTFactoryDefaults.Location = new System.Drawing.Point(10, 170);
            this.btnBTFactoryDefaults.Name = "btnBTFactoryDefaults";
            this.btnBTFactoryDefaults.Size = new System.Drawing.Size(100, 23);
            this.btnBTFactoryDefaults.Text = "Factory Defaults";
            this.btnBTFactoryDefaults.UseVisualStyleBackColor = true;
            this.btnBTFactoryDefaults.Click += new System.EventHandler(this.btnBTFactoryDefaults_Click);
            // 
            // btnBTPowerOff
            // 
            this.btnBTPowerOff.Location = new System.Drawing.Point(120, 170);
            this.btnBTPowerOff.Name = "btnBTPowerOff";
            this.btnBTPowerOff.Size = new System.Drawing.Size(100, 23);
            this.btnBTPowerOff.Text = "Power Off";
            this.btnBTPowerOff.UseVisualStyleBackColor = true;
            this.btnBTPowerOff.Click += new System.EventHandler(this.btnBTPowerOff_Click);
            // 
            // grpboxBTBatteryInfo
            // 
            this.grpboxBTBatteryInfo.Controls.Add(this.lblVoltsMin);
            this.grpboxBTBatteryInfo.Controls.Add(this.progbarBatteryVoltage25pct);
            this.grpboxBTBatteryInfo.Controls.Add(this.progbarBatteryVoltage50pct);
            this.grpboxBTBatteryInfo.Controls.Add(this.progbarBatteryVoltage75pct);
            this.grpboxBTBatteryInfo.Controls.Add(this.progbarBatteryVoltage100pct);
            this.grpboxBTBatteryInfo.Controls.Add(this.lblBTBatteryVoltageTitle);
            this.grpboxBTBatteryInfo.Controls.Add(this.lblBTBatteryVoltage);
            this.grpboxBTBatteryInfo.Location = new System.Drawing.Point(10, 200);
            this.grpboxBTBatteryInfo.Name = "grpboxBTBatteryInfo";
            this.grpboxBTBatteryInfo.Size = new System.Drawing.Size(210, 100);
            this.grpboxBTBatteryInfo.TabStop = false;
            this.grpboxBTBatteryInfo.Text = "Battery";
            // 
            // lblVoltsMin
            // 
            this.lblVoltsMin.AutoSize = true;
            this.lblVoltsMin.Location = new System.Drawing.Point(6, 24);
            this.lblVoltsMin.Name = "lblVoltsMin";
            this.lblVoltsMin.Size = new System.Drawing.Size(30, 13);
            this.lblVoltsMin.Text = "Min";
            // 
            // progbarBatteryVoltage25pct
            // 
            this.progbarBatteryVoltage25pct.Location = new System.Drawing.Point(40, 20);
            this.progbarBatteryVoltage25pct.Name = "progbarBatteryVoltage25pct";
            this.progbarBatteryVoltage25pct.Size = new System.Drawing.Size(38, 22);
            // 
            // progbarBatteryVoltage50pct
            // 
            this.progbarBatteryVoltage50pct.Location = new System.Drawing.Point(80, 20);
            this.progbarBatteryVoltage50pct.Name = "progbarBatteryVoltage50pct";
            this.progbarBatteryVoltage50pct.Size = new System.Drawing.Size(38, 22);
            // 
            // progbarBatteryVoltage75pct
            // 
            this.progbarBatteryVoltage75pct.Location = new System.Drawing.Point(120, 20);
            this.progbarBatteryVoltage75pct.Name = "progbarBatteryVoltage75pct";
            this.progbarBatteryVoltage75pct.Size = new System.Drawing.Size(38, 22);
            // 
            // progbarBatteryVoltage100pct
            // 
            this.progbarBatteryVoltage100pct.Location = new System.Drawing.Point(160, 20);
            this.progbarBatteryVoltage100pct.Name = "progbarBatteryVoltage100pct";
            this.progbarBatteryVoltage100pct.Size = new System.Drawing.Size(38, 22);
            // 
            // lblBTBatteryVoltageTitle
            // 
            this.lblBTBatteryVoltageTitle.AutoSize = true;
            this.lblBTBatteryVoltageTitle.Location = new System.Drawing.Point(6, 60);
            this.lblBTBatteryVoltageTitle.Name = "lblBTBatteryVoltageTitle";
            this.lblBTBatteryVoltageTitle.Size = new System.Drawing.Size(80, 13);
            this.lblBTBatteryVoltageTitle.Text = "Battery Volts:";
            this.lblBTBatteryVoltageTitle.Visible = false;
            // 
            // lblBTBatteryVoltage
            // 
            this.lblBTBatteryVoltage.Location = new System.Drawing.Point(100, 60);
            this.lblBTBatteryVoltage.Name = "lblBTBatteryVoltage";
            this.lblBTBatteryVoltage.Size = new System.Drawing.Size(80, 13);
            this.lblBTBatteryVoltage.Text = "";
            this.lblBTBatteryVoltage.Visible = false;
            // 
            // lstboxDbgMonitor
            // 
            this.lstboxDbgMonitor.FormattingEnabled = true;
            this.lstboxDbgMonitor.Location = new System.Drawing.Point(740, 12);
            this.lstboxDbgMonitor.Name = "lstboxDbgMonitor";
            this.lstboxDbgMonitor.Size = new System.Drawing.Size(400, 540);
            this.lstboxDbgMonitor.HorizontalScrollbar = true;
            // 
            // btnHartProtocolUnitTest
            // 
            this.btnHartProtocolUnitTest.Location = new System.Drawing.Point(740, 560);
            this.btnHartProtocolUnitTest.Name = "btnHartProtocolUnitTest";
            this.btnHartProtocolUnitTest.Size = new System.Drawing.Size(150, 25);
            this.btnHartProtocolUnitTest.Text = "HART Protocol Test";
            this.btnHartProtocolUnitTest.UseVisualStyleBackColor = true;
            this.btnHartProtocolUnitTest.Click += new System.EventHandler(this.btnHartProtocolUnitTest_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 610);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(719, 22);
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(103, 17);
            this.toolStripStatusLabel1.Text = "Select a COM Port";
            // 
            // frmViatorCheckBT
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(719, 632);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.btnHartProtocolUnitTest);
            this.Controls.Add(this.lstboxDbgMonitor);
            this.Controls.Add(this.grpboxDeviceSettings);
            this.Controls.Add(this.grpboxHartPrimaryVariable);
            this.Controls.Add(this.tabctrlHart);
            this.Controls.Add(this.grpboxHartDevices);
            this.Controls.Add(this.grpboxComPorts);
            this.MaximizeBox = false;
            this.Name = "frmViatorCheckBT";
            this.Text = "VIATORCheck";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmViatorCheckBT_FormClosing);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.grpboxBTBatteryInfo.ResumeLayout(false);
            this.grpboxBTBatteryInfo.PerformLayout();
            this.grpboxDeviceSettings.ResumeLayout(false);
            this.grpboxDeviceSettings.PerformLayout();
            this.grpboxHartPrimaryVariable.ResumeLayout(false);
            this.grpboxHartPVLimits.ResumeLayout(false);
            this.grpboxHartPVLimits.PerformLayout();
            this.tabpageHartDeviceInfo.ResumeLayout(false);
            this.tabpageHartDeviceInfo.PerformLayout();
            this.tabctrlHart.ResumeLayout(false);
            this.grpboxHartDevices.ResumeLayout(false);
            this.grpboxComPorts.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.GroupBox grpboxComPorts;
        private System.Windows.Forms.ListBox lstboxComPorts;
        private System.Windows.Forms.Button btnComUpdatePortList;
        private System.Windows.Forms.Button btnComPortMapping;
        private System.Windows.Forms.GroupBox grpboxHartDevices;
        private System.Windows.Forms.ListBox lstboxHartDevices;
        private System.Windows.Forms.Button btnHartCheckDevice0;
        private System.Windows.Forms.Button btnHartCheckAllDevices;
        private System.Windows.Forms.TabControl tabctrlHart;
        private System.Windows.Forms.TabPage tabpageHartDeviceInfo;
        private System.Windows.Forms.Label lblHartTitle0;
        private System.Windows.Forms.Label lblHartManufacturerIDNum;
        private System.Windows.Forms.Label lblHartTitle1;
        private System.Windows.Forms.Label lblHartDeviceTypeNum;
        private System.Windows.Forms.Label lblHartTitle2;
        private System.Windows.Forms.Label lblHartDeviceRevisionNum;
        private System.Windows.Forms.Label lblHartTitle3;
        private System.Windows.Forms.Label lblHartUniversalRevisionNum;
        private System.Windows.Forms.Label lblHartTitle4;
        private System.Windows.Forms.Label lblHartSoftwareRevisionNum;
        private System.Windows.Forms.Label lblHartTitle5;
        private System.Windows.Forms.Label lblHartHardwareRevisionNum;
        private System.Windows.Forms.Label lblHartTitle6;
        private System.Windows.Forms.Label lblHartDeviceIDNum;
        private System.Windows.Forms.Label lblHartTitle7;
        private System.Windows.Forms.Label lblHartTagNameText;
        private System.Windows.Forms.Label lblHartTitle8;
        private System.Windows.Forms.Label lblHartDescriptorText;
        private System.Windows.Forms.Label lblHartManufacturerIDText;
        private System.Windows.Forms.Label lblHartDeviceTypeText;
        private System.Windows.Forms.GroupBox grpboxHartPVLimits;
        private System.Windows.Forms.Label lblHartPVTitle0;
        private System.Windows.Forms.Label lblHartPVUpperLimit;
        private System.Windows.Forms.Label lblHartPVTitle1;
        private System.Windows.Forms.Label lblHartPVLowerLimit;
        private System.Windows.Forms.Label lblHartPVTitle2;
        private System.Windows.Forms.Label lblHartPVMinSpan;
        private System.Windows.Forms.Label lblHartPVTitle3;
        private System.Windows.Forms.Label lblHartPVLimitUnits;
        private System.Windows.Forms.GroupBox grpboxHartPrimaryVariable;
        private System.Windows.Forms.ListBox lstboxHartPrimaryVar;
        private System.Windows.Forms.Button btnHartReadPrimaryVar;
        private System.Windows.Forms.GroupBox grpboxDeviceSettings;
        private System.Windows.Forms.Label lblFWVersionTitle;
        private System.Windows.Forms.Label lblFWVersion;
        private System.Windows.Forms.Label lblFWDateTitle;
        private System.Windows.Forms.Label lblFWDate;
        private System.Windows.Forms.Label lblStandbyTimeTitle;
        private System.Windows.Forms.MaskedTextBox msktxtboxBTStandbyTime;
        private System.Windows.Forms.Label lblOffTimeTitle;
        private System.Windows.Forms.MaskedTextBox msktxtboxBTOffTime;
        private System.Windows.Forms.Button btnBTApplyTimerChanges;
        private System.Windows.Forms.RadioButton rbtnBTSquawkModeOn;
        private System.Windows.Forms.RadioButton rbtnBTSquawkModeOff;
        private System.Windows.Forms.Button btnBTFactoryDefaults;
        private System.Windows.Forms.Button btnBTPowerOff;
        private System.Windows.Forms.GroupBox grpboxBTBatteryInfo;
        private System.Windows.Forms.Label lblVoltsMin;
        private Utility.ColorProgressBar progbarBatteryVoltage25pct;
        private Utility.ColorProgressBar progbarBatteryVoltage50pct;
        private Utility.ColorProgressBar progbarBatteryVoltage75pct;
        private Utility.ColorProgressBar progbarBatteryVoltage100pct;
        private System.Windows.Forms.Label lblBTBatteryVoltageTitle;
        private System.Windows.Forms.Label lblBTBatteryVoltage;
        private System.Windows.Forms.ListBox lstboxDbgMonitor;
        private System.Windows.Forms.Button btnHartProtocolUnitTest;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolTip tt4VIATOR;
    }
}
