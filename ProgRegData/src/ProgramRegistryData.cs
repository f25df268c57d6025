using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Management;               // WMI stuff
using System.Security.Principal;       // To get user role.


namespace ProgRegData
{
    /// <summary>
    /// Registry access is under HKLM. Writes need administrator rights, and the ComDB helpers share
    /// one static byte array across all instances.
    /// </summary>
    public class ProgramRegistryData
    {
        // Public enum to expose what type of device is connected
        public enum DEVICE_TYPE
        {
            /// <summary>
            /// Values count up from 0 in declared order, so default(DEVICE_TYPE) and any unset
            /// struct field read as ComModem.
            /// </summary>
            ComModem = 0,
            USBModem,
            BTModem,
            BTMACTekModem,
            Unknown,
            PFUSBModem              // This one is really wierd as its a separate driver
                                    // from the other two which are "stock"
        }

        // Public enumeration of the OS in use.
        public enum OS : int
        {
            XP = 0,
            VISTA
        }

        // The basic array containing all of the bits which can be locked down
        // or allocated for COM port use.
        private static byte[] bits = new byte[32];

        /// <summary>
        /// A value type whose defaults are null strings, Active false and deviceType ComModem.
        /// Copying an element copies every field.
        /// </summary>
        public struct ComPorts
        {
            public string COMPortName;
            public string COMPortDesc;
            public bool   Active;
            public DEVICE_TYPE deviceType;
            public string BDADDR;
            public string MappedPortName;
        }

        // Private declaration to the software "base" so we can limit excessive
        // reads and writes to/from the registry.
        private String SoftwareKey;
        /// <summary>
        /// This is the current key for the ProgKey calls. LocateSubKey and CreateSubKey move it,
        /// and so does DelProgKey. After the default constructor it is null, so reads return null
        /// or the default, and writes are ignored.
        /// </summary>
        private Microsoft.Win32.RegistryKey RegKey;

        // Maximum number of ports which can be polled at any given POP.
        public const int MAX_PORTS = 256;

        // OS major version identifying Vista/Win7 and later systems.
        private const int VistaMajor = 6;

        // Default constructor.
        public ProgramRegistryData()
        {
        }

        // This is the constructor which will be used by all of the
        // segments (inherited "children") to store data in the registry.
        // The software name is to be passed in.
        public ProgramRegistryData(String SoftwareName)
        {
            // Locate toplevel locaiton of software.
            SoftwareKey = SoftwareName;

            // Create or locate the registry location.
            RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" + SoftwareKey, true);

            // If key is non-existent create it.
            if (RegKey == null)
            {
                // Assume "Software" key is there and create the "parent" entry
                // under this key.
                RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software", true);

                // Create the sub-key entry under Software.
                RegKey = RegKey.CreateSubKey(SoftwareKey);
            }
        }

        // Method to verify a sub-key is present under the "current" location.
        // This is a way of verifying if any given key is present under a
        // software sub-key without failing or crwashing.  If updates to the
        // used key really need to be made, then the CreateSubKey method is
        // used to do so.
        public bool LocateSubKey(String SubKeyName)
        {
            // The subkey name is appended with no separator and must start with a backslash.
            // "\\Setup" under "App" opens "Software\\App\\Setup". On success RegKey moves to that
            // subkey; on failure it is left unchanged.
            Microsoft.Win32.RegistryKey nextGen;

            // Try an immediate open and test.
            nextGen = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\"+
                SoftwareKey + SubKeyName, true);

            // Immediate success.
            if (nextGen != null)
            {
                RegKey = nextGen;
                return(true);
            }
            else
            {
                return (false);
            }
        }

        // Create a sub-key within the current level.
        public void CreateSubKey(String Name)
        {
            Microsoft.Win32.RegistryKey CheckKey;

            CheckKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\" +
                SoftwareKey, true);

