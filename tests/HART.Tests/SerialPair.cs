using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace HART.Tests
{
    /// <summary>
    /// A pseudo-terminal pair from stubs/serial/pair.sh, and on .NET the modem stand-in of
    /// stubs/modem on its device end. The test command preloads stubs/serial/libmodemlines.so.
    /// </summary>
    public sealed class SerialPair : IDisposable
    {
        public readonly string ProgramEnd;
        public readonly string DeviceEnd;
        private readonly Process socat;
        private Process modem;

        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "ViatorCheck.slnx")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public SerialPair()
        {
            // .NET raises DataReceived on the thread pool; with two cores and the tests' own waits
            // a starved pool delays it past the library's quiet timers.
            ThreadPool.SetMinThreads(16, 16);
            string dir = Path.Combine(Path.GetTempPath(), "hartpair-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            ProgramEnd = Path.Combine(dir, "COM5");
            DeviceEnd = Path.Combine(dir, "DEVICE");
            socat = Start("bash", Path.Combine(Root, "stubs", "serial", "pair.sh") + " " + ProgramEnd + " " + DeviceEnd);
            for (int i = 0; i < 50 && !(File.Exists(ProgramEnd) && File.Exists(DeviceEnd)); i++)
                Thread.Sleep(100);
        }

        private static Process Start(string file, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            return Process.Start(info);
        }

        /// <summary>
        /// Starts the modem stand-in on the device end, with its own devices.txt.
        /// </summary>
        public SerialPair WithModem()
        {
            string modemDll = Path.Combine(Root, "stubs", "modem", "bin", "Debug", "net10.0", "Modem.dll");
            modem = Start("dotnet", modemDll + " " + DeviceEnd);
            modem.StandardOutput.ReadLine();   // "modem stand-in on ..." once the port is open
            return this;
        }

        public void Dispose()
        {
            foreach (Process p in new[] { modem, socat })
            {
                if (p != null && !p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit();
                }
            }
        }
    }
}
