using System;
using System.IO;
using Microsoft.Win32;

namespace ProgRegData.Tests
{
    /// <summary>
    /// Points Mono's registry at a fresh folder of this test run, before the first registry use.
    /// Every test class calls Use() in its constructor.
    /// </summary>
    public static class TestRegistry
    {
        // Spelled as ProgramRegistryData reads them.
        public const string SerialComm = @"HARDWARE\\DEVICEMAP\\SERIALCOMM";
        public const string Arbiter = "SYSTEM\\CurrentControlSet\\Control\\COM Name Arbiter";

        public static readonly string Folder = Create();

        private static string Create()
        {
            string folder = Path.Combine(Path.GetTempPath(), "registry-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
            return folder;
        }

        public static void Use()
        {
            if (Folder == null)
                throw new InvalidOperationException();
        }

        /// <summary>
        /// Writes values under HKLM\path, creating the key, and saves them. Mono keeps one cached
        /// handle per spelling of a key path and loads it from disk once, so a key that the code
        /// under test reads more than once is written with the code's own spelling.
        /// </summary>
        public static RegistryKey Key(string path, params object[] nameValuePairs)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(path);
            foreach (string name in key.GetValueNames())
                key.DeleteValue(name);
            for (int i = 0; i < nameValuePairs.Length; i += 2)
                key.SetValue((string)nameValuePairs[i], nameValuePairs[i + 1]);
            key.Flush();
            return key;
        }

        /// <summary>
        /// Writes the COM Name Arbiter's ComDB with the given ports reserved.
        /// </summary>
        public static void ComDB(params int[] ports)
        {
            byte[] bits = new byte[32];
            foreach (int port in ports)
                bits[(port - 1) / 8] |= (byte)(1 << ((port - 1) % 8));
            Key(Arbiter, "ComDB", bits);
        }
    }
}
