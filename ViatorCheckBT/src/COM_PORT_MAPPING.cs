/*
 * Keeps an in-memory table of COM port mappings keyed by port name. The table is loaded from the
 * registry when an instance is built and written back only when addPortsToReg is called. Each
 * entry is a struct, so every update method copies the entry out of the dictionary, changes the
 * copy and stores it back under the same key. Nothing is saved until addPortsToReg runs, so edits
 * made through the other methods are lost if it is never called.
 */
using System;
using System.Collections.Generic;

namespace ViatorCheckBT
{
    public class COM_PORT_MAPPING
    {
        /// <summary>
        /// Used only in addPortsToReg, to write the on/off flag of the COM filter.
        /// </summary>
        ProgRegData.ProgramRegistryData PRD = new ProgRegData.ProgramRegistryData("GaltaLor\\");
        public Dictionary<string, COMPortMapping> PortDictionary = new Dictionary<string, COMPortMapping>();
        /// <summary>
        /// Receives the filtered parallel port lists in addPortsToReg.
        /// </summary>
        ProgRegData.ComFilterRegistryData CFRD = new ProgRegData.ComFilterRegistryData("GaltaLor\\");

        /// <summary>
        /// A value read from PortDictionary is a copy of this struct, and changing it has no effect
        /// until it is written back with the indexer.
        /// </summary>
        public struct COMPortMapping
        {
            public string viatorComPortName;
            public string viatorComPortMappedName;
            public string viatorAuxPortName;
            public bool comEnabled;
            /// <summary>
            /// Set only through updatePortDuplicatedValue. addPortMap keeps it on an existing entry
            /// and leaves it false on a new one, and addPortsToReg does not write it out.
            /// </summary>
            public bool duplicate;
            public ProgRegData.ProgramRegistryData.DEVICE_TYPE devType;
        }

        public COM_PORT_MAPPING()
        {
            // The table is filled from the registry at construction, so a new instance reflects
            // what was last saved rather than unsaved edits held by another instance.
            getPortsFromReg();
        }

        public bool updatePortMapEnabledValue(String PortName, bool MappingEnabled)
        {
            COMPortMapping x = new COMPortMapping();

            // A name with no entry returns false and adds nothing. The other update methods follow
            // the same pattern.
            if (!PortDictionary.TryGetValue(PortName, out x))
            {
                return false;
            }

            x.comEnabled = MappingEnabled;
            // Without this write-back the change to x would be lost, because x is a copy.
            PortDictionary[PortName] = x;
            return true;
        }

        public bool updatePortDuplicatedValue(String PortName, bool dup)
        {
            COMPortMapping x = new COMPortMapping();

            if (!PortDictionary.TryGetValue(PortName, out x))
            {
                return false;
            }

            x.duplicate = dup;
            PortDictionary[PortName] = x;
            return true;
        }

        public bool updatePortMapComPortValue(String PortName, String ComPort, ProgRegData.ProgramRegistryData.DEVICE_TYPE DevType)
        {
            COMPortMapping x = new COMPortMapping();

            if (!PortDictionary.TryGetValue(PortName, out x))
            {
                return false;
            }

            // Only the stored field changes. The dictionary key stays PortName, so later lookups
            // still use the old name even though viatorComPortName now differs.
            x.viatorComPortName = ComPort;
            x.devType = DevType;
            PortDictionary[PortName] = x;
            return true;
        }

        public bool updatePortMapMappedPortValue(String PortName, String MappedPort)
        {
            COMPortMapping x = new COMPortMapping();

            if (!PortDictionary.TryGetValue(PortName, out x))
            {
                return false;
            }

            x.viatorComPortMappedName = MappedPort;
            PortDictionary[PortName] = x;
            return true;
        }

        public bool updatePortMapAuxPortValue(String PortName, String AuxPort)
        {
            COMPortMapping x = new COMPortMapping();

            if (!PortDictionary.TryGetValue(PortName, out x))
            {
                return false;
            }

            x.viatorAuxPortName = AuxPort;
            PortDictionary[PortName] = x;
            return true;
        }

        /// <summary>
        /// Adds or replaces the entry and always returns true. PortName becomes both the key and
        /// viatorComPortName. On a replace the existing duplicate flag survives, because x was
        /// loaded from the dictionary.
        /// </summary>
        public bool addPortMap(String PortName, String MappedPortName, String AuxPortName, bool MappingEnabled, ProgRegData.ProgramRegistryData.DEVICE_TYPE DevType)
        {
            COMPortMapping x = new COMPortMapping();

            if (PortDictionary.TryGetValue(PortName, out x))
            {
                x.viatorComPortName = PortName;
                x.viatorComPortMappedName = MappedPortName;
                x.viatorAuxPortName = AuxPortName;
                x.comEnabled = MappingEnabled;
                x.devType = DevType;
                PortDictionary[PortName] = x;
            }
            else
            {
                x.viatorComPortName = PortName;
                x.viatorComPortMappedName = MappedPortName;
                x.viatorAuxPortName = AuxPortName;
                x.comEnabled = MappingEnabled;
                x.devType = DevType;
                this.PortDictionary.Add(PortName, x);
            }
            return true;
        }