            if (CheckKey != null)
            {
                 // Only the software root is checked. The new key is created under the current
                 // RegKey, which may already be a subkey, and RegKey moves into it, so repeated
                 // calls nest. An existing key is opened rather than replaced.
                 RegKey =  RegKey.CreateSubKey(Name);
            }
        }

        // Simple program call, using the key to store string data only
        // to pass back.
        // Return it if its there, return null if its not.
        public String ProgKey(String Name)
        {
            if (RegKey != null)
            {
                if (RegKey.GetValue(Name) == null)
                {
                    return(null);
                }
                else
                {
                    // Values that are not strings come back as text; a DWORD of 5 returns "5".
                    return(RegKey.GetValue(Name).ToString());
                }
            }
            else
            {
                return (null);
            }
        }

        // Simple program call, only using the new software location.
        public String ProgKeyS(String regLoc, String Name)
        {
            Microsoft.Win32.RegistryKey regLocKey;

            // regLoc is a full path under HKLM, not a path relative to SoftwareKey. It is opened
            // read-only.
            regLocKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regLoc, false);
            if (regLocKey != null)
            {
                if (regLocKey.GetValue(Name) == null)
                {
                    return (null);
                }
                else
                {
                    return (regLocKey.GetValue(Name).ToString());
                }
            }
            else
            {
                return (null);
            }
        }


        // Another simple program call, using the key to store DWORD data only
        // to pass back.
        // Return it if its there, return default if its not.
        public int ProgKeyDW(String Name, int defaultVal)
        {
            if (RegKey != null)
            {
                if (RegKey.GetValue(Name) == null)
                {
                    return (defaultVal);
                }
                else
                {
                    // The unboxing cast requires a DWORD value. A string stored under this name
                    // throws InvalidCastException to the caller.
                    return ((int)RegKey.GetValue(Name));
                }
            }
            else
            {
                return (defaultVal);
            }
        }


        // Simple program call, only using the new software location.
        public int ProgKeyDW(String regLoc, String Name, int defaultVal)
        {
            Microsoft.Win32.RegistryKey regLocKey;

            regLocKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regLoc, false);
            if (regLocKey != null)
            {
                if (regLocKey.GetValue(Name) == null)
                {
                    return (defaultVal);
                }
                else
                {
                    return ((int)regLocKey.GetValue(Name));
                }
            }
            else
            {
                return (defaultVal);
            }
        }

        // Simple program call, using the key to store string data only
        // to store a variable.  No return necessary.
        public void ProgKey(String Name, String Data)
        {
            if (RegKey != null)
            {
                RegKey.SetValue(Name, Data, Microsoft.Win32.RegistryValueKind.String);
            }
        }
        // Simple program call, using the key to store boolean data only
        // to store a variable.  No return necessary.
        public void ProgKey(String Name, bool Data)
        {
            if (RegKey != null)
            {
                // With no value kind given, a bool is stored as the string "True" or "False". Read
                // it back with ProgKey(Name), not ProgKeyDW.
                RegKey.SetValue(Name, Data);
            }
        }

        // Simple program call, using the key to store integer data only
        // to store a variable.  No return necessary.
        public void ProgKey(String Name, int Data)
        {
            if (RegKey != null)
            {
                RegKey.SetValue(Name, Data, Microsoft.Win32.RegistryValueKind.DWord);
            }
        }


        /* This retrieves the Processor ID in a WMI fashion.
         */
        public String ProcessorID
        {
            get
            {
                string pID = "";

                ManagementObjectSearcher MgtSrch = new ManagementObjectSearcher(
                    "Select * From Win32_processor");

                foreach (ManagementObject mgt in MgtSrch.Get())
                {
                    // Values from all processors are joined with no separator. The result is ""
                    // when the query returns nothing.
                    pID += mgt["ProcessorID"].ToString();
                }
                return (pID);
            }
        }

        /* This retrieves the Motherboard Serial Number in a WMI fashion.
         */
        public String MBSerialNum
        {
            get
            {
                string serialNum = "";

                ManagementObjectSearcher MgtSrch = new ManagementObjectSearcher(
                    "Select * From Win32_BaseBoard");

                foreach (ManagementObject mgt in MgtSrch.Get())
                {
                    // Values from all boards are joined with no separator. The result is "" when
                    // the query returns nothing.
                    serialNum += mgt["SerialNumber"].ToString();
                }
                return (serialNum);
            }
        }

        // Method determines if a COM port needs to have its BT_BDAddr determined.
        public String BT_BDAddr(String PortName)
        {
            if (PortName == null) return (null);

            try
            {
                Microsoft.Win32.RegistryKey keyEnum;
                string subkey = @"SYSTEM\\CurrentControlSet\\Enum\\BTHENUM\\";

                // Returns the decoded Name of the Bluetooth device whose PortName equals the given
                // port exactly. Any missing key or value gives null, and so does any exception.
                keyEnum = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkey, false);
                if (keyEnum == null)
                    return null;

                foreach (string deviceName in keyEnum.GetSubKeyNames())
                {
                    Microsoft.Win32.RegistryKey keyDeviceName;
                    string subkeyDeviceName = subkey + @"\" + deviceName;

                    keyDeviceName = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkeyDeviceName, false);
                    if (keyDeviceName != null)
                    {
                        foreach (string bluetoothID in keyDeviceName.GetSubKeyNames())
                        {
                            Microsoft.Win32.RegistryKey keyBluetoothID;
                            string subkeyBluetoothID = subkeyDeviceName + @"\" + bluetoothID;

                            keyBluetoothID = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subkeyBluetoothID + @"\\Device Parameters", false);
                            if (keyBluetoothID != null)
                            {
                                object value = keyBluetoothID.GetValue("PortName");
                                if (value != null)
                                {
                                    if (value.ToString() == PortName)
                                    {
                                        value = keyBluetoothID.GetValue("Bluetooth_UniqueID");
                                        if (value != null)
                                        {
                                            // This takes 12 characters from index 39 of
                                            // Bluetooth_UniqueID. A shorter value throws, and the
                                            // catch turns that into null.
                                            string BTDADDR = (value.ToString().Substring(39, 12).ToLower());

                                            keyBluetoothID.Close();
                                            keyBluetoothID = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\\CurrentControlSet\\Services\\BTHPORT\\Parameters\\Devices\\" + BTDADDR, false);
                                            if (keyBluetoothID != null)
                                            {
                                                value = keyBluetoothID.GetValue("Name");
                                                if (value != null)
                                                {
                                                    keyBluetoothID.Close();
                                                    keyDeviceName.Close();
                                                    keyEnum.Close();
                                                    // Bytes above 0x7F decode as '?'. Trailing zero
                                                    // bytes remain as '\0' characters.
                                                    return new ASCIIEncoding().GetString((byte[])value);
                                                }
                                            }
                                        }
                                    }
                                }
                                keyBluetoothID?.Close();
                            }
                        }
                        keyDeviceName.Close();
                    }
                }

                keyEnum.Close();
                return null;
            }
            catch
            {
                return null;
            }
        }

        // Special method is used to derive the "actual" value stored in the
        // registry location.
        public int IntValue(String toConvert)
        {
            int i;
            try   // Test section.
            {
                // Only the leading digits are read: "12" gives 12 and "3abc" gives 3. "abc", ""
                // and null give -1.
                for (i = 0; i < toConvert.Length; i++)
                {
                    if (!Char.IsNumber(toConvert, i))
                    {
                        break;
                    }
                }

                if (i > 0)
                {
                    // Values above 32767 overflow Int16 and the catch turns them into -1.
                    // Char.IsNumber also accepts non-ASCII numerals, which Convert rejects, so
                    // those give -1 as well.
                    return (Convert.ToInt16(toConvert.Substring(0, i)));
                }
                else
                {
                    return (-1);
                }
            }
            catch
            {
                return (-1);
            }
        }

        /* Method attempts to find the relative port within the array.
         */
        public bool removeComPortEntry(int index, ref ComPorts[] ports)
        {
            // Entries after the index shift down one place and the array shrinks by one, keeping
            // the order. Removing index 1 from [a, b, c, d] gives [a, c, d]. A one-entry array
            // becomes empty.
            if (index < 0 || index >= ports.Length)
                return false;

            if (ports.Length > 1)
            {
                for (int idx = 0; idx < ports.Length - 1; idx++)
                {
                    if (idx >= index)
                    {
                        ports[idx].Active = ports[idx + 1].Active;
                        ports[idx].BDADDR = ports[idx + 1].BDADDR;
                        ports[idx].COMPortDesc = ports[idx + 1].COMPortDesc;
                        ports[idx].COMPortName = ports[idx + 1].COMPortName;
                        ports[idx].deviceType = ports[idx + 1].deviceType;
                        ports[idx].MappedPortName = ports[idx + 1].MappedPortName;
                    }
                }
            }
            Array.Resize<ComPorts>(ref ports, ports.Length - 1);
            return true;
        }

        /* Method attempts to find the serial ports in the registry, and present
         * the data back in an array for push-ing, etc.
         * 
         * This can be complex.  After globlizing into the "Serialcomm" portion
         * of the computer, if the returned values match a "strange" pattern, they
         * need to be either "blanked out, which means its not really a valid port,
         * or "remapped" which means that the returned value doesn't reflect the
         * "user facing" port.
         */
        public ComPorts[] SerialPortEnumeration(int maxPort)
        {
            // This array holds at most MAX_PORTS entries.
            ComPorts[] ports = new ComPorts[MAX_PORTS];
            int portCount = 0;
            String tempPort;

            // Any exception ends the whole scan. The catch keeps the entries counted so far, and
            // the Resize below drops the partly filled slot. Running past MAX_PORTS kept entries
            // ends the scan the same way.
            try
            {
                // First use method which will return the "allocated" comports, which include "VSerialXXX" ports
                // as well as Bluetooth "invalid" ports.
                Console.WriteLine("Looking for HARDWARE\\DEVICEMAP\\SERIALCOMM");
                Microsoft.Win32.RegistryKey serialCommKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( @"HARDWARE\\DEVICEMAP\\SERIALCOMM", false);
                // SERIALCOMM value names are the kernel device names that the tests below look at.
                // The value data is the port name, such as COM3.
                foreach (String name in serialCommKey.GetValueNames())
                {
                    Console.WriteLine("++++++ SerialPortEnumeration(): " + name);
                    // Fields are filled before the entry is known to be kept. An entry only counts
                    // once portCount advances, at the end of the loop or in the matching branch
                    // below.
                    ports[portCount].COMPortName = serialCommKey.GetValue(name).ToString();
                    ports[portCount].Active      = false;

                    //
                    // The above causes create many extra "VSerial" ports which are the "trash" ports associated
                    // with the Straton software on a COM port, which are shadow ports.  Need to filter them out.
                    //
                    if (name.Contains("VSerial") == true)
                    {
                        // Shadow ports are dropped by not advancing portCount; the next entry
                        // overwrites this slot. This test must stay ahead of the plain "Serial"
                        // test, since every VSerial name also contains "Serial".
                        continue;
                    }
                    else if (name.Contains("Serial") == true)
                    {
                        /* Need to determine if the detected port is:
                         *    a) USB/HID modem (handled by the viator-specific method)
                         *    b) Viator BlueTooth Modem
                         *    c) Classic Serial Port Modem,
                         *    d) Other Classic Bluetooth Port Modem,
                         *    e) "filtered" (strange) port.
                         */
                        bool isBthModem = false;

                        // Try to determine if this is a Bluetooth or not, by going
                        // thru the Root\\Ports\\<number>\Device calander lookups.
                        Microsoft.Win32.RegistryKey Ports = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\" +
                                "CurrentControlSet\\Enum\\Root\\Ports\\", false);
                        if (Ports != null)
                        {
                            foreach (String portDirector in Ports.GetSubKeyNames())
                            {
                                Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\" +
                                        "CurrentControlSet\\Enum\\Root\\Ports\\" + portDirector, false);
                                if (Key != null)
                                {
                                    // Look through all values for a registry key (REG_SZ)
                                    // that identifies this port as a Bluetooth port. Those were
                                    // nicknamed so this is a tailor made search.
                                    foreach (String valueName in Key.GetValueNames())
                                    {
                                        if ((Key.GetValueKind(valueName) == Microsoft.Win32.RegistryValueKind.String))
                                        {
                                            if((((String)Key.GetValue(valueName)).Contains("Bluetooth") == true))
                                            {
                                                if(((String)Key.GetValue(valueName)).Contains(ports[portCount].COMPortName) == true)
                                                {
                                                    isBthModem = true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Working with a Bluetooth Serial Port
                        if (isBthModem)
                        {
                            ports[portCount].deviceType = DEVICE_TYPE.BTModem;
                            ports[portCount].COMPortDesc = "Bluetooth Serial Port (S)";
                        }
                        else
                        {
                            ports[portCount].deviceType = DEVICE_TYPE.ComModem;
                            ports[portCount].COMPortDesc = "Communications Serial Port ";
                        }
                    }
                    else if (name.Contains("Viator") == true)
                    {
                        ports[portCount].deviceType = DEVICE_TYPE.USBModem;
                        ports[portCount].COMPortDesc = "GaltaLor VIATOR USB      ";
                    }
                    else if ((name.Contains("BthModem") == true) || (name.Contains("porte") == true) ||
                             (name.Contains("BtPort") == true))
                    {
                        if (name.Contains("BthModem") == true)
                        {
                            Console.WriteLine("Found BthModem");
                            ports[portCount].deviceType = DEVICE_TYPE.BTModem;
                            ports[portCount].COMPortDesc = "Bluetooth Serial Port (MS)";
                        }
                        else if (name.Contains("porte") == true)
                        {
                            Console.WriteLine("Found porte");
                            ports[portCount].deviceType = DEVICE_TYPE.BTModem;
                            ports[portCount].COMPortDesc = "Bluetooth Serial Port (T)";
                        }
                        else if (name.Contains("BtPort") == true)
                        {
                            Console.WriteLine("Found BtPort");
                            ports[portCount].deviceType = DEVICE_TYPE.BTModem;
                            ports[portCount].COMPortDesc = "Bluetooth Serial Port (B)";
                        }

                        // CLEANUP PROCESSING
                        // =======================================================
                        // Need to rationalize "BT" kernel named comports into a
                        // nice friendly name.  "BtModemT" names

                        // First, clib off the "last character" in the string,
                        // then check it with a second "BTH_BDAddr" lookup.
                        // If its successful on a "shorter name", check to determine
                        // if its already in use, then delete the longer name.  Then
                        // as a final step, will resolve the name and use the
                        // "shortened" name as the port.
                        // =======================================================
                        tempPort = ports[portCount].COMPortName;

                        // Shortening is only tried for BthModem names whose full port name yields
                        // no Bluetooth Name and whose number has two or more digits. "COM123"
                        // becomes "COM12"; "COM5" is left as is.
                        if ((name.Contains("BthModem") == true) &&
                            (BT_BDAddr(tempPort) == null) &&
                            (ports[portCount].COMPortName.Substring(3).Length > 1))
                        {
                            // If the shortened name was already collected earlier in this scan,
                            // this entry is a duplicate and is dropped.
                            tempPort = tempPort.Substring(0, tempPort.Length - 1);

                            /* Looking for "shortened ports" in the array
                             * which are already present.
                             */
                            bool subShort = false;
                            for (int subIndex = 0; subIndex < portCount; subIndex++)
                            {
                                if (ports[subIndex].COMPortName == tempPort)
                                {
                                    subShort = true;  // Duplicator port.
                                    break;
                                }
                            }

                            /* Duplicate port, move on.
                             */
                            if (subShort)
                                continue;

                            // The shortened name is stored only after the duplicate check has
                            // passed.
                            ports[portCount].COMPortName = tempPort;
                        }

                        // This will return a "non-null" value if the BT_BDAddr is right,
                        // Which indicates this is a BT port.
                        if (BT_BDAddr(tempPort) != null)
                        {
                            Console.WriteLine("Checking for " + tempPort + "GaltaLorViator Modem - found " + BT_BDAddr(tempPort));
                        }

                        // Special driver, a GaltaLor one, which modifies the 
                        // Port binding descroption to include the nickname.
                        if ((BT_BDAddr(tempPort) != null) && BT_BDAddr(tempPort).StartsWith("GaltaLorViator"))
                        {
                            // BDADDR starts out null, and appending to null yields just the
                            // appended text.
                            ports[portCount].BDADDR += BT_BDAddr(tempPort);
                            ports[portCount].COMPortDesc += BT_BDAddr(tempPort);
                            ports[portCount].deviceType = DEVICE_TYPE.BTMACTekModem;
                        }
                        else  // The other BlueTooth port drivers, which have no modified description.
                        {
                            // BthModem entries whose Name does not start with the marker above are
                            // dropped here; the other Bluetooth driver names are kept.
                            if(name.Contains("BthModem") == true)
                            {
                                continue; // Skip the false port.
                            }

                            ports[portCount].deviceType = DEVICE_TYPE.BTModem;
                        }
                    }
                    else if (name.Contains("VCP") == true)
                    {
                        /* Check if its a value that makes sense before
                         * doing anything, */
                        Object CheckVal = serialCommKey.GetValue(name);

                        /* First, need to determine if its a VIATOR (of the two
                         * possible variants.
                         */
                        Microsoft.Win32.RegistryKey Key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\\" +
                                @"CurrentControlSet\\Enum\\FTDIBUS", false);
                        // A missing enumerator key throws here. That exception ends the whole scan
                        // through the outer catch.
                        String[] possables = Key.GetSubKeyNames();
                        // Every subkey writes the type and description of the current slot until
                        // one matches. Without a match, the last subkey examined decides them.
                        foreach (String val in possables)
                        {
                            /* Boards using the same FTDI devices but with
                             * a slightly different Device ID and other
                             * bits.
                             */
                            if (val.Contains("VID_23A1+PID_010D"))
                            {
                                Console.WriteLine("Checking for " + val + " found");
                                object Friendly = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\\" +
                                        @"CurrentControlSet\\Enum\\FTDIBUS\\" + val + "\\" + "0000", false).GetValue("FriendlyName");
                                Console.WriteLine("friendlyname: " + ((Friendly != null) ?
                                    (Friendly.ToString()) :
                                    (null)) + " ");
                                if (Friendly != null)
                                {
                                    Console.WriteLine("comPortValue: " + CheckVal.ToString() + " ");
                                    if ((Friendly.ToString().Contains("VIATOR")) && (Friendly.ToString().Contains(CheckVal.ToString())))
                                    {
                                        // Found a MINEMEX based VIATOR port.
                                        Console.WriteLine("MINEMEX VIATOR found, nextPort " + portCount.ToString());
                                        ports[portCount].deviceType = DEVICE_TYPE.PFUSBModem;
                                        ports[portCount].COMPortDesc = "MINEMEX VIATOR USB      ";
                                        // A match ends this search; the entry is committed by the
                                        // shared check at the end of the outer loop.
                                        break;
                                    }
                                    else
                                    {
                                        ports[portCount].deviceType = DEVICE_TYPE.Unknown;
                                        ports[portCount].COMPortDesc = "Unknown Port ";
                                    }
                                }
                            }
                            else
                            {
                                ports[portCount].deviceType = DEVICE_TYPE.Unknown;
                                ports[portCount].COMPortDesc = "Unknown Port ";
                            }
                        }
                    }
                    else
                    {
                        ports[portCount].deviceType = DEVICE_TYPE.Unknown;
                        ports[portCount].COMPortDesc = "Unknown Port ";
                    }

                    // An entry is kept only when text follows the first three characters and its
                    // number is at most maxPort. With maxPort 16, "COM5" is kept and "COM20" is
                    // dropped. A suffix that does not start with a digit gives -1, which passes
                    // for any maxPort of -1 or more.
                    if (ports[portCount].COMPortName.Substring(3).Length > 0)
                    {
                        if (IntValue(ports[portCount].COMPortName.Substring(3)) <= maxPort)
                        {
                            portCount++;
                        }
                    }
                }
            }
            catch
            {
                // Nuthin' shocking as we fall thru with a normally filled array.
            }

            // Resize to be appropriatly sized.
            Array.Resize<ComPorts>(ref ports, portCount);

            // Lastly, sort the entire array via a numeric comparison method.
            NumericComparer nc = new NumericComparer();
            Array.Sort(ports, nc);

            return (ports);
        }


        // Special method, using the Props of Devices, to obtain the port.
        public ComPorts[] SerialPortSpecialEnumeration()
        {
            /* COMPORT Detection *
             */
            IntPtr handle;
            ComPorts[] ports = new ComPorts[MAX_PORTS];
            int indexPort = 0;
            System.Collections.ObjectModel.Collection<string> portCollect = new System.Collections.ObjectModel.Collection<string>();

            // Without DIGCF_PRESENT, the set also lists devices that are installed but not
            // attached.
            handle = DeviceInterfaceConsole.Win32DeviceMgmt.SetupDiGetClassDevsEx(IntPtr.Zero, null, IntPtr.Zero,
                DeviceInterfaceConsole.Win32DeviceMgmt.DIGCF_ALLCLASSES, IntPtr.Zero, null, IntPtr.Zero);

            // On this path the method returns null, not an empty array, so callers must test for
            // null.
            if (handle == IntPtr.Zero)
            {
                return (null);
            }

            int itemIndex = 0;
            while (true)
            {
                bool hitErr = false;
                DeviceInterfaceConsole.Win32DeviceMgmt.SP_DEVINFO_DATA data = new DeviceInterfaceConsole.Win32DeviceMgmt.SP_DEVINFO_DATA();
                // cbSize must be filled in before each SetupDiEnumDeviceInfo call, because
                // SetupAPI checks it.
                data.cbSize = 28;
                data.ClassGuid = Guid.Empty;
                data.DevInst = 0;
                data.Reserved = UIntPtr.Zero;

                // The loop ends only on ERROR_NO_MORE_FILES. Any other failure skips that index
                // and carries on.
                if (DeviceInterfaceConsole.Win32DeviceMgmt.SetupDiEnumDeviceInfo(handle, itemIndex, ref data) == 0)
                {
                    if (DeviceInterfaceConsole.Win32DeviceMgmt.GetLastError() == DeviceInterfaceConsole.Win32DeviceMgmt.ERROR_NO_MORE_FILES)
                    {
                        break;
                    }

                    itemIndex++;
                    hitErr = true;
                }

                /* Only process this "vitem" in the registry if its "yeah:
                 *   1. Class is ports,
                 *   2. It's friendly name has "Communications Port" or "Bluetooth" in its name,
                 *   3. Its PortName value in the device params section is non-null
                 */
                if (!hitErr)
                {
                    string Instance = GetDeviceInstanceId(handle, data);
                    // The class name is matched by substring, against the name that SetupAPI
                    // reports for the device's class GUID.
                    if (GetClassNameFromGuid(data.ClassGuid).Contains("Ports"))
                    {
                        if ((InstanceItem(Instance, "FriendlyName")).Contains("Communications Port")
                            || (InstanceItem(Instance, "FriendlyName")).Contains("Bluetooth")
                            || (InstanceItem(Instance, "FriendlyName")).Contains("VIATOR")
                            || (InstanceItem(Instance, "FriendlyName")).Contains("USB Serial Port")
                            || (InstanceItem(Instance, "FriendlyName")).Contains("USB HART Interface")) // WE're touching a valid comport here!
                        {
                            // InstanceItem returns "" rather than null, so these Contains calls
                            // cannot fail on a missing value. Devices whose service name contains
                            // FTSER2K are left out entirely.
                            if ((InstanceItem(Instance, "Service").Contains("FTSER2K")) == false)
                            {
                                /* If it's already in the "portCollect", it was found
                                 * by another method and/or we don't need it
                                 * in the array.
                                 */
                                if (DeviceInfo(Instance, "PortName") != null)
                                {
                                    // DeviceInfo returns null for a missing value, which the test
                                    // above screens out.
                                    if (portCollect.Contains(DeviceInfo(Instance, "PortName")))
                                    {
                                        /* This really has to be a "MINEMEX" based viator port, which
                                         * can be determined by the content in the friendly name.
                                         */
                                        if (InstanceItem(Instance, "FriendlyName").Contains("VIATOR"))
                                        {
                                            ports[indexPort].deviceType = DEVICE_TYPE.USBModem;
                                        }
                                    }
                                    else
                                    {
                                        String Port = DeviceInfo(Instance, "PortName");
                                        if (Port == null) continue;
                                        String friendlyName = InstanceItem(Instance, "FriendlyName");
                                        if (friendlyName == null) continue;
                                        // The port is recorded in portCollect before the checks
                                        // below on purpose. The continue statements below skip the
                                        // itemIndex++ at the end of the loop, so the same device
                                        // is read again on the next pass. On that pass its port is
                                        // already in portCollect, so it takes the other branch and
                                        // itemIndex advances.
                                        portCollect.Add(Port);

                                        ports[indexPort].COMPortName = Port;
                                        if (BT_BDAddr(Port) != null)
                                        {
                                            // The Name value is binary and may carry trailing zero
                                            // bytes. TrimEnd removes every trailing '\0'.
                                            if (BT_BDAddr(Port).EndsWith("\0"))
                                            {
                                                ports[indexPort].BDADDR += (BT_BDAddr(Port)).TrimEnd('\0');
                                            }
                                            else
                                            {
                                                ports[indexPort].BDADDR += BT_BDAddr(Port);
                                            }
                                            // COMPortDesc is not set for Bluetooth ports and stays
                                            // null.
                                            ports[indexPort].deviceType = DEVICE_TYPE.BTModem;
                                        }
                                        else if (friendlyName.Contains("Bluetooth"))
                                        {
                                            continue; // this isn't a valid port.
                                        }
                                        else if (friendlyName.Contains("Communications Port"))
                                        {
                                            ports[indexPort].COMPortDesc += "Communications Serial Port ";
                                            ports[indexPort].deviceType = DEVICE_TYPE.ComModem;
                                        }
                                        else if (friendlyName.Contains("VIATOR"))
                                        {
                                            ports[indexPort].COMPortDesc += "Viator Serial Port ";
                                            ports[indexPort].deviceType = DEVICE_TYPE.USBModem;
                                        }
                                        else if (friendlyName.Contains("USB"))
                                        {
                                            continue; // this isn't a valid port.
                                        }
                                        else
                                        {
                                            // deviceType is not set on this path, so it keeps the
                                            // struct default, ComModem (0).
                                            ports[indexPort].COMPortDesc = friendlyName;
                                        }
                                        indexPort++;
                                    }
                                }
                            }
                        }
                    }
                    itemIndex++;
                }
            }

            // The list is freed once, after the loop. The early null return above has no list to
            // free.
            DeviceInterfaceConsole.Win32DeviceMgmt.SetupDiDestroyDeviceInfoList(handle);

            // Resize to be appropriately sized.
            Array.Resize<ComPorts>(ref ports, indexPort);

            // Now use a numeric comparator just as safety method to ensure
            // the fetched ports are in a "useable order"
            NumericComparer nc = new NumericComparer();
            Array.Sort(ports, nc);

            return (ports);
        }


        // Simple method to return open ports with a "return list" check for
        // non-zero "arrays"
        public String[] SerialPortsOpenEnumeration(String[] exclusionList, bool inUse)
        {
            // Scans ports 1 to MAX_PORTS - 1. A port free in ComDB and not excluded is listed as
            // "COMn". A free excluded port is listed as "COMn (mapped)" only when inUse is set. A
            // reserved port is listed as "(in use)" or, if excluded, "(mapped)", again only when
            // inUse is set. With exclusion {"COM3"}, COM1 reserved and inUse true, the list starts
            // "COM1 (in use)", "COM2", "COM3 (mapped)", "COM4".
            String[] returnedList = new String[MAX_PORTS];
            int i;
            int j=0;

            try
            {
                // Each COMBitMaskCheck call reads ComDB from the registry again, so a full scan
                // makes 255 reads.
                for (i = 1; i < MAX_PORTS; i++)
                {
                    if (COMBitMaskCheck(i) == false)
                    {
                        if(excluded(exclusionList, i) == false)
                        {
                            returnedList[j++] = "COM" + i.ToString();
                        }
                        else
                        {
                            if(inUse)
                            {
                                /* Port is locked down and is in use by someone 
                                 * else.
                                 */
                                returnedList[j++] = "COM" + i.ToString() + " (mapped)";
                            }
                        }
                    }
                    else
                    {
                        /*Case where we want to show the locked down ports as
                          such (Lazy mapping indicator).*/
                        if (inUse)
                        {
                            if (excluded(exclusionList, i) == false)
                            {
                                returnedList[j++] = "COM" + i.ToString() + " (in use)";
                            }
                            else
                            {
                                // We're touching one of ours
                                // outta the "expected list", its our port number.
                                returnedList[j++] = "COM" + i.ToString() + " (mapped)";
                            }

                        }
                    }
                }
                // If the catch below is ever reached, this Resize is skipped. The full 256-slot
                // array is then returned, with trailing nulls, and findinOpenPorts stops at the
                // first null.
                Array.Resize<String>(ref returnedList, j);
            }
            catch (IndexOutOfRangeException)
            {
                // Don't worry, this a special exception that the transmit
                // above is going to hit when we walk past the port list.
                // Needs to be here because the index operation "i" exceeds
                // the ComDB size which we cant/dont want to control
                // at this level.
            }

            return (returnedList);
        }

        /* Method used to check if the string parsed matches any string in
         * the exclusion list.
         */
        public bool excluded(String[] excList, int portNum)
        {
            try
            {
                if (excList == null)
                    return (false);

                // Entries must have the form "COMn". A null entry ends the search with false, and
                // "" is skipped. An entry that fails to parse ends the search with false through
                // the catch.
                for (int i = 0; i < excList.Length; i++)
                {
                    if (excList[i] == null)
                        return(false);
                    if (excList[i] == "")
                        continue;
                    /* we don't match any, but there is an
                    port declared, and we should "skip" only
                    if the returned string is not the same.
                    */
                    if (portNum == Convert.ToInt16(excList[i].Substring(3)))
                    {
                        return (true);
                    }
                }
            }
            catch
            {
            }

            return(false);
        }

        /* Method to return if a value is in the Open Ports list,
           and where in that list its at.
         */
        public static int findinOpenPorts(int portNum, String[] openPorts)
        {
            String compareStr;
            try
            {
                for (int i = 0; i < openPorts.Length; i++)
                {
                    if (openPorts[i] == null)
                        return (-1);
                    if (openPorts[i] == "")
                        continue;
                    compareStr = openPorts[i];

                    // Removes a status suffix, so "COM3 (mapped)" compares as "COM3" and yields 3.
                    // An index greater than zero is required, so a string starting with '(' is not
                    // trimmed.
                    if (openPorts[i].IndexOf('(') > 0)
                    {
                        compareStr = compareStr.Remove(compareStr.IndexOf('(')).TrimEnd();
                    }

                    // Returns the list index, not the port number. A null entry or a parse failure
                    // gives -1.
                    if (portNum == Convert.ToInt16(compareStr.Substring(3)))
                    {
                        return (i);
                    }
                }
                return (-1);
            }
            catch
            {
                return (-1);
            }
        }

        /*Method used for TESTING, so we can make sure the bit map check
          coding is correct.*/
        public static bool COMBitMaskSelfTest()
        {
            // The test changes the real ComDB entries for ports 8 and 43, which sit in bytes 0 and
            // 5, and then restores their original states. Without elevation the set is skipped, so
            // the test returns false unless port 8 is already reserved.
            bool OrigCOMDB = ProgramRegistryData.COMBitMaskCheck(8);
            bool OrigCOMDB1 = ProgramRegistryData.COMBitMaskCheck(43);

            ProgramRegistryData.COMBitMaskSet(8, true);
            if (ProgramRegistryData.COMBitMaskCheck(8) == false)
            {
                return (false);
            }

            ProgramRegistryData.COMBitMaskSet(43, true);
            if (ProgramRegistryData.COMBitMaskCheck(43) == false)
            {
                return (false);
            }

            ProgramRegistryData.COMBitMaskSet(8, false);
            if (ProgramRegistryData.COMBitMaskCheck(8) == true)
            {
                return (false);
            }

            ProgramRegistryData.COMBitMaskSet(43, false);
            if (ProgramRegistryData.COMBitMaskCheck(43) == true)
            {
                return (false);
            }

            /* Reset the COMDB bits converted back to the original
             * state.
             */
            ProgramRegistryData.COMBitMaskSet(8, OrigCOMDB);
            if (ProgramRegistryData.COMBitMaskCheck(8) != OrigCOMDB)
            {
                return (false);
            }

            ProgramRegistryData.COMBitMaskSet(43, OrigCOMDB1);
            if (ProgramRegistryData.COMBitMaskCheck(43) != OrigCOMDB1)
            {
                return (false);
            }

            // All tests passed.
            return(true);
        }

        /* Method checking a bit in the COM Name Arbiter registry location,
         * which indicates that the port is in USE/PRESENT and will not be
         * allowed to be remapped in a "lazy mapping" Windoze environment.
         */ 
        public static bool COMBitMaskCheck(int bitToCheck)
        {
            Microsoft.Win32.RegistryKey arbiter =
                Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\COM Name Arbiter", false);
            if (arbiter == null)
            {
                return (false);
            }
            try
            {
                // Each call replaces the shared static array with a fresh read of ComDB. Its
                // length is whatever the registry holds, not the initial 32 bytes.
                bits = (byte[])arbiter.GetValue("ComDB");
                // Port numbers are 1-based, eight per byte, lowest bit first. Port 8 gives byte
                // (8-1)/8 = 0 and mask 2^7 = 128. Port 43 gives byte 5 and mask 2^2 = 4. A port
                // beyond the end of ComDB throws inside the try and reads as false. So does port
                // 0, because the mask 2^-1 casts to byte 0.
                if ((bits[(bitToCheck - 1) / 8] & ((byte)Math.Pow(2, ((bitToCheck - 1) % 8)))) > 0)
                    return (true);
                else
                    return (false);
            }
            catch
            {
                return (false);
            }
        }

        /* Method setting or clearing a bit in the COM Name Arbiter registry
         * location, which indicates that the port is in USE/PRESENT and will not
         * be allowed to be remapped in a "lazy mapping" Windoze environment.
         */
        public static void COMBitMaskSet(int bitToSet, bool val)
        {
            Microsoft.Win32.RegistryKey arbiter;

            /* Open parent based on if we're priveliged or not.
             */
            if (UAC_Elevated == false)
            {
                /* Run without priveliges, so use base openning instead.
                 */
                arbiter =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\COM Name Arbiter", false);
            }
            else
            {
                /* Running WITH priveliges, so do the write open.
                 */
                arbiter =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\COM Name Arbiter", true);
            }

            // The COM Name Arbiter key must exist; a null key here is not caught and reaches the
            // caller as an exception. Without elevation the key is opened read-only, so any change
            // below stays in the static copy, and the next check overwrites that copy.
            bits = (byte[])arbiter.GetValue("ComDB");
            if (val == false) /*Remove bit.*/
            {
                // Clearing port 8 gives bits[0] &= 0xFF - 128, that is 0x7F, and leaves the other
                // seven ports in that byte alone.
                bits[(bitToSet - 1) / 8] &= (byte)(0xFF - ((byte)Math.Pow(2, ((bitToSet - 1) % 8))));
            }
            else
            {
                if (ProgramRegistryData.UAC_Elevated)  // Don't try unless we're UAC elevated
                {
                    // Setting port 43 gives bits[5] |= 4. A bit is only ever set when elevated.
                    bits[(bitToSet - 1) / 8] |= (byte)Math.Pow(2, (bitToSet-1) % 8);
                }
            }
            /* Write back only if we own it.
             */
            if (ProgramRegistryData.UAC_Elevated)
            {
                // The write is limited to the elevated case because only then was the key opened
                // writable.
                arbiter.SetValue("ComDB", bits);
            }
        }

        /* Determine OS based on Environment Property included with XP.  Use
         * a numeric compare as that insures the Win7 environment returns properly.
         */
        public static OS OSCheck()
        {
            // The major version is compared as a number. "6.1.7601..." and "10.0..." give VISTA.
            // "5.1.2600..." gives XP.
            if (Environment.OSVersion.Version.Major >= VistaMajor)
            {
                return (OS.VISTA);
            }
            else
            {
                return (OS.XP);
            }
        }

        /* Method determines if the software is elevated via UAC credentials.
         */
        public static Boolean UAC_Elevated
        {
            get
            {
                bool isElevated;
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                // Under UAC a non-elevated administrator token reports false here, so "elevated"
                // means the process really holds the Administrator role.
                if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                {
                    isElevated = true;
                }
                else
                {
                    isElevated = false;
                }
                return (isElevated);
            }
        }

        private static string GetClassNameFromGuid(Guid guid)
        {
            // SetupAPI two-call pattern: the first call with an empty buffer only reports
            // RequiredSize, and the second call fills a buffer of that size. A result of 1 is
            // success; anything else returns "".
            StringBuilder className = new StringBuilder(0);
            int RequiredSize = 0;
            int RegType = 0;

            DeviceInterfaceConsole.Win32DeviceMgmt.SetupDiClassNameFromGuid(ref guid, className, RegType, ref RequiredSize);

            className = new StringBuilder(RequiredSize);
            RegType = RequiredSize;

            if (DeviceInterfaceConsole.Win32DeviceMgmt.SetupDiClassNameFromGuid(ref guid, className, RegType, ref RequiredSize) == 1)
                return className.ToString();

            return string.Empty;
        }

        private static string GetClassDescriptionFromGuid(Guid guid)
        {
            StringBuilder descr = new StringBuilder(0);
            int RequiredSize = 0;
            int RegType = 0;

            DeviceInterfaceConsole.Win32DeviceMgmt.SetupDiGetClassDescription(ref guid, descr, RegType, ref RequiredSize);

            descr = new StringBuilder(RequiredSize);
            RegType = RequiredSize;

            if (DeviceInterfaceConsole.Win32DeviceMgmt.SetupDiGetClassDescription(ref guid, descr, RegType, ref RequiredSize) == 1)
                return descr.ToString();

            return string.Empty;
        }

        private static string GetDeviceInstanceId(IntPtr DeviceInfoSet, DeviceInterfaceConsole.Win32DeviceMgmt.SP_DEVINFO_DATA DeviceInfoData)
        {
            StringBuilder descr = new StringBuilder(0);
            int RequiredSize = 0;
            int RegType = 0;

            DeviceInterfaceConsole.Win32DeviceMgmt.SetupDiGetDeviceInstanceId(DeviceInfoSet, ref DeviceInfoData, descr, RegType, ref RequiredSize);

            descr = new StringBuilder(RequiredSize);
            RegType = RequiredSize;

            if (DeviceInterfaceConsole.Win32DeviceMgmt.SetupDiGetDeviceInstanceId(DeviceInfoSet, ref DeviceInfoData, descr, RegType, ref RequiredSize) == 1)
                return descr.ToString();

            return string.Empty;
        }

        /* Attempt to read out get some info reflecting details about the instance
         * we're manipulating.
         */
        public String InstanceItem(String InstanceId, String Value)
        {
            // A missing key or value gives "", never null.
            String instanceKey = @"SYSTEM\CurrentControlSet\Enum\" + InstanceId;
            Microsoft.Win32.RegistryKey rSysKey = Microsoft.Win32.Registry.LocalMachine;
            rSysKey = rSysKey.OpenSubKey(instanceKey);
            if (rSysKey != null)
            {
                Object value = rSysKey.GetValue(Value);
                if (value != null)
                {
                    return(value.ToString());
                }
                else
                {
                    return("");
                }
            }
            else
            {
                return("");
            }
        }

        /* Attempt to read the "DeviceInfo" value for the device listed in the
         * instance.
         */
        public String DeviceInfo(String InstanceId, String Value)
        {
            // Reads from the instance's Device Parameters subkey. A missing key or value gives
            // null, unlike InstanceItem.
            String deviceInfoKey = @"SYSTEM\CurrentControlSet\Enum\";

            deviceInfoKey += InstanceId + @"\Device Parameters";

            Microsoft.Win32.RegistryKey rSysKey = Microsoft.Win32.Registry.LocalMachine;
            rSysKey = rSysKey.OpenSubKey(deviceInfoKey);

            if (rSysKey != null)
            {
                Object value = rSysKey.GetValue(Value);

                if (value != null)
                {
                    return(value.ToString());
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return (null);
            }
        }

        public string GetPropertyValue(PropertyData Property)
        {
            if (Property.IsArray != false)
            {
                string value = string.Empty;

                if (Property.Value != null)
                {
                    // Array elements are joined with ", " and the final separator is removed: [1,
                    // 2, 3] gives "1, 2, 3". A null or empty array gives "".
                    foreach (var obj in (Array)Property.Value)
                        value = value + Convert.ToString(obj) + ", ";
                }

                if (value.Length > 0)
                    return value.Substring(0, value.Length - 2);

                return string.Empty;
            }
            else
            {
                // Convert.ToString returns "" for a null value.
                return Convert.ToString(Property.Value);
            }
        }

        /* Method used by installers to attempt to remove all of the GaltaLor
         * based configuration files stored in the registry, including any
         * keys stored.
         */
        public bool DelProgKey()
        {
            try
            {
                // RegKey is reassigned here whatever the outcome. Later ProgKey calls then act on
                // this key, or do nothing if it is null.
                if ((RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\", true)) != null)
                {
                    // The subtree removed is fixed by this literal and does not depend on
                    // SoftwareKey.
                    RegKey.DeleteSubKeyTree("GaltaLor\\");
                    return(true);
                }
                else
                {
                    return(false);
                }
            }
            catch (ArgumentNullException)
            {
                return(false);
            }
            catch (ArgumentException)
            {
                return(false);
            }
            catch (ObjectDisposedException)
            {
                return(false);
            }
            catch (System.Security.SecurityException)
            {
                return(false);
            }
            catch (System.UnauthorizedAccessException)
            {
                return(false);
            }
        }
    }
}
