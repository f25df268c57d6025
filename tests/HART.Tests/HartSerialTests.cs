using System;
using System.Threading;
using Xunit;
using static HART.Tests.Frames;

namespace HART.Tests
{
    /// <summary>
    /// HART_Open and HART_Close on a pseudo-terminal, on both runtimes: the Kernel32 and winmm
    /// calls reach the stand-in of stubs/win32.
    /// </summary>
    public class HartPortTests
    {
        [Fact]
        public void OpenAndCloseReachTheWindowsStandIn()
        {
            using (SerialPair pair = new SerialPair())
            {
                HART_Protocol master = new HART_Protocol();
                HART_Protocol frame = Polling(0, 0);
                // Nothing is sent before the port is opened.
                Assert.Equal(HART_Protocol.HART_SEND.Unknown, master.HART_Send(Bytes(frame), frame.HART_PacketBytes, false, HART_Protocol.MASTER_TYPE.LINKMASTER));
                Assert.Null(master.HART_Modem_Send("\rdv"));

                Assert.True(master.HART_Open(pair.ProgramEnd, false, false));
                Assert.True(master.HART_IsOpen);
                Thread.Sleep(50);   // the watch thread calls timeBeginPeriod
                Assert.True(master.HARTComm.MasterTimeToSend);
                Assert.True(master.HART_Close());
                Assert.False(master.HART_IsOpen);
            }
        }
    }

#if NET
    /// <summary>
    /// The HART exchange end to end against the modem stand-in. Mono never raises
    /// SerialPort.DataReceived, so this runs on .NET with the same HART code.
    /// </summary>
    public class HartExchangeTests : IDisposable
    {
        private readonly SerialPair pair = new SerialPair().WithModem();
        private readonly HART_Protocol master = new HART_Protocol();

        public HartExchangeTests()
        {
            Assert.True(master.HART_Open(pair.ProgramEnd, false, false));
        }

        public void Dispose()
        {
            master.HART_Close();
            pair.Dispose();
        }

        private HART_Protocol.HART_SEND Send(HART_Protocol frame)
        {
            byte[] bytes = Bytes(frame);
            return master.HART_Send(bytes, frame.HART_PacketBytes, false, HART_Protocol.MASTER_TYPE.LINKMASTER);
        }


        [Fact]
        public void Command0ReturnsTheDeviceIdentity()
        {
            Assert.Equal(HART_Protocol.HART_SEND.ACK, Send(Polling(0, 0)));
            byte[] data = master.HARTPacket.HPData;
            Assert.Equal(38, data[3]);
            Assert.Equal(6, data[4]);
            Assert.Equal(7, data[6]);
            Assert.Equal(0x123456, (data[11] << 16) + (data[12] << 8) + data[13]);
        }

        [Fact]
        public void Command13ByUniqueAddressReturnsThePackedTag()
        {
            HART_Protocol frame = new HART_Protocol();
            UniqueAddrField address = new UniqueAddrField();
            address.ManufID = 38 & 0x3F;
            address.DeviceType = 6;
            address.UniqueDeviceIdentifier = 0x123456;
            frame.HART_Command();
            frame.HART_PreambleBytes = 5;
            frame.HART_Delimiter = 0x82;
            frame.HARTPacket.HPUniqueAddr = address;
            frame.HART_Comnd = 0x0D;

            Assert.Equal(HART_Protocol.HART_SEND.ResponseReceived, Send(frame));
            byte[] tag = new byte[6];
            Array.Copy(master.HARTPacket.HPData, 2, tag, 0, 6);
            char[] chars;
            HART_Util.UnpackAscii(6, tag, out chars);
            Assert.Equal("TT-101  ", new string(chars));
        }

        [Fact]
        public void AddressWithNoDeviceTimesOut()
        {
            HART_Protocol frame = Polling(9, 0);
            byte[] bytes = Bytes(frame);
            Assert.Equal(HART_Protocol.HART_SEND.Timeout, master.HART_SendOnce(bytes, frame.HART_PacketBytes, false, HART_Protocol.MASTER_TYPE.LINKMASTER));
        }


        [Fact]
        public void ModemIdentityLineAndReopen()
        {
            string[] lines = master.HART_Modem_Send("\rdv");
            Assert.NotNull(lines);
            Assert.StartsWith("GaltaLor BT", lines[0]);

            Assert.True(master.HART_Close());
            Assert.True(master.HART_Open(pair.ProgramEnd, false, false));
            Assert.Equal(HART_Protocol.HART_SEND.ACK, Send(Polling(3, 1)));
            Assert.Equal(7, master.HARTPacket.HPData[2]);
        }
    }

    /// <summary>
    /// The library's slave side: a HART_Protocol in monitor mode on the device end answers a
    /// master's STX with HART_SendResponse.
    /// </summary>
    public class HartSlaveTests
    {
        [Fact]
        public void SlaveInMonitorModeAnswersTheMaster()
        {
            using (SerialPair pair = new SerialPair())
            {
                HART_Protocol master = new HART_Protocol();
                HART_Protocol slave = new HART_Protocol();
                ManualResetEvent stxSeen = new ManualResetEvent(false);
                Assert.True(slave.HART_Open(pair.DeviceEnd, true, false));
                slave.HARTComm.OnReceived += source => stxSeen.Set();
                Assert.True(master.HART_Open(pair.ProgramEnd, false, false));

                HART_Protocol ack = new HART_Protocol();
                byte[] ackBytes = new byte[255];
                ack.HART_Command();
                ack.HART_PreambleBytes = 5;
                ack.HART_Delimiter = 0x06;
                ack.HART_PollingAddr = 0;
                ack.HART_Comnd = 0;
                ack.HART_Data = new byte[] { 0, 0, 0x55 };
                ack.HART_Command(ref ackBytes);
                Thread responder = new Thread(() =>
                {
                    if (stxSeen.WaitOne(5000))
                        slave.HART_SendResponse(ackBytes, ack.HART_PacketBytes, new UniqueAddrField());
                });
                responder.Start();

                HART_Protocol stx = Polling(0, 0);
                byte[] stxBytes = Bytes(stx);
                Assert.Equal(HART_Protocol.HART_SEND.ResponseReceived, master.HART_Send(stxBytes, stx.HART_PacketBytes, false, HART_Protocol.MASTER_TYPE.LINKMASTER));
                Assert.Equal(0x55, master.HARTPacket.HPData[2]);
                responder.Join();
                master.HART_Close();
                slave.HART_Close();
            }
        }


    }
#endif

    internal static class Frames
    {
        internal static HART_Protocol Polling(byte address, int command)
        {
            HART_Protocol frame = new HART_Protocol();
            frame.HART_Command();
            frame.HART_PreambleBytes = 5;
            frame.HART_Delimiter = 0x02;
            frame.HART_PollingAddr = address;
            frame.HART_Comnd = command;
            return frame;
        }

        internal static byte[] Bytes(HART_Protocol frame)
        {
            byte[] bytes = new byte[255];
            frame.HART_Command(ref bytes);
            return bytes;
        }
    }
}