        /// <summary>
        /// On a miss the returned names are empty strings rather than null, the entry is disabled,
        /// and its type is ComModem.
        /// </summary>
        public COMPortMapping getPortMap(String PortName)
        {
            COMPortMapping getResult = new COMPortMapping();

            if (PortDictionary.TryGetValue(PortName, out getResult))
            {
                return getResult;
            }
            else
            {
                getResult.viatorComPortMappedName = "";
                getResult.viatorComPortName = "";
                getResult.viatorAuxPortName = "";
                getResult.comEnabled = false;
                getResult.devType = ProgRegData.ProgramRegistryData.DEVICE_TYPE.ComModem; //default
                return getResult;
            }

        }

        /// <summary>
        /// Linear search that returns the first match in dictionary enumeration order. On a miss
        /// devType is left at the enum's default value.
        /// </summary>
        public COMPortMapping getMappedPortMap(String PortName)
        {
            foreach (COMPortMapping tempMap in PortDictionary.Values)
			{
                if (tempMap.viatorComPortMappedName == PortName)
                {
                    return tempMap;
                }
			}
            return new COMPortMapping(){viatorComPortMappedName = "",
                                            viatorComPortName = "",
                                            viatorAuxPortName = "",
                                            comEnabled = false};
        }

        /// <summary>
        /// The buffer has 256 slots, and Array.Resize trims it to the number written. For example,
        /// three entries give a three-element array.
        /// </summary>
        public String[] getMappedPortList()
        {
            int cnt = 0;

            String[] tempMapPorts = new String[256];

            foreach (COMPortMapping tempMap in PortDictionary.Values)
            {
                tempMapPorts[cnt++] = tempMap.viatorComPortMappedName;
            }
            Array.Resize(ref tempMapPorts, cnt);
            return tempMapPorts;
        }

        //save port map to registry
        public bool addPortsToReg()
        {
            String[] tempComPortList;
            String[] tempMappedPortList;
            String[] tempAuxPortList;
            bool[] tempComEnabledList;
            bool thereAreEnabled = false;
            ProgRegData.ProgramRegistryData.DEVICE_TYPE[] tempDevType;
            int count;
            // Each array is sized for every entry, but only the first count slots get filled,
            // because entries with empty names are skipped. FilterPorts is given count so it knows
            // how many slots are valid.
            int cnt = PortDictionary.Values.Count;

            tempComPortList = new String[cnt];
            tempMappedPortList = new String[cnt];
            tempAuxPortList = new String[cnt];
            tempComEnabledList = new bool[cnt];
            tempDevType = new ProgRegData.ProgramRegistryData.DEVICE_TYPE[cnt];

            count = 0;

            foreach (COMPortMapping mapItem in PortDictionary.Values)
            {
                if (mapItem.viatorComPortMappedName != null &&
                    mapItem.viatorComPortName != "" &&
                    mapItem.viatorComPortMappedName != "" &&
                    mapItem.viatorComPortName != "")
                {
                    tempComPortList[count] = mapItem.viatorComPortName;
                    tempMappedPortList[count] = mapItem.viatorComPortMappedName;
                    tempAuxPortList[count] = mapItem.viatorAuxPortName;
                    tempComEnabledList[count] = mapItem.comEnabled;
                    tempDevType[count] = mapItem.devType;
                    // Only entries that are actually saved can set this, so an enabled entry with
                    // an empty name does not switch the filter on.
                    if (mapItem.comEnabled == true)
                        thereAreEnabled = true;
                    count++;
                }
            }
            CFRD.FilterPorts(count, tempComPortList, tempMappedPortList, tempAuxPortList, tempComEnabledList, tempDevType);

            //enable / disbable comfiltering
            PRD.LocateSubKey("Com Filter\\");
            // The filter flag is written true only when at least one saved entry is enabled and
            // Program.comFilterEnabled is set. Otherwise it is written false.
            if (thereAreEnabled && Program.comFilterEnabled)
            {
                PRD.ProgKey("COM Filter Enabled", true);
            }
            else
            {
                PRD.ProgKey("COM Filter Enabled", false);
            }
            return true;
        }


        //read port map from registry
        public bool getPortsFromReg()
        {
            ProgRegData.ComFilterMapping regPortMapping = new ProgRegData.ComFilterMapping();

            // Entries with a null BTPort are skipped. The rest go through addPortMap keyed by
            // BTPort, so when a BTPort repeats, the last values read win.
            foreach (ProgRegData.ComFilterMapping.PORT portMap in regPortMapping)
            {
                if (portMap.BTPort != null)
                {
                    addPortMap(portMap.BTPort, portMap.VPort, portMap.AuxPort, portMap.PEnabled, portMap.DevType);
                }
            }
            return true;
        }

        public bool deletePortMap(String PortName)
        {
            // Removing a name that is not present is not an error, and the method returns true
            // either way.
            this.PortDictionary.Remove(PortName);
            return true;
        }

    }
}
