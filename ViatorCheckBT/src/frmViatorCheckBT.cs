/*
 * Lists serial ports, detects a Bluetooth HART modem on the chosen port with ModemCheck, then uses
 * one shared HART_Protocol object both for HART frames to field devices and for plain text
 * commands to the modem itself. Choosing a port closes and reopens that object, and a detected
 * modem has its status read back into the settings group. The device buttons send identity, tag
 * and limit commands. The tag and limit reads build a long-frame address from the label text that
 * the identity read left behind. All work runs on the UI thread and stays responsive through
 * Application.DoEvents, so the Cancel buttons act by re-entrant clicks that flip flags the running
 * loops test.
 */
using System;
using System.Management;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;

using HART;
using Utility;

namespace ViatorCheckBT
{
    public partial class frmViatorCheckBT : Form
    {
        // Modem text commands, in the style of "dq" and "dw". Both timers take 4 hex digits of minutes.
        private const string BT_MODEM_STANDBY_TIMER_COMMAND = "dt";
        /// <summary>
        /// Sent with the power-off minutes appended in the same 4-hex-digit form as the standby
        /// timer; BT_PowerOffTimer builds it.
        /// </summary>
        private const string BT_MODEM_POWEROFF_TIMER_COMMAND = "do";
        /// <summary>
        /// Sent bare with no argument. After it the modem stops answering, which is why
        /// btnBTPowerOff_Click rebuilds the port list.
        /// </summary>
        private const string BT_MODEM_POWER_OFF_COMMAND = "dp";
        /// <summary>
        /// Sent bare by BT_RestoreFactoryDefaults. The caller then waits through a 30-step
        /// countdown before reading status again.
        /// </summary>
        private const string BT_MODEM_FACTORY_RESET_COMMAND = "df";
        /// <summary>
        /// The reply to this command is parsed line by line as NAME=value pairs in
        /// BT_StatusCommand.
        /// </summary>
        private const string BT_MODEM_STATUS_COMMAND = "ds";

        // The battery bar runs from empty to full between these two voltages.
        private const double BT_BATTERY_VOLTS_EMPTY = 2.0;
        /// <summary>
        /// With a 1.0 V span, each hundredth of a volt above the empty point is one percent.
        /// Example: 2.75 V gives (0.75*100)/1.0 = 75 percent, which BT_StatusCommand clamps to
        /// 0..100 before drawing.
        /// </summary>
        private const double BT_BATTERY_VOLTS_FULL = 3.0;

        /// <summary>
        /// The single connection used for every HART frame and modem text command on this form. It
        /// is closed before each port check, which opens the port through separate ModemCheck
        /// instances, reopened afterwards, and closed again when the form closes.
        /// </summary>
        private HART_Protocol HartMaster = new HART_Protocol();
        /// <summary>
        /// Supplies the program settings read through ProgKey, such as the debug switch, and the
        /// serial port enumeration.
        /// </summary>
        private ProgRegData.ProgramRegistryData PRD = new ProgRegData.ProgramRegistryData(@"GaltaLor\");
        /// <summary>
        /// Lookup tables that turn manufacturer, device type and units codes into display names.
        /// </summary>
        private HART_ID_Info HartIdInfo = new HART_ID_Info();
        /// <summary>
        /// Filtered port list. Its order matches the rows of lstboxComPorts, so a list box
        /// SelectedIndex indexes straight into this array.
        /// </summary>
        private ProgRegData.ProgramRegistryData.ComPorts[] ComPortList = new ProgRegData.ProgramRegistryData.ComPorts[0];
        /// <summary>
        /// Empty until a port row is chosen. Bluetooth_UpdateInfo and the mapping button both test
        /// for the empty case.
        /// </summary>
        private string ComPortName = "";
        /// <summary>
        /// True only when the last port check matched the modem identifier.
        /// GUIUnlockAfterCheckHartDevice uses it to decide whether the modem settings group may be
        /// re-enabled.
        /// </summary>
        private bool ModemFound;
        /// <summary>
        /// Set by the Cancel click during HART_CheckAllDevices and tested by that loop between
        /// polls.
        /// </summary>
        private bool cancelCheckAllHart;
        /// <summary>
        /// Set by the Cancel click on the read button. The loop in HART_ReadPrimaryVariable runs
        /// until it is true.
        /// </summary>
        private bool CancelReadPV;
        /// <summary>
        /// True while status values are written into the timer boxes, so their TextChanged handlers
        /// leave the Apply button alone.
        /// </summary>
        private bool ReadingBTStatus;

        public frmViatorCheckBT()
        {
            InitializeComponent();
            // Without this subscription every HART wait would block the message loop, and the
            // Cancel buttons could not be clicked while an operation runs.
            this.HartMaster.OnDelay += new HART_Protocol._HARTProtocolEvents_OnDelayEventHandler(this.HartMaster_OnDelay);
            this.PRD.LocateSubKey(@"Com Filter\");
            // The refresh handler is called directly with empty EventArgs, so the list box is
            // filled before the form is first shown.
            this.btnComUpdatePortList_Click(this, EventArgs.Empty);
        }

        public bool ViatorDebugEnabled
        {
            // Compared with the exact text True, so any other value, other casing or an empty
            // result leaves debug output off. The setting is read again on every access.
            get { return (PRD.ProgKey("Debug Enabled") == "True"); }
        }

        /// <summary>
        /// The click handler sets the flag through this property, while the scan loop reads the
        /// backing field directly; both see the same value.
        /// </summary>
        private bool CancelCheckAllHart
        {
            get { return cancelCheckAllHart; }
            set { cancelCheckAllHart = value; }
        }

        private void btnComUpdatePortList_Click(object sender, EventArgs e)
        {
            ProgRegData.ProgramRegistryData.ComPorts[] ports = PRD.SerialPortEnumeration(ProgRegData.ProgramRegistryData.MAX_PORTS);

            // With Program.ShowAllPorts set, every enumerated port is kept; otherwise only the two
            // Bluetooth modem device types pass. An empty result leaves the list box empty.
            ComPortList = Array.FindAll(ports, p => Program.ShowAllPorts
                || (p.deviceType == ProgRegData.ProgramRegistryData.DEVICE_TYPE.BTModem)
                || (p.deviceType == ProgRegData.ProgramRegistryData.DEVICE_TYPE.BTMACTekModem));
            // BeginUpdate and EndUpdate wrap the refill so the list repaints once rather than once
            // per row.
            this.lstboxComPorts.BeginUpdate();
            this.lstboxComPorts.Items.Clear();
            foreach (ProgRegData.ProgramRegistryData.ComPorts port in ComPortList)
            {
                this.lstboxComPorts.Items.Add(port.COMPortName + "  " + port.COMPortDesc);
            }
            this.lstboxComPorts.EndUpdate();
            // The status line is reset to the prompt on every refresh, including the refresh made
            // after a power-off.
            this.toolStripStatusLabel1.Text = "Select a COM Port";
        }

        private void lstboxComPorts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1, as when nothing is selected, is ignored so ComPortList is never
            // indexed with it.
            if (this.lstboxComPorts.SelectedIndex < 0)
                return;

            // HartMaster is closed before the checks below, which open the same port on their own
            // HART_Protocol instances; it is reopened once they finish.
            this.HartMaster.HART_Close();
            this.ComPortName = ComPortList[this.lstboxComPorts.SelectedIndex].COMPortName;
            // The settings group stays disabled unless the modem answers its identifier below.
            this.grpboxDeviceSettings.Enabled = false;
            this.toolStripStatusLabel1.Text = "Checking for VIATOR® Bluetooth Interface on " + ComPortName;
            this.Cursor = Cursors.WaitCursor;
            // Update repaints now, so the status text and the disabled group show before the
            // blocking checks start.
            this.Update();

            // A fresh ModemCheck opens its own HART_Protocol for the identifier query and uses its
            // HARTModemSP field for the command mode probe.
            ModemCheck check = new ModemCheck();
            check.comPort = ComPortName;
            check.BT_ModemCheckDevice();
            // ModemFound keeps this result after the local check object is gone, for the later GUI
            // unlocks.
            this.ModemFound = check.active;
            if (!check.active)
            {
                // The command mode probe runs only when the identifier query did not match.
                check.BT_ModemCheckSpecialMode();
                if (check.cmd_mode)
                {
                    // A successful probe leaves HARTModemSP open, so it is closed here before
                    // HartMaster reopens the same port.
                    check.HARTModemSP.HART_Close();
                }
            }

            // HartMaster is reopened in all three outcomes, so HART device checks stay available
            // even when no modem identifier matched.
            this.HartMaster.HART_Open(ComPortName, false, false);
            this.lstboxHartDevices.Items.Clear();
            this.grpboxHartDevices.Enabled = true;
            this.grpboxHartPrimaryVariable.Enabled = true;
            // Read PV stays off until a device is found and selected in the HART list, which was
            // just cleared.
            this.btnHartReadPrimaryVar.Enabled = false;
            if (check.active)
            {
                this.toolStripStatusLabel1.Text = "VIATOR® Bluetooth Interface found on " + ComPortName;
                this.grpboxDeviceSettings.Enabled = true;
                // Only a matched modem gets its status read, which fills the timer boxes and the
                // battery bar.
                this.Bluetooth_UpdateInfo(ComPortName);
            }
            else if (check.cmd_mode)
            {
                this.toolStripStatusLabel1.Text = "VIATOR® Bluetooth Interface on " + ComPortName + " is in command mode";
            }
            else
            {
                this.toolStripStatusLabel1.Text = "No VIATOR® Bluetooth Interface answered on " + ComPortName;
            }
            this.Cursor = Cursors.Default;
        }

        private void btnComPortMapping_Click(object sender, EventArgs e)
        {
            // A mapping is added only when a port is selected and getPortMap reports no mapped
            // name for it. It uses the first name returned by SerialPortsOpenEnumeration. The
            // notice dialog is shown in every case.
            if ((ComPortName.Length > 0) && (Program.CPM.getPortMap(ComPortName).viatorComPortMappedName == ""))
            {
                string[] freePorts = PRD.SerialPortsOpenEnumeration(Program.CPM.getMappedPortList(), false);
                if (freePorts.Length > 0)
                {
                    Program.CPM.addPortMap(ComPortName, freePorts[0], "", true, ProgRegData.ProgramRegistryData.DEVICE_TYPE.BTModem);
                }
            }
            new frmNoticeBox(this).ShowDialog();
        }

        private void frmViatorCheckBT_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Releases the port held by HartMaster when the window closes.
            this.HartMaster.HART_Close();
        }

