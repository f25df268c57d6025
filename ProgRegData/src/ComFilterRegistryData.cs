using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;

namespace ProgRegData
{
    public class ComFilterRegistryData: ProgramRegistryData
    {
        //
        //public members/data structures
        //

        //defines the base path for the software key
        public const string SOFTWARE_KEY = "GaltaLor\\";
        //literal keys
        public const string COM_FILTER = @"Com Filter\";
        /// <summary>
        /// Names ending in a backslash are joined into key paths. The value names below have none.
        /// </summary>
        public const string COM_PORTS = @"COM Ports\";
        public const string COM_PORT_MAPPING = @"Mapping\";

        /// <summary>
        /// Key name prefix. FilterPorts and ComFilterMapping append a space and a 1-based number,
        /// as in "Device 1".
        /// </summary>
        public const string COM_DEVICE = @"Device";
        public const string COM_FILTER_ENABLED = @"COM Filter Enabled";        
        public const string APP_LOCATION_KEY = @"App Location";        
        public const string DEBUG_ENABLED = @"Debug Enabled";
        public const string BT_HOLDBACK_CHAR = @"Holdback";

        public const string BLUETOOTH_PORT = @"BT Modem Port";
        public const string VIRTUAL_PORT = @"Virtual Port";
        public const string COM0COM_PORT = @"Aux Port";
        public const string DEVICE_TYPE_ENTRY = @"Device Type";
        public const string PORT_ENABLED = @"Port Enabled";
        public const string STARTUP_ENABLED = @"Startup Enabled";

        public const string STRICT_TIMING_ENABLED = @"Strict Timing Enabled";
        public const string DELAY_BUFFERING_ENABLED = @"Delay Buffering Enabled";

        public const string VSPCF_INSTALLED = @"VSPCF Installed";

        public const string ENABLE_WINDOW = @"Window Enabled";


         /// <summary>
         /// Starts with a backslash so it can be appended directly to the Program Files path.
         /// </summary>
         public const string PROGRAM_UTILITIES_LOCATION = @"\MACTek VIATOR Utility\Utilities";
         
      
        //CONSTRUCTORS
        /// <summary>
        /// This CommFilterRegistryData is inherited from ProgramRegistryData.
        /// This defines the base key path to string SoftwareName.
        /// In the event that the program is being ran for the first time, SetupComFilter is called
        /// to create the default registry keys for this class.
        /// </summary>
        /// <param name="SoftwareName">Private software name</param>
        public ComFilterRegistryData(String SoftwareName)
            : base(SoftwareName)
        {

            //
            // Installation first time run
            //
            if (!base.LocateSubKey(COM_FILTER))
                SetupComFilter();
        }

        private static string ProgramFilesx86()
        {
            string s = System.Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            // ProgramFiles(x86) is defined only on 64-bit Windows. Elsewhere the plain Program
            // Files folder is used.
            if (String.IsNullOrEmpty(s))
            {
                s = System.Environment.GetEnvironmentVariable("ProgramFiles");
            }
            return s;
        }

        /// <summary>
        /// Creates the base key entries for a new install of the program.
        /// When a filter leg is added, the appropriate entries are created for the leg.
        /// </summary>
        /// <returns>false if the base key could not be located</returns>
        public bool SetupComFilter()
        {
            // An empty name checks that the program's base key exists. Nothing is created when it
            // does not.
            if (!base.LocateSubKey(""))
            {
                return false;
            }
            // Created in the order of the combined path COM_FILTER + COM_PORTS + COM_PORT_MAPPING
            // that is used elsewhere.
            base.CreateSubKey(COM_FILTER);
            base.ProgKey(APP_LOCATION_KEY, ProgramFilesx86() + PROGRAM_UTILITIES_LOCATION);
            base.CreateSubKey(COM_PORTS);
            base.CreateSubKey(COM_PORT_MAPPING);
            return true;
        }

