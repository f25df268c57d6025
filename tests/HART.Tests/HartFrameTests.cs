/*
 * Tests for HART frame building and parsing, packed ASCII conversion, the performance timer and
 * bus turn state. Frame tests have a master build a frame with HART_Command(ref frame), feed it
 * byte by byte to a fresh parser through Parse, and then read the parsed fields back. The timer
 * tests use reflection to read and move the timer's static anchor fields, which is why parallel
 * test runs are turned off above.
 */
using System;
using System.Reflection;
using System.Threading;
using PerfTime;
using Xunit;

// The time tests move the shared clock anchor, which the exchange tests time their frames by.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HART.Tests
{
    public class HartFrameTests
    {
        /// <summary>
        /// Feeds bytes until HART_Byte reports a complete valid frame or length runs out, so bytes
        /// after the first valid frame are never fed; false means no byte completed a valid frame.
        /// </summary>
        private static bool Parse(HART_Protocol parser, byte[] frame, int length)
        {
            bool valid = false;
            for (int i = 0; i < length && !valid; i++)
                valid = parser.HART_Byte(frame[i]);
            return valid;
        }

        [Fact]
        public void PollingFrameBuiltByHartCommandParsesBack()
        {
            HART_Protocol master = Frames.Polling(3, 0x00);
            byte[] frame = new byte[255];
            Assert.True(master.HART_Command(ref frame));

            HART_Protocol parser = new HART_Protocol();
            Assert.True(Parse(parser, frame, master.HART_PacketBytes));
            Assert.Equal(HART_Protocol.HART_ADDR_TYPE.Polling, parser.HART_AddrType());
            Assert.Equal(3, parser.HART_PollingAddr);
            Assert.Equal(HART_Protocol.HART_FRAME_TYPE.STX, parser.HART_FrameType());
            Assert.Equal(HART_Protocol.MASTER_TYPE.LINKMASTER, parser.HART_MasterType());
        }

        [Fact]
        public void UniqueAddressFrameCarriesTheFiveAddressBytesAndData()
        {
            UniqueAddrField address = new UniqueAddrField();
            address.ManufID = 0x26;
            address.DeviceType = 0x06;
            address.UniqueDeviceIdentifier = 0x123456;
            HART_Protocol master = new HART_Protocol();
            byte[] frame = new byte[255];
            master.HART_Command();
            master.HART_PreambleBytes = 5;
            master.HART_Delimiter = 0x82;
            master.HARTPacket.HPUniqueAddr = address;
            master.HART_Comnd = 0x0D;
            master.HART_Data = new byte[] { 1, 2, 3 };
            master.HART_Command(ref frame);
            // Skipping the 5 preamble bytes leaves the delimiter 0x82, manufacturer 0x26, device
            // type 0x06, the identifier 0x123456 as three high-to-low bytes, command 0x0D and the
            // data count 3.
            Assert.Equal(new byte[] { 0x82, 0x26, 0x06, 0x12, 0x34, 0x56, 0x0D, 3 }, Slice(frame, 5, 8));

            HART_Protocol parser = new HART_Protocol();
            Assert.True(Parse(parser, frame, master.HART_PacketBytes));
            Assert.Equal(HART_Protocol.HART_ADDR_TYPE.Unique, parser.HART_AddrType());
            Assert.True(parser.HART_UniqueAddr == address);
            Assert.Equal(0x123456, parser.HART_UniqueAddr.UniqueDeviceIdentifier);
            Assert.Equal(13, parser.HART_Comnd);
            Assert.Equal(new byte[] { 1, 2, 3 }, Slice(parser.HART_Data, 0, 3));

            // After the parse, changing LSB on the test's own address must make the inequality
            // operator see a difference from the address the parser holds.
            address.LSB = 0x57;
            Assert.True(parser.HART_UniqueAddr != address);
        }

        [Fact]
        public void FrameWithWrongCheckByteOrShortPreambleIsRejected()
        {
            HART_Protocol master = Frames.Polling(1, 0x01);
            byte[] frame = Frames.Bytes(master);
            int length = master.HART_PacketBytes;

            // Flipping the low bit of the last byte, the check byte, must make the frame fail; the
            // next line flips it back.
            frame[length - 1] ^= 0x01;
            Assert.False(Parse(new HART_Protocol(), frame, length));

            frame[length - 1] ^= 0x01;
            // With the check byte restored, dropping the first four bytes shortens only the
            // preamble, and the parser must still reject the frame.
            Assert.False(Parse(new HART_Protocol(), Slice(frame, 4, length - 4), length - 4));
        }

        [Fact]
        public void ProtocolSelfTestPasses()
        {
            Assert.True(new HART_Protocol().HART_Protocol_UnitTest());
        }

        [Fact]
        public void PackedAsciiBothWays()
        {
            // Six packed bytes unpack to eight characters, four characters for each three bytes.
            byte[] packed = { 0x2C, 0x32, 0x1F, 0xDF, 0x0E, 0x65 };
            char[] chars;
            HART_Util.UnpackAscii(6, packed, out chars);
            Assert.Equal("KCH_709%", new string(chars));

            byte[] repacked;
            HART_Util.PackAscii(8, "KCH_709%", out repacked);
            Assert.Equal(packed, repacked);

            // A string shorter than the given length is padded with spaces, so "TT-1" comes back
            // as eight characters.
            HART_Util.PackAscii(8, "TT-1", out repacked);
            HART_Util.UnpackAscii(6, repacked, out chars);
            Assert.Equal("TT-1    ", new string(chars));
        }

        [Fact]
        public void PerformanceTimeReadsTheClock()
        {
            PerformanceTimeRoutine hpt = new PerformanceTimeRoutine();
            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d\d$", hpt.StrTime());
            System.DateTime before = hpt.Now;
            Thread.Sleep(50);
            Assert.True(hpt.Now > before);
        }

        [Fact]
        public void PerformanceTimeGivesATimeOfDayAcrossTheAnchor()
        {
            PerformanceTimeRoutine hpt = new PerformanceTimeRoutine();
            // StrTime is called first so that the static anchor fields hold values before they are
            // read.
            FieldInfo anchorTime = typeof(PerformanceTimeRoutine).GetField("currDateTime", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo anchorCount = typeof(PerformanceTimeRoutine).GetField("initQueryTime", BindingFlags.NonPublic | BindingFlags.Static);
            hpt.StrTime();
            DateTime anchor = (DateTime)anchorTime.GetValue(null);
            long count = (long)anchorCount.GetValue(null);

            // The anchor's millisecond plus the elapsed ones stays a millisecond.
            anchorTime.SetValue(null, anchor.AddMilliseconds(999 - anchor.Millisecond));
            // With the anchor set to millisecond 999, this sleep pushes the elapsed time past a
            // whole second, so Time must still stay within 0 to 999.
            Thread.Sleep(20);
            Assert.InRange(hpt.Time(), 0, 999);

            // An anchor of the day before is taken again at the next conversion; a count from
            // 23 hours before the first anchor still reads as its time of day.
            long frequency = (long)typeof(PerformanceTimeRoutine).GetField("lpFreq", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hpt);
            anchorTime.SetValue(null, anchor.AddDays(-1));
            // Example: with the anchor at 10:00, a count 23 hours earlier is 11:00 of the day
            // before, which is the anchor's time plus one hour; the check allows 5 ms either way.
            TimeSpan read = TimeSpan.Parse(hpt.StrTime(count - 23 * 3600 * frequency));
            TimeSpan expected = anchor.AddHours(1).TimeOfDay;
            Assert.InRange((read - expected).TotalMilliseconds, -5, 5);
        }

        [Fact]
        public void AMasterTurnEndsTheSlaveTurns()
        {
            HART_Comm comm = new HART_Comm(new System.IO.Ports.SerialPort("COM99"));
            // Entering a slave turn sets SlaveTimeToSend, and a primary master turn must clear it;
            // the burst pair below checks the same for BurstTimeToSend and a secondary master.
            comm.HART_NewState(HART_Comm.HART_BUS_STATE.Slave, 0);
            Assert.True(comm.SlaveTimeToSend);
            comm.HART_NewState(HART_Comm.HART_BUS_STATE.Primary, 0);
            Assert.False(comm.SlaveTimeToSend);

            comm.HART_NewState(HART_Comm.HART_BUS_STATE.BurstSlave, 0);
            Assert.True(comm.BurstTimeToSend);
            comm.HART_NewState(HART_Comm.HART_BUS_STATE.Secondary, 0);
            Assert.False(comm.BurstTimeToSend);
            comm.Done();
        }

        /// <summary>
        /// Copies count bytes from start into a new array; a range past the end of data makes
        /// Array.Copy throw.
        /// </summary>
        private static byte[] Slice(byte[] data, int start, int count)
        {
            byte[] part = new byte[count];
            System.Array.Copy(data, start, part, 0, count);
            return part;
        }
    }
}