        private void lstboxHartDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.lstboxHartDevices.SelectedIndex < 0)
                return;

            // Rows are written by HART_UpdateDeviceList as the short address, a tab, then the
            // device type name. Example: a row holding 3, a tab and a name parses to address 3.
            string entry = this.lstboxHartDevices.Text;
            byte shortAddr = byte.Parse(entry.Substring(0, entry.IndexOf('\t')));
            this.Cursor = Cursors.WaitCursor;
            // The identity, tag and limits reads all run again here. Read PV is enabled only when
            // the identity read answered.
            this.btnHartReadPrimaryVar.Enabled = this.HART_ReadDeviceInfo(shortAddr);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Lets the window repaint and take clicks for n tenths of a second.
        /// </summary>
        private void updateScreen(int n)
        {
            // Each pass pumps messages and then sleeps 100 ms, so n = 10 gives about one second.
            // The final DoEvents handles input that arrived during the last sleep; n = 0 pumps
            // only once.
            for (int i = 0; i < n; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Application.DoEvents();
        }

        #region GUILocks

        /// <summary>
        /// Disables every group before a single device check and clears the device list, which
        /// btnHartCheckDevice0_Click then refills.
        /// </summary>
        private void GUILockBeforeCheckHartDevice()
        {
            this.grpboxComPorts.Enabled = false;
            this.grpboxHartDevices.Enabled = false;
            this.grpboxHartPrimaryVariable.Enabled = false;
            this.grpboxDeviceSettings.Enabled = false;
            this.lstboxHartDevices.Items.Clear();
        }
        /// <summary>
        /// Common unlock for all device and PV operations. Read PV is re-enabled only if a device
        /// row is selected, and the modem settings only if the last port check found the modem.
        /// </summary>
        private void GUIUnlockAfterCheckHartDevice()
        {
            this.grpboxComPorts.Enabled = true;
            this.grpboxHartDevices.Enabled = true;
            this.lstboxHartDevices.Enabled = true;
            this.btnHartCheckDevice0.Enabled = true;
            this.btnHartCheckAllDevices.Enabled = true;
            this.grpboxHartPrimaryVariable.Enabled = true;
            this.btnHartReadPrimaryVar.Enabled = (this.lstboxHartDevices.SelectedIndex >= 0);
            this.grpboxDeviceSettings.Enabled = this.ModemFound;
        }
        /// <summary>
        /// Restores the Check All caption, runs the common unlock, then forces Read PV off even if
        /// a row is still selected.
        /// </summary>
        private void GUIUnlockAfterCheckHartDeviceFail()
        {
            this.btnHartCheckAllDevices.Text = "Check All HART Devices";
            this.GUIUnlockAfterCheckHartDevice();
            this.btnHartReadPrimaryVar.Enabled = false;
        }
        /// <summary>
        /// A cancelled scan uses the same unlock as a failed check.
        /// </summary>
        private void GUIUnlockAfterCheckHartDeviceCancel()
        {
            this.GUIUnlockAfterCheckHartDeviceFail();
        }
        /// <summary>
        /// Keeps the device group enabled so its button can act as Cancel, while the list and the
        /// device 0 button are disabled during the scan.
        /// </summary>
        private void GUILockBeforeCheckAllDevices()
        {
            this.GUILockBeforeCheckHartDevice();
            this.grpboxHartDevices.Enabled = true;
            this.lstboxHartDevices.Enabled = false;
            this.btnHartCheckDevice0.Enabled = false;
            this.btnHartCheckAllDevices.Text = "Cancel";
        }
        private void GUIUnlockAfterCheckAllDevices()
        {
            this.btnHartCheckAllDevices.Text = "Check All HART Devices";
            this.GUIUnlockAfterCheckHartDevice();
        }
        /// <summary>
        /// Leaves only the PV group and its button live, since that button becomes Cancel for the
        /// read loop.
        /// </summary>
        private void GUILockBeforeReadPrimaryVar()
        {
            this.grpboxComPorts.Enabled = false;
            this.grpboxHartDevices.Enabled = false;
            this.grpboxDeviceSettings.Enabled = false;
            this.grpboxHartPrimaryVariable.Enabled = true;
            this.btnHartReadPrimaryVar.Enabled = true;
        }
        /// <summary>
        /// Restoring the caption also returns btnHartReadPrimaryVar_Click to its start branch for
        /// the next click.
        /// </summary>
        private void GUIUnlockAfterReadPrimaryVar()
        {
            this.btnHartReadPrimaryVar.Text = "Read Primary Variable";
            this.GUIUnlockAfterCheckHartDevice();
        }

        #endregion

        private void btnHartCheckDevice0_Click(object sender, EventArgs e)
        {
            this.toolStripStatusLabel1.Text = "Checking for HART device 0 on " + ComPortName;
            this.GUILockBeforeCheckHartDevice();
            this.Cursor = Cursors.WaitCursor;

            // On failure the prompt is restored and the fail unlock runs, leaving the device list
            // empty.
            if (!HART_ReadDevice0())
            {
                MessageBox.Show("Failed to find HART device 0 on " + ComPortName);
                this.Cursor = Cursors.Default;
                this.toolStripStatusLabel1.Text = "Select a COM Port";
                GUIUnlockAfterCheckHartDeviceFail();
                return;
            }

            this.toolStripStatusLabel1.Text = "Found HART device 0 on " + ComPortName;
            // Row 0 takes the device type label that HART_ReadUniqueID just filled.
            this.HART_UpdateDeviceList(0);
            if (this.lstboxHartDevices.Items.Count > 0)
            {
                // The handler is detached while row 0 is selected, so the selection does not start
                // HART_ReadDeviceInfo and repeat the three reads just done.
                this.lstboxHartDevices.SelectedIndexChanged -= new System.EventHandler(this.lstboxHartDevices_SelectedIndexChanged);
                this.lstboxHartDevices.SetSelected(0, true);
                this.lstboxHartDevices.SelectedIndexChanged += new System.EventHandler(this.lstboxHartDevices_SelectedIndexChanged);
            }
            GUIUnlockAfterCheckHartDevice();
            this.Cursor = Cursors.Default;
        }
        private void btnHartCheckAllDevices_Click(object sender, EventArgs e)
        {
            //Cancel checking all devices, and unlock the GUI
            if (this.btnHartCheckAllDevices.Text == "Cancel")
            {
                // The scan loop, still running lower on the stack, sees this flag after its
                // current read returns and stops.
                this.CancelCheckAllHart = true;
                this.btnHartCheckAllDevices.Text = "Check All HART Devices";
                this.btnHartCheckAllDevices.Update();

                this.toolStripStatusLabel1.Text = "Cancelling check all HART devices on " + ComPortName;
                this.GUIUnlockAfterCheckHartDeviceCancel();
                // Rows found before the cancel stay usable, but Read PV waits until the user picks
                // one.
                if (this.lstboxHartDevices.Items.Count > 0)
                {
                    this.lstboxHartDevices.Enabled = true;
                    this.btnHartReadPrimaryVar.Enabled = false;
                }
            }
            else
            {
                this.toolStripStatusLabel1.Text = "Checking for all HART devices on " + ComPortName;
                this.GUILockBeforeCheckAllDevices();
                this.Cursor = Cursors.WaitCursor;

                // The flag is cleared before the scan so an earlier cancel does not end this scan
                // at once.
                this.CancelCheckAllHart = false;
                HART_CheckAllDevices();
                // On a cancel, the scan has already unlocked the GUI on its way out, so only the
                // cursor is reset here.
                if (!this.CancelCheckAllHart)
                {
                    if (this.lstboxHartDevices.Items.Count > 0)
                    {
                        // The list was cleared before the scan, so setting index 0 raises
                        // SelectedIndexChanged and the first found device is read again in full.
                        lstboxHartDevices.SelectedIndex = 0;
                    }
                    this.GUIUnlockAfterCheckHartDevice();
                }
            }
            // This also runs on the re-entrant Cancel click, restoring the default cursor while
            // the scan is still unwinding.
            this.Cursor = Cursors.Default;
        }
        private void btnHartProtocolUnitTest_Click(object sender, EventArgs e)
        {
            // Runs the protocol self test on a new HART_Protocol instance rather than on
            // HartMaster, and reports only pass or fail.
            HART_Protocol hart = new HART_Protocol();

            if (hart.HART_Protocol_UnitTest())
                MessageBox.Show("Passed");
            else
                MessageBox.Show("Failed");
        }
        private bool HART_ReadDevice0()
        {
            // Tag and limits results are ignored; device 0 counts as found once the identity read
            // answers. About a second of message pumping separates the three commands.
            if( HART_ReadUniqueID(0x00) )
            {
                updateScreen(10);
                HART_ReadTagInfo(0x00);
                updateScreen(10);
                HART_ReadPrimaryVariableLimits(0x00);
                return(true);
            }
            else
            {
                return(false);
            }
        }
        private bool HART_ReadUniqueID(byte HARTShortAddr)
        {
            int packetSize = 0;
            byte[] HARTOut = new byte[255];
            ASCIIEncoding encoding = new ASCIIEncoding();

            this.toolStripStatusLabel1.Text = "Checking for HART device " + HARTShortAddr.ToString() + " on " + ComPortName;

            // HART_Command is called with no arguments before the fields are set. Every frame
            // builder in this form uses the same sequence.
            this.HartMaster.HART_Command();

            // Delimiter 0x02 is the HART master-to-device short frame, addressed only by the
            // polling address set below. Command 0 is Read Unique Identifier.
            this.HartMaster.HART_PreambleBytes = 0x05;
            this.HartMaster.HART_Delimiter = 0x02;
            this.HartMaster.HART_PollingAddr = HARTShortAddr;
            this.HartMaster.HART_Comnd = 0x00;
            this.HartMaster.HART_Command(ref HARTOut);
            // The builder reports the frame length, which HART_Send needs because HARTOut is 255
            // bytes whatever the frame size.
            packetSize = this.HartMaster.HART_PacketBytes;

            //Debug print packet to be sent
            if (this.ViatorDebugEnabled)
            {
                this.lstboxDbgMonitor.Items.Add(HartMaster.ToString());
                this.lstboxDbgMonitor.Update();
            }

            //Send command
            if (this.HartMaster.HART_Send(HARTOut, packetSize, false, HART_Protocol.MASTER_TYPE.LINKMASTER) != HART_Protocol.HART_SEND.ACK)
                return false;

            //Debug print HART packet received
            if (this.ViatorDebugEnabled)
            {
                this.lstboxDbgMonitor.Items.Add(HartMaster.ToString());
                this.lstboxDbgMonitor.Update();
            }
            // HPData offsets here include the two status bytes ahead of the command data, so the
            // manufacturer ID sits at 3 and the three device ID bytes at 11 to 13.
            byte PolledAddrStatus = this.HartMaster.HARTPacket.HPData[0];
            byte DevVarClass = this.HartMaster.HARTPacket.HPData[1];

            byte ManufID = this.HartMaster.HARTPacket.HPData[3];
            byte DevType = this.HartMaster.HARTPacket.HPData[4];
            byte UniHARTRev = this.HartMaster.HARTPacket.HPData[6];
            byte DevRev = this.HartMaster.HARTPacket.HPData[7];
            byte SWRev = this.HartMaster.HARTPacket.HPData[8];
            // Bits 7..3 of this byte form the 5-bit hardware revision, so 0..31; the low 3 bits
            // are dropped. Example: 0x2B >> 3 = 5.
            byte HWRev = (byte)((this.HartMaster.HARTPacket.HPData[9] >> 3) & 0x1F);  // Remove 5 bit (32 possible values)
            // The device ID is three bytes, most significant first. Example: 0x12, 0x34, 0x56
            // gives 0x123456 = 1193046.
            uint DevID = (uint)((this.HartMaster.HARTPacket.HPData[11]*0x10000) + (this.HartMaster.HARTPacket.HPData[12]*0x100) + this.HartMaster.HARTPacket.HPData[13]);
            int ManufIDExtension = 0;
            // The extended manufacturer ID bytes are only read when the universal revision is
            // above 5, so a shorter reply from an older device is never indexed that far.
            if (UniHARTRev > 5)
            {
                // Two bytes, high byte first. Example: 0x60, 0x1A gives 0x601A.
                ManufIDExtension = (this.HartMaster.HARTPacket.HPData[19] << 8) + this.HartMaster.HARTPacket.HPData[20];
            }

            // Manufacturer ID
            this.lblHartManufacturerIDNum.Text = ManufID.ToString();
            // Both the base and extended manufacturer codes feed the name lookup. The extension
            // stays 0 for universal revision 5 and below.
            this.lblHartManufacturerIDText.Text = HartIdInfo.HARTManufacturerName(ManufID, ManufIDExtension);

            // Device Type
            this.lblHartDeviceTypeNum.Text = DevType.ToString();
            this.lblHartDeviceTypeText.Text = HartIdInfo.HARTDeviceName(ManufID, DevType);

            this.lblHartDeviceRevisionNum.Text = DevRev.ToString();
            this.lblHartUniversalRevisionNum.Text = UniHARTRev.ToString();
            this.lblHartSoftwareRevisionNum.Text = SWRev.ToString();
            this.lblHartHardwareRevisionNum.Text = HWRev.ToString();
            // These numeric labels are the only store of the identity. The tag, limits and PV
            // reads parse them back to build the long address, so they must hold the values of the
            // device being addressed.
            this.lblHartDeviceIDNum.Text = DevID.ToString();
            // Update repaints the tab now, because this method runs inside blocking loops that
            // pump messages only at intervals.
            this.tabpageHartDeviceInfo.Update();
            return true;
        }
        private bool HART_ReadTagInfo(byte HARTShortAddr)
        {
            UniqueAddrField UniqueAddress = new UniqueAddrField();
            int packetSize = 0;
            byte[] HARTOut = new byte[255];

            // The long-frame address is built from the label text that HART_ReadUniqueID wrote, so
            // it must run first. Only the low 6 bits of the manufacturer ID are kept. Example:
            // 0x4D & 0x3F = 0x0D.
            UniqueAddress.ManufID = (byte)(byte.Parse(lblHartManufacturerIDNum.Text) & HART_Protocol.MANUFACTURER_MASK);
            UniqueAddress.DeviceType = byte.Parse(lblHartDeviceTypeNum.Text);
            // A FormatException is thrown here when the labels are still empty or hold non-numeric
            // text; nothing in this method catches it.
            UniqueAddress.UniqueDeviceIdentifier = long.Parse(lblHartDeviceIDNum.Text);

            this.HartMaster.HART_Command();

            this.HartMaster.HART_PreambleBytes = 0x05;
            // Delimiter 0x82 selects the long-frame unique address set below, while the identity
            // read uses 0x02 with the short polling address.
            this.HartMaster.HART_Delimiter = 0x82;
            this.HartMaster.HARTPacket.HPUniqueAddr = UniqueAddress;
            // Command 13 is the HART Read Tag, Descriptor and Date command. The date bytes in the
            // reply are not read here.
            this.HartMaster.HART_Comnd = 0x0D;
            this.HartMaster.HART_Command(ref HARTOut);
            packetSize = this.HartMaster.HART_PacketBytes;

            //Debug print packet to be sent
            if (this.ViatorDebugEnabled)
            {
                this.lstboxDbgMonitor.Items.Add(HartMaster.ToString());
                this.lstboxDbgMonitor.Update();
            }

            //Send Command
            if (this.HartMaster.HART_Send(HARTOut, packetSize, false, HART_Protocol.MASTER_TYPE.LINKMASTER) != HART_Protocol.HART_SEND.ACK)
                return false;

            //Debug print HART packet received
            if (this.ViatorDebugEnabled)
            {
                this.lstboxDbgMonitor.Items.Add(HartMaster.ToString());
                this.lstboxDbgMonitor.Update();
            }
            byte[] Tag = new byte[6];
            byte[] Descriptor = new byte[12];
            // In the reply the tag is 6 packed bytes at offset 2 and the descriptor 12 packed
            // bytes at offset 8. Each 3 packed bytes unpack to 4 characters, so 6 bytes give the 8
            // tag characters and 12 bytes give 16 descriptor characters.
            Array.Copy(this.HartMaster.HARTPacket.HPData, 2, Tag, 0, 6);
            Array.Copy(this.HartMaster.HARTPacket.HPData, 8, Descriptor, 0, 12);

            char[] TagBuf;
            char[] DescriptionBuf;
            StringBuilder sbTag = new StringBuilder();
            StringBuilder sbDesc = new StringBuilder();
            // UnpackAscii is given the packed byte count and turns the 6-bit packed characters
            // into text.
            HART_Util.UnpackAscii(6, Tag, out TagBuf);
            HART_Util.UnpackAscii(12, Descriptor, out DescriptionBuf);
            sbTag.Append(TagBuf);
            sbDesc.Append(DescriptionBuf);
            // The Invoke-aware helpers run directly here, because this path starts from click
            // handlers on the UI thread.
            update_lblTagNameText(sbTag.ToString());
            update_lblDescriptorText(sbDesc.ToString());
            return true;
        }
        /// <summary>
        /// This pumps the message queue while the HART master waits, so Cancel clicks and repaints
        /// get through during a send. It also means the click handlers can run again while a send
        /// is still in progress.
        /// </summary>
        public void HartMaster_OnDelay(System.Object Object)
        {
            Application.DoEvents();
        }
        private void HART_CheckAllDevices()
        {
            // Stays false if no short address from 0 to 15 answers the identity read.
            bool FoundOne = false;

            // The caller has already locked the GUI the same way. Repeating the lock here also
            // clears the device list again.
            this.GUILockBeforeCheckAllDevices();
            // Short polling addresses 0..15 are scanned. The cancel flag is set by a re-entrant
            // click during DoEvents, so it is tested again after each blocking read.
            for (int i = 0; (this.cancelCheckAllHart == false) && (i < 16); i++)
            {
                this.toolStripStatusLabel1.Text = "Checking HART device " + i.ToString() + " on " + ComPortName;
                // The flag is tested again right before the read, so a cancel that arrives between
                // status updates skips the poll.
                if ((this.cancelCheckAllHart == false) && this.HART_ReadUniqueID((byte)i))
                {
                    if (this.cancelCheckAllHart == false)
                    {
                        this.toolStripStatusLabel1.Text = "Found HART device " + i.ToString() + " on " + ComPortName;
                        // Each found address adds one row and a silent address adds none, so row
                        // indexes differ from addresses when there are gaps. Example: devices at 0
                        // and 5 give rows 0 and 1.
                        this.HART_UpdateDeviceList(i);
                        FoundOne = true;
                    }
                    else
                    {
                        // A cancel that lands during the identity read of a device that answered
                        // skips that device's row, reports cancelled and unlocks here.
                        this.toolStripStatusLabel1.Text = "Cancelled check for all HART devices on " + ComPortName;
                        this.GUIUnlockAfterCheckAllDevices();
                        return;
                    }
                }
                else
                {
                    this.toolStripStatusLabel1.Text = "No HART device " + i.ToString() + " on " + ComPortName;
                }
            }
            // A cancel with nothing found also falls to the else branch, which reports done and
            // unlocks the same way.
            if ((FoundOne == false) && (this.cancelCheckAllHart == false))
            {
                MessageBox.Show("Failed to find HART device on " + ComPortName);
                this.Cursor = Cursors.Default;
                this.toolStripStatusLabel1.Text = "Select a COM Port";
                GUIUnlockAfterCheckHartDeviceFail();
                return;
            }
            else
            {
                this.toolStripStatusLabel1.Text = "Done checking for all HART devices on " + ComPortName;
                this.GUIUnlockAfterCheckAllDevices();
            }
        }
        private bool HART_ReadPrimaryVariable(string strComPort)
        {
            HART_Status_Info tmpHART_Status_Info = new HART_Status_Info();
            int packetSize = 0;
            UniqueAddrField UniqueAddress = new UniqueAddrField();
            byte[] HARTOut = new byte[255];
            bool bSucceeded = true;

            try
            {
                // A FormatException from parsing empty labels is caught below, and the GUI is
                // unlocked in finally either way.
                UniqueAddress.ManufID = (byte)(byte.Parse(lblHartManufacturerIDNum.Text) & HART_Protocol.MANUFACTURER_MASK);
                UniqueAddress.DeviceType = byte.Parse(lblHartDeviceTypeNum.Text);
                UniqueAddress.UniqueDeviceIdentifier = long.Parse(lblHartDeviceIDNum.Text);

                this.HartMaster.HART_Command();

                this.HartMaster.HART_PreambleBytes = 0x05;
                this.HartMaster.HART_Delimiter = 0x82;
                this.HartMaster.HARTPacket.HPUniqueAddr = UniqueAddress;
                // Command 1 is Read Primary Variable. The unique address comes from the labels,
                // which hold whichever device was read most recently.
                this.HartMaster.HART_Comnd = 0x01;
                // The frame is built once before the loop and sent again on every pass, so the
                // device selected at start is polled until cancelled.
                this.HartMaster.HART_Command(ref HARTOut);
                packetSize = this.HartMaster.HART_PacketBytes;

                // The loop only ends when CancelReadPV is set by the Cancel click, which runs
                // re-entrantly through DoEvents inside HART_Send or updateScreen.
                while (this.CancelReadPV != true)
                {
                    //Debug print packet to be sent
                    if (this.ViatorDebugEnabled)
                    {
                        this.lstboxDbgMonitor.Items.Add(HartMaster.ToString());
                        this.lstboxDbgMonitor.Update();
                    }

                    // Send command
                    bSucceeded = true;
                    if (this.HartMaster.HART_Send(HARTOut, packetSize, false, HART_Protocol.MASTER_TYPE.LINKMASTER) != HART_Protocol.HART_SEND.ACK)
                        bSucceeded = false;

                    //Debug print HART packet received
                    if (this.ViatorDebugEnabled)
                    {
                        this.lstboxDbgMonitor.Items.Add(HartMaster.ToString());
                        this.lstboxDbgMonitor.Update();
                    }

                    if (bSucceeded)
                    {
                        // iDataPtr walks the reply in order, so the float occupies offsets 3 to 6.
                        byte[] bvals = new byte[4];
                        int iDataPtr = 0;
                        // Reply layout: two status bytes, the units code, then the 4-byte IEEE
                        // float most significant byte first.
                        byte PolledAddrStatus = this.HartMaster.HARTPacket.HPData[iDataPtr++];
                        byte DevVarClass = this.HartMaster.HARTPacket.HPData[iDataPtr++];

                        byte PVUnitsCode = this.HartMaster.HARTPacket.HPData[iDataPtr++];

                        // BitConverter reads in machine order, little-endian on Windows, so the
                        // big-endian bytes are stored in reverse. Example: 42 C8 00 00 gives
                        // 100.0.
                        bvals[3] = this.HartMaster.HARTPacket.HPData[iDataPtr++];
                        bvals[2] = this.HartMaster.HARTPacket.HPData[iDataPtr++];
                        bvals[1] = this.HartMaster.HARTPacket.HPData[iDataPtr++];
                        bvals[0] = this.HartMaster.HARTPacket.HPData[iDataPtr++];
                        float PVMeasure = BitConverter.ToSingle(bvals, 0);

                        this.lstboxHartPrimaryVar.BeginUpdate();
                        // Each poll appends one row and selects it, so the list scrolls to the
                        // newest reading; nothing here removes rows while polling.
                        this.lstboxHartPrimaryVar.Items.Add(PVMeasure.ToString() + " " + HartIdInfo.HARTUnitsName(PVUnitsCode));
                        this.lstboxHartPrimaryVar.SetSelected(this.lstboxHartPrimaryVar.Items.Count - 1, true);
                        this.lstboxHartPrimaryVar.EndUpdate();
                    }
                    else
                    {
                        this.lstboxHartPrimaryVar.BeginUpdate();
                        // A non-ACK send adds a No Response row, and polling continues on the next
                        // pass.
                        this.lstboxHartPrimaryVar.Items.Add("No Response");
                        this.lstboxHartPrimaryVar.SetSelected(this.lstboxHartPrimaryVar.Items.Count - 1, true);
                        this.lstboxHartPrimaryVar.EndUpdate();
                    }
                    // This lets the cancel click and repaints run between polls.
                    updateScreen(10);
                }
            }
            catch (System.FormatException)
            {
            }
            catch (InvalidOperationException)
            {
            }
            finally
            {
                // The unlock restores the button caption whether the loop ended by cancel or by a
                // caught exception.
                GUIUnlockAfterReadPrimaryVar();
            }
            return true;

        }
        private void btnHartReadPrimaryVar_Click(object sender, EventArgs e)
        {
            // The button caption works as a toggle state. A Cancel click arrives re-entrantly
            // while the read loop below is still running.
            if (this.btnHartReadPrimaryVar.Text == "Cancel")
            {
                // This branch only flips the caption and the flag. The loop started by the earlier
                // click ends after its current poll, and its unlock runs there.
                this.btnHartReadPrimaryVar.Text = "Read Primary Variable";
                this.btnHartReadPrimaryVar.Update();
                this.toolStripStatusLabel1.Text = "Cancelling check all HART devices on " + ComPortName;
                this.CancelReadPV = true;
                this.Cursor = Cursors.Default;
            }
            else
            {
                this.btnHartReadPrimaryVar.Text = "Cancel";
                this.btnHartReadPrimaryVar.Update();
                // The selected row text has its tab replaced by a space for the status line.
                this.toolStripStatusLabel1.Text = "Reading Primary Variable from " + this.lstboxHartDevices.Text.Replace('\t', ' ');
                this.GUILockBeforeReadPrimaryVar();
                this.CancelReadPV = false;
                this.Cursor = Cursors.WaitCursor;
                // The settings group gets a wait cursor and the button an arrow, so the pointer
                // over Cancel looks normal while the rest of the form shows busy.
                this.grpboxDeviceSettings.Cursor = Cursors.WaitCursor;
                this.btnHartReadPrimaryVar.Cursor = Cursors.Arrow;
                this.Update();
                // This blocks until cancelled. The cursors are only restored after the loop ends.
                this.HART_ReadPrimaryVariable(ComPortName);
                this.Cursor = Cursors.Default;
                this.grpboxDeviceSettings.Cursor = Cursors.Default;
            }
        }
        private void HART_UpdateDeviceList(int shortAddr)
        {
            this.lstboxHartDevices.BeginUpdate();
            // The tab keeps the short address as the first field. The device type text comes from
            // the most recent HART_ReadUniqueID.
            this.lstboxHartDevices.Items.Add(shortAddr.ToString() + "\t" + this.lblHartDeviceTypeText.Text);
            this.lstboxHartDevices.EndUpdate();
        }
        private bool HART_ReadDeviceInfo(byte HartID)
        {
            // The tag and limits reads use the unique address from the identity read, so they are
            // skipped when it fails.
            if (this.HART_ReadUniqueID(HartID))
            {
                this.HART_ReadTagInfo(HartID);
                this.HART_ReadPrimaryVariableLimits(HartID);
                return (true);
            }
            return(false);
        }
        private bool HART_ReadPrimaryVariableLimits(byte HartID)
        {
            UniqueAddrField UniqueAddress = new UniqueAddrField();
            int packetSize = 0;
            byte[] HARTOut = new byte[255];

            // As in the tag read, these labels must hold the identity of the device being
            // addressed; a FormatException from parsing propagates out of this method.
            UniqueAddress.ManufID = (byte)(byte.Parse(lblHartManufacturerIDNum.Text) & HART_Protocol.MANUFACTURER_MASK);
            UniqueAddress.DeviceType = byte.Parse(lblHartDeviceTypeNum.Text);
            UniqueAddress.UniqueDeviceIdentifier = long.Parse(lblHartDeviceIDNum.Text);

            this.HartMaster.HART_Command();

            this.HartMaster.HART_PreambleBytes = 0x05;
            this.HartMaster.HART_Delimiter = 0x82;
            this.HartMaster.HARTPacket.HPUniqueAddr = UniqueAddress;
            // Command 14 is the HART Read Primary Variable Transducer Information command.
            this.HartMaster.HART_Comnd = 0x0E;
            this.HartMaster.HART_Command(ref HARTOut);
            packetSize = this.HartMaster.HART_PacketBytes;

            //Debug print packet to be sent
            if (this.ViatorDebugEnabled)
            {
                this.lstboxDbgMonitor.Items.Add(HartMaster.ToString());
                this.lstboxDbgMonitor.Update();
            }

            //Send Command
            if (this.HartMaster.HART_Send(HARTOut, packetSize, false, HART_Protocol.MASTER_TYPE.LINKMASTER) != HART_Protocol.HART_SEND.ACK)
                return false;

            //Debug print HART packet received
            if (PRD.ProgKey("Debug Enabled") == "True")
            {
                this.lstboxDbgMonitor.Items.Add(HartMaster.ToString());
                this.lstboxDbgMonitor.Update();
            }

            byte[] bvals = new byte[4];
            // Example: bytes 01, 02, 03 at offsets 2 to 4 are stored as 00 01 02 03, giving
            // 0x03020100.
            bvals[0] = 0x00;
            // The bytes are placed low to high as 00, b2, b3, b4, so the value is (b2 << 8) | (b3
            // << 16) | (b4 << 24).
            bvals[1] = this.HartMaster.HARTPacket.HPData[2];
            bvals[2] = this.HartMaster.HARTPacket.HPData[3];
            bvals[3] = this.HartMaster.HARTPacket.HPData[4];
            UInt32 SerialNum = BitConverter.ToUInt32(bvals, 0);


            // Reply layout after the units code at 5: upper limit at 6..9, lower limit at 10..13
            // and minimum span at 14..17, each a big-endian float reversed into little-endian
            // order.
            byte PvUnitCode = this.HartMaster.HARTPacket.HPData[5];
            bvals[0] = this.HartMaster.HARTPacket.HPData[9];
            bvals[1] = this.HartMaster.HARTPacket.HPData[8];
            bvals[2] = this.HartMaster.HARTPacket.HPData[7];
            bvals[3] = this.HartMaster.HARTPacket.HPData[6];
            float PvUpperLimit = BitConverter.ToSingle(bvals, 0);

            bvals[0] = this.HartMaster.HARTPacket.HPData[13];
            bvals[1] = this.HartMaster.HARTPacket.HPData[12];
            bvals[2] = this.HartMaster.HARTPacket.HPData[11];
            bvals[3] = this.HartMaster.HARTPacket.HPData[10];
            float PvLowerLimit = BitConverter.ToSingle(bvals, 0);

            bvals[0] = this.HartMaster.HARTPacket.HPData[17];
            bvals[1] = this.HartMaster.HARTPacket.HPData[16];
            bvals[2] = this.HartMaster.HARTPacket.HPData[15];
            bvals[3] = this.HartMaster.HARTPacket.HPData[14];
            float PvMinSpan = BitConverter.ToSingle(bvals, 0);

            // Lower limit, upper limit, span and units go to their labels through the Invoke-aware
            // helpers.
            update_lblHartPVLowerLimit(PvLowerLimit.ToString());
            update_lblHartPVUpperLimit(PvUpperLimit.ToString());
            update_lblHartPVMinSpan(PvMinSpan.ToString());
            update_lblHartPVLimitUnits(HartIdInfo.HARTUnitsName(PvUnitCode));
            this.grpboxHartPVLimits.Update();
            return true;
        }  
        private void btnBTApplyTimerChanges_Click(object sender, EventArgs e)
        {
            // Empty or out of range timer boxes send nothing and leave the settings enabled.
            short standbyMins, offMins;
            // Int16.TryParse rejects text outside -32768 to 32767, so the largest timer sent is
            // 32767 minutes, formatted as 7fff. A negative value formats as its two's complement,
            // so -1 is sent as ffff.
            if (!Int16.TryParse(this.msktxtboxBTStandbyTime.Text, out standbyMins) || !Int16.TryParse(this.msktxtboxBTOffTime.Text, out offMins))
            {
                this.toolStripStatusLabel1.Text = "Enter both timer values in minutes.";
                return;
            }
            // The group is disabled so that no second Apply or squawk change can start while the
            // commands run.
            this.grpboxDeviceSettings.Enabled = false;
            // The standby timer is sent before the power-off timer.
            this.BT_StandbyTimer( standbyMins );
            this.BT_PowerOffTimer( offMins );
            // The modem is given time to apply both timers before its status is read back.
            this.updateScreen(3);
            this.Bluetooth_UpdateInfo(this.ComPortName);
            this.toolStripStatusLabel1.Text = "Timer values applied.";
            // Apply is disabled after the read-back. The TextChanged handlers did not re-enable it
            // during that read, because ReadingBTStatus was set.
            this.btnBTApplyTimerChanges.Enabled = false;
            this.grpboxDeviceSettings.Enabled = true;
        }
        private void msktxtboxStandbyTime_TextChanged(object sender, EventArgs e)
        {
            // Text changes caused by reading status back from the modem must not enable Apply;
            // only user edits should.
            if (this.ReadingBTStatus == false)
            {
                this.btnBTApplyTimerChanges.Enabled = true;
            }
        }
        private void msktxtboxOffTime_TextChanged(object sender, EventArgs e)
        {
            // Same rule as the standby box.
            if (this.ReadingBTStatus == false)
            {
                this.btnBTApplyTimerChanges.Enabled = true;
            }
        }
        private void msktxtboxOffTime_Click(object sender, EventArgs e)
        {
            // Selecting all on click lets a typed value replace the old one without deleting it
            // first.
            this.msktxtboxBTOffTime.SelectAll();
        }
        private void msktxtboxStandbyTime_Click(object sender, EventArgs e)
        {
            this.msktxtboxBTStandbyTime.SelectAll();
        }
        private void msktxtboxStandbyTime_ValidateComplete(object sender, TypeValidationEventArgs e)
        {
            if (e.IsValidInput)
            {
            }
        }
        public void BT_StandbyTimer(short standby_timeout_mins)
        {
            // The timeout is appended as 4 lowercase hex digits. Example: 30 minutes gives "001e".
            HartMaster.HART_Modem_Send(BT_MODEM_STANDBY_TIMER_COMMAND + String.Format("{0:x4}", standby_timeout_mins));
        }
        public void BT_PowerOffTimer(short power_timeout_mins)
        {
            // Uses the same 4-hex-digit encoding as the standby timer. Example: 120 minutes gives
            // do0078.
            HartMaster.HART_Modem_Send(BT_MODEM_POWEROFF_TIMER_COMMAND + String.Format("{0:x4}", power_timeout_mins));
        }
        public void BT_PowerOffCommand()
        {
            HartMaster.HART_Modem_Send(BT_MODEM_POWER_OFF_COMMAND);
        }
        private void BT_RestoreFactoryDefaults()
        {
            HartMaster.HART_Modem_Send(BT_MODEM_FACTORY_RESET_COMMAND);
        }
        private void rbtnBTSquawkModeOn_CheckedChanged(object sender, EventArgs e)
        {
            // Switching the pair raises CheckedChanged on both buttons. Testing Checked means only
            // the newly checked one sends its command, so each switch sends one command.
            if (this.rbtnBTSquawkModeOn.Checked == true)
            {
                this.BT_SquawkOnCommand();
                this.toolStripStatusLabel1.Text = "VIATOR® Bluetooth Interface on " + ComPortName + " is squawking";
            }
        }
        private void rbtnBTSquawkModeOff_CheckedChanged(object sender, EventArgs e)
        {
            if (this.rbtnBTSquawkModeOff.Checked == true)
            {
                this.BT_SquawkOffCommand();
                this.toolStripStatusLabel1.Text = "VIATOR® Bluetooth Interface on " + ComPortName + " is done squawking";
            }
        }
        public void BT_SquawkOnCommand()
        {
            // The radio handlers use dq to start squawking and dw to stop it.
            HartMaster.HART_Modem_Send("dq");
        }
        public void BT_SquawkOffCommand()
        {
            HartMaster.HART_Modem_Send("dw");
        }
        private void btnBTFactoryDefaults_Click(object sender, EventArgs e)
        {
            // Only a Yes answer sends the reset; No leaves everything as it was.
            if (MessageBox.Show("Resetting the modem will take about 30 seconds to complete.  The VIATOR Modem settings will return to their factory defaults, and the current settings will be lost.\nAre you sure you want to reset the modem?", "Restore Factory Defaults.", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                this.Cursor = Cursors.WaitCursor;
                // The reset is sent before the groups are disabled, and HartMaster stays open
                // through the wait.
                this.BT_RestoreFactoryDefaults();
                this.grpboxComPorts.Enabled = false ;
                this.grpboxHartDevices.Enabled = false;
                this.grpboxDeviceSettings.Enabled = false;
                this.grpboxHartPrimaryVariable.Enabled = false ;
                // The countdown runs for 30 passes of updateScreen(10). The displayed seconds
                // match real time only if each pass takes about a second.
                for (int i = 0; i < 30; i++)
                {
                    // Example: the first pass, i = 0, shows 30 seconds remaining and the last
                    // pass, i = 29, shows 1; 0 is never shown.
                    this.toolStripStatusLabel1.Text = "Restoring factory defaults.  " + System.Convert.ToString(30 - i) + " seconds remaining";
                    this.statusStrip1.Update();
                    updateScreen(10);
                }
                this.toolStripStatusLabel1.Text = "Done resetting VIATOR Modem.";
                this.grpboxComPorts.Enabled = true ;
                this.grpboxHartDevices.Enabled = true;
                this.grpboxDeviceSettings.Enabled = true;
                this.grpboxHartPrimaryVariable.Enabled = true ;
                // Status is read again after the wait to refresh the timer boxes and the battery
                // bar.
                this.Bluetooth_UpdateInfo(ComPortName);
                this.Cursor = Cursors.Default;
            }
        }
        private void btnBTPowerOff_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Turning the VIATOR Modem power off will require that the, modem will need to be manually turned back on again and will require physical access to the modem.\nAre you sure you want to turn the modem power off?", "Power Off", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // The command goes out before the status text changes.
                this.BT_PowerOffCommand();
                this.toolStripStatusLabel1.Text = ComPortName + " is turned off.  Updating COM Ports.";
                // After power-off the port no longer answers, so the port list is rebuilt.
                this.btnComUpdatePortList.PerformClick();
            }
        }
        private void BT_ClearBatteryVoltageBar()
        {
            // Zeroed when the status reply is missing or unparsable. Colors and tool tips are left
            // as they were.
            this.progbarBatteryVoltage25pct.Value = 0;
            this.progbarBatteryVoltage50pct.Value = 0;
            this.progbarBatteryVoltage75pct.Value = 0;
            this.progbarBatteryVoltage100pct.Value = 0;
        }
        private void BT_SetBatteryVoltageBar(int iPctVoltage)
        {
            // Each of the four bars stands for a 25% band. Values from 100 upward land in case 4
            // with every bar full. Values above 124 or below 0 match no case and leave the bars
            // unchanged.
            int V25pct = iPctVoltage / 25;
            // Vleft is the fill of the partly full bar in 4% steps, rounded up by one step.
            // Example: 60% gives band 2 and Vleft (10+1)*4 = 44. A remainder of 24 gives exactly
            // 100.
            int Vleft = ((iPctVoltage % 25) + 1) * (100 / 25);

            this.tt4VIATOR.SetToolTip(this.progbarBatteryVoltage25pct, iPctVoltage.ToString() + "%");
            this.tt4VIATOR.SetToolTip(this.progbarBatteryVoltage50pct, iPctVoltage.ToString() + "%");
            this.tt4VIATOR.SetToolTip(this.progbarBatteryVoltage75pct, iPctVoltage.ToString() + "%");
            this.tt4VIATOR.SetToolTip(this.progbarBatteryVoltage100pct, iPctVoltage.ToString() + "%");


            // BT_StatusCommand clamps the percent, so this red state appears for any voltage at or
            // below the empty point. It also appears just above that point where truncation gives
            // 0, for example 2.005 V.
            if (iPctVoltage <= 0)
            {
                lblVoltsMin.BackColor = Color.Red;
                lblVoltsMin.Font = DefaultFont;
            }
            else
            {
                lblVoltsMin.BackColor = DefaultBackColor;
                lblVoltsMin.Font = DefaultFont;
            }

            // The numeric voltage labels are shown when debug is on, and nothing here hides them
            // again when it is off.
            if (this.ViatorDebugEnabled == true)
            {
                this.lblBTBatteryVoltageTitle.Visible = true;
                this.lblBTBatteryVoltage.Visible = true;
            }
            switch (V25pct)
            {
                case 0:
                    // Band 0 is the only case drawn red. Every other band sets the bars it uses to
                    // lime.
                    this.progbarBatteryVoltage25pct.ProgressBarColor = Color.Red;
                    this.progbarBatteryVoltage25pct.Value = Vleft;
                    this.progbarBatteryVoltage50pct.Value = 0;
                    this.progbarBatteryVoltage75pct.Value = 0;
                    this.progbarBatteryVoltage100pct.Value = 0;
                    break;
                case 1:
                    this.progbarBatteryVoltage25pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage50pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage25pct.Value = 100;
                    this.progbarBatteryVoltage50pct.Value = Vleft;
                    this.progbarBatteryVoltage75pct.Value = 0;
                    this.progbarBatteryVoltage100pct.Value = 0;
                    break;
                case 2:
                    this.progbarBatteryVoltage25pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage50pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage75pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage25pct.Value = 100;
                    this.progbarBatteryVoltage50pct.Value = 100;
                    this.progbarBatteryVoltage75pct.Value = Vleft;
                    this.progbarBatteryVoltage100pct.Value = 0;
                    break;
                case 3:
                    this.progbarBatteryVoltage25pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage50pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage75pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage100pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage25pct.Value = 100;
                    this.progbarBatteryVoltage50pct.Value = 100;
                    this.progbarBatteryVoltage75pct.Value = 100;
                    this.progbarBatteryVoltage100pct.Value = Vleft;
                    break;
                case 4:
                    this.progbarBatteryVoltage25pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage50pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage75pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage100pct.ProgressBarColor = Color.Lime;
                    this.progbarBatteryVoltage25pct.Value = 100;
                    this.progbarBatteryVoltage50pct.Value = 100;
                    this.progbarBatteryVoltage75pct.Value = 100;
                    this.progbarBatteryVoltage100pct.Value = 100;
                    break;
            }
            this.grpboxBTBatteryInfo.Update();
        }
        private double BT_CalcBatteryVoltage(int T1, int T2)
        {
            // divider and V1 are fixed curve constants. The result is 0 at T1 = 0 and approaches
            // 4.81 V as T1/T2 grows.
            double divider = 1.638;
            double V1 = 4.81;
            double Vexp;

            // This is a capacitor-charge curve V1*(1 - e^(-k*T1/T2)). Example: T1 = T2 gives
            // 4.81*(1 - e^-1.638), about 3.87 V. T2 must not be 0; with integer T2 = 0 the double
            // division gives an infinity or NaN rather than throwing.
            Vexp = -1 * divider * T1 / T2;
            return (V1 * (1 - Math.Exp(Vexp)));
        }
        #region GUIUpdateCallbacks

