/*
 * Exercises ProgramRegistryData, ComFilterRegistryData, ComFilterMapping and StringLogicalComparer
 * against a Mono registry that TestRegistry redirects to a temporary folder. Each test class calls
 * TestRegistry.Use in its constructor, so that folder is chosen before any registry access. Tests
 * write fixture keys through TestRegistry.Key or ComDB, call the code under test, and read the
 * results back through a fresh instance or directly through Registry.LocalMachine. Parallel runs
 * are disabled for the assembly because every test shares the one registry, and DelProgKey removes
 * a tree that other tests write into.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProgRegData.Tests
{
    /// <summary>
    /// Round trips of program settings stored in a key below Software, read back through a second
    /// instance so the values come from the registry.
    /// </summary>
    public class ProgramRegistryDataTests
    {
        public ProgramRegistryDataTests()
        {
            // Touching TestRegistry runs its static Folder initializer, which sets
            // MONO_REGISTRY_PATH before this class's first registry access.
            TestRegistry.Use();
        }

        [Fact]
        public void ProgKeyValuesRoundTripUnderTheSoftwareKey()
        {
            // The constructor argument ends in a backslash, and ProgKeyS later reads the same
            // value by the full path Software\RoundTrip\, which shows the key is placed below
            // Software.
            ProgramRegistryData prd = new ProgramRegistryData(@"RoundTrip\");
            prd.ProgKey("Name", "COM5");
            prd.ProgKey("Flag", true);
            prd.ProgKey("Count", 42);

            ProgramRegistryData again = new ProgramRegistryData(@"RoundTrip\");
            Assert.Equal("COM5", again.ProgKey("Name"));
            // A bool and an int come back from ProgKey in their string forms, "True" and "42".
            Assert.Equal("True", again.ProgKey("Flag"));
            Assert.Equal("42", again.ProgKey("Count"));
            // ProgKeyDW parses the stored value and returns the supplied default, here -1, when
            // the name is absent, while the string-returning ProgKey gives null.
            Assert.Equal(42, again.ProgKeyDW("Count", -1));
            Assert.Equal(-1, again.ProgKeyDW("Missing", -1));
            Assert.Null(again.ProgKey("Missing"));
            Assert.Equal("COM5", again.ProgKeyS(@"Software\RoundTrip\", "Name"));
        }

        [Fact]
        public void SubKeysNestAndAreFoundAgain()
        {
            ProgramRegistryData prd = new ProgramRegistryData(@"Nesting\");
            // Locating a subkey that does not exist yet returns false.
            Assert.False(prd.LocateSubKey(@"Outer\"));
            // The two CreateSubKey calls nest, Inner below Outer, and the ProgKey that follows
            // writes into Inner, so each create moves the instance's current key.
            prd.CreateSubKey("Outer");
            prd.CreateSubKey("Inner");
            prd.ProgKey("Where", "inner");

            ProgramRegistryData again = new ProgramRegistryData(@"Nesting\");
            // A fresh instance finds the nested path in one call and moves onto it, which is why
            // ProgKey then reads the value written inside Inner.
            Assert.True(again.LocateSubKey(@"Outer\Inner"));
            Assert.Equal("inner", again.ProgKey("Where"));
            // A failed LocateSubKey leaves the current key unchanged, so the same value is still
            // read afterwards.
            Assert.False(again.LocateSubKey(@"Outer\Nope"));
            Assert.Equal("inner", again.ProgKey("Where"));
        }

        [Fact]
        public void IntValueReadsTheLeadingDigits()
        {
            ProgramRegistryData prd = new ProgramRegistryData();
            // IntValue reads the leading run of digits: "3abc" gives 3, text with no leading digit
            // gives -1, and the five-digit "99999" is also rejected with -1.
            Assert.Equal(12, prd.IntValue("12"));
            Assert.Equal(3, prd.IntValue("3abc"));
            Assert.Equal(-1, prd.IntValue("abc"));
            Assert.Equal(-1, prd.IntValue("99999"));
        }
    }

    /// <summary>
    /// Covers the Com Filter settings: creating the mapping key, writing filter ports, reading them
    /// back through ComFilterMapping, the debug flag, and deleting the whole tree.
    /// </summary>
    public class ComFilterTests
    {
        public ComFilterTests()
        {
            TestRegistry.Use();
        }

        /// <summary>
        /// One test, since DelProgKey removes the tree the others use (Mono keeps a handle per key
        /// path spelling, so keys are read with the program's own spelling).
        /// </summary>
        [Fact]
        public void FilterPortsReadBackThroughComFilterMappingThenDelProgKeyRemovesAll()
        {
            // Before the mapping key exists there is nothing to remove, and nothing is written.
            Registry.LocalMachine.CreateSubKey(@"Software\GaltaLor\Com Filter");
            ComFilterRegistryData cfrd = new ComFilterRegistryData(ComFilterRegistryData.SOFTWARE_KEY);
            Assert.False(cfrd.RemoveFilterPorts());
            Assert.False(cfrd.FilterPorts(1, new[] { "COM7" }, new[] { "COM8" }, new[] { "COM9" }, new[] { true }, new[] { ProgramRegistryData.DEVICE_TYPE.BTModem }));
            // SetupComFilter records ProgramFiles plus PROGRAM_UTILITIES_LOCATION under
            // APP_LOCATION_KEY, checked here through a separate ProgramRegistryData that addresses
            // the key by its full path.
            Assert.True(cfrd.SetupComFilter());
            Assert.Equal(Environment.GetEnvironmentVariable("ProgramFiles") + ComFilterRegistryData.PROGRAM_UTILITIES_LOCATION,
                new ProgramRegistryData().ProgKeyS(@"Software\GaltaLor\Com Filter\", ComFilterRegistryData.APP_LOCATION_KEY));
            // A one-port write comes before the three-port write, and the readback holds only
            // ports from the second call, so a later FilterPorts replaces the earlier set instead
            // of adding to it.
            cfrd.FilterPorts(1, new[] { "COM7" }, new[] { "COM8" }, new[] { "COM9" }, new[] { true }, new[] { ProgramRegistryData.DEVICE_TYPE.BTModem });
            // The skipped middle entry leaves no gap in the device numbers.
            Assert.True(cfrd.FilterPorts(3, new[] { "COM40", "COM42", "COM41" }, new[] { "COM12", null, "COM13" }, new[] { "COM101", null, "COM102" },
                new[] { true, true, false }, new[] { ProgramRegistryData.DEVICE_TYPE.BTModem, ProgramRegistryData.DEVICE_TYPE.BTModem, ProgramRegistryData.DEVICE_TYPE.USBModem }));

            var ports = new System.Collections.Generic.List<ComFilterMapping.PORT>();
            // Enumerating a new ComFilterMapping yields one PORT per stored device, read from the
            // registry rather than from cfrd.
            foreach (ComFilterMapping.PORT port in new ComFilterMapping())
                ports.Add(port);

            // COM42, with null VPort and AuxPort, does not come back; COM40 becomes PortNum 1 and
            // COM41 PortNum 2, keeping its false enable flag and USBModem type.
            Assert.Equal(2, ports.Count);
            Assert.Equal(1, ports[0].PortNum);
            Assert.Equal("COM40", ports[0].BTPort);
            Assert.Equal("COM12", ports[0].VPort);
            Assert.Equal("COM101", ports[0].AuxPort);
            Assert.True(ports[0].PEnabled);
            Assert.Equal(ProgramRegistryData.DEVICE_TYPE.BTModem, ports[0].DevType);
            Assert.Equal(2, ports[1].PortNum);
            Assert.Equal("COM41", ports[1].BTPort);
            Assert.False(ports[1].PEnabled);
            Assert.Equal(ProgramRegistryData.DEVICE_TYPE.USBModem, ports[1].DevType);

            // Setting DebugEnabled writes to the registry at once: a new instance on the same key
            // reads it back as true.
            cfrd.DebugEnabled = true;
            Assert.True(new ComFilterRegistryData(ComFilterRegistryData.SOFTWARE_KEY).DebugEnabled);

            Assert.True(cfrd.DelProgKey());
            // The check looks for the tree's folder under LocalMachine in the test registry
            // folder, spelled in lowercase.
            Assert.False(Directory.Exists(Path.Combine(TestRegistry.Folder, "LocalMachine", "software", "galtalor")));
        }
    }

    /// <summary>
    /// Covers port bookkeeping: the ComDB reservation bitmap, free-port listing, SERIALCOMM and
    /// SetupAPI enumeration, and numeric ordering of port names.
    /// </summary>
    public class PortTests
    {
        public PortTests()
        {
            TestRegistry.Use();
        }

        [Fact]
        public void ComDBBitsSetAndClear()
        {
            // TestRegistry puts port p at byte (p-1)/8, bit (p-1)%8, so port 8 is bit 7 of byte 0.
            TestRegistry.ComDB(8);
            Assert.True(ProgramRegistryData.COMBitMaskCheck(8));
            Assert.False(ProgramRegistryData.COMBitMaskCheck(43));
            ProgramRegistryData.COMBitMaskSet(43, true);
            Assert.True(ProgramRegistryData.COMBitMaskCheck(43));
            // Port 43 lands in byte (43-1)/8 = 5 at bit (43-1)%8 = 2, so setting it leaves 1<<2 =
            // 4 in byte 5 of the stored ComDB value.
            Assert.Equal(4, ((byte[])Registry.LocalMachine.OpenSubKey(TestRegistry.Arbiter).GetValue("ComDB"))[5]);
            ProgramRegistryData.COMBitMaskSet(8, false);
            Assert.False(ProgramRegistryData.COMBitMaskCheck(8));
            Assert.True(ProgramRegistryData.COMBitMaskSelfTest());
            // Port 0 reports as not reserved.
            Assert.False(ProgramRegistryData.COMBitMaskCheck(0));
        }

        [Fact]
        public void OpenPortsLeaveOutReservedAndMappedPorts()
        {
            // Ports 1 and 3 are reserved in ComDB and COM4 is passed as mapped, so the plain
            // listing skips COM1, COM3 and COM4 and starts COM2, COM5, COM6, with 252 names in
            // all.
            TestRegistry.ComDB(1, 3);
            ProgramRegistryData prd = new ProgramRegistryData();

            string[] free = prd.SerialPortsOpenEnumeration(new[] { "COM4" }, false);
            Assert.Equal(new[] { "COM2", "COM5", "COM6" }, new[] { free[0], free[1], free[2] });
            Assert.Equal(252, free.Length);

            // With the second argument true every port is listed, reserved ones tagged " (in use)"
            // and mapped ones " (mapped)"; COM3 is both and shows as mapped, so that tag wins.
            string[] all = prd.SerialPortsOpenEnumeration(new[] { "COM3", "COM4" }, true);
            Assert.Equal(new[] { "COM1 (in use)", "COM2", "COM3 (mapped)", "COM4 (mapped)", "COM5" }, new[] { all[0], all[1], all[2], all[3], all[4] });
            // findinOpenPorts returns the index of the entry for a port number, 3 for COM4 in the
            // full list, and -1 when the port is missing, as in the free list.
            Assert.Equal(3, ProgramRegistryData.findinOpenPorts(4, all));
            Assert.Equal(-1, ProgramRegistryData.findinOpenPorts(4, free));
        }

        [Fact]
        public void SerialCommPortsAreTypedFilteredAndSorted()
        {
            TestRegistry.Key(TestRegistry.SerialComm,
                @"\Device\Serial0", "COM10",
                @"\Device\VSerial0", "COM3",
                @"\Device\BtPort0", "COM9",
                @"\Device\BthModem0", "COM12",
                @"\Device\Serial1", "COM20",
                @"\Device\Other", "COM2");
            // Of the six entries only COM2, COM9 and COM10 come back, sorted by number;
            // \Device\Other gives Unknown, BtPort a BTModem described as "Bluetooth Serial Port
            // (B)", and Serial a ComModem.
            ProgramRegistryData.ComPorts[] ports = new ProgramRegistryData().SerialPortEnumeration(16);

            Assert.Equal(new[] { "COM2", "COM9", "COM10" }, Array.ConvertAll(ports, p => p.COMPortName));
            Assert.Equal(ProgramRegistryData.DEVICE_TYPE.Unknown, ports[0].deviceType);
            Assert.Equal(ProgramRegistryData.DEVICE_TYPE.BTModem, ports[1].deviceType);
            Assert.Equal("Bluetooth Serial Port (B)", ports[1].COMPortDesc);
            Assert.Equal(ProgramRegistryData.DEVICE_TYPE.ComModem, ports[2].deviceType);
        }

        [Fact]
        public void BluetoothPortWithTheModemNameIsTheModem()
        {
            const string addr = "0016a4001122";
            // The keys link through the device address: SERIALCOMM gives COM5, the BTHENUM
            // parameters tie COM5 to that address, and the BTHPORT device key holds the Name as
            // null-terminated ASCII bytes.
            TestRegistry.Key(TestRegistry.SerialComm, @"\Device\BthModem0", "COM5");
            TestRegistry.Key(@"SYSTEM\CurrentControlSet\Enum\BTHENUM\Dev_" + addr + @"\7&0&0\Device Parameters",
                "PortName", "COM5", "Bluetooth_UniqueID", "{00001101-0000-1000-8000-00805f9b34fb}#0016A4001122_C00000000");
            TestRegistry.Key(@"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\Devices\" + addr,
                "Name", System.Text.Encoding.ASCII.GetBytes("GaltaLorViator BT\0"));

            ProgramRegistryData.ComPorts[] ports = new ProgramRegistryData().SerialPortEnumeration(ProgramRegistryData.MAX_PORTS);

            Assert.Single(ports);
            // With those links the port is typed BTMACTekModem and BDADDR carries the device name
            // rather than an address.
            Assert.Equal(ProgramRegistryData.DEVICE_TYPE.BTMACTekModem, ports[0].deviceType);
            Assert.StartsWith("GaltaLorViator BT", ports[0].BDADDR);
        }

        [Fact]
        public void SetupApiDevicesGiveThePortsOfClassPorts()
        {
            string list = Path.Combine(TestRegistry.Folder, "devices.txt");
            // Each line holds a device instance path followed by its class name, and
            // SETUPAPI_DEVICES names the file to read.
            File.WriteAllLines(list, new[] {
                @"ROOT\PORTS\0000 Ports",
                @"BTHENUM\DEV_1\0001 Ports",
                @"BTHENUM\DEV_2\0002 Bluetooth",
                @"USB\VID_0403\0003 Ports" });
            Environment.SetEnvironmentVariable("SETUPAPI_DEVICES", list);
            const string enumKey = @"SYSTEM\CurrentControlSet\Enum\";
            TestRegistry.Key(enumKey + @"ROOT\PORTS\0000", "FriendlyName", "Communications Port (COM1)", "Service", "Serial");
            TestRegistry.Key(enumKey + @"ROOT\PORTS\0000\Device Parameters", "PortName", "COM1");
            TestRegistry.Key(enumKey + @"BTHENUM\DEV_1\0001", "FriendlyName", "Standard Serial over Bluetooth link (COM8)", "Service", "BTHMODEM");
            TestRegistry.Key(enumKey + @"BTHENUM\DEV_1\0001\Device Parameters", "PortName", "COM8",
                "Bluetooth_UniqueID", "{00001101-0000-1000-8000-00805f9b34fb}#0016A4003344_C00000000");
            TestRegistry.Key(@"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\Devices\0016a4003344",
                "Name", System.Text.Encoding.ASCII.GetBytes("GaltaLorViator BT\0"));
            TestRegistry.Key(enumKey + @"BTHENUM\DEV_2\0002", "FriendlyName", "Bluetooth Device (COM9)");
            TestRegistry.Key(enumKey + @"BTHENUM\DEV_2\0002\Device Parameters", "PortName", "COM9");
            TestRegistry.Key(enumKey + @"USB\VID_0403\0003", "FriendlyName", "USB Serial Port (COM4)", "Service", "FTSER2K");
            TestRegistry.Key(enumKey + @"USB\VID_0403\0003\Device Parameters", "PortName", "COM4");

            ProgramRegistryData.ComPorts[] ports = new ProgramRegistryData().SerialPortSpecialEnumeration();

            // COM9 of class Bluetooth is left out, and so is COM4 although its class is Ports.
            Assert.Equal(new[] { "COM1", "COM8" }, Array.ConvertAll(ports, p => p.COMPortName));
            Assert.Equal(ProgramRegistryData.DEVICE_TYPE.ComModem, ports[0].deviceType);
            // The Serial-service port gets the fixed description with a trailing space, not its
            // FriendlyName.
            Assert.Equal("Communications Serial Port ", ports[0].COMPortDesc);
            Assert.Equal(ProgramRegistryData.DEVICE_TYPE.BTModem, ports[1].deviceType);
            // For the BTHMODEM port, BDADDR holds the Name found through the address in its
            // Bluetooth_UniqueID.
            Assert.Equal("GaltaLorViator BT", ports[1].BDADDR);
        }

        [Fact]
        public void PortNamesSortByNumber()
        {
            // Digit runs compare by value, so COM9 sorts before COM10; letters compare without
            // case, a longer string with the same prefix sorts later, COM01 sorts before COM1, and
            // null sorts before the empty string.
            Assert.True(StringLogicalComparer.Compare("COM9", "COM10") < 0);
            Assert.True(StringLogicalComparer.Compare("COM10", "COM9") > 0);
            Assert.Equal(0, StringLogicalComparer.Compare("com3", "COM3"));
            Assert.True(StringLogicalComparer.Compare("COM1", "COM1a") < 0);
            Assert.True(StringLogicalComparer.Compare("COM01", "COM1") < 0);
            Assert.True(StringLogicalComparer.Compare(null, "") < 0);
        }
    }
}