        /// <summary>
        /// Since the port mapping is basically taking a BT port and routing it to a VCOM port, i.e. 
        /// BT modem port -> VCOM, the two ports and the BT enabled status must be retained per VCOM port.
        /// If you need to clear or create ports, use this to clear out what was stored as a device state
        /// i.e. to Create/Update the device table, you would call this, followed by FilterPorts
        /// Returns false to indicate a registry exception
        /// </summary>
        /// <returns>Returns false on exception, or when the mapping key is missing</returns>
        public bool RemoveFilterPorts()
        {
            // This path spells out SOFTWARE_KEY, COM_FILTER, COM_PORTS and COM_PORT_MAPPING under
            // Software. Renaming one of those constants does not change it.
            const string regPath = @"Software\GaltaLor\Com Filter\COM Ports\Mapping\";
            try
            {
                // Opened writable, which DeleteSubKeyTree needs. Each Device key is deleted
                // together with its values.
                RegistryKey devReg = Registry.LocalMachine.OpenSubKey(regPath, true);
                if (devReg == null)
                {
                    return false;
                }
                foreach (string sName in devReg.GetSubKeyNames())
                {
                    devReg.DeleteSubKeyTree(sName);
                }
                devReg.Close();
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Removes the stored port mappings and writes a device entry for each mapped port.
        /// Entries whose input or output port is null are skipped.
        /// </summary>
        /// <param name="NumPorts">Sets the number of virtual ports during this session</param>
        /// <param name="PortMapIn">The Bluetooth modem port of each device</param>
        /// <param name="PortMapOut">The virtual port of each device</param>
        /// <param name="PortMapAux">The auxiliary port of each device</param>
        /// <param name="PortEnabled">Whether each port is enabled</param>
        /// <param name="devType">The device type of each device</param>
        /// <returns>
        /// true - the mappings were written
        /// false - the mapping key could not be located</returns>
        public bool FilterPorts(int NumPorts, String[] PortMapIn, String[] PortMapOut, String[] PortMapAux,
            Boolean[] PortEnabled, ProgramRegistryData.DEVICE_TYPE[] devType)
        {   
            //Remove old keys
            RemoveFilterPorts();
            int deviceNum = 0;

            //
            // Update registry filter keys
            //
            for (int i = 0; i < NumPorts; i++)
            {
                // The arrays must hold at least NumPorts elements. The old mappings are removed
                // even when NumPorts is 0, which leaves no devices. The removal result is not
                // checked.
                if (!base.LocateSubKey(COM_FILTER + COM_PORTS + COM_PORT_MAPPING))
                {
                    return false;     
                }

                // add the device name as a key as well
                if (PortMapIn[i] != null && PortMapOut[i] != null)
                {
                    // Device keys are numbered from 1 without gaps over the entries written, as
                    // ComFilterMapping stops reading at the first missing number.
                    base.CreateSubKey(COM_DEVICE + " " + (++deviceNum).ToString());
                    base.ProgKey(BLUETOOTH_PORT, PortMapIn[i]);
                    base.ProgKey(VIRTUAL_PORT, PortMapOut[i]);
                    base.ProgKey(COM0COM_PORT, PortMapAux[i]);
                    base.ProgKey(PORT_ENABLED, PortEnabled[i]);
                    base.ProgKey(DEVICE_TYPE_ENTRY, (int)devType[i]);
                }
            }//for

            return true;
        }

        public bool ComFilterEnabled
        {
            get
            {
                if (base.LocateSubKey(COM_FILTER))
                {
                    // Only the exact text "True" reads as enabled. Any other text, a missing value
                    // or a missing Com Filter key reads as false.
                    if (base.ProgKey(COM_FILTER_ENABLED) == "True")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            set
            { 
                // The setter writes nothing when the Com Filter key is missing.
                if (base.LocateSubKey(COM_FILTER))
                {
                    base.ProgKey(COM_FILTER_ENABLED, value);
                }
            }
        }

        public bool DebugEnabled
        {
            get
            {
                // Same rules as ComFilterEnabled, applied to the debug flag.
                if (base.LocateSubKey(COM_FILTER))
                {
                    if (base.ProgKey(DEBUG_ENABLED) == "True")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                return false;
            }
            set
            {
                if (base.LocateSubKey(COM_FILTER))
                {
                    base.ProgKey(DEBUG_ENABLED, value);
                }
            }
        }
        
        /// <summary>
        /// This module frees up the virtual and auxiliary COM port bindings of the mapped ports
        /// </summary>
        /// <returns>Returns false on exception</returns>
        public bool ResetFilterPorts()
        {
            try
            {
                foreach (ComFilterMapping.PORT comPair in new ComFilterMapping())
                {
                    // Substring(3) drops the three-character prefix, so "COM12" gives 12. A name
                    // shorter than three characters throws ArgumentOutOfRangeException, an
                    // ArgumentException, so false is returned. Ports handled before the failure
                    // stay reset.
                    COMBitMaskSet(System.Convert.ToInt16(comPair.VPort.Substring(3)), false);

                    COMBitMaskSet(System.Convert.ToInt16(comPair.AuxPort.Substring(3)), false);
                }
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (ObjectDisposedException)
            {
                return false;
            }
            catch (System.Security.SecurityException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// This class is used to enumerate over the port mappings consistant with the physical bluetooth device
    /// to com port mappings. It is used to know which port/device uses which naming convention.
    /// </summary>
    public class ComFilterMapping : IEnumerable
    {
        /// <summary>
        /// This struct defines the state which holds the port mapping and names referenced to the physical device
        /// it relates to.
        /// </summary>
        public struct PORT
        {
            public int PortNum;
            public String BTPort;
            public String VPort;
            public String AuxPort;
            public Boolean PEnabled;
            public ProgramRegistryData.DEVICE_TYPE DevType;
        };

        private PORT port;

        /// <summary>
        /// The implementation of the IEnumerable for the port mapping, this routine iterates
        /// over the set of ports, returning a ComFilterMapping.PORT
        /// which contains all the port mapping and relationship data.
        /// </summary>
        /// <returns>IEnumerator typed as PORT obtained through yield</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {

            ProgramRegistryData Reg = new ProgramRegistryData(ComFilterRegistryData.SOFTWARE_KEY);

            // Enumeration stops at the first missing "Device N" key, so devices are only found
            // when they are numbered from 1 without gaps. An entry skipped below for null values
            // does not stop it, because x still advances.
            for (int x = 0; Reg.LocateSubKey(ComFilterRegistryData.COM_FILTER + ComFilterRegistryData.COM_PORTS + ComFilterRegistryData.COM_PORT_MAPPING + ComFilterRegistryData.COM_DEVICE + " " + (x + 1).ToString()); x++)
            {
                this.port.PortNum = x + 1;
                this.port.BTPort = Reg.ProgKey(ComFilterRegistryData.BLUETOOTH_PORT);
                this.port.VPort = Reg.ProgKey(ComFilterRegistryData.VIRTUAL_PORT);
                this.port.AuxPort = Reg.ProgKey(ComFilterRegistryData.COM0COM_PORT);
                this.port.DevType = (ProgramRegistryData.DEVICE_TYPE)Reg.ProgKeyDW(ComFilterRegistryData.DEVICE_TYPE_ENTRY, 0);
                
                //skip nonsense values
                if (this.port.BTPort == null || this.port.VPort == null)
                    continue;

                // Read case-insensitively here, unlike the exact "True" match in ComFilterEnabled.
                this.port.PEnabled = (Reg.ProgKey(ComFilterRegistryData.PORT_ENABLED).ToLower() == "true");

                // PORT is a struct, so each yield returns a copy. Reusing the field does not
                // change values already handed out.
                yield return this.port;
            }
        }
    }

    public class NumericComparer: IComparer
    {
        public NumericComparer()
        {
        }

        public int Compare(Object x, Object y)
        {
            // Any pair in which either object is not a ComPorts compares as less, even an object
            // compared with itself.
            if (x is ProgramRegistryData.ComPorts && y is ProgramRegistryData.ComPorts)
            {
                return StringLogicalComparer.Compare(((ProgramRegistryData.ComPorts)x).COMPortName,
                    ((ProgramRegistryData.ComPorts)y).COMPortName);

            }
            else
                return -1;
        }
    }

    public class StringLogicalComparer
    {
        public static int Compare(string s1, string s2)
        {
            //null cases
            if ((s1 == null) && (s2 == null))
                return 0;
            // Null sorts before empty, and empty sorts before any other string. After these checks
            // both strings have a character at index 0.
            if (s1 == null)
                return -1;
            if (s2 == null)
                return 1;
            //empty strings
            if ((s1.Equals(String.Empty)) && (s2.Equals(String.Empty)))
                return 0;
            if (s1.Equals(String.Empty))
                return -1;
            if (s2.Equals(String.Empty))
                return 1;

            // Check for letter/digit subcases. (these are our leading cases.)
            Boolean isS1Singleton = Char.IsLetterOrDigit(s1, 0);
            Boolean isS2Singleton = Char.IsLetterOrDigit(s2, 0);
            // This rule applies only to the first character. A string starting with a letter or
            // digit sorts after one starting with any other character, so "-1" sorts before "1".
            // Past the first character, a digit sorts before any non-digit.
            if (isS1Singleton && !isS2Singleton)
                return 1;
            if (!isS1Singleton && isS2Singleton)
                return -1; //string with a letter or digit first is greater than one starting with another character

            //starting index positions
            int idx_1 = 0;
            int idx_2 = 0;

            int result = 0;

            // now scan each string and analyze each subcase until we get to a conclusive comparison
            do
            {                
                Boolean numer_1 = Char.IsDigit(s1, idx_1);
                Boolean numer_2 = Char.IsDigit(s2, idx_2);

                //Cases which both string characters are not numeric.
                if (!numer_1 && !numer_2)
                {
                    Boolean alpha_1 = Char.IsLetter(s1, idx_1);
                    Boolean alpha_2 = Char.IsLetter(s2, idx_2);

                    //Both letters or both non-letters case
                    if (alpha_1 && alpha_2 || !alpha_1 && !alpha_2)
                    {
                        if (alpha_1 && alpha_2) //Both are Letters
                        {
                            // Letters compare case-insensitively, so "com3" and "COM3" compare
                            // equal. Other non-digits compare by char code.
                            result = Char.ToLower(s1[idx_1]).CompareTo(Char.ToLower(s2[idx_2]));
                        }
                        else //Both are miscellaneous chars
                        {
                            result = s1[idx_1].CompareTo(s2[idx_2]);
                        }

                        //Now that we've handled all subcases concerning letters non-numeric characters, appropriate action...
                        if (result != 0)
                            return result;
                    }
                    else if (!alpha_1 && alpha_2) //string with letter on right
                    {
                        return -1; //a non-letter sorts before a letter
                    }
                    else if (alpha_1 && !alpha_2) //string with letter on left
                    {
                       return 1; //a letter sorts after a non-letter
                    }
                        
                }
                // Cases which both characters are numeric.
                else if (numer_1 && numer_2)
                {
                    result = CompareNum(s1, ref idx_1, s2, ref idx_2);
                    // If we've hit desynced groups of numerics, return immediately. Otherwise, iterate over remainders
                    if (result != 0)
                        return result;
                }
                // Cases which only one of the characters is numeric. (odd cases)
                else
                {
                    if (numer_1 && !numer_2)
                        return -1; //a number sorts before a non-numeric character

                    if (!numer_1 && numer_2)
                        return 1; //a non-numeric character sorts after a number
                }


                //Continue parallel scan of the string, until we reach the longest string
                idx_1++;
                idx_2++;

                // When one string runs out while all compared parts were equal, the shorter one
                // sorts first, so "COM1" comes before "COM1a".
                if ((idx_1 >= s1.Length) && (idx_2 >= s2.Length))
                    return 0;
                else if (idx_1 >= s1.Length) //shortest string, but we know parallel !EQUALITY. therefore this must be smaller, else r_hand comprised only of equality cases
                    return -1;
            } //Did not reach the end of long string
            while (idx_2 < s2.Length);

            //s2 is the shorter string, therefore s1 is greater
            return 1;
        }

        /**<summary>
         * Compares the number groups starting at the given positions in both strings.
         * Leading zeros are skipped when comparing the values; if the values are equal,
         * the group with more leading zeros is the smaller one, e.g. 1 &lt; 10, 01 &lt; 1.
         * </summary>
         * <param name="s1">string to compare with s2</param>
         * <param name="i1">integer by ref denoting start position in s1, set to the last digit of the group</param>
         * <param name="s2">string to compare with s1</param>
         * <param name="i2">integer by ref denoting start position in s2, set to the last digit of the group</param>
         * <returns>int That if 0, this found numeric equality between s1 and s2, else inequality numerically</returns>
         */
        static int CompareNum(string s1, ref int i1, string s2, ref int i2)
        {

            int nzStart1 = i1, nzStart2 = i2; // nzStart is the position of the first non-zero digit of each group
            int end1 = i1, end2 = i2;

            ScanNumEnd(s1, i1, out end1, out nzStart1);
            ScanNumEnd(s2, i2, out end2, out nzStart2);
            // Each index is left on the last digit of its group, so the caller's next increment
            // lands on the first character after the group.
            int start1 = i1; i1 = end1 - 1;
            int start2 = i2; i2 = end2 - 1;

            // Leading zeros do not count, so the group with more significant digits is the larger
            // value. "COM10" against "COM9" gives 2 digits against 1, so 10 sorts after 9. A group
            // of only zeros has length 0.
            int nzLength1 = end1 - nzStart1;
            int nzLength2 = end2 - nzStart2;

            // the group with fewer significant digits is the smaller number
            if (nzLength1 < nzLength2)
                return -1;

            if (nzLength1 > nzLength2)
                return 1;

            int nzEnd1 = end1 - 1;
            int nzEnd2 = end2 - 1;

            //Same number of significant digits: compare them digit by digit
            //This covers the cases of 10 != 11, as well as 212 != 213 etc.
            for (; nzStart1 <= nzEnd1; nzStart1++, nzStart2++)
            {
                int result = s1[nzStart1].CompareTo(s2[nzStart2]);
                if (result != 0) 
                    return result; //subgroups are inequal. Min cost, return this to caller.
            }

            // Equal values: the group with more leading zeros (the longer group) is the smaller one

            int nzCodaLength1 = end1 - start1;
            int nzCodaLength2 = end2 - start2;

            if (nzCodaLength1 == nzCodaLength2)
                return 0;
            if (nzCodaLength1 > nzCodaLength2)
                return -1;

            return 1;
        }


        //Scans a group of digits starting at start.
        //end is set to the position after the last digit, 
        //nzStart to the position after the leading zeros.
        static void ScanNumEnd(string s, int start, out int end, out int nzStart)
        {
            nzStart = start;
            end = start;
            bool countZeros = true;

            // Char.IsDigit throws when the index equals the length, so the loop must break as soon
            // as end reaches the end of the string.
            while (Char.IsDigit(s, end))
            {
                if (countZeros)
                {
                    if (s[end].Equals('0')) // count zeros
                        ++nzStart;
                    else
                        countZeros = false;
                }
                ++end;
                if (end >= s.Length) //reached end of the string
                    break;
            }//While char is digit            
        }

    } //public class StringLogicalComparer
}//namespace ProgRegData