        private void update_lblBatteryVoltage(string Buf)
        {
            // Controls may only be touched on their creating thread, so calls from other threads
            // are marshalled with Invoke. This and the following helpers all follow that pattern.
            if (lblBTBatteryVoltage.InvokeRequired)
            {
                // Invoke blocks until the UI thread has run this delegate. It calls this same
                // method there, where InvokeRequired is false and the label is set.
                update_lblBatteryVoltageCallback d = new update_lblBatteryVoltageCallback(update_lblBatteryVoltage);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                lblBTBatteryVoltage.Text = Buf;
            }
        }
        private void update_lblFWVersion(string Buf)
        {
            if (lblFWVersion.InvokeRequired)
            {
                update_lblFWVersionCallback d = new update_lblFWVersionCallback(update_lblFWVersion);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                lblFWVersion.Text = Buf;
            }
        }
        private void update_lblTagNameText(string Buf)
        {
            if (lblHartTagNameText.InvokeRequired)
            {
                update_lblTagNameTextCallback d = new update_lblTagNameTextCallback(update_lblTagNameText);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                lblHartTagNameText.Text = Buf;
            }
        }
        private void update_lblDescriptorText(string Buf)
        {
            if (lblHartDescriptorText.InvokeRequired)
            {
                update_lblDescriptorTextCallback d = new update_lblDescriptorTextCallback(update_lblDescriptorText);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                lblHartDescriptorText.Text = Buf;
            }
        }
        private void update_lblFWDate(string Buf)
        {
            if (lblFWDate.InvokeRequired)
            {
                update_lblFWDateCallback d = new update_lblFWDateCallback(update_lblFWDate);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                lblFWDate.Text = Buf;
            }
        }
        private void update_msktxtboxStandbyTime(string Buf)
        {
            if (msktxtboxBTStandbyTime.InvokeRequired)
            {
                update_msktxtboxStandbyTimeCallback d = new update_msktxtboxStandbyTimeCallback(update_msktxtboxStandbyTime);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                // Setting the box text raises its TextChanged handler, so callers set
                // ReadingBTStatus first to keep Apply disabled.
                msktxtboxBTStandbyTime.Text = Buf;
            }
        }
        private void update_msktxtboxOffTime(string Buf)
        {
            if (msktxtboxBTOffTime.InvokeRequired)
            {
                update_msktxtboxOffTimeCallback d = new update_msktxtboxOffTimeCallback(update_msktxtboxOffTime);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                msktxtboxBTOffTime.Text = Buf;
            }
        }
        private void update_lblHartPVLimitUnits(string Buf)
        {
            if (lblHartPVLimitUnits.InvokeRequired)
            {
                update_lblHartPVLimitUnitsCallback d = new update_lblHartPVLimitUnitsCallback(update_lblHartPVLimitUnits);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                lblHartPVLimitUnits.Text = Buf;
            }
        }
        private void update_lblHartPVLowerLimit(string Buf)
        {
            if (lblHartPVLowerLimit.InvokeRequired)
            {
                update_lblHartPVLowerLimitCallback d = new update_lblHartPVLowerLimitCallback(update_lblHartPVLowerLimit);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                lblHartPVLowerLimit.Text = Buf;
            }
        }
        private void update_lblHartPVUpperLimit(string Buf)
        {
            if (lblHartPVUpperLimit.InvokeRequired)
            {
                update_lblHartPVUpperLimitCallback d = new update_lblHartPVUpperLimitCallback(update_lblHartPVUpperLimit);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                lblHartPVUpperLimit.Text = Buf;
            }
        }
        private void update_lblHartPVMinSpan(string Buf)
        {
            if (lblHartPVMinSpan.InvokeRequired)
            {
                update_lblHartPVMinSpanCallback d = new update_lblHartPVMinSpanCallback(update_lblHartPVMinSpan);
                this.Invoke(d, new object[] { Buf });
            }
            else
            {
                lblHartPVMinSpan.Text = Buf;
            }
        }
        #endregion

