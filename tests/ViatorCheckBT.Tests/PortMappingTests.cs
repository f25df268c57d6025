/*
 * Tests the port-mapping notice form and the pair-list class against the registry that
 * TestRegistry prepares. Each form test seeds the port database and stored mappings through
 * Ui.Mappings and opens the form with Open. It then reads the form's controls and calls its
 * handlers by reflection through Ui. Exit tests first point ProgramFiles at a fresh folder holding
 * a copied setup program, so pairs.txt is written there, and they answer the modal boxes that Exit
 * raises. The last test checks that the instructions form enables Finish only after its delay.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HART.Tests;
using ProgRegData;
using ProgRegData.Tests;
using Xunit;

namespace ViatorCheckBT.Tests
{
    public class PortMappingTests
    {
        public PortMappingTests()
        {
            // xUnit builds a new instance for each test, so this runs before every test.
            TestRegistry.Use();
        }

        private static frmNoticeBox Open()
        {
            frmNoticeBox box = new frmNoticeBox(null);
            // Show does not block, so the test keeps control and can read the controls and call
            // handlers on the open form.
            box.Show();
            return box;
        }

        [Fact]
        public void LoadListsEnabledMappingsAndFlagsDuplicates()
        {
            TestRegistry.ComDB(5);
            // COM12 is both the mapped port of COM40 and the BT port of another row, which the
            // list shows as "duplicated"; the disabled COM41 row is expected to be left out.
            Ui.Mappings("COM40", "COM12", "", true,
                        "COM41", "COM13", "", false,
                        "COM12", "COM14", "", true,
                        "COM42", "COM6", "", true);
            using (frmNoticeBox box = Open())
            {
                ListBox list = Ui.Get<ListBox>(box, "lstboxNoticePorts");
                // The items are sorted because list order is not part of the check; COM6 is padded
                // with an extra space so its column lines up with the five-character names.
                Assert.Equal(new[] { "COM12  duplicated  COM40", "COM14  instead of  COM12", "COM6   instead of  COM42" },
                    list.Items.Cast<string>().OrderBy(s => s));
                Assert.StartsWith("Duplicates exist!", Ui.Get<ToolStripStatusLabel>(box, "tsslMapMsg").Text);
                // Loading is expected to set the bit of mapped port COM6.
                Assert.True(ProgramRegistryData.COMBitMaskCheck(6));
                // Delete stays disabled while nothing is selected.
                Assert.False(Ui.Get<Button>(box, "btnDeleteComPortMap").Enabled);
            }
        }

        [Fact]
        public void DeleteEntryRemovesTheSelectedMapping()
        {
            TestRegistry.ComDB(5);
            Ui.Mappings("COM40", "COM12", "", true, "COM42", "COM6", "", true);
            using (frmNoticeBox box = Open())
            {
                ListBox list = Ui.Get<ListBox>(box, "lstboxNoticePorts");
                // The item is selected by its exact displayed text, padding included, which
                // enables Delete.
                list.SelectedItem = "COM6   instead of  COM42";
                Assert.True(Ui.Get<Button>(box, "btnDeleteComPortMap").Enabled);

                Ui.Click(box, "btnDeleteComPortMap_Click");

                Assert.Equal(new[] { "COM12  instead of  COM40" }, list.Items.Cast<string>());
                Assert.False(Program.CPM.PortDictionary.ContainsKey("COM42"));
                Assert.True(Program.CPM.PortDictionary.ContainsKey("COM40"));
                // Deleting the COM42 row also clears the bit of its mapped port, COM6.
                Assert.False(ProgramRegistryData.COMBitMaskCheck(6));

                // Only the COM40 row remains, at index 0, so deleting it empties the mapping list.
                list.SelectedIndex = 0;
                Ui.Click(box, "btnDeleteComPortMap_Click");
                Assert.Empty(Program.CPM.getMappedPortList());
            }
        }

        private static string ProgramFiles()
        {
            // A unique folder for each call keeps one test from reading another's pairs.txt.
            string folder = Path.Combine(TestRegistry.Folder, "programfiles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "com0com"));
            // Copies the built setup program into a com0com folder under the folder that
            // ProgramFiles is then set to.
            File.Copy(Path.Combine(SerialPair.Root, "stubs", "com0com", "bin", "Debug", "net48", "setupc.exe"),
                Path.Combine(folder, "com0com", "setupc.exe"));
            Environment.SetEnvironmentVariable("ProgramFiles", folder);
            // Only the fresh folder is left set as a program-files location.
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", null);
            return folder;
        }

        [Fact]
        public void ExitCreatesThePairsStoresTheMappingsAndStartsTheFilter()
        {
            // pairs.txt is expected next to the copied setup program once Exit has run.
            string pairs = Path.Combine(ProgramFiles(), "com0com", "pairs.txt");
            string filter = Path.Combine(SerialPair.Root, "stubs", "filter", "bin", "Debug", "net48");
            // The old log is removed so the wait further down succeeds only on a fresh start.
            File.Delete(Path.Combine(filter, "filter.log"));
            TestRegistry.ComDB(5);
            Ui.Mappings("COM40", "COM12", "", true);
            // A mapping with no HART port yet has no port bit and is not stored.
            Program.CPM.addPortMap("COM41", "", "", false, ProgramRegistryData.DEVICE_TYPE.BTModem);
            // The program starts App Location + "\VSPCF.exe"; the trailing "/" keeps Mono's view of
            // the stand-in's folder whole.
            TestRegistry.Key(@"Software\GaltaLor\Com Filter\", "App Location", filter + "/", "Startup Enabled", "False");

            using (frmNoticeBox box = Open())
            {
                var seen = Ui.AnsweringDialogs(() => Ui.Click(box, "btnNoticeBoxExit_Click"));
                // Single requires exactly one dialog, and its first three words must be the
                // instructions title.
                Assert.Equal("Port Installation Instructions", seen.Single().Split(' ').Take(3).Aggregate((a, b) => a + " " + b));
            }

            // One pair is expected, index 0, with COM12 on one side and a hidden COM100 on the
            // other; COM100 then shows up as the stored aux port.
            Assert.Equal("0\tPortName=COM12,EmuBR=yes,EmuOverrun=yes\tPortName=COM100,EmuOverrun=yes,HiddenMode=yes", File.ReadAllText(pairs).Trim());
            // Single also proves that the COM41 row without a HART port left no entry.
            ComFilterMapping.PORT stored = new ComFilterMapping().Cast<ComFilterMapping.PORT>().Single();
            Assert.Equal("COM40", stored.BTPort);
            Assert.Equal("COM12", stored.VPort);
            Assert.Equal("COM100", stored.AuxPort);
            // Exit is expected to turn Startup Enabled from False to True.
            Assert.Equal("True", new ProgramRegistryData().ProgKeyS(@"Software\GaltaLor\Com Filter\", "Startup Enabled"));
            Assert.True(ProgramRegistryData.COMBitMaskCheck(12));
            // The filter starts on its own, so messages are pumped for up to 10 seconds until its
            // log has content.
            Ui.Pump(() => File.Exists(Path.Combine(filter, "filter.log")) && new FileInfo(Path.Combine(filter, "filter.log")).Length > 0, 10000);
            Assert.StartsWith("filter stand-in started", File.ReadAllText(Path.Combine(filter, "filter.log")));
        }

        [Fact]
        public void MappingWithNoPortNumberIsListedAsAMapErrorAndExitSaysItFailed()
        {
            ProgramFiles();
            TestRegistry.ComDB(5);
            // "COM" carries no port number.
            Ui.Mappings("COM40", "COM12", "", true, "COM43", "COM", "", true);
            using (frmNoticeBox box = Open())
            {
                // Ordinal order puts "COM12" before "COM???" because '1' (0x31) sorts before '?'
                // (0x3F).
                Assert.Equal(new[] { "COM12  instead of  COM40", "COM??? map error  COM43" },
                    Ui.Get<ListBox>(box, "lstboxNoticePorts").Items.Cast<string>().OrderBy(s => s, StringComparer.Ordinal));

                var seen = Ui.AnsweringDialogs(() => Ui.Click(box, "btnNoticeBoxExit_Click"));
                // Contains is used instead of Single, so the test only needs some dialog text to
                // carry the failure message.
                Assert.Contains(seen, s => s.Contains("Failed to install the COM port mappings"));
            }
        }

        [Fact]
        public void PairListOfTheSetupProgramIsParsed()
        {
            string pairs = Path.Combine(ProgramFiles(), "com0com", "pairs.txt");
            // Each line holds a pair index, then the settings of each side, separated by tabs.
            File.WriteAllLines(pairs, new[] {
                "0\tPortName=COM12,EmuBR=yes,EmuOverrun=yes\tPortName=COM100,EmuOverrun=yes,HiddenMode=yes",
                "3\tPortName=COM14,EmuBR=yes,EmuOverrun=yes\tPortName=COM101,EmuOverrun=yes,HiddenMode=yes" });

            com0com pairing = new com0com();

            // checkForEntry matches whole pairs, so crossing COM12 with COM101 is not found.
            Assert.True(pairing.checkForEntry("COM12", "COM100", false, false, false));
            Assert.True(pairing.checkForEntry("COM14", "COM101", false, false, false));
            Assert.False(pairing.checkForEntry("COM12", "COM101", false, false, false));
            // Returns false because the one requested pair is already listed; in the calls that
            // follow, true appears only when a pair had to be created.
            Assert.False(pairing.updatePairs(new[] { "COM12" }, new[] { "COM100" }, new[] { true }, true));
            // A miss reuses a pair that no requested port claims; only with none spare is one created.
            Assert.False(pairing.updatePairs(new[] { "COM12", "COM15" }, new[] { "COM100", "COM102" }, new[] { true, true }, true));
            // COM15 is missing and both listed pairs are claimed, so a new pair is created.
            Assert.True(pairing.updatePairs(new[] { "COM12", "COM14", "COM15" }, new[] { "COM100", "COM101", "COM102" }, new[] { true, true, true }, true));
            // One spare covers one miss only.
            Assert.True(pairing.updatePairs(new[] { "COM12", "COM15", "COM16" }, new[] { "COM100", "COM102", "COM103" }, new[] { true, true, true }, true));

            // A removed pair is no spare any more.
            Assert.True(pairing.checkForEntry("COM12", "COM100", false, false, true));
            // The last argument marked COM12/COM100, so only the pair holding COM14 is unmarked
            // and gets removed.
            pairing.removeUnMarkedPairs();
            Assert.DoesNotContain("COM14", File.ReadAllText(pairs));
            // With the COM14 pair gone there is no spare left, so COM15 needs a new pair.
            Assert.True(pairing.updatePairs(new[] { "COM12", "COM15" }, new[] { "COM100", "COM102" }, new[] { true, true }, true));
        }

        [Fact]
        public void InstallInstructionsEnableFinishAfterTheDelay()
        {
            using (PortInstallInstr instructions = new PortInstallInstr())
            {
                instructions.Show();
                Button finish = Ui.Get<Button>(instructions, "btnFinish");
                Assert.False(finish.Enabled);
                Assert.NotEmpty(Ui.Get<TextBox>(instructions, "UserInstructionsVISTA").Text);

                instructions.delayFinish(1);
                // A condition that is never true makes Pump run the message loop for the full 300
                // ms.
                Ui.Pump(() => false, 300);
                Assert.False(finish.Enabled);
                // Finish must be disabled at the 300 ms check and enabled within 5 seconds.
                Ui.Pump(() => finish.Enabled, 5000);
                Assert.True(finish.Enabled);
            }
        }
    }
}
