/*
 * Lists the COM port mappings held in Program.CPM, lets the user delete or print them, and
 * installs them when the form is closed with Exit. On load, each mapping is checked for a
 * duplicate and given a duplicate flag, and each enabled mapping becomes one aligned text line. On
 * Exit, the handler gives each mapping a free port as its pair partner and passes the arrays to
 * com0com.updatePairs twice. Around the second call it clears and then sets the port bitmask bits,
 * then saves the mappings to the registry. If no duplicate exists, it writes the Com Filter
 * startup keys and starts the filter application. HART_DEV_Info at the end is a separate holder of
 * device fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing.Printing;


namespace ViatorCheckBT
{
    public partial class frmNoticeBox : System.Windows.Forms.Form
    {
        /// <summary>
        /// File name that Exit starts, joined to the folder read from the "App Location" value
        /// under the Com Filter subkey.
        /// </summary>
        const string AppName = "VSPCF.exe";

        frmViatorCheckBT parentFrm;
        /// <summary>
        /// Registry helper used on Exit both to list free serial ports and to read and write values
        /// under the Com Filter subkey.
        /// </summary>
        ProgRegData.ProgramRegistryData PRD = new ProgRegData.ProgramRegistryData(@"GaltaLor\");

        public frmNoticeBox(frmViatorCheckBT refFrm)
        {
            parentFrm = refFrm;

            InitializeComponent();
        }

        private void NoticeBox_Load(object sender, System.EventArgs e)
        {
            //the form load populates the listbox with the entries
            List<string> duplicates = new List<string>();
            lstboxNoticePorts.BeginUpdate();

            // First pass: a mapping whose Win port name gives a non-empty name back from
            // getMappedPortMap is recorded as a duplicate, and the status strip asks the user to
            // delete it.
            foreach (COM_PORT_MAPPING.COMPortMapping item in Program.CPM.PortDictionary.Values)
            {
                if (Program.CPM.getMappedPortMap(item.viatorComPortName).viatorComPortName != "")
                {
                    duplicates.Add(Program.CPM.getMappedPortMap(item.viatorComPortName).viatorComPortName);
                    tsslMapMsg.Text = "Duplicates exist! Delete before exiting, then remap.";
                }
            }
            
            // The duplicate flags are set in a second pass, after the enumeration of
            // PortDictionary.Values has finished.
            foreach (string dup in duplicates)
            {
                Program.CPM.updatePortDuplicatedValue(dup, true);
            }

            foreach (COM_PORT_MAPPING.COMPortMapping itemMap in Program.CPM.PortDictionary.Values)
            {
                // Only enabled mappings are listed, so disabled ones cannot be selected for
                // deletion or printed.
                if (itemMap.comEnabled == true)
                {
                    string mappedPort="";
                    // Pads each line so the Win port name starts at the same column in the
                    // fixed-width Courier New list. For example, "COM5" plus three spaces, "COM12"
                    // plus two and "COM123" plus one each fill 7 characters. Any other name
                    // length, an empty name included, gets an error label instead.
                    switch (itemMap.viatorComPortMappedName.Length)
                    {
                        case 6:
                            if (itemMap.duplicate == true)
                            {
                                mappedPort = itemMap.viatorComPortMappedName + " duplicated  " + itemMap.viatorComPortName;
                            }
                            else
                            {
                                mappedPort = itemMap.viatorComPortMappedName + " instead of  " + itemMap.viatorComPortName;
                            }
                            break;
                        case 5:
                            if (itemMap.duplicate == true)
                            {
                                mappedPort = itemMap.viatorComPortMappedName + "  duplicated  " + itemMap.viatorComPortName;
                            }
                            else
                            {
                                mappedPort = itemMap.viatorComPortMappedName + "  instead of  " + itemMap.viatorComPortName;
                            }
                            break;
                        case 4:
                            if (itemMap.duplicate == true)
                            {
                                mappedPort = itemMap.viatorComPortMappedName + "   duplicated  " + itemMap.viatorComPortName;
                            }
                            else
                            {
                                mappedPort = itemMap.viatorComPortMappedName + "   instead of  " + itemMap.viatorComPortName;
                            }
                            break;
                        default:
                            if (itemMap.duplicate == true)
                            {
                                mappedPort = itemMap.viatorComPortMappedName + " dup&map error " + itemMap.viatorComPortName;
                            }
                            else
                            {
                                mappedPort = itemMap.viatorComPortMappedName + "??? map error  " + itemMap.viatorComPortName;
                            }
                            break;
                    }

                    // Marks the HART port number as in use, for example "COM12" sets bit 12. A
                    // name with no number after "COM", a map error, marks nothing.
                    short mappedPortNum;
                    if ((itemMap.viatorComPortMappedName.Length > 3) && Int16.TryParse(itemMap.viatorComPortMappedName.Substring(3), out mappedPortNum))
                    {
                        ProgRegData.ProgramRegistryData.COMBitMaskSet(mappedPortNum, true);  // give to the in use locator
                    }
                    lstboxNoticePorts.Items.Add(mappedPort);
                }
            }
            lstboxNoticePorts.EndUpdate();

            // Stays off until a list entry is selected, see
            // lstboxNoticePorts_SelectedIndexChanged.
            btnDeleteComPortMap.Enabled = false;
        }

        private void btnNoticeBoxExit_Click(object sender, System.EventArgs e)
        {
            //show the wait form
            PortInstallInstr fPIR = new PortInstallInstr();

            // An exception in these steps skips the steps after the failure point and is shown to
            // the user. The finally block still runs, so the form always closes.
            try
            {
                //sometimes the open enumeration returns only some free ports - select the start point where the ports are high

                int addPairFrom = 0;
                //cannot have shadow floating pairs from the start:  COM100
                string[] freeComPorts = PRD.SerialPortsOpenEnumeration(Program.CPM.getMappedPortList(), false);
                // Picks the index of the first free port numbered 100 or higher as the first pair
                // partner. For example, free ports {COM3, COM7, COM101} give index 2, so COM101 is
                // handed out first.
                for (int k = 0; k < freeComPorts.Length; k++)
                {
                    if (Convert.ToInt16(freeComPorts[k].Substring(3)) >= 100)
                    {
                        addPairFrom = k;
                        break;
                    }
                }

                // Index 0 also means none reached 100, so the search is repeated with 50. If no
                // port reaches 50 either, partners are handed out from the start of the list.
                if (addPairFrom == 0)
                {
                    //cannot have shadow floating pairs from the start:  COM50
                    for (int k = 0; k < freeComPorts.Length; k++)
                    {
                        if (Convert.ToInt16(freeComPorts[k].Substring(3)) >= 50)
                        {
                            addPairFrom = k;
                            break;
                        }
                    }
                }

                //load the mapped ports and send to com0com setupc
                COM_PORT_MAPPING.COMPortMapping[] arrayOfPortsMapped = new COM_PORT_MAPPING.COMPortMapping[Program.CPM.PortDictionary.Values.Count];
                int counter = 0;

                foreach (COM_PORT_MAPPING.COMPortMapping item in Program.CPM.PortDictionary.Values)
                {
                    arrayOfPortsMapped[counter++] = item;
                }

                // The three arrays hold 50 entries and are cut down to the mapping count once they
                // are filled.
                com0com MyCOM0COM = new com0com();
                string[] mappedComPorts = new string[50];
                string[] addedComPorts = new string[50];
                bool[] isEnabled = new bool[50];

                for (int i = 0; i < arrayOfPortsMapped.Length; i++)
                {
                    mappedComPorts[i] = arrayOfPortsMapped[i].viatorComPortMappedName;
                    addedComPorts[i] = arrayOfPortsMapped[i].viatorAuxPortName;
                    isEnabled[i] = arrayOfPortsMapped[i].comEnabled;

                    try
                    {
                        // Only mappings with a HART port name take a free port, and each one takes
                        // the next free port in order. The new partner is stored in CPM, in the
                        // local mapping and in addedComPorts. An exception here, such as running
                        // past the end of freeComPorts, is ignored and leaves that mapping's
                        // partner unchanged.
                        if (arrayOfPortsMapped[i].viatorComPortMappedName != "")
                        {
                            Program.CPM.updatePortMapAuxPortValue(arrayOfPortsMapped[i].viatorComPortName, freeComPorts[addPairFrom]);
                            arrayOfPortsMapped[i].viatorAuxPortName = addedComPorts[i] = freeComPorts[addPairFrom];
                            addPairFrom++;
                        }
                    }
                    catch
                    {
                    }
                }
                System.Array.Resize(ref mappedComPorts, arrayOfPortsMapped.Length);
                System.Array.Resize(ref addedComPorts, arrayOfPortsMapped.Length);
                System.Array.Resize(ref isEnabled, arrayOfPortsMapped.Length);

                // The wait form is shown only if the first updatePairs call returns true. DoEvents
                // lets it paint before the next steps run.
                if (MyCOM0COM.updatePairs(mappedComPorts, addedComPorts, isEnabled, true))
                {
                    fPIR.Show();
                    fPIR.delayFinish(10);
                    Application.DoEvents();  //lets other things get done
                }

                for (int i = 0; i < mappedComPorts.Length; i++)
                {
                    // Substring(3) drops "COM" and Convert.ToInt16 parses the rest. Mappings with
                    // no HART name have no bit. A name without digits throws, and the outer catch
                    // then skips all remaining exit steps.
                    if (mappedComPorts[i] != "")
                        ProgRegData.ProgramRegistryData.COMBitMaskSet(Convert.ToInt16(mappedComPorts[i].Substring(3)), false); // give to the mapped port locator
                }

                // The bitmask bits of the mapped HART ports are cleared before this second
                // updatePairs call and set again after it.
                MyCOM0COM.updatePairs(mappedComPorts, addedComPorts, isEnabled, false);

                for (int i = 0; i < mappedComPorts.Length; i++)
                {
                    if (mappedComPorts[i] != "")
                        ProgRegData.ProgramRegistryData.COMBitMaskSet(Convert.ToInt16(mappedComPorts[i].Substring(3)), true); // give to the in use locator
                }

                // Saves the mappings as updated above, partner ports included, to the registry.
                Program.CPM.addPortsToReg();

                foreach (COM_PORT_MAPPING.COMPortMapping item in Program.CPM.PortDictionary.Values)
                {
                    // While any duplicate remains, startup and the COM filter are turned off and
                    // the launch is skipped. The return still runs the finally block, so the form
                    // closes.
                    if (item.duplicate == true)
                    {
                        PRD.LocateSubKey(@"Com Filter\");
                        PRD.ProgKey("Startup Enabled", false);
                        PRD.ProgKey("COM Filter Enabled", false);
                        return;
                    }
                }

                // With at least one listed mapping, startup is turned on and the COM filter
                // setting copies Program.comFilterEnabled.
                if (lstboxNoticePorts.Items.Count > 0)
                {
                    // put the app in startup
                    PRD.LocateSubKey(@"Com Filter\");
                    PRD.ProgKey("Startup Enabled", true);
                    if (Program.comFilterEnabled == true)
                    {
                        PRD.ProgKey("COM Filter Enabled", true);
                    }
                    else
                    {
                        PRD.ProgKey("COM Filter Enabled", false);
                    }
                    Process myProcess = new Process();
                    myProcess.StartInfo.UseShellExecute = true;
                    myProcess.StartInfo.RedirectStandardOutput = false;
                    // Selects the Com Filter subkey again before reading "App Location" from it.
                    PRD.LocateSubKey(@"Com Filter\");
                    myProcess.StartInfo.FileName = PRD.ProgKey("App Location") + @"\" + AppName;
                    myProcess.EnableRaisingEvents = false;
                    myProcess.Start();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to install the COM port mappings: " + ex.Message);
            }
            finally
            {
                // A form that is already visible cannot be shown as a modal dialog, so the wait
                // form is hidden first. ShowDialog then blocks until the user closes it, and only
                // after that does this form close.
                if (fPIR.Visible == true)
                {
                    fPIR.Visible = false;
                    fPIR.ShowDialog();
                }
                this.Close();
            }
        }

        private void btnPrintComPortMapping_Click(object sender, System.EventArgs e)
        {
            printDialog1.AllowSomePages = false;
            printDialog1.ShowHelp = false;
            printDialog1.Document = printDocument1;
            DialogResult result = printDialog1.ShowDialog();

            // If the result is OK then print the document.
            if (result == DialogResult.OK)
            {
                // Print raises PrintPage, which the designer code wires to document_PrintPage.
                printDocument1.Print();
            }
        }

        void document_PrintPage(object sender, PrintPageEventArgs e)
        {
            string PrintMsg;

            // Builds the printout as one string: a title with the local date and time, the three
            // notice label texts, then every list line in list order.
            PrintMsg = "ViatorCheck HART® Application COM Port Mappings.\n" + DateTime.Now.ToLocalTime().ToShortDateString() + " " + DateTime.Now.ToLocalTime().ToShortTimeString() + "\n\n";
            PrintMsg += ComPortNotice1.Text + "\n" + ComPortNotice2.Text + "\n" + label1.Text + "\n";
            foreach (string s in lstboxNoticePorts.Items)
            {
                PrintMsg += s + "\n";
            }

            Font MyFont = new Font("Arial", 10, System.Drawing.FontStyle.Regular);
            // e.HasMorePages is never set, so everything is drawn as one page at offset (10, 10).
            e.Graphics.DrawString(PrintMsg, MyFont, Brushes.Black, 10, 10);
            MyFont.Dispose();
        }

        private void btnDeleteComPortMap_Click(object sender, System.EventArgs e)
        {
            string entryToDelete;
            string portForMaskDelete;

            if (lstboxNoticePorts.Items.Count > 0)
            {
                if (lstboxNoticePorts.SelectedIndex >= 0)
                {
                    // The part from the last "COM" onward is the Win port name, the key of the
                    // mapping in CPM. For "COM5   instead of  COM3" this gives "COM3".
                    entryToDelete = lstboxNoticePorts.Text.Substring(lstboxNoticePorts.Text.LastIndexOf("COM"));
                    // The mapping is disabled and its bit cleared before deletePortMap runs. The
                    // list line is removed only if deletePortMap returns true.
                    Program.CPM.updatePortMapEnabledValue(entryToDelete, false);

                    // The text before the first space is the HART port name, "COM5" in the example
                    // above. Substring(3) leaves "5", so bit 5 is cleared.
                    portForMaskDelete = lstboxNoticePorts.Text.Substring(0, lstboxNoticePorts.Text.IndexOf(" "));

                    ProgRegData.ProgramRegistryData.COMBitMaskSet(Convert.ToInt16(portForMaskDelete.Substring(3, portForMaskDelete.Length - 3)), false); // give to the mapped port locator

                    if (Program.CPM.deletePortMap(entryToDelete) == true)
                    {
                        lstboxNoticePorts.Items.Remove(lstboxNoticePorts.SelectedItem);
                        lstboxNoticePorts.Update();
                    }
                }
            }
            // The button stays enabled while any line remains, even with no selection. A press
            // with nothing selected changes nothing in CPM or the list.
            if (lstboxNoticePorts.Items.Count > 0)
            {
                btnDeleteComPortMap.Enabled = true;
            }
            else
            {
                btnDeleteComPortMap.Enabled = false;
            }
        }

        /// <summary>
        /// Enables deletion exactly when a list line is selected.
        /// </summary>
        private void lstboxNoticePorts_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (lstboxNoticePorts.SelectedIndex >= 0)
            {
                btnDeleteComPortMap.Enabled = true;
            }
            else
            {
                btnDeleteComPortMap.Enabled = false;
            }
        }
    }

    /// <summary>
    /// Holds the fields read from one HART device. Each property only stores and returns its field,
    /// with no checks. A new instance has null strings and zero status bytes.
    /// </summary>
    public class HART_DEV_Info
    {
        #region Various Device information fields
        private string shortAddress;
        private string manufacturerID;
        private string deviceType;
        private string universalRev;
        private string deviceRev;
        private string softwareRev;
        private string hardwareRev;
        private string deviceID;
        private string tagName;
        private string descriptor;
        private byte hartDevStatus;
        private byte hartCommStatus;
        #endregion

        public HART_DEV_Info()
        {

        }

        #region Properties
        public string ShortAddress
        {
            get { return shortAddress; }
            set { shortAddress = value; }
        }

        public string ManufacturerID
        {
            get { return manufacturerID; }
            set { manufacturerID = value; }
        }

        public string DeviceType
        {
            get { return deviceType; }
            set { deviceType = value; }
        }

        public string UniversalRev
        {
            get { return universalRev; }
            set { universalRev = value; }
        }

        public string DeviceRev
        {
            get { return deviceRev; }
            set { deviceRev = value; }
        }

        public string SoftwareRev
        {
            get { return softwareRev; }
            set { softwareRev = value; }
        }

        public string HardwareRev
        {
            get { return hardwareRev; }
            set { hardwareRev = value; }
        }

        public string DeviceID
        {
            get { return deviceID; }
            set { deviceID = value; }
        }

        public string TagName
        {
            get { return tagName; }
            set { tagName = value; }
        }

        public string Descriptor
        {
            get { return descriptor; }
            set { descriptor = value; }
        }

        public byte HartDevStatus
        {
            get { return hartDevStatus; }
            set { hartDevStatus = value; }
        }

        public byte HartCommStatus
        {
            get { return hartCommStatus; }
            set { hartCommStatus = value; }
        }
        #endregion
    }
}
