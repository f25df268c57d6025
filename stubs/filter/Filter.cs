/*
 * Stand-in for the COM port filter program that the port mapping box starts on exit
 * (App Location + "\VSPCF.exe"). It filters nothing: it logs that it started and the mappings it
 * reads from the registry through ComFilterMapping, on standard output and in filter.log beside
 * itself, then exits.
 */
using System;
using System.IO;
using ProgRegData;

class Filter
{
    static void Main()
    {
        string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "filter.log");
        using (StreamWriter w = new StreamWriter(log, true))
        {
            Write(w, "filter stand-in started");
            foreach (ComFilterMapping.PORT port in new ComFilterMapping())
            {
                Write(w, "Device " + port.PortNum + ": " + port.BTPort + " -> " + port.VPort + " (aux " + port.AuxPort + ", "
                    + (port.PEnabled ? "enabled" : "disabled") + ", " + port.DevType + ")");
            }
        }
    }

    static void Write(StreamWriter w, string line)
    {
        Console.WriteLine(line);
        w.WriteLine(line);
    }
}
