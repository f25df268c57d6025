/*
 * Builds, parses and exchanges HART frames over a serial port. The HARTPacket struct holds the one
 * current frame. HART_Command(ref byte[]) serializes it into preamble, delimiter, address,
 * expansion bytes, command, byte count, data and XOR check byte, while HART_Byte rebuilds it from
 * received bytes through the HART_STATE machine and checks the XOR. The properties read and set
 * packed bit fields of the delimiter and address bytes, so several setters also change the
 * delimiter. HART_Open must run before the send methods, which hand timing and bus state to the
 * HART_Comm object it creates; HART_Close releases both so the port can be opened again.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO.Ports;

namespace HART {
    /// <summary>
    /// All packet state lives in the HARTPacket field plus the private parser fields, so one
    /// instance builds or parses one frame at a time. CreateCommand and ParseCommand use separate
    /// instances and leave this one's packet untouched.
    /// </summary>
    public class HART_Protocol {
        /// <summary>
        /// Size of the HPData array the constructor allocates, enough for any byte count up to 255.
        /// HART_SendOnce also uses this value as the number of milliseconds of quiet after the last
        /// response before it gives up.
        /// </summary>
        private const int MAX_DATA = 256;
        // Maximum number of possible unique address bytes
        public const int MAX_UNIQUE_ADDR_BYTES = 5;
        // Maximum number of possible expansion bytes
        public const int MAX_EXPANSION_BYTES = 3;
        // Preamble byte value - up to 255 bytes per message
        public const byte PREAMBLE_BYTE = 0xFF;
        public const int WRITE_TIMEOUT = 500;         // Write timeout for faulty characters/lost ACK, etc.
        /// <summary>
        /// HART_Send makes MAX_HART_SEND_TRIES + 1 attempts in all, so 4 with the value 3.
        /// </summary>
        public const int MAX_HART_SEND_TRIES = 3;

        // These values are for the first byte received after the preamble - the address type byte
        public const byte ADDR_TYPE_MASK = 0x80;  // unique address/polling address
        /// <summary>
        /// The count sits in bits 5-6 and is read as (delimiter &amp; 0x60) &gt;&gt; 5, giving 0 to
        /// 3; for example 0xE2 &amp; 0x60 = 0x60, which shifts to 3.
        /// </summary>
        public const byte ADDR_EXP_BYTE_MASK = 0x60; // number of expansion bytes
        public const byte PHYSICAL_LAYER_MASK = 0x18; // synchronous/asynchronous frame
        /// <summary>
        /// Only the raw values 1, 2 and 6 are accepted as frame types; HART_Byte drops a delimiter
        /// whose low three bits hold anything else.
        /// </summary>
        public const byte ADDR_FRAME_TYPE_MASK = 0x07; // frame type

        // These values are for the address byte received after the address type type
        public const byte MASTER_ADDR_MASK = 0x80; // master mode type
        public const byte ADDR_BURST_MASK = 0x40; // burst mode
        public const byte POLLING_ADDR_MASK = 0x3F; // polling address mask
        /// <summary>
        /// Bits 7 and 6 of the same byte carry the master and burst flags, so both masks keep only
        /// the low six bits; 0x87 &amp; 0x3F gives 0x07.
        /// </summary>
        public const byte MANUFACTURER_MASK = 0x3F; // the rest of the unique byte is the manufacturer ID byte
        public const byte DELIMITER_ADDR_MASK = 0x7F; // mask out the unique bit

        // Master mode
        public const byte PRIMARY_MASTER = 0x80;
        public const byte SECONDARY_MASTER = 0x00;
        internal const byte BURST_MODE = 0x40;
        /// <summary>
        /// Compared against delimiter &amp; ADDR_TYPE_MASK: a clear bit 7 selects the single
        /// polling-address byte, UNIQUE_ADDR (bit 7 set) the five unique-address bytes.
        /// </summary>
        public const byte POLLING_ADDR = 0x00;
        public const byte UNIQUE_ADDR = 0x80;

        // Expansion bytes
        public const byte ONE_EXP_BYTE = 0x20;
        public const byte TWO_EXP_BYTES = 0x40;
        public const byte THREE_EXP_BYTES = 0x60;

        // Physical layer type
        public const byte ASYNC_PHY_LAYER = 0x00;
        public const byte SYNC_PHY_LAYER = 0x80;

        // Frame types
        public const byte BURST_FRAME = 0x01;
        public const byte MASTER_FRAME = 0x02;
        public const byte FIELD_FRAME = 0x06;
        /// <summary>
        /// Raw delimiter codes, distinct from the HART_FRAME_TYPE enum where ACK is 3;
        /// HART_FrameType maps one to the other.
        /// </summary>
        public const byte FRAME_TYPE_BACK = 1;
        public const byte FRAME_TYPE_STX = 2;
        public const byte FRAME_TYPE_ACK = 6;

        public const int MAX_COMMAND_BYTES = 0xFF;  // Maximum number of bytes in a command
        /// <summary>
        /// Returned by HART_ManufacturerID when the delimiter selects polling addressing, since
        /// only a unique address carries a manufacturer byte.
        /// </summary>
        public const int MANUFACTURER_ID_INVALID = -1;

        /// <summary>
        /// The frame this instance is building, parsing or last received; HART_SendOnce overwrites
        /// it with the response, and the properties read and write it directly.
        /// </summary>
        public HART_Protocol.HART_Packet HARTPacket;

        /// <summary>
        /// States of HART_Byte in the order the fields follow each other on the wire; PollAddr and
        /// UniqueAddr are alternatives chosen by delimiter bit 7, and ExpansionBytes and Data are
        /// skipped when their counts are zero.
        /// </summary>
        public enum HART_STATE {
            Undefined = 0,
            Delimiter = 1,
            PollAddr = 2,
            UniqueAddr = 3,
            ExpansionBytes = 4,
            Command = 5,
            ByteCount = 6,
            Data = 7,
            CheckByte = 8
        }

        /// <summary>
        /// Windows multimedia timer calls: timeBeginPeriod(1) raises the system timer resolution to
        /// 1 ms so the short Thread.Sleep waits in the send methods come closer to their requested
        /// length; each call is paired with timeEndPeriod(1) in a finally block.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "timeBeginPeriod")]
        internal static extern UInt32 timeBeginPeriod(UInt32 period);
        [DllImport("winmm.dll", EntryPoint = "timeEndPeriod")]
        internal static extern UInt32 timeEndPeriod(UInt32 period);

        /// <summary>
        /// True before the first byte of a frame and again after a check byte or a rejected
        /// delimiter; the next HART_Byte call then clears the packet counters.
        /// </summary>
        private bool newPacket = true;
        /// <summary>
        /// Set once a valid delimiter has been seen, so later 0xFF bytes are taken as frame content
        /// rather than preamble; cleared after the check byte.
        /// </summary>
        private bool pastPreamble;
        /// <summary>
        /// Field HART_Byte expects next; starts at Delimiter and returns there after each check
        /// byte.
        /// </summary>
        private HART_STATE HPState;
        /// <summary>
        /// Position within the multi-byte fields (unique address, expansion bytes, data), reset at
        /// the start of each.
        /// </summary>
        private int byteCount;
        /// <summary>
        /// Null whenever no port is held: HART_Open refuses to run while it is set, and HART_Close
        /// nulls it in its finally block.
        /// </summary>
        private SerialPort serialPortHART;
        private string comPort;
        /// <summary>
        /// Created by HART_Open for the open port and used by every send method for timing, bus
        /// state and received messages; null after HART_Close.
        /// </summary>
        public HART_Comm HARTComm;
        ////////////////////////////////////////////////////////////////////
        // Constructors
        ////////////////////////////////////////////////////////////////////
        public HART_Protocol() {
            // Starts with an empty, invalid packet and the parser waiting for a delimiter.
            HARTPacket.HPPreambleBytes = 0;
            HARTPacket.HPValidPacket = false;
            HARTPacket.HPPacketRcvd = false;
            HARTPacket.HPPacketBytes = 0;
            HARTPacket.HPDataByteCount = 0;
            HARTPacket.CalculatedCheckByte = 0;
            HPState = HART_STATE.Delimiter;
            // The parser writes expansion bytes and data into these preallocated arrays, sized for
            // the maximum of 3 expansion bytes and 256 data bytes; HART_Command() later replaces
            // both with null.
            HARTPacket.HPExpBytes = new byte[3];
            HARTPacket.HPData = new byte[MAX_DATA];

            HARTPacket.HPUniqueAddr = new UniqueAddrField();
            // burst mode
            HARTPacket.HPBurstMode = false;
            HARTPacket.HPGAPErrors = 0;
            HARTPacket.HPPollingBurstAddr = 0;
            HARTPacket.HPUniqueBurstAddr = new UniqueAddrField();
            // primary/secondary addresses
            HARTPacket.HPUniquePrimaryAddr = new UniqueAddrField();
            HARTPacket.HPUniqueSecondaryAddr = new UniqueAddrField();
            // slave address
            HARTPacket.HPUniqueSlaveAddr = new UniqueAddrField();
        }

        /// <summary>
        /// Closes the port if it is still open when the object is finalized.
        /// </summary>
        ~HART_Protocol() {
            if (HART_IsOpen)
                HART_Close();
        }

        ////////////////////////////////////////////////////////////////////
        // Operator overloads
        ////////////////////////////////////////////////////////////////////
        public static bool operator ==(HART_Protocol.HART_Packet left, HART_Protocol right) {
            // Compares a packet with another instance's current packet field by field, returning
            // false at the first difference; unique-address equality depends on how
            // UniqueAddrField compares with !=.
            if (left.HPDelimiter != right.HARTPacket.HPDelimiter)
                return false;
            if (left.HPUniqueAddr != right.HARTPacket.HPUniqueAddr)
                return false;
            // Only as many expansion bytes as the left delimiter announces are compared, so bytes
            // beyond that count do not affect the result; both arrays must hold that many entries.
            for (int x = 0; x < ((left.HPDelimiter & ADDR_EXP_BYTE_MASK) >> 5); x++)
                if (left.HPExpBytes[x] != right.HARTPacket.HPExpBytes[x])
                    return false;
            if (left.HPCommand != right.HARTPacket.HPCommand)
                return false;
            if (left.HPDataByteCount != right.HARTPacket.HPDataByteCount)
                return false;
            // Data bytes are compared only up to the left byte count, which at this point equals
            // the right count.
            for (int x = 0; x < left.HPDataByteCount; x++)
                if (left.HPData[x] != right.HARTPacket.HPData[x])
                    return false;
            if (left.HPCheckByte != right.HARTPacket.HPCheckByte)
                return false;
            if (left.HPPacketBytes != right.HARTPacket.HPPacketBytes)
                return false;
            if (left.HPValidPacket != right.HARTPacket.HPValidPacket)
                return false;
            if (left.HPPacketRcvd != right.HARTPacket.HPPacketRcvd)
                return false;
            return true;
        }

        /// <summary>
        /// The negation of the == overload above, which the inner comparison calls because its
        /// operand types match.
        /// </summary>
        public static bool operator !=(HART_Protocol.HART_Packet left, HART_Protocol right) {
            if (left == right)
                return false;
            return true;
        }

        ////////////////////////////////////////////////////////////////////
        // HART Packet Info properties
        ////////////////////////////////////////////////////////////////////
        public int HART_PreambleBytes {
            // Number of 0xFF bytes HART_Command(ref) writes before the delimiter; after parsing,
            // the number received in front of the delimiter.
            get {
                return HARTPacket.HPPreambleBytes;
            }
            set {
                HARTPacket.HPPreambleBytes = value;
            }
        }

        /// <summary>
        /// Total length written by HART_Command(ref), preamble and check byte included, or the
        /// number of bytes parsed from delimiter to check byte; -1 while the packet is not valid,
        /// which is what CreateCommand passes on if serialization failed.
        /// </summary>
        public int HART_PacketBytes {
            get {
                if (HARTPacket.HPValidPacket)
                    return HARTPacket.HPPacketBytes;
                return -1;
            }
        }

        /// <summary>
        /// The getter hides the delimiter (returns 0) until the packet is valid, while the setter
        /// stores it at once; the other members read HPDelimiter directly and are unaffected.
        /// </summary>
        public byte HART_Delimiter {
            get {
                return (HARTPacket.HPValidPacket != true) ? (byte)0 : HARTPacket.HPDelimiter;
            }
            set {
                HARTPacket.HPDelimiter = value;
            }
        }

        /// <summary>
        /// The getter keeps the low six address bits; the setter stores the full byte, so master
        /// and burst flags remain for HART_MasterType and HART_BurstMode, and clears delimiter bit
        /// 7 to switch the frame to polling addressing. For example 0x87 reads back as 0x07 and
        /// still reports a primary master.
        /// </summary>
        public byte HART_PollingAddr {
            get {
                return (byte)(HARTPacket.HPPollingAddr & POLLING_ADDR_MASK);
            }
            set {
                HARTPacket.HPPollingAddr = value;
                HARTPacket.HPDelimiter &= DELIMITER_ADDR_MASK;
            }
        }

        /// <summary>
        /// Setting a unique address also sets delimiter bit 7, so HART_Command(ref) then writes
        /// five address bytes instead of the polling byte.
        /// </summary>
        public UniqueAddrField HART_UniqueAddr {
            get {
                return HARTPacket.HPUniqueAddr;
            }
            set {
                HARTPacket.HPUniqueAddr = value;
                HARTPacket.HPDelimiter |= UNIQUE_ADDR;
            }
        }

        // burst master
        public UniqueAddrField HART_UniqueBurstAddr {
            get {
                return HARTPacket.HPUniqueBurstAddr;
            }
            // Unlike HART_UniqueAddr, this setter leaves the delimiter alone; HART_Byte fills this
            // field from BACK and ACK frames.
            set {
                HARTPacket.HPUniqueBurstAddr = value;
            }
        }

        // primary master
        public UniqueAddrField HART_UniquePrimaryAddr {
            get {
                return HARTPacket.HPUniquePrimaryAddr;
            }
            // HART_Byte stores the address of STX frames here when ManufID bit 7 is set, otherwise
            // in HART_UniqueSecondaryAddr.
            set {
                HARTPacket.HPUniquePrimaryAddr = value;
            }
        }

        // secondary master
        public UniqueAddrField HART_UniqueSecondaryAddr {
            get {
                return HARTPacket.HPUniqueSecondaryAddr;
            }
            set {
                HARTPacket.HPUniqueSecondaryAddr = value;
            }
        }

        // slave
        public UniqueAddrField HART_HPUniqueSlaveAddr {
            get {
                return HARTPacket.HPUniqueSlaveAddr;
            }
            set {
                // This setter also sets delimiter bit 7, although HART_Command(ref) writes
                // HPUniqueAddr, not this field.
                HARTPacket.HPUniqueSlaveAddr = value;
                HARTPacket.HPDelimiter |= UNIQUE_ADDR;
            }
        }

        /// <summary>
        /// Reads bit 7 of the first address byte, ManufID for unique addressing or the polling byte
        /// otherwise: set gives Primary, clear gives Secondary, so Unknown is never returned.
        /// </summary>
        public MASTER_TYPE HART_MasterType() {
            if (HART_AddrType() == HART_ADDR_TYPE.Unique)
                return ((HARTPacket.HPUniqueAddr.ManufID & MASTER_ADDR_MASK) != 0)
                    ? MASTER_TYPE.Primary : MASTER_TYPE.Secondary;
            else
                return ((HARTPacket.HPPollingAddr & MASTER_ADDR_MASK) != 0)
                    ? MASTER_TYPE.Primary : MASTER_TYPE.Secondary;
        }

        /// <summary>
        /// Delimiter bit 7 alone decides: 0x82 gives Unique, 0x02 gives Polling; Undefined is never
        /// returned.
        /// </summary>
        public HART_ADDR_TYPE HART_AddrType() {
            return ((HARTPacket.HPDelimiter & ADDR_TYPE_MASK) > 0)
                ? HART_ADDR_TYPE.Unique : HART_ADDR_TYPE.Polling;
        }

        /// <summary>
        /// Example: delimiter 0xE2 gives (0xE2 &amp; 0x60) &gt;&gt; 5 = 3; the result is always 0
        /// to 3.
        /// </summary>
        public int HART_ExpByteCount {
            get {
                return (HARTPacket.HPDelimiter & ADDR_EXP_BYTE_MASK) >> 5;
            }
        }

        /// <summary>
        /// Any set bit among bits 3-4 of the delimiter means synchronous; both clear means
        /// asynchronous.
        /// </summary>
        public HART_PHY_LAYER_TYPE HART_PhysicalLayerType() {
            return (((HARTPacket.HPDelimiter & PHYSICAL_LAYER_MASK) >> 3) == 0)
                ? HART_PHY_LAYER_TYPE.Asynchronous : HART_PHY_LAYER_TYPE.Synchronous;
        }

        /// <summary>
        /// Writes the five unique-address bytes in wire order and sets delimiter bit 7;
        /// HART_Command() calls it with zeros, which is why a reset packet ends with delimiter
        /// 0x80.
        /// </summary>
        public void HART_UniqueAddrSet(byte manufID, byte deviceType, byte MSB, byte secondMSB, byte LSB) {
            HARTPacket.HPUniqueAddr.ManufID = manufID;
            HARTPacket.HPUniqueAddr.DeviceType = deviceType;
            HARTPacket.HPUniqueAddr.MSB = MSB;
            HARTPacket.HPUniqueAddr.SecondMSB = secondMSB;
            HARTPacket.HPUniqueAddr.LSB = LSB;
            HARTPacket.HPDelimiter |= UNIQUE_ADDR;
        }

        /// <summary>
        /// The burst flag is bit 6 of the first address byte, from ManufID or the polling byte
        /// depending on delimiter bit 7; polling byte 0x40 gives true, 0x87 gives false.
        /// </summary>
        public bool HART_BurstMode() {
            if (HART_AddrType() == HART_ADDR_TYPE.Unique) {
                return ((HARTPacket.HPUniqueAddr.ManufID & BURST_MODE) != 0)
                    ? true : false;
            }
            else {
                return ((HARTPacket.HPPollingAddr & BURST_MODE) != 0)
                    ? true : false;
            }
        }

        /// <summary>
        /// Low six bits of ManufID with master and burst flags removed; ManufID 0xD1 gives 0x11.
        /// </summary>
        public int HART_ManufacturerID() {
            return (HART_AddrType() == HART_ADDR_TYPE.Unique)
                ? (HARTPacket.HPUniqueAddr.ManufID & MANUFACTURER_MASK) : MANUFACTURER_ID_INVALID;
        }

        /// <summary>
        /// Set by HART_Command(ref) after a successful build and by HART_Byte when a received check
        /// byte matches; several getters return defaults while it is false.
        /// </summary>
        public bool HART_ValidPacket {
            get {
                return HARTPacket.HPValidPacket;
            }
            set {
                HARTPacket.HPValidPacket = value;
            }
        }

        /// <summary>
        /// True once HART_Byte has consumed a check byte, whether or not it matched;
        /// HART_Command(ref) clears it.
        /// </summary>
        public bool HART_RcvdPacket {
            get {
                return HARTPacket.HPPacketRcvd;
            }
        }

        /// <summary>
        /// Maps the low three delimiter bits to the enum: 1 gives BACK, 2 STX, 6 ACK, anything else
        /// Undefined; 0x86 gives ACK.
        /// </summary>
        public HART_FRAME_TYPE HART_FrameType() {
            switch (HARTPacket.HPDelimiter & ADDR_FRAME_TYPE_MASK) {
                case FRAME_TYPE_BACK: return HART_FRAME_TYPE.BACK;
                case FRAME_TYPE_STX: return HART_FRAME_TYPE.STX;
                case FRAME_TYPE_ACK: return HART_FRAME_TYPE.ACK;
            }
            return HART_FRAME_TYPE.Undefined;
        }

        /// <summary>
        /// The getter returns the stored array itself. In the setter the array length decides the
        /// delimiter count: a 3-byte array sets bits 5-6 to 0x60, while a 4-byte array gives 0x80
        /// &amp; 0x60 = 0, so the count becomes zero.
        /// </summary>
        public byte[] HART_ExpBytes {
            get {
                return HARTPacket.HPExpBytes;
            }
            set {
                HARTPacket.HPExpBytes = value; // array of bytes [1,2 or 3]
                // The array length replaces the count in delimiter bits 5-6.
                HARTPacket.HPDelimiter = (byte)((HARTPacket.HPDelimiter & ~ADDR_EXP_BYTE_MASK) | ((value.Length << 5) & ADDR_EXP_BYTE_MASK));
            }
        }

        /// <summary>
        /// A command byte of 0x1F marks an expanded command whose 16-bit number travels in the data
        /// field.
        /// </summary>
        public const byte COMMAND_NUMBER_EXPANSION_FLAG = 0x1F;
        /// <summary>
        /// The getter returns the command byte unless it is the 0x1F flag; then it rebuilds the
        /// 16-bit number from data bytes 0-1 for STX frames, or 2-3 for ACK and BACK frames where
        /// two status bytes come first. Example: STX data 0x01 0x23 gives 0x0123.
        /// </summary>
        public int HART_Comnd {
            get {
                return (HARTPacket.HPCommand != COMMAND_NUMBER_EXPANSION_FLAG) ? HARTPacket.HPCommand : ((
                    HART_FrameType() == HART_FRAME_TYPE.STX) ? ((HARTPacket.HPData[0] << 8) + HARTPacket.HPData[1])
                    : ((HARTPacket.HPData[2] << 8) + HARTPacket.HPData[3]));
            }
            set {
                if (value > MAX_COMMAND_BYTES) { // expanded address
                    HARTPacket.HPCommand = COMMAND_NUMBER_EXPANSION_FLAG;
                    // The frame type comes from the current delimiter, so the delimiter must be
                    // set before the command number for the bytes to land at the right offset;
                    // with HPData null only the flag is stored. Example: 0x0123 on an STX frame
                    // stores 0x1F, then data 0x01, 0x23.
                    if (HART_FrameType() == HART_FRAME_TYPE.STX) {
                        if (HARTPacket.HPData != null) {
                            HARTPacket.HPData[0] = (byte)(value >> 8);
                            HARTPacket.HPData[1] = (byte)(value & MAX_COMMAND_BYTES);
                        }
                    }
                    else {
                        // Neither branch raises HPDataByteCount; the HART_DataBytes setter later
                        // counts these leading bytes in.
                        if (HARTPacket.HPData != null) {
                            HARTPacket.HPData[2] = (byte)(value >> 8);
                            HARTPacket.HPData[3] = (byte)(value & MAX_COMMAND_BYTES);
                        }
                    }
                }
                else
                    HARTPacket.HPCommand = value;
            }
        }

        /// <summary>
        /// Counts every byte in HPData, including status bytes and any expanded command number.
        /// </summary>
        public byte HART_DataByteCount {
            get {
                return HARTPacket.HPDataByteCount;
            }
        }

        /// <summary>
        /// Raw first and second data bytes with no frame-type check; only in ACK and BACK frames do
        /// these positions hold status.
        /// </summary>
        public byte HART_StatusByte0 {
            get {
                return HARTPacket.HPData[0]; // status info C2
            }
        }

        public byte HART_StatusByte1 {
            get {
                return HARTPacket.HPData[1]; // status info C1
            }
        }

        /// <summary>
        /// The setter replaces the whole array and sets the count to its length cast to a byte, so
        /// a 256-byte array gives count 0; unlike HART_DataBytes it reserves no room for status or
        /// expanded command bytes.
        /// </summary>
        public byte[] HART_Data {
            get {
                return HARTPacket.HPData;
            }
            set {
                HARTPacket.HPData = value;
                HARTPacket.HPDataByteCount = (byte)value.Length;
            }
        }

        /// <summary>
        /// Skips leading non-payload bytes by frame and command kind: none for plain STX, two for
        /// plain ACK/BACK (status) or expanded STX (command number), four for expanded ACK/BACK.
        /// Copies go into a fresh 255-byte array whose length is not the payload length, while
        /// plain STX returns the stored array. Example: ACK with count 6 returns bytes 2-5 at
        /// positions 0-3.
        /// </summary>
        public byte[] HART_DataBytes {
            get {
                if (HARTPacket.HPCommand != COMMAND_NUMBER_EXPANSION_FLAG) {
                    if (HART_FrameType() == HART_FRAME_TYPE.STX)
                        return HARTPacket.HPData;
                    else {
                        byte[] baData = new byte[MAX_COMMAND_BYTES];
                        Array.Copy(HARTPacket.HPData, 2, baData, 0, HART_DataByteCount - 2);
                        return baData;
                    }
                }
                else {
                    if (HART_FrameType() == HART_FRAME_TYPE.STX) {
                        byte[] baData = new byte[MAX_COMMAND_BYTES];
                        Array.Copy(HARTPacket.HPData, 2, baData, 0, HART_DataByteCount - 2);
                        return baData;
                    }
                    else {
                        byte[] baData = new byte[MAX_COMMAND_BYTES];
                        Array.Copy(HARTPacket.HPData, 4, baData, 0, HART_DataByteCount - 4);
                        return baData;
                    }
                }
            }
            // Mirrors the getter's offsets, copying the payload behind the reserved bytes and
            // raising the count by 2 or 4; command and delimiter must be set first, and the
            // copying branches need HPData to exist and be long enough.
            set {
                if (HARTPacket.HPCommand != COMMAND_NUMBER_EXPANSION_FLAG) {
                    if (HART_FrameType() == HART_FRAME_TYPE.STX) { // STX,ACK,BACK to client
                        HARTPacket.HPData = value;
                        HARTPacket.HPDataByteCount = (byte)value.Length;
                    }
                    else { // using ACK as STX 
                        Array.Copy(value, 0, HARTPacket.HPData, 2, value.Length);
                        HARTPacket.HPDataByteCount = (byte)(value.Length + 2);
                    }
                }
                else {
                    if (HART_FrameType() == HART_FRAME_TYPE.STX) {
                        Array.Copy(value, 0, HARTPacket.HPData, 2, value.Length);
                        HARTPacket.HPDataByteCount = (byte)(value.Length + 2);
                    }
                    else {
                        Array.Copy(value, 0, HARTPacket.HPData, 4, value.Length);
                        HARTPacket.HPDataByteCount = (byte)(value.Length + 4);
                    }
                }
            }
        }

        public byte HART_CheckByte {
            get {
                return HARTPacket.HPCheckByte;
            }
        }

        ////////////////////////////////////////////////////////////////////
        // Utility Functions
        ////////////////////////////////////////////////////////////////////
        public static string Hexify(byte bvalue) {
            // Each nibble becomes '0'-'9' by adding it to '0', or 'A'-'F' by adding nibble - 10 to
            // 'A'; 0x9F gives '9' then 'F', 0xA5 gives 'A' then '5'.
            return Convert.ToString(Convert.ToChar((((bvalue >> 4) > 9) ? (((bvalue >> 4) - 10) + 'A') : ((bvalue >> 4) + '0'))))
                 + Convert.ToString(Convert.ToChar((((bvalue & 0x0F) > 9) ? (((bvalue & 0x0F) - 10) + 'A') : ((bvalue & 0x0F) + '0'))));
        }

        // turns bytes into Ascii equivelent. 4 bytes max handled 
        public static string Hexify(long bvalue, uint bytes) {
            // Returns an empty string for more than 4 bytes, and also for 0, since the loop then
            // starts at -4.
            string sTemp = "";
            if (bytes > 4) return sTemp;
            // Walks the nibbles from the highest down, so for bytes = 3 the shift runs 20, 16, ...
            // 0 and 0xFF99AA gives "FF99AA"; bits above the requested bytes are ignored.
            for (int i = ((int)bytes * 8) - 4; i >= 0; i -= 4)
                sTemp += Convert.ToString(Convert.ToChar((((bvalue >> i) & 0x0F) > 9) ? ((((bvalue >> i) & 0x0F) - 10) + 'A') : (((bvalue >> i) & 0x0F) + '0')));
            return sTemp;
        }

        ////////////////////////////////////////////////////////////////////
        // HART packet interface functions 
        ////////////////////////////////////////////////////////////////////
        public void HART_Command() {
            // Resets the packet for building. HART_UniqueAddrSet below sets bit 7 again, so the
            // delimiter ends as 0x80, and both arrays become null, so data and expansion bytes
            // must be assigned before their counts are nonzero.
            HARTPacket.HPPreambleBytes = 0;
            HARTPacket.HPDelimiter = 0;
            HARTPacket.HPPollingAddr = 0;
            HART_UniqueAddrSet(0, 0, 0, 0, 0);
            HARTPacket.HPCommand = 0;
            HARTPacket.HPExpBytes = null;
            HARTPacket.HPDataByteCount = 0;
            HARTPacket.HPData = null;
            HARTPacket.CalculatedCheckByte = 0;
            HARTPacket.HPPacketBytes = 0;
            HARTPacket.HPValidPacket = false;
        }

        /// <summary>
        /// Serializes HARTPacket into comm in wire order and computes the check byte; the caller
        /// supplies the buffer and reads the length from HART_PacketBytes. Any exception, such as
        /// comm being too short or a needed array being null, leaves the packet marked invalid and
        /// returns false.
        /// </summary>
        public bool HART_Command(ref byte[] comm) {
            int bCount = 0;
            int preambleCount = 0;
            try {
                if (HART_AddrType() == HART_ADDR_TYPE.Undefined) {
                    comm[0] = 0;
                    return false;
                }
                // The preamble count comes from HPPreambleBytes and may be zero.
                for (preambleCount = 0; preambleCount < HARTPacket.HPPreambleBytes; preambleCount++)
                    comm[bCount++] = PREAMBLE_BYTE;
                comm[bCount++] = HARTPacket.HPDelimiter;
                // Delimiter bit 7 chooses between the one-byte polling address and the five
                // unique-address bytes in ManufID, DeviceType, MSB, SecondMSB, LSB order.
                if (HART_AddrType() == HART_ADDR_TYPE.Polling)
                    comm[bCount++] = HARTPacket.HPPollingAddr;
                else {
                    comm[bCount++] = HARTPacket.HPUniqueAddr.ManufID;
                    comm[bCount++] = HARTPacket.HPUniqueAddr.DeviceType;
                    comm[bCount++] = HARTPacket.HPUniqueAddr.MSB;
                    comm[bCount++] = HARTPacket.HPUniqueAddr.SecondMSB;
                    comm[bCount++] = HARTPacket.HPUniqueAddr.LSB;
                }
                // Writes 0 to 3 expansion bytes as given by delimiter bits 5-6, reading
                // HPExpBytes, which must hold that many.
                switch (HART_ExpByteCount) {
                    case 1:
                        comm[bCount++] = HARTPacket.HPExpBytes[0];
                        break;
                    case 2:
                        comm[bCount++] = HARTPacket.HPExpBytes[0];
                        comm[bCount++] = HARTPacket.HPExpBytes[1];
                        break;
                    case 3:
                        comm[bCount++] = HARTPacket.HPExpBytes[0];
                        comm[bCount++] = HARTPacket.HPExpBytes[1];
                        comm[bCount++] = HARTPacket.HPExpBytes[2];
                        break;
                    // do nothing for zero byte case
                    case -1:
                        return false; // can't happen...
                }
                // A command number above 255 placed directly in HPCommand goes out as the 0x1F
                // flag; the HART_Comnd setter already stores the flag and puts the number in the
                // data bytes.
                if (HARTPacket.HPCommand > MAX_COMMAND_BYTES)
                    comm[bCount++] = COMMAND_NUMBER_EXPANSION_FLAG;
                else
                    comm[bCount++] = (byte)HARTPacket.HPCommand;
                // The byte count is written as stored, and data is copied from HPData up to that
                // count.
                comm[bCount++] = HARTPacket.HPDataByteCount;
                for (int ptr = 0; ptr < HARTPacket.HPDataByteCount; ptr++)
                    comm[bCount++] = HARTPacket.HPData[ptr];
                HARTPacket.HPCheckByte = comm[HARTPacket.HPPreambleBytes]; // account for preamble #
                // The XOR starts at the delimiter, just after the preamble, and runs through the
                // last data byte. Example: with 4 preamble bytes, delimiter 02, polling address
                // 00, command 00 and count 00 give 02^00^00^00 = 0x02, so the frame is FF FF FF FF
                // 02 00 00 00 02, nine bytes.
                for (int arrayPtr = HARTPacket.HPPreambleBytes + 1; arrayPtr < bCount; arrayPtr++)
                    HARTPacket.HPCheckByte = (byte)(HARTPacket.HPCheckByte ^ comm[arrayPtr]);
                // The check byte is appended last, and bCount, now counting preamble and check
                // byte, becomes HPPacketBytes.
                comm[bCount++] = HARTPacket.HPCheckByte;
                HARTPacket.CalculatedCheckByte = HARTPacket.HPCheckByte;
                HARTPacket.HPPacketBytes = bCount;
                HARTPacket.HPValidPacket = true;
                HARTPacket.HPPacketRcvd = false;
                return HARTPacket.HPValidPacket;
            }
            catch {
                HARTPacket.HPValidPacket = false;
                HARTPacket.HPPacketRcvd = false;
                return HARTPacket.HPValidPacket;
            }
        }

        /// <summary>
        /// Feeds one received byte to the frame parser and returns true only for the call whose
        /// check byte matches the XOR of the frame; the next call resets the packet. Bytes must
        /// arrive in wire order, and any exception is swallowed and the current validity returned.
        /// </summary>
        public bool HART_Byte(byte hartbyte) {
            try {
                // Start of a new frame: counters and validity are cleared, while address and data
                // fields are simply overwritten as the frame arrives.
                if (newPacket) {
                    HARTPacket.HPValidPacket = false;
                    HARTPacket.HPPacketRcvd = false;
                    HARTPacket.HPPacketBytes = 0;
                    HARTPacket.HPDataByteCount = 0;
                    HARTPacket.CalculatedCheckByte = 0;
                    HARTPacket.HPPreambleBytes = 0;
                    byteCount = 0;
                }
                newPacket = false;
                // Before the delimiter, 0xFF bytes are counted as preamble and change no state. A
                // non-0xFF byte after fewer than two preamble bytes clears the count and is
                // discarded, so a frame needs at least two 0xFF bytes in front of its delimiter.
                if ((!pastPreamble) && (hartbyte == PREAMBLE_BYTE)) {
                    HARTPacket.HPPreambleBytes += 1;
                    return false;
                }
                else
                    if (HARTPacket.HPPreambleBytes < 2) {
                        HARTPacket.HPPreambleBytes = 0;
                        return false;
                    }
                switch (HPState) {
                    case HART_STATE.Delimiter: // delimiter handling
                        // A delimiter with an unknown frame type is dropped: newPacket makes the
                        // next byte reset the counters, and pastPreamble stays false so the search
                        // for a preamble starts over.
                        if (((hartbyte & ADDR_FRAME_TYPE_MASK) != FRAME_TYPE_BACK)
                        && ((hartbyte & ADDR_FRAME_TYPE_MASK) != FRAME_TYPE_STX)
                        && ((hartbyte & ADDR_FRAME_TYPE_MASK) != FRAME_TYPE_ACK))
                            newPacket = true;
                        else {
                            // From here on, 0xFF bytes are frame content, not preamble.
                            pastPreamble = true;
                            HARTPacket.HPDelimiter = hartbyte;
                            // Determine whether polling or unique address, then move to next state
                            if ((HARTPacket.HPDelimiter & ADDR_TYPE_MASK) == POLLING_ADDR)
                                HPState = HART_STATE.PollAddr;
                            else {
                                byteCount = 0;
                                HPState = HART_STATE.UniqueAddr;
                            }
                            // BACK and ACK frames set HPBurstMode; nothing in this class clears it
                            // after the constructor.
                            switch (HART_FrameType()) {
                                case HART_FRAME_TYPE.BACK:
                                case HART_FRAME_TYPE.ACK:
                                    HARTPacket.HPBurstMode = true;
                                    break;
                            }
                        }
                        break;
                    case HART_STATE.PollAddr: // polling address handling
                        HARTPacket.HPPollingAddr = hartbyte;
                        // Bit 6 of the polling byte also flags burst mode.
                        if (HART_BurstMode())
                            HARTPacket.HPBurstMode = true;
                        byteCount = 0;
                        if (HART_ExpByteCount == 0)
                            HPState = HART_STATE.Command;
                        else HPState = HART_STATE.ExpansionBytes;
                        break;
                    // Collects ManufID, DeviceType, MSB, SecondMSB and LSB in that order; after
                    // the fifth byte it moves to expansion bytes or the command.
                    case HART_STATE.UniqueAddr: // unique address handling
                        switch (byteCount) {
                            case 0: HARTPacket.HPUniqueAddr.ManufID = hartbyte; break;
                            case 1: HARTPacket.HPUniqueAddr.DeviceType = hartbyte; break;
                            case 2: HARTPacket.HPUniqueAddr.MSB = hartbyte; break;
                            case 3: HARTPacket.HPUniqueAddr.SecondMSB = hartbyte; break;
                            case 4: HARTPacket.HPUniqueAddr.LSB = hartbyte; break;
                        }
                        if (++byteCount >= MAX_UNIQUE_ADDR_BYTES) {
                            byteCount = 0;
                            if (HART_ExpByteCount == 0)
                                HPState = HART_STATE.Command;
                            else HPState = HART_STATE.ExpansionBytes;
                            HARTPacket.HPPollingBurstAddr = 0; // fake out any differences between burst/poll ADDRs
                            // Files the received address by frame type: BACK and ACK frames into
                            // HPUniqueBurstAddr, STX frames into the primary or secondary master
                            // slot by ManufID bit 7.
                            switch (HART_FrameType()) {
                                case HART_FRAME_TYPE.BACK:
                                case HART_FRAME_TYPE.ACK:
                                    HARTPacket.HPUniqueBurstAddr = HARTPacket.HPUniqueAddr;
                                    break;
                                case HART_FRAME_TYPE.STX:
                                    if (HART_MasterType() == MASTER_TYPE.Primary)
                                        HARTPacket.HPUniquePrimaryAddr = HARTPacket.HPUniqueAddr;
                                    else HARTPacket.HPUniqueSecondaryAddr = HARTPacket.HPUniqueAddr;
                                    break;
                            }
                        }
                        break;
                    case HART_STATE.ExpansionBytes: // expansion bytes
                        // Stores into HPExpBytes, which must hold 3 entries; the state moves on
                        // once byteCount reaches the delimiter's count, and at MAX_EXPANSION_BYTES
                        // at the latest.
                        HARTPacket.HPExpBytes[byteCount++] = hartbyte;
                        if (byteCount >= HART_ExpByteCount)
                            HPState = HART_STATE.Command;
                        if (byteCount >= MAX_EXPANSION_BYTES)
                            HPState = HART_STATE.Command;
                        break;
                    case HART_STATE.Command: // command handling
                        HARTPacket.HPCommand = hartbyte;
                        HPState = HART_STATE.ByteCount;
                        break;
                    case HART_STATE.ByteCount: // number of data bytes
                        // A zero byte count skips the Data state and goes straight to the check
                        // byte.
                        HARTPacket.HPDataByteCount = hartbyte;
                        if (HARTPacket.HPDataByteCount > 0) {
                            byteCount = 0;
                            HPState = HART_STATE.Data;
                        }
                        else
                            HPState = HART_STATE.CheckByte;
                        break;
                    case HART_STATE.Data: // status and data
                        // HPData holds 256 entries after construction, so any count up to 255
                        // fits.
                        HARTPacket.HPData[byteCount++] = hartbyte;
                        if (byteCount >= HARTPacket.HPDataByteCount)
                            HPState = HART_STATE.CheckByte;
                        break;
                    case HART_STATE.CheckByte: // check byte handling
                        HARTPacket.HPCheckByte = hartbyte;
                        // At this point CalculatedCheckByte covers every byte from the delimiter
                        // to the last data byte, because the XOR below runs after this comparison.
                        if (HARTPacket.HPCheckByte == HARTPacket.CalculatedCheckByte)
                            HARTPacket.HPValidPacket = true;
                        else
                            HARTPacket.HPValidPacket = false;
                        // The frame ends here whatever the comparison says, and the parser goes
                        // back to waiting for preamble and delimiter.
                        HARTPacket.HPPacketRcvd = true;
                        newPacket = true; // set so resets next Byte cycle
                        pastPreamble = false;
                        HPState = HART_STATE.Delimiter;
                        break;
                }
                // Running XOR of every byte after the preamble; HPPacketBytes is 0 only for the
                // delimiter, which seeds it. Example: for 02 00 00 00 and then check byte 02, the
                // value stays 0x02 and matches. A matching check byte is not folded in afterwards;
                // a mismatching one is.
                if (!HARTPacket.HPValidPacket) {
                    if (HARTPacket.HPPacketBytes == 0)
                        HARTPacket.CalculatedCheckByte = hartbyte;
                    else HARTPacket.CalculatedCheckByte = (byte)(HARTPacket.CalculatedCheckByte ^ hartbyte);
                }
                // Counts bytes from the delimiter onward; preamble and discarded bytes return
                // before reaching this line.
                HARTPacket.HPPacketBytes++;
            }
            catch {
                return HARTPacket.HPValidPacket;
            }
            return HARTPacket.HPValidPacket;
        }

        /// <summary>
        /// True when the next byte given to HART_Byte will be taken as the check byte.
        /// </summary>
        public bool HART_CheckByteNext() {
            return (HPState == HART_STATE.CheckByte) ? true : false;
        }

        /// <summary>
        /// Formats a valid packet on one line: a '#' per preamble byte, the frame type, an address
        /// block, expansion bytes, command, status for ACK/BACK, data and the check byte. Returns
        /// an empty string for an invalid packet or if formatting throws. Example: the nine-byte
        /// frame shown above formats as "####(STX)[ C 00 ]:02" followed by CR LF.
        /// </summary>
        public override string ToString() {
            int i = 0;
            int j = 0;
            string tmp = "";

            try {
                if (HARTPacket.HPValidPacket == false)
                    return "";
                for (i = 0; i < HARTPacket.HPPreambleBytes; i++)
                    tmp += "#";
                switch (HART_FrameType()) {
                    case HART_FRAME_TYPE.ACK: tmp += "(ACK)"; break;
                    case HART_FRAME_TYPE.BACK: tmp += "(BACK)"; break;
                    case HART_FRAME_TYPE.STX: tmp += "(STX)"; break;
                    default: tmp += "(???)"; break;
                }
                if (HART_AddrType() == HART_ADDR_TYPE.Polling) {
                    // A polling address of zero prints no address block; otherwise P or S for the
                    // master bit, B for burst, and the low six bits in hex.
                    if (HARTPacket.HPPollingAddr != 0) {
                        tmp += "[";
                        if (HART_MasterType() == MASTER_TYPE.Primary)
                            tmp += " P";
                        else tmp += " S";
                        if (HART_BurstMode())
                            tmp += "B";
                        tmp += Hexify((byte)(HARTPacket.HPPollingAddr & POLLING_ADDR_MASK));
                        tmp += " ]";
                    }
                }
                else {
                    // Unique addresses print master and burst flags, the manufacturer bits, the
                    // device type and the device identifier as six hex digits.
                    tmp += "[";
                    if (HART_MasterType() == MASTER_TYPE.Primary)
                        tmp += " P";
                    else tmp += " S";
                    if (HART_BurstMode())
                        tmp += "B ";
                    else tmp += " ";
                    tmp += Hexify((byte)(HARTPacket.HPUniqueAddr.ManufID & MANUFACTURER_MASK));
                    tmp += " DT " + Hexify(HARTPacket.HPUniqueAddr.DeviceType);
                    tmp += " ID  " + Hexify(HARTPacket.HPUniqueAddr.UniqueDeviceIdentifier, 3);
                    tmp += " ]";
                }
                switch (HART_ExpByteCount) {
                    case 1:
                        tmp += "[ " + Hexify(HARTPacket.HPExpBytes[0]);
                        tmp += " ]";
                        break;
                    case 2:
                        tmp += "[ " + Hexify(HARTPacket.HPExpBytes[0]);
                        tmp += " " + Hexify(HARTPacket.HPExpBytes[1]);
                        tmp += " ]";
                        break;
                    case 3:
                        tmp += "[ " + Hexify(HARTPacket.HPExpBytes[0]);
                        tmp += " " + Hexify(HARTPacket.HPExpBytes[1]);
                        tmp += " " + Hexify(HARTPacket.HPExpBytes[2]);
                        tmp += " ]";
                        break;
                    // don't do anything for zero exp bytes
                    case -1:
                        tmp += "[BAD EXP]";
                        return "";
                }
                // extended command number
                if (HARTPacket.HPCommand > MAX_COMMAND_BYTES)
                    tmp += "[ C " + Hexify(HARTPacket.HPCommand, 4) + " ]";
                else
                    tmp += "[ C " + Hexify((byte)HARTPacket.HPCommand) + " ]";
                // For ACK and BACK frames the first two data bytes are shown as status and the
                // data listing starts at index 2; STX frames list data from index 0.
                j = 0;
                if (HART_FrameType() != HART_FRAME_TYPE.STX) {
                    tmp += "[ S " + Hexify(HARTPacket.HPData[0]) + Hexify(HARTPacket.HPData[1]) + " ]";
                    j = 2;
                }
                if (HARTPacket.HPDataByteCount > 0) {
                    tmp += "[ D ";
                    for (i = j; i < HARTPacket.HPDataByteCount; i++) {
                        if (i != 0)
                            tmp += " ";
                        tmp += Hexify(HARTPacket.HPData[i]);
                    }
                    tmp += " ]";
                }
                // A mismatch prints the received and calculated check bytes separated by a slash,
                // such as ":02/03".
                if (HARTPacket.HPCheckByte == HARTPacket.CalculatedCheckByte)
                    tmp += ":" + Hexify(HARTPacket.HPCheckByte) + "\r\n";
                else
                    tmp += ":" + Hexify(HARTPacket.HPCheckByte) + "/" + Hexify(HARTPacket.CalculatedCheckByte) + "\r\n";
                return tmp;
            }
            catch {
                return "";
            }
        }

        ////////////////////////////////////////////////////////////////////
        // HART communication port functions
        ////////////////////////////////////////////////////////////////////
        private byte[] CreateCommand(int preamble, byte delimiter, byte command, out int length) {
            // Builds a minimal polling-address frame in a separate instance and returns its
            // 1000-byte buffer, with the used length in length. Order matters: HART_Command()
            // resets to a unique-address delimiter, the delimiter is then set, and
            // HART_PollingAddr = 0 clears bit 7 again. For preamble 4, delimiter 2 and command 0
            // it yields FF FF FF FF 02 00 00 00 02 with length 9.
            byte[] baCommand;
            HART_Protocol hartCommand;

            hartCommand = new HART_Protocol();
            baCommand = new byte[1000];
            hartCommand.HART_Command();
            hartCommand.HART_PreambleBytes = preamble;
            hartCommand.HART_Delimiter = delimiter;
            hartCommand.HART_PollingAddr = 0;
            hartCommand.HART_Comnd = command;
            hartCommand.HART_Command(ref baCommand);
            length = hartCommand.HART_PacketBytes;
            return baCommand;
        }

        public string ComPortName {
            get {
                return comPort;
            }
        }

        /// <summary>
        /// Opens the port at 1200 baud (64 for a USB modem), odd parity, 8 data bits and one stop
        /// bit, creates HARTComm for it and routes port errors to it. Returns false if a port is
        /// already held; each listed exception is printed, the port closed and false returned.
        /// </summary>
        public bool HART_Open(string comPort, bool monitorMode, bool USBModem) {
            int loopCnt = 0;
            try {
                if (serialPortHART != null)
                    return false;
                this.comPort = comPort;
                if (USBModem) // no speed for USB
                    serialPortHART = new SerialPort(comPort, 64, Parity.Odd, 8, StopBits.One);
                else
                    serialPortHART = new SerialPort(comPort, 1200, Parity.Odd, 8, StopBits.One);
                serialPortHART.DtrEnable = true;
                serialPortHART.RtsEnable = true;
                serialPortHART.Handshake = Handshake.None;
                HARTComm = new HART_Comm(serialPortHART);
                serialPortHART.ErrorReceived += new SerialErrorReceivedEventHandler(HARTComm.serialPortHART_ErrorReceived);
                serialPortHART.ReadBufferSize = 2; // basically clearing input buffer - one or two characters braoght in
                serialPortHART.Open();
                // Polls IsOpen up to 15 times, 100 ms apart, so 1.5 s at most; the method returns
                // true even if the port has not reported open by then.
                while (!serialPortHART.IsOpen && (loopCnt++ < 15))
                    Thread.Sleep(100);
                HARTComm.Monitor = monitorMode;
                // WriteTimeout makes a blocked Write throw TimeoutException, which the send
                // methods turn into HART_SEND.Unknown.
                serialPortHART.WriteTimeout = HART_Protocol.WRITE_TIMEOUT;
                return true;
            }
            catch (ArgumentNullException argNullEx) {
                Console.WriteLine(argNullEx.ToString());
                HART_Close();
                return false;
            }
            catch (ArgumentOutOfRangeException argOutOfRangeEx) {
                Console.WriteLine(argOutOfRangeEx.ToString());
                HART_Close();
                return false;
            }
            catch (ArgumentException argEx) {
                Console.WriteLine(argEx.ToString());
                HART_Close();
                return false;
            }
            catch (InvalidOperationException invalidOpEx) {
                Console.WriteLine(invalidOpEx.ToString());
                HART_Close();
                return false;
            }
            catch (UnauthorizedAccessException unauthorizedAccEx) {
                Console.WriteLine(unauthorizedAccEx.ToString());
                HART_Close();
                return false;
            }
            catch (System.IO.IOException ioEx) {
                Console.WriteLine(ioEx.ToString());
                HART_Close();
                return false;
            }
        }

        /// <summary>
        /// Flushes both buffers before and after HARTComm.Done, then closes the port and waits 250
        /// ms. The finally block nulls the port and HARTComm whatever happens, so HART_Open can run
        /// again; false is returned only if one of the caught exceptions occurred.
        /// </summary>
        public bool HART_Close() {
            try {
                if ((serialPortHART != null) && serialPortHART.IsOpen)
                {
                    serialPortHART.DiscardInBuffer();
                    serialPortHART.DiscardOutBuffer();
                    HARTComm.Done(); // shuts down modems and threads
                    serialPortHART.DiscardInBuffer();
                    serialPortHART.DiscardOutBuffer();
                    serialPortHART.Close();
                    Thread.Sleep(250);
                    // needed on slower machines
                }
                // Also reached when the port was never opened or is already closed, so HARTComm is
                // shut down in that case too.
                if (HARTComm != null)
                    HARTComm.Done();
                return true;
            }
            catch (NullReferenceException) {
                return false;
            }
            catch (InvalidOperationException) {
                return false;
            }
            catch (ArgumentNullException) {
                return false;
            }
            catch (ArgumentException)  {
                return false;
            }
            catch (System.IO.IOException)  {
                return false;
            }
            finally {
                HARTComm = null;
                serialPortHART = null;
            }
        }

        /// <summary>
        /// False when no port is held; exceptions of the two caught types from IsOpen also give
        /// false.
        /// </summary>
        public bool HART_IsOpen {
            get {
                try {
                    return (serialPortHART == null) ? false
                        : serialPortHART.IsOpen;
                }
                catch (ArgumentNullException) {
                    return false;
                }
                catch (ArgumentException) {
                    return false;
                }
            }
        }

        /// <summary>
        /// Raised repeatedly while the send methods wait; with no handler attached they sleep 9 or
        /// 10 ms instead, so a handler takes over the pacing of those loops.
        /// </summary>
        public event _HARTProtocolEvents_OnDelayEventHandler OnDelay;

        /// <summary>
        /// With returnImmediately the single attempt's result is returned as is. Otherwise up to
        /// MAX_HART_SEND_TRIES + 1 attempts are made: ResponseReceived and Unknown end at once,
        /// Timeout or any other result leads to another try, and after the last one Timeout is
        /// returned.
        /// </summary>
        public HART_SEND HART_Send(byte[] commandBytes, int commandLength, bool returnImmediately, HART_Protocol.MASTER_TYPE masterType) {
            if (returnImmediately)
                return HART_SendOnce(commandBytes, commandLength, returnImmediately, masterType);
            else {
                for (int tries = 0; tries < (HART_Protocol.MAX_HART_SEND_TRIES + 1); tries++) {
                    switch (HART_SendOnce(commandBytes, commandLength, returnImmediately, masterType)) {
                        case HART_SEND.Unknown:
                            return HART_SEND.Unknown;
                        case HART_SEND.ResponseReceived:
                            return HART_SEND.ResponseReceived;
                        case HART_SEND.Timeout: break;
                    }
                }
                return HART_SEND.Timeout;
            }
        }

        /// <summary>
        /// One master request: waits for HARTComm to allow sending, raises RTS, writes the frame,
        /// waits its transmission time, then sets the bus state to Slave and drops RTS before
        /// polling HARTComm for a valid response. On success HARTPacket becomes the response
        /// packet. Returns Unknown if the port is missing or closed, or if a write times out.
        /// </summary>
        public HART_SEND HART_SendOnce(byte[] commandBytes, int commandLength, bool returnImmediately, HART_Protocol.MASTER_TYPE masterType) {
            timeBeginPeriod(1);

            try {
                if (serialPortHART == null) return HART_SEND.Unknown;
                if (serialPortHART.IsOpen == false) return HART_SEND.Unknown;
                HARTComm.HART_Switch = HART_Comm.HART_Device.HART;
                HARTComm.HARTRcvdMsg.HARTPacket.HPValidPacket = false;
                HARTComm.HARTResponseMsg.HARTPacket.HPValidPacket = false;

                // Timeout here means the request never went out; HART_Send then retries.
                if (!HARTComm.waitToSend()) return HART_SEND.Timeout;

                serialPortHART.RtsEnable = true;
                HARTComm.MasterMode = masterType;
                DateTime writeReadyTime = HARTComm.hpt.Now;
                serialPortHART.Write(commandBytes, 0, commandLength);
                int wait;
                // Busy-waits until the driver output buffer is empty; the next loop then waits
                // (CHAR_TIMES * commandLength + CHAR_SEND_ADD_TIME + WRITE_TIMEOUT) /
                // MICROSECONDS_PER_MILLISECOND milliseconds from the write, a time that grows with
                // the frame length, and RTS is dropped only after that.
                do {
                    wait = serialPortHART.BytesToWrite;
                } while (wait > 0);
                TimeSpan ts;

                do {
                    if (OnDelay != null) OnDelay(this);
                    else Thread.Sleep(9);
                    ts = HARTComm.hpt.Now - writeReadyTime;
                } while ((ts.Seconds * 1000 + ts.Milliseconds) <
                    ((HART_Comm.CHAR_TIMES * commandLength + HART_Comm.CHAR_SEND_ADD_TIME + WRITE_TIMEOUT) / HART_Comm.MICROSECONDS_PER_MILLISECOND));

                // The bus is handed to the slave only after the request has had its full
                // transmission time.
                HARTComm.HART_NewState(HART_Comm.HART_BUS_STATE.Slave, 0);
                serialPortHART.RtsEnable = false;
                // With returnImmediately no reply is awaited and the result is Unknown rather than
                // Timeout, which HART_Send passes straight back.
                if (returnImmediately) return HART_SEND.Unknown;
                writeReadyTime = HARTComm.hpt.Now;
                DateTime requestDataTime = HARTComm.hpt.Now;
                // Waits for HARTComm.ValidPacket. writeReadyTime moves forward whenever
                // HARTComm.LastResponse is newer, so the 256 ms (MAX_DATA) quiet limit counts from
                // the latest activity, while requestDataTime caps the whole wait at 1500 ms.
                // Sleeping or OnDelay only starts once 10 ms have passed since writeReadyTime.
                while ((HARTComm.ValidPacket == false)) {
                    if (HARTComm.LastResponse > writeReadyTime)
                        writeReadyTime = HARTComm.hpt.Now;
                    ts = HARTComm.hpt.Now - writeReadyTime;
                    // give time for response (including multiple responses) from slave)
                    if ((ts.Seconds >= 0) && (((ts.Seconds * 1000 + ts.Milliseconds)) > MAX_DATA)) {
                        if (HARTComm.ValidPacket) break;
                        return HART_SEND.Timeout;
                    }
                    ts = HARTComm.hpt.Now - requestDataTime;
                    if ((ts.Seconds * 1000 + ts.Milliseconds > 1500) && (!HARTComm.ValidPacket))
                        return HART_SEND.Timeout;
                    ts = HARTComm.hpt.Now - writeReadyTime;
                    if ((ts.Seconds * 1000 + ts.Milliseconds) > 10) {
                        if (OnDelay != null) OnDelay(this);
                        else Thread.Sleep(10);
                    }
                }
                // The response packet HARTComm assembled replaces this instance's packet, so the
                // HART_ properties now describe the reply.
                HARTPacket = HARTComm.HARTResponseMsg.HARTPacket;
                return HART_SEND.ResponseReceived;
            }
            catch (TimeoutException) {
                return HART_SEND.Unknown; // looping problem!
            }
            finally {
                // Runs on every exit, including the early returns, balancing timeBeginPeriod(1).
                timeEndPeriod(1);
            }
        }

        /// <summary>
        /// Sent is only returned by HART_SendResponse; ACK is another name for ResponseReceived, so
        /// both compare equal.
        /// </summary>
        public enum HART_SEND {
            Unknown = 0,
            ResponseReceived = 1,
            Timeout = 2,
            Sent = 3,
            ACK = ResponseReceived,
        }

        /// <summary>
        /// Sends a text command to the modem and collects its reply lines. HARTComm is switched to
        /// MODEM mode with its line buffer reset, the method spins until MasterTimeToSend, writes
        /// the string and waits for a pause of 400 ms in received modem characters or a few seconds
        /// after the write. It then switches back to HART and returns the lines up to the first
        /// null, or null if there are none or anything throws.
        /// </summary>
        public string[] HART_Modem_Send(string modemCommand) {
            try {
                HARTComm.HART_Switch = HART_Comm.HART_Device.MODEM;
                HARTComm.StringModemLine = 0;
                HARTComm.StringChars = 0;
                HARTComm.StringModemBuff[0] = null;
                // force default value for manager
                HARTComm.LastCharModemRxTime = HARTComm.hpt.Now;
                HARTComm.HARTRcvdMsg.HARTPacket.HPValidPacket = false;
                // Busy loop with no sleep or timeout; it ends only when HARTComm reports it is
                // time to send.
                while (!HARTComm.MasterTimeToSend) { }

                serialPortHART.Write(modemCommand);
                DateTime writeReadyTime = HARTComm.hpt.Now;
                TimeSpan ts;
                do {
                    if (OnDelay != null) OnDelay(this);
                    else Thread.Sleep(10);
                    ts = HARTComm.hpt.Now - writeReadyTime;
                    if (ts.Seconds > 3)
                        break;
                    ts = HARTComm.hpt.Now - HARTComm.LastCharModemRxTime;
                } while ((ts.Seconds < 0) || (ts.Milliseconds < 400));
                // HARTComm goes back to HART mode before the lines are copied.
                HARTComm.HART_Switch = HART_Comm.HART_Device.HART;
                int line;
                // Counts consecutive non-null lines up to StringModemLine; the copy below takes
                // exactly those.
                for (line = 0; line < HARTComm.StringModemLine; line++)
                {
                    if (HARTComm.StringModemBuff[line] == null)
                        break;
                }
                if (line == 0) return null;
                string[] results = new string[line];
                for (int x = 0; x < line; x++)
                    results[x] = HARTComm.StringModemBuff[x];
                return results;
            }
            catch (Exception) {
                return null;
            }
        }

        ////////////////////////////////////////////////////////////////////
        // Emulator support
        ////////////////////////////////////////////////////////////////////
        public HART_SEND HART_SendResponse(byte[] commandBytes, int commandLength, UniqueAddrField slaveAddr) {
            // Emulator reply: waits until HARTComm allows a response, raises RTS, writes the frame
            // and waits the same length-scaled transmission time as HART_SendOnce, then sets the
            // bus state to Unknown and drops RTS. No reply is awaited; the result is Sent, Timeout
            // if responding was never allowed, or Unknown if the port is missing, closed or a
            // write timed out.
            timeBeginPeriod(1);
            try {
                if (serialPortHART == null) return HART_SEND.Unknown;
                if (serialPortHART.IsOpen == false) return HART_SEND.Unknown;
                HARTComm.HARTRcvdMsg.HARTPacket.HPValidPacket = false;
                if (!HARTComm.waitToRespond()) return HART_SEND.Timeout;
                serialPortHART.RtsEnable = true;

                DateTime writeReadyTime = HARTComm.hpt.Now;
                serialPortHART.Write(commandBytes, 0, commandLength);
                int wait;
                do {
                    wait = serialPortHART.BytesToWrite;
                } while (wait > 0);
                TimeSpan ts;
                do {
                    if (OnDelay != null) OnDelay(this);
                    else Thread.Sleep(9);
                    ts = HARTComm.hpt.Now - writeReadyTime;
                } while (((ts.Seconds * 1000 + ts.Milliseconds))
                    < ((HART_Comm.CHAR_TIMES * commandLength + HART_Comm.CHAR_SEND_ADD_TIME + WRITE_TIMEOUT) / HART_Comm.MICROSECONDS_PER_MILLISECOND));
                HARTComm.HART_NewState(HART_Comm.HART_BUS_STATE.Unknown, 0);
                serialPortHART.RtsEnable = false;
                return HART_SEND.Sent;
            }
            catch (TimeoutException) {
                return HART_SEND.Unknown; // looping problem!
            }
            finally {
                timeEndPeriod(1);
            }
        }

        ////////////////////////////////////////////////////////////////////
        // Unit Test!
        ////////////////////////////////////////////////////////////////////
        public bool HART_Protocol_UnitTest() {
            // Self-test that returns false at the first failing check: hex formatting, a
            // build-and-parse round trip for a polling and a unique-address frame, ASCII packing,
            // byte array comparison, address properties and the date and time helpers.
            int length = 0;

            // Test hexify of 1, 2 and 3 bytes
            if (Hexify((byte)0xA5) != "A5")
                return false;
            if (Hexify((byte)0x9F) != "9F")
                return false;
            if (Hexify(0xff99aa, 3) != "FF99AA")
                return false;
            if (Hexify(0x31FF99AA, 4) != "31FF99AA")
                return false;
            if (Hexify(0x3F, 1) != "3F")
                return false;

            // create command for parsing test
            byte[] baTest = CreateCommand(4, 2, 0, out length);
            // ParseCommand feeds the nine-byte frame from CreateCommand to a fresh parser, which
            // must report a matching check byte.
            if (!ParseCommand(baTest, length))
                return false;

            // build unique address command
            HART_Protocol commandTest = new HART_Protocol();
            baTest = new byte[1000];
            ASCIIEncoding aEnc = new ASCIIEncoding();

            commandTest.HART_Command();
            commandTest.HART_PreambleBytes = 20;
            // 0xE2 means unique addressing (bit 7), three expansion bytes (0x60) and STX (2);
            // HART_UniqueAddrSet and the three-byte HART_ExpBytes keep these bits.
            commandTest.HART_Delimiter = 0xe2;
            commandTest.HART_UniqueAddrSet(0x10, 0x20, 0x30, 0x40, 0x50);
            commandTest.HART_ExpBytes = aEnc.GetBytes("123");
            // 0x28 is below 256, so it is stored as a plain command byte.
            commandTest.HART_Comnd = 0x28;
            commandTest.HART_Data = aEnc.GetBytes("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
            // The frame is 20 preamble + delimiter + 5 address + 3 expansion + command + count +
            // 26 data + check byte = 58 bytes.
            commandTest.HART_Command(ref baTest);
            length = commandTest.HART_PacketBytes;

            // test command
            if (!ParseCommand(baTest, length))
                return false;

            // Test ASCII Packing/Unpacking
            int iLen = 6;
            byte[] baASCII = new byte[100];
            char[] caASCII;

            baASCII[0] = 0x2C;
            baASCII[1] = 0x32;
            baASCII[2] = 0x1F;
            baASCII[3] = 0xDF;
            baASCII[4] = 0x0E;
            baASCII[5] = 0x65;

            // Six packed bytes must unpack to the eight characters checked below.
            HART_Util.UnpackAscii(iLen, baASCII, out caASCII);
            if ((caASCII[0] != 'K') || (caASCII[1] != 'C') || (caASCII[2] != 'H')
                || (caASCII[3] != '_') || (caASCII[4] != '7') || (caASCII[5] != '0')
                || (caASCII[6] != '9') || (caASCII[7] != '%'))
                return false;

            // Packing twelve characters gives (12 / 4) * 3 = 9 bytes, which must unpack back to
            // the same text.
            HART_Util.PackAscii("HELLO.WORLD?".Length, "HELLO.WORLD?", out baASCII);
            HART_Util.UnpackAscii((("HELLO.WORLD?".Length / 4) * 3), baASCII, out caASCII);
            if ((caASCII[0] != 'H') || (caASCII[1] != 'E') || (caASCII[2] != 'L')
            || (caASCII[3] != 'L') || (caASCII[4] != 'O') || (caASCII[5] != '.')
            || (caASCII[6] != 'W') || (caASCII[7] != 'O') || (caASCII[8] != 'R')
            || (caASCII[9] != 'L') || (caASCII[10] != 'D') || (caASCII[11] != '?'))
                return false;

            // Test byte array comparision
            byte[] b1 = new byte[10];
            byte[] b2 = new byte[10];

            for (int i = 0; i < 10; i++)
                b1[i] = b2[i] = Convert.ToByte(i);
            if (!HART_Util.byteArrayCompare(b1, b2))
                return false;
            // Changing one element must make the comparison fail.
            b2[4] = 99;
            if (HART_Util.byteArrayCompare(b1, b2))
                return false;

            // Test address settings
            commandTest.HART_PollingAddr = 0x87;
            // For 0x87 the getter masks to 0x07, the setter has cleared delimiter bit 7 so
            // addressing is Polling, and bit 7 of the stored byte makes the master Primary; 0x04
            // must give Secondary.
            if ((commandTest.HART_PollingAddr != 0x07)
                || (commandTest.HART_AddrType() != HART_Protocol.HART_ADDR_TYPE.Polling)
                || (commandTest.HART_MasterType() != HART_Protocol.MASTER_TYPE.Primary))
                return false;
            commandTest.HART_PollingAddr = 0x04;
            if ((commandTest.HART_PollingAddr != 0x04)
                || (commandTest.HART_AddrType() != HART_Protocol.HART_ADDR_TYPE.Polling)
                || (commandTest.HART_MasterType() != HART_Protocol.MASTER_TYPE.Secondary))
                return false;
            commandTest.HART_PollingAddr = 0x8A;
            if ((commandTest.HART_PollingAddr != 0x0A)
                || (commandTest.HART_AddrType() != HART_Protocol.HART_ADDR_TYPE.Polling)
                || (commandTest.HART_MasterType() != HART_Protocol.MASTER_TYPE.Primary))
                return false;

            // Time & Date Tests
            HARTDate testDate = new HARTDate(5, 20, 1979);
            string s;
            byte d, m;
            int y;
            s = testDate.HARTBreakoutDate4Y(out d, out m, out y);
            if ((d != 5) || (m != 20) || (y != 1979))
                return false;
            if (s != "20/05/1979")
                return false;
            testDate = new HARTDate(12, 5, 2007);
            s = testDate.HARTBreakoutDate4Y(out d, out m, out y);
            if ((d != 12) || (m != 5) || (y != 2007))
                return false;
            if (s != "05/12/2007")
                return false;
            HARTTime testTime = new HARTTime(5, 14, 26);
            byte h, mm, se;
            string t;
            t = testTime.HARTBreakoutTime(out h, out mm, out se);
            if ((h != 5) || (mm != 14) || (se != 26))
                return false;
            if (t != "05:14:26")
                return false;
            testTime.Set(0, 0, 0, 160); // 160 x 1/32 = 5 secs
            ushort tt;
            t = testTime.HARTBreakoutTime(out h, out mm, out se, out tt);
            if ((h != 0) || (mm != 0) || (se != 0) || (tt != 5))
                return false;
            testTime = new HARTTime(14, 5, 8, 320u);
            t = testTime.HARTBreakoutTime(out h, out mm, out se, out tt);
            if ((h != 14) || (mm != 5) || (se != 8) || (tt != 320))
                return false;
            testTime = new HARTTime(14, 5, 8, (byte)32);
            byte[] dummy2 = testTime.Serialize();
            if (dummy2.Length != 4)
                return false;
            if ((dummy2[0] != 14) || (dummy2[1] != 5) || (dummy2[2] != 8) || (dummy2[3] != 32))
                return false;
            // Serialize must return the four constructor values in order, and FlipBytes the same
            // four in reverse.
            dummy2 = testTime.FlipBytes;
            if ((dummy2[0] != 32) || (dummy2[1] != 8) || (dummy2[2] != 5) || (dummy2[3] != 14))
                return false;
            return true;
        }

        /// <summary>
        /// Feeds bytes one at a time to a fresh parser and stops at the first that completes a
        /// frame with a matching check byte; false if none does within receivedCnt bytes.
        /// </summary>
        private bool ParseCommand(byte[] buff, int receivedCnt) {
            int preamCnt;
            HART_Protocol hartParse = new HART_Protocol();
            for (preamCnt = 0; preamCnt < receivedCnt; preamCnt++) {
                if (hartParse.HART_Byte(buff[preamCnt])) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Values differ from the delimiter codes: ACK is 3 here but 6 on the wire, so
        /// HART_FrameType does the conversion.
        /// </summary>
        public enum HART_FRAME_TYPE {
            Undefined = 0,
            BACK = 1,
            STX = 2,
            ACK = 3
        }

        public enum HART_ADDR_TYPE {
            Undefined = 0,
            Polling = 1,
            Unique = 2
        }

        public enum HART_PHY_LAYER_TYPE {
            Undefined = 0,
            Asynchronous = 1,
            Synchronous = 2
        }

        /// <summary>
        /// Holds one frame field by field plus parse and build bookkeeping; being a struct, a copy
        /// of it copies the fields but still refers to the same HPExpBytes and HPData arrays.
        /// </summary>
        public struct HART_Packet {
            public byte HPDelimiter;
            public byte HPPollingAddr;
            /// <summary>
            /// Used when delimiter bit 7 is set; HPPollingAddr otherwise.
            /// </summary>
            public UniqueAddrField HPUniqueAddr;
            public byte[] HPExpBytes;
            /// <summary>
            /// An int so that a command number above 255 can be held; on the wire it is a single
            /// byte or the 0x1F flag.
            /// </summary>
            public int HPCommand;
            public byte HPDataByteCount;
            /// <summary>
            /// Status bytes (ACK/BACK) and expanded command bytes are stored here ahead of the
            /// payload.
            /// </summary>
            public byte[] HPData;
            public byte HPCheckByte;
            /// <summary>
            /// Preamble bytes are not part of the check byte.
            /// </summary>
            public int HPPreambleBytes;
            /// <summary>
            /// Full serialized length when built; bytes from the delimiter onward when parsed.
            /// </summary>
            public int HPPacketBytes;
            /// <summary>
            /// XOR from the delimiter to the last data byte, compared with HPCheckByte by
            /// HART_Byte.
            /// </summary>
            public byte CalculatedCheckByte;
            /// <summary>
            /// Declared volatile, so each read fetches the current value instead of one cached by
            /// the compiler or processor.
            /// </summary>
            public volatile bool HPValidPacket;
            public bool HPPacketRcvd;
            // GAP errors on burst mode response (used in slave only)
            public int HPGAPErrors;
            /// <summary>
            /// Set by HART_Byte for BACK and ACK frames or a polling byte with bit 6 set.
            /// </summary>
            public bool HPBurstMode;
            public byte HPPollingBurstAddr;
            public UniqueAddrField HPUniqueBurstAddr;
            public UniqueAddrField HPUniquePrimaryAddr;
            public UniqueAddrField HPUniqueSecondaryAddr;
            public UniqueAddrField HPUniqueSlaveAddr;
        }

        /// <summary>
        /// Primary is 1 and Secondary 0; LINKMASTER is another name for Secondary, and
        /// HART_MasterType never yields Unknown.
        /// </summary>
        public enum MASTER_TYPE : int {
            Unknown = 2,
            Primary = 1,
            Secondary = 0,
            LINKMASTER = Secondary
        }

        public struct HART_TIMING {
            public DateTime messageToSend;
            public DateTime messageReadyToSend;
            public DateTime messageSent;
            public DateTime messageWaitAfterSent;
            public DateTime messageWait;
            public DateTime RxSOM;
            public DateTime RxWait;
        }

        /// <summary>
        /// Signature for OnDelay; the send methods pass this instance as source.
        /// </summary>
        public delegate void _HARTProtocolEvents_OnDelayEventHandler(object source);
    }
}
