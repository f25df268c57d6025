/*
 * com0com.cs
 * 
 * This class provides mechanisms for checking existing com port pairs and
 * managing their creation, or deletion based on changing criteria such as
 * new HART devices being attached.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
using System.Management;

namespace ViatorCheckBT
{
     /// <summary>
    /// This class provides mechanisms for checking existing com port pairs and
    /// managing their creation, or deletion based on changing criteria such as
    /// new devices being attached.
    /// </summary>
    public class com0com
    {
        /// <summary>
        /// The tool is run from the com0com folder under the 32-bit Program Files directory. Every
        /// call builds the path the same way, through ProgramFilesx86().
        /// </summary>
        private const string SETUPC_PROG_NAME = "setupc.exe";
        private const string COM0COM_LOCATION = @"\com0com";

        
        //the Application side's port always has a "V" prepended
        //the name of its mapped port.
        private const string MAPPED_PORT_PREFIX = "V";

        /// <summary>
        /// This is the size of the pair cache. The number n in a CNCAn or CNCBn token is used
        /// directly as an index, so n must be below 50. A larger n throws inside parseData, and
        /// that token is skipped.
        /// </summary>
        private const int MAX_PAIRS = 50;
        /// <summary>
        /// This is only the starting capacity. exeProc_OutputDataReceived doubles the buffer when
        /// it fills.
        /// </summary>
        private const int MAX_OUTPUT_LINES = 10;

        /// <summary>
        /// These index PARAMETERS[2]: PortA is the CNCA (application) side and PortB is the CNCB
        /// (hidden) side.
        /// </summary>
        private const int PortA = 0;
        private const int PortB = 1;

        /// <summary>
        /// This counts the slots whose prms have been allocated. updatePairs compares it with the
        /// pairs it has claimed to decide whether a spare pair can be reused.
        /// </summary>
        private int totalPairs;
        /// <summary>
        /// This is the number of output lines received from the current run. It is reset before
        /// each run.
        /// </summary>
        private int line;
        private PAIRING[] pairs = new PAIRING[MAX_PAIRS];
        private string[] outputData = new string[MAX_OUTPUT_LINES];

        //Structure to hold and return information picked
        //from command screen output.
        private struct PAIRING
        {
            /// <summary>
            /// This stays null until the pair appears in list output or is recorded after creation.
            /// When allocated it always holds two entries.
            /// </summary>
            public PARAMETERS[] prms;
            /// <summary>
            /// Only checkForEntry with mark set makes this true. removeUnMarkedPairs deletes every
            /// present pair still false.
            /// </summary>
            public bool marked;
            public bool present;
        };

        private struct PARAMETERS
        {
            public string PortName;   /* port name without \\.\ */
            public bool EmuBr;        /* baud rate emulation enabled */
            public bool EmuOverrun;   /* buffer overrun emulation enabled */
            public bool HiddenMode;   /* don't show this port pair in the Device Manager */
        };


        /// <summary>
        /// this constructor provides the detection of all com port pairs
        /// that are currently installed on the computer.  
        /// </summary>
        public com0com()
        {


            // Listing repeats until some line names a CNCA or CNCB port, or the null end-of-output
            // line is reached. With no pairs installed, the null line alone ends the loop.
            bool done = false;


            //mark all pairing flags not marked.
            for (int i = 0; i < MAX_PAIRS; i++)
            {
                this.pairs[i].marked = false;
                this.pairs[i].present = false;
            }

            do
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.UseShellExecute = false;
                /* load settings */
                startInfo.CreateNoWindow = true;
                startInfo.RedirectStandardOutput = true;

                startInfo.FileName = com0com.ProgramFilesx86() + "\\com0com\\" + SETUPC_PROG_NAME;
                startInfo.WorkingDirectory = com0com.ProgramFilesx86() + COM0COM_LOCATION;
                // Each output line describes one port.
                startInfo.Arguments = " list ";

                Process exeProc = new Process();
                // The handler must be attached before Start, and BeginOutputReadLine must come
                // after Start.
                exeProc.OutputDataReceived += new DataReceivedEventHandler(exeProc_OutputDataReceived);
                this.line = 0;
                exeProc.StartInfo = startInfo;
                exeProc.Start();
                exeProc.BeginOutputReadLine();
                // The parameterless WaitForExit also waits for the redirected output events to
                // finish, so line is final here.
                exeProc.WaitForExit();
                exeProc.Close();

                for (int i = 0; i < this.line; i++)
                {
                    // The null entry is the end-of-stream event, so it ends the loop.
                    if (outputData[i] != null)
                    {
                        if (parseData(outputData[i]))
                            done = true;
                    }
                    else
                    {
                        done = true;
                    }
                }



            } while (!done);
        }

        /// <summary>
        /// The ProgramFiles(x86) variable exists only on 64-bit Windows. On 32-bit Windows,
        /// ProgramFiles is already the right folder.
        /// </summary>
        private static string ProgramFilesx86()
        {

                string programFilesx86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                if (string.IsNullOrEmpty(programFilesx86))
                {
                    programFilesx86 = Environment.GetEnvironmentVariable("ProgramFiles");
                }
                return programFilesx86;

        }

        /// <summary>
        /// this event handler is used not to interpret, but simply to move
        /// data over to a managed location when it is ready
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exeProc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (this.line >= this.outputData.Length)
            {
                // The buffer grows 10, 20, 40, and so on, so long listings are never truncated.
                Array.Resize(ref this.outputData, this.outputData.Length * 2);
            }
            this.outputData[this.line++] = e.Data;
        }

        /// <summary>
        /// this method is used to parse a single line of data.  It expects one line of
        /// produced output.  Note that in this line there may be references to CNCA or
        /// CNCB ports.  The parameters found are saved in the pair named by the
        /// CNCA or CNCB reference.
        /// Note that the CNCA side is the side to be created for use by the app. 
        /// the CNCB side is for mapping.  Therefore the CNCA port is the one of interest.
        /// </summary>
        /// <param name="dataLine">the line of data we are parsing</param>
        private bool parseData(string dataLine)
        {

            // Returns true only if the line named a CNCA or CNCB port.
            int portLocalIndex;
            int index;
            string[] elements;


            /* nothing to do if null */
            if (dataLine == null)
            {
                return false;
            }

            //from the test output we see results are seperated by comma
            //the separate elements may be seperted by spaces.

            //PORTNAME must be treated specially.  We will key to that
            //by looking for it at the beginning of an element.

            elements = dataLine.Split(' ', ',');
            // Tokens before the first CNCA or CNCB token are ignored, because portLocalIndex is
            // still -1.
            portLocalIndex = -1;
            index = -1;

            for (int k = 0; k < elements.Length; ++k)
            {
                // Any exception drops only the current token. A non-numeric suffix makes
                // Convert.ToInt16 throw, and an index of 50 or more overruns pairs.
                try
                {

                    // Adjacent separators, such as a comma followed by a space, yield empty
                    // tokens.
                    if ((elements[k] == null) || (elements[k] == ""))
                    {
                        continue;
                    }

                    if (elements[k].StartsWith("CNCA"))
                    {
                        // "CNCA12".Substring(4) gives "12".
                        index = Convert.ToInt16(elements[k].Substring(4));
                        portLocalIndex = PortA;
                    }


                    if (elements[k].StartsWith("CNCB"))
                    {
                        index = Convert.ToInt16(elements[k].Substring(4));
                        pairs[index].present = true;
                        portLocalIndex = PortB;
                    }
                    if (portLocalIndex >= 0)
                    {
                        //all pairs.prms are updated the name we serve in here.
                        if (pairs[index].prms == null)
                        {
                            // On the first sighting of either side, both sides are allocated, so
                            // the pair is counted once.
                            pairs[index].prms = new PARAMETERS[2];
                            pairs[index].marked = false;
                            pairs[index].present = true;
                            this.totalPairs++;
                        }

                        if (elements[k].StartsWith("PortName"))
                        {
                            // "PortName=COM7".Substring(9) gives "COM7".
                            pairs[index].prms[portLocalIndex].PortName = elements[k].Substring(9);
                        }
                        if (elements[k].StartsWith("EmuBR"))
                        {
                            // The flag is true if "yes" appears anywhere in the token, and false
                            // otherwise.
                            if (elements[k].Contains("yes"))
                            {
                                pairs[index].prms[portLocalIndex].EmuBr = true;
                            }
                            else
                            {
                                pairs[index].prms[portLocalIndex].EmuBr = false;
                            }
                        }
                        if (elements[k].StartsWith("EmuOverrun"))
                        {
                            if (elements[k].Contains("yes"))
                            {
                                pairs[index].prms[portLocalIndex].EmuOverrun = true;
                            }
                            else
                            {
                                pairs[index].prms[portLocalIndex].EmuOverrun = false;
                            }
                        }
                        if (elements[k].StartsWith("HiddenMode"))
                        {
                            if (elements[k].Contains("yes"))
                            {
                                pairs[index].prms[portLocalIndex].HiddenMode = true;
                            }
                            else
                            {
                                pairs[index].prms[portLocalIndex].HiddenMode = false;
                            }

                        }
                    }
                }
                catch
                {
                }


            }   //for so long as there are more elements to parse.

            if (portLocalIndex < 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// this function simply does a check to see if one port to another are connected
        /// it returns true or false.  Create means it will create the pair if it is missing.
        /// </summary>
        /// <returns></returns>
        public bool checkForEntry(string PortNameA, string PortNameB, bool create, bool remove, bool mark)
        {

            //for each of the pair structures we created earlier.
            for (int i = 0; i < this.pairs.Length; i++)
            {
                //must check portA at least to see if this structure is valid
                if ((pairs[i].present) && (pairs[i].prms != null)
                    && (pairs[i].prms[PortA].PortName == PortNameA) 
                    && (pairs[i].prms[PortB].PortName == PortNameB))
                {

                    // Removal drops the pair from the cache.
                    if (remove)
                    {
                        removePair(i);
                    }
                    if (mark)
                    {
                        pairs[i].marked = true;
                    }
                    // The first matching slot wins, and the call returns true whether or not it
                    // removed anything.
                    return true;
                }
            }
            //if we reach this point, we just have to check for creation.
            if (create)
            {
                // The cache is not updated here. The new pair is listed only by a later com0com
                // instance.
                createPair(PortNameA, PortNameB);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks are cleared only by the constructor, so this removes every present pair not marked
        /// since construction.
        /// </summary>
        public void removeUnMarkedPairs()
        {
            for (int i = 0; i < this.pairs.Length; i++)
            {
                if ((pairs[i].marked == false) && (pairs[i].present == true))
                {
                    removePair(i);
                }
            }

        }

        /// <summary>
        /// test updatePairs used the same as normal updatePairs but it does not
        /// actually modify anything if set to true, it's just testing to see if changes are needed.
        /// </summary>
        /// <param name="AppPorts"></param>
        /// <param name="AuxPorts"></param>
        /// <param name="EnabledPorts"></param>
        /// <param name="Test"></param>
        /// <returns></returns>
        public bool updatePairs(string[] AppPorts, string[] AuxPorts, bool[] EnabledPorts, bool Test)
        {
            // This counts the slots matched by application port name. If it is below totalPairs,
            // at least one known pair is unclaimed and can be renamed instead of created. For
            // example, 3 pairs with 2 matched leave 1 spare.
            int reclaimedPairs = 0;
            string[] createAppPorts = new string[com0com.MAX_PAIRS];
            string[] createAuxPorts = new string[com0com.MAX_PAIRS];
            // position[j] true means slot j is claimed by a requested port in this call.
            bool[] position = new bool[com0com.MAX_PAIRS];
            int createNum = 0;
            bool entryFound;



            // A pair whose hidden side already has a requested aux name, but whose app side
            // differs, gets its hidden side renamed to "V" plus its app name. For example,
            // COM5/COM9 becomes COM5/VCOM5 when COM6/COM9 is requested, which frees COM9. This
            // pass is skipped in test mode.
            for (int host = 0; host < AuxPorts.Length; host++)
            {
                if ((AppPorts[host] != null) && (AuxPorts[host] != null) && (EnabledPorts[host]))
                {
                    for (int internalHost = 0; internalHost < this.pairs.Length; internalHost++)
                    {
                        if (pairs[internalHost].present)
                        {

                            position[internalHost] = false;  //unmark all structures, later we'll go faster
                           

                            //we just test for pairs that know of the aux of this AppPort
                            if ((pairs[internalHost].prms != null) && (pairs[internalHost].prms[PortB].PortName == AuxPorts[host])
                                && (pairs[internalHost].prms[PortA].PortName != AppPorts[host])
                                 && (Test == false))
                            {
                                modifyPair(internalHost, pairs[internalHost].prms[PortA].PortName, (MAPPED_PORT_PREFIX + pairs[internalHost].prms[PortA].PortName));
                                //modify it to the correct AuxPort, we know it's using the same pin
                                pairs[internalHost].prms[PortB].PortName = (MAPPED_PORT_PREFIX + pairs[internalHost].prms[PortA].PortName); 
                            }
                        }
                    }
                }
            }
            entryFound = false;
            //this first go through the COM0COM structures and set desired pairs, also try moving the pair if a miss occurs
            for (int i = 0; i < AppPorts.Length; i++)
            {
                entryFound = false;
                if ((AppPorts[i] != null) && (AuxPorts[i] != null) && (EnabledPorts[i]))
                {
                    for (int j = 0; j < this.pairs.Length; j++)
                    {
                        //i = application side port number.  All pairs use AppPorts[n]
                        //as an ID since it is unique per pair
                        if (pairs[j].present && (pairs[j].prms != null) && (pairs[j].prms[PortA].PortName == AppPorts[i]))
                        {
                            // The application port name is the key, so only the hidden side is
                            // renamed here.
                            if ((pairs[j].prms[PortB].PortName != AuxPorts[i]) && (Test == false))
                            {
                                modifyPair(j, pairs[j].prms[PortA].PortName, AuxPorts[i]);
                                pairs[j].prms[PortB].PortName = AuxPorts[i];
                            }
                            // The slot is claimed even in test mode, so the spare count below
                            // stays accurate.
                            position[j] = true;
                            reclaimedPairs++;
                            entryFound = true;
                        }
                    }
                    //since none exist on the computer as com0com pairings with those names.  Must
                    //create or move a pair.
                    if (!entryFound)
                    {
                        createAppPorts[createNum] = AppPorts[i];
                        createAuxPorts[createNum] = AuxPorts[i];
                        createNum++;
                    }
                }
            }

            // The arrays are trimmed to the number of misses, so the next loop visits only those.
            Array.Resize(ref createAppPorts, createNum);
            Array.Resize(ref createAuxPorts, createNum);
            //if an unused pair already exists, move it to the correct slot
            // else create a new one

            for (int i = 0; i < createAppPorts.Length; i++)
            {
                entryFound = false;
                // Each spare is claimed by one miss, in test mode too. A true return in test mode
                // therefore means a new pair would be needed.
                if (reclaimedPairs < this.totalPairs)
                {
                    for (int j = 0; j < this.pairs.Length; j++)
                    {
                        // The first present, unclaimed slot is reused by renaming both of its
                        // sides.
                        if ((pairs[j].present) && (position[j] == false) && (pairs[j].prms != null))  //should be null anyway, but test to be sure.
                        {
                            if (Test == false)
                            {
                                modifyPair(j, createAppPorts[i], createAuxPorts[i]);
                                pairs[j].prms[PortA].PortName = createAppPorts[i];
                                pairs[j].prms[PortB].PortName = createAuxPorts[i];
                            }
                            position[j] = true;
                            entryFound = true;
                            break;
                        }
                    }
                }
                if (!entryFound)
                {
                    if (Test == false)
                    {
                        // The new pair is recorded in the first slot not present, with flags
                        // matching the install arguments, so totalPairs and later passes count it.
                        createPair(createAppPorts[i], createAuxPorts[i]);

                        for (int j = 0; j < this.pairs.Length; j++)
                        {
                            if (pairs[j].present == false)
                            {
                                pairs[j].prms = new PARAMETERS[2];
                                pairs[j].prms[PortA].PortName = createAppPorts[i];
                                pairs[j].prms[PortA].EmuBr = true;
                                pairs[j].prms[PortA].EmuOverrun = true;
                                pairs[j].prms[PortB].PortName = createAuxPorts[i];
                                pairs[j].prms[PortB].EmuOverrun = true;
                                pairs[j].prms[PortB].HiddenMode = true;
                                pairs[j].present = true;
                                position[j] = true;
                                totalPairs++;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // In test mode, the first needed creation answers the question. Otherwise
                        // the method always returns false.
                        return true;
                    }

                }
            }

            //we've done enough!
            return false;
            

        }
        /// <summary>
        /// this method makes sure an existing structure is modified.
        /// </summary>
        /// <param name="pair"></param>
        /// <param name="AppPort"></param>
        /// <param name="AuxPort"></param>
        private void modifyPair(int pair, string AppPort, string AuxPort)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            /* load settings */

            startInfo.FileName = com0com.ProgramFilesx86() + "\\com0com\\" + SETUPC_PROG_NAME;
            startInfo.WorkingDirectory = com0com.ProgramFilesx86() + COM0COM_LOCATION;
            startInfo.CreateNoWindow = true;


            // Names are compared with the cache, so the cache must still hold the old names when
            // this is called. Each side is changed only if its name differs, and the command
            // addresses CNCA<n> with n equal to the slot index.
            if (pairs[pair].prms[PortA].PortName != AppPort)
            {
                //fire the command to setup the changes
                startInfo.Arguments = "\"--silent change CNCA" + pair.ToString() + " PortName=" + AppPort + ",EmuBR=yes,EmuOverrun=yes\"";

                //fire the command to setup the changes
                using (Process p = Process.Start(startInfo))
                {
                    p.WaitForExit();
                }
                // The cache is updated only after the tool has exited.
                pairs[pair].prms[PortA].PortName = AppPort;
                Thread.Sleep(250);
            }


            if (pairs[pair].prms[PortB].PortName != AuxPort)
            {
                // The hidden side is set with EmuOverrun and HiddenMode, and without EmuBR, the
                // same as in createPair.
                startInfo.Arguments = "\"--silent change CNCB" + pair.ToString() + " PortName=" + AuxPort + ",EmuOverrun=yes,HiddenMode=yes\"";

                //fire the command to setup the changes
                using (Process p = Process.Start(startInfo))
                {
                    p.WaitForExit();
                }
                pairs[pair].prms[PortB].PortName = AuxPort;
            }
        }

        /// <summary>
        /// this method makes sure that a new pair is created.
        /// </summary>
        /// <param name="AppPort"></param>
        /// <param name="AuxPort"></param>
        private void createPair(string AppPort, string AuxPort)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            /* load settings */

            startInfo.FileName = com0com.ProgramFilesx86() + "\\com0com\\" + SETUPC_PROG_NAME;
            startInfo.WorkingDirectory = com0com.ProgramFilesx86() + COM0COM_LOCATION;
            startInfo.CreateNoWindow = true;

            //fire the command to setup the changes
            startInfo.Arguments = "\"--silent install PortName=" + AppPort + ",EmuBR=yes,EmuOverrun=yes PortName=" + AuxPort + ",EmuOverrun=yes,HiddenMode=yes\"";
            using (Process p = Process.Start(startInfo))
            {
                p.WaitForExit();
            }
        }

        /// <summary>
        /// this method removes the given pair.
        /// </summary>
        /// <param name="pairing"></param>
        private void removePair(int pairing)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.UseShellExecute = false;
            /* load settings */
            startInfo.FileName = com0com.ProgramFilesx86() + "\\com0com\\" + SETUPC_PROG_NAME;
            startInfo.WorkingDirectory = com0com.ProgramFilesx86() + COM0COM_LOCATION;
            startInfo.CreateNoWindow = true;


            //fire the command to setup the changes
            startInfo.Arguments = "\"--silent remove " + pairing.ToString() + "\"";
            using (Process p = Process.Start(startInfo))
            {
                p.WaitForExit();
            }
            // The removed pair is no longer present, nor counted in totalPairs.
            pairs[pairing].present = false;
            this.totalPairs--;
        }


    }
}
