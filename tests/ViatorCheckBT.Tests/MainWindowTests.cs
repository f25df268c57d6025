/*
 * Drives the frmViatorCheckBT window and the Program entry point through Ui helpers that address
 * private controls, fields and handlers by name, and checks the HART ID, status and battery
 * helpers directly. Registry fixtures come from TestRegistry and serial ports from SerialPair, so
 * the form reads the same temporary registry and pseudo-terminals as the library tests. Parallel
 * runs are off because all tests share that registry and the program's static mapping table.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using HART;
using HART.Tests;
using ProgRegData.Tests;
using Utility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ViatorCheckBT.Tests
{
    public class MainWindowTests
    {
        public MainWindowTests()
        {
            // Puts the temporary registry folder in place before the form reads ports or settings.
            TestRegistry.Use();
        }

        [Fact]
        public void PortListShowsThePortsInSerialComm()
        {
            // With two SERIALCOMM entries the list shows them in port order, each name followed by
            // two spaces and its description.
            TestRegistry.Key(TestRegistry.SerialComm, @"\Device\Serial0", "COM7", @"\Device\BtPort0", "COM5");
            using (frmViatorCheckBT form = new frmViatorCheckBT())
            {
                ListBox ports = Ui.Get<ListBox>(form, "lstboxComPorts");
                Assert.Equal(new[] { "COM5  Bluetooth Serial Port (B)", "COM7  Communications Serial Port " }, ports.Items.Cast<string>());
                Assert.Equal("Select a COM Port", Ui.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
            }
        }

        [Fact]
        public void ProgramShowsTheDebugControlsWhenTheRegistrySaysSo()
        {
            // Main reads Debug Enabled from the Com Filter key; it is reset to False afterwards so
            // later tests that build the form see it off.
            TestRegistry.Key(@"Software\GaltaLor\Com Filter\", "Debug Enabled", "True");
            Size size = Size.Empty;
            string title = null;
            bool monitorShown = false;
            // Main is a non-public static method invoked by reflection; AnsweringDialogs hands
            // each form that appears to the callback, which records the main window's size, title,
            // and whether the debug monitor list is visible and fits inside the client area.
            Ui.AnsweringDialogs(() => typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null),
                f =>
                {
                    if (f is frmViatorCheckBT)
                    {
                        size = f.Size;
                        title = f.Text;
                        Control monitor = Ui.Get<Control>(f, "lstboxDbgMonitor");
                        monitorShown = monitor.Visible && monitor.Right <= f.ClientSize.Width;
                    }
                    return true;
                });
            TestRegistry.Key(@"Software\GaltaLor\Com Filter\", "Debug Enabled", "False");

            // In debug mode the window is 1165 by 670 and the title carries the DEBUG MODE marker.
            Assert.Equal(new Size(1165, 670), size);
            Assert.Equal("VIATORCheck  !!DEBUG MODE!!", title);
            Assert.True(monitorShown);
        }

        /// <summary>
        /// The cases pin each band's value at 0, 60 and 100 percent; at 0 the first band still
        /// shows 4, and it and the minimum-volts label turn red, otherwise the bar is lime and the
        /// label keeps the default back colour.
        /// </summary>
        [Theory]
        [InlineData(0, 4, 0, 0, 0)]
        [InlineData(60, 100, 100, 44, 0)]
        [InlineData(100, 100, 100, 100, 100)]
        public void BatteryBarFillsItsBands(int percent, int bar25, int bar50, int bar75, int bar100)
        {
            using (frmViatorCheckBT form = new frmViatorCheckBT())
            {
                Ui.Call(form, "BT_SetBatteryVoltageBar", percent);
                Assert.Equal(new[] { bar25, bar50, bar75, bar100 }, Bars(form).Select(b => b.Value));
                Assert.Equal(percent == 0 ? Color.Red : Color.Lime, Bars(form)[0].ProgressBarColor);
                Assert.Equal(percent == 0 ? Color.Red : Form.DefaultBackColor, Ui.Get<Label>(form, "lblVoltsMin").BackColor);
            }
        }

        private static ColorProgressBar[] Bars(frmViatorCheckBT form)
        {
            // The four band bars in ascending order, found by the progbarBatteryVoltage prefix
            // plus each percent suffix.
            return new[] { "25pct", "50pct", "75pct", "100pct" }
                .Select(p => Ui.Get<ColorProgressBar>(form, "progbarBatteryVoltage" + p)).ToArray();
        }

        [Fact]
        public void StatusCommandWithNoReplyClearsTheBatteryBar()
        {
            // Nothing runs on the device end, so BT_StatusCommand gets no reply, and the bar set
            // to 60 beforehand must drop to zero in every band.
            using (SerialPair pair = new SerialPair())
            using (frmViatorCheckBT form = new frmViatorCheckBT())
            {
                HART_Protocol master = Ui.Get<HART_Protocol>(form, "HartMaster");
                Assert.True(master.HART_Open(pair.ProgramEnd, false, false));
                Ui.Call(form, "BT_SetBatteryVoltageBar", 60);

                Ui.Call(form, "BT_StatusCommand");

                Assert.All(Bars(form), b => Assert.Equal(0, b.Value));
                master.HART_Close();
            }
        }

        [Fact]
        public void ProtocolTestButtonReportsPassed()
        {
            using (frmViatorCheckBT form = new frmViatorCheckBT())
            {
                // The unit-test button raises exactly one dialog, and its text reports Passed.
                var seen = Ui.AnsweringDialogs(() => Ui.Click(form, "btnHartProtocolUnitTest_Click"));
                Assert.Single(seen);
                Assert.Contains("Passed", seen[0]);
            }
        }

        [Fact]
        public void SelectingAPortWithNoModemOpensItForHart()
        {
            using (SerialPair pair = new SerialPair())
            {
                // The SERIALCOMM entry uses the pseudo-terminal path as its port name, so the
                // single list item selects that device.
                TestRegistry.Key(TestRegistry.SerialComm, @"\Device\Serial0", pair.ProgramEnd);
                using (frmViatorCheckBT form = new frmViatorCheckBT())
                {
                    form.Show();
                    // Setting SelectedIndex runs the selection handler, which opens HART on the
                    // port; with no modem answering, the HART group stays enabled, device settings
                    // are disabled and the status starts with "No VIATOR".
                    Ui.Get<ListBox>(form, "lstboxComPorts").SelectedIndex = 0;

                    Assert.Equal(pair.ProgramEnd, Ui.Get<string>(form, "ComPortName"));
                    Assert.True(Ui.Get<HART_Protocol>(form, "HartMaster").HART_IsOpen);
                    Assert.True(Ui.Get<GroupBox>(form, "grpboxHartDevices").Enabled);
                    Assert.False(Ui.Get<GroupBox>(form, "grpboxDeviceSettings").Enabled);
                    Assert.StartsWith("No VIATOR", Ui.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
                    // Closing the form also closes the HART port.
                    form.Close();
                    Assert.False(Ui.Get<HART_Protocol>(form, "HartMaster").HART_IsOpen);
                }
            }
        }

        [Fact]
        public void ApplyWithAnEmptyTimerBoxSendsNothingAndKeepsTheSettings()
        {
            using (frmViatorCheckBT form = new frmViatorCheckBT())
            {
                form.Show();
                GroupBox settings = Ui.Get<GroupBox>(form, "grpboxDeviceSettings");
                // The settings group is enabled by hand because no device is attached; after the
                // refused Apply it must still be enabled.
                settings.Enabled = true;
                // An empty standby time with an off time of 30 stops Apply before anything is
                // sent, and the status asks for both values.
                Ui.Get<MaskedTextBox>(form, "msktxtboxBTStandbyTime").Text = "";
                Ui.Get<MaskedTextBox>(form, "msktxtboxBTOffTime").Text = "30";

                Ui.Click(form, "btnBTApplyTimerChanges_Click");

                Assert.True(settings.Enabled);
                Assert.StartsWith("Enter both timer values", Ui.Get<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text);
                form.Close();
            }
        }

        [Fact]
        public void MappingButtonMapsTheSelectedPortToTheFirstFreePort()
        {
            // Ports 1 and 5 are reserved and COM2 is already the virtual port of an existing
            // mapping, so the first free port for COM5 is COM3.
            TestRegistry.ComDB(1, 5);
            Ui.Mappings("COM40", "COM2", "", true);
            using (frmViatorCheckBT form = new frmViatorCheckBT())
            {
                Ui.Set(form, "ComPortName", "COM5");
                var seen = Ui.AnsweringDialogs(() => Ui.Click(form, "btnComPortMapping_Click"));

                Assert.Single(seen);
                Assert.StartsWith("COM Port Mapping", seen[0]);
                // Program.CPM holds the mapping table; the new entry is enabled and typed BTModem.
                COM_PORT_MAPPING.COMPortMapping map = Program.CPM.getPortMap("COM5");
                Assert.Equal("COM3", map.viatorComPortMappedName);
                Assert.True(map.comEnabled);
                Assert.Equal(ProgRegData.ProgramRegistryData.DEVICE_TYPE.BTModem, map.devType);
            }
        }
    }

    public class DeviceInfoTests
    {
        [Fact]
        public void CodesAndNamesLookUpBothWays()
        {
            HART_ID_Info info = new HART_ID_Info();
            // A nonzero first argument wins, so 38 names Rosemount even alongside 0x6000; with 0
            // the second argument is used, and unknown codes give a fixed text.
            Assert.Equal("Rosemount", info.HARTManufacturerName(38, 0));
            Assert.Equal("ExSaf", info.HARTManufacturerName(0, 0x6000));
            Assert.Equal("Rosemount", info.HARTManufacturerName(38, 0x6000));
            Assert.Equal("Unknown Manufacturer ID", info.HARTManufacturerName(141, 0));
            Assert.Equal(22, info.HARTManufacturerID("ABB Automation"));
            // Name lookups are case sensitive: the lowercase spelling gives UNKNOWN_HART_ID.
            Assert.Equal(HART_ID_Info.UNKNOWN_HART_ID, info.HARTManufacturerID("abb automation"));
            Assert.Equal("NEWTHERMOX", info.HARTDeviceName(3, 4));
            Assert.Equal("Unknown Device ID", info.HARTDeviceName(3, 5));
            // The two device arguments act as high and low byte, so 3 and 4 map to 0x0304.
            Assert.Equal(0x0304, info.HARTDeviceID("NEWTHERMOX"));
            Assert.Equal("psi", info.HARTUnitsName(6));
            // An unknown unit code is reported with its decimal value, 0x9C as 156.
            Assert.Equal("Unknown ID = 156", info.HARTUnitsName(0x9C));
            Assert.Equal(7, info.HARTUnitsID("bar"));
        }

        [Fact]
        public void StatusBytesAreJudgedInOrder()
        {
            HART_Status_Info status = new HART_Status_Info();
            // Each tested bit of the first byte fails the check; in the second byte 0x10 alone
            // passes, while 0x90, 0x81 and 0x08 fail.
            Assert.True(status.HartStatusOk(0, 0));
            Assert.False(status.HartStatusOk(0x80, 0));
            Assert.False(status.HartStatusOk(0x40, 0));
            Assert.False(status.HartStatusOk(0x02, 0));
            Assert.True(status.HartStatusOk(0, 0x10));
            Assert.False(status.HartStatusOk(0, 0x90));
            Assert.False(status.HartStatusOk(0, 0x81));
            Assert.False(status.HartStatusOk(0, 0x08));
        }

        [Fact]
        public void EqualBatteryReadingsGiveTwoAndAHalfVolts()
        {
            VIATOR_BLUETOOTH_MODEM modem = new VIATOR_BLUETOOTH_MODEM();
            // Equal T1 and T2 give exactly 2.5 V, a larger T2 gives less, and a null T2 makes
            // reading BatteryVolts throw ArgumentNullException.
            modem.T1 = "1A2B";
            modem.T2 = "1A2B";
            Assert.Equal(2.5, modem.BatteryVolts, 6);
            modem.T2 = "2000";
            Assert.True(modem.BatteryVolts < 2.5);
            modem.T2 = null;
            Assert.Throws<ArgumentNullException>(() => modem.BatteryVolts);
        }
    }
}