        /// <summary>
        /// Reads the modem's status lines (NAME=value): firmware version and date, standby and
        /// power-off minutes in 4 hex digits, and the battery readings T1 and T2 in hex.
        /// </summary>
        private void BT_StatusCommand()
        {
            // A fresh holder on each call means fields for keys missing from the reply are not set
            // by this method.
            VIATOR_BLUETOOTH_MODEM modem = new VIATOR_BLUETOOTH_MODEM();
            string[] reply = HartMaster.HART_Modem_Send(BT_MODEM_STATUS_COMMAND);

            // A null reply, as when the modem does not answer, clears the battery bar and leaves
            // every other field as it was.
            if (reply == null)
            {
                BT_ClearBatteryVoltageBar();
                return;
            }
            foreach (string line in reply)
            {
                // Example: the line STB=001E gives key STB and value 001E. Lines without an equals
                // sign are skipped, unknown keys are ignored, and a repeated key keeps its last
                // value.
                int eq = line.IndexOf('=');
                if (eq < 0)
                    continue;
                string value = line.Substring(eq + 1).Trim();
                switch (line.Substring(0, eq).Trim())
                {
                    case "FWV": modem.FWVersion = value; break;
                    case "FWD": modem.FWDate = value; break;
                    case "STB": modem.InactiveStandby = value; break;
                    case "OFF": modem.InactivePowerDown = value; break;
                    case "T1": modem.T1 = value; break;
                    case "T2": modem.T2 = value; break;
                }
            }
            try
            {
                // The firmware labels are set before the conversions. If a later conversion
                // throws, these labels keep the new values while the battery bar is cleared.
                update_lblFWVersion(modem.FWVersion);
                update_lblFWDate(modem.FWDate);
                // The timers arrive in hex and are shown in decimal. Example: 001E becomes 30.
                // Invalid hex digits throw FormatException, which is caught below.
                update_msktxtboxStandbyTime(Convert.ToInt32(modem.InactiveStandby, 16).ToString());
                update_msktxtboxOffTime(Convert.ToInt32(modem.InactivePowerDown, 16).ToString());
                double volts = modem.BatteryVolts;
                update_lblBatteryVoltage(volts.ToString("0.00") + " V");
                // Example: 2.6 V gives (0.6*100)/1.0 = 60, drawn as two full bars and a third at
                // 44. The cast truncates toward zero.
                int pct = (int)((volts - BT_BATTERY_VOLTS_EMPTY) * 100 / (BT_BATTERY_VOLTS_FULL - BT_BATTERY_VOLTS_EMPTY));
                // The clamp keeps out-of-range values from reaching the bar. Example: 1.5 V gives
                // -50, clamped to 0, so band 0 draws a red bar at 4 and the minimum label turns
                // red.
                BT_SetBatteryVoltageBar(Math.Max(0, Math.Min(100, pct)));
            }
            catch (FormatException)
            {
                BT_ClearBatteryVoltageBar();
            }
            catch (ArgumentException)
            {
                BT_ClearBatteryVoltageBar();
            }
        }

        private void Bluetooth_UpdateInfo(string comPortName)
        {
            // An empty port name means no port is selected, so no command is sent.
            if (comPortName.Length == 0)
                return;

            // This flag suppresses the Apply button while the status read rewrites the timer
            // boxes. It is not reset if BT_StatusCommand throws.
            ReadingBTStatus = true;

            // comPortName is only tested for emptiness; the command goes out on whatever port
            // HartMaster has open.
            this.BT_StatusCommand();
            // Cleared right after the read so later user edits enable Apply again.
            ReadingBTStatus = false;
        }
    }
}
