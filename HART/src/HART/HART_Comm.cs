/*
 * Turns bytes from a serial port into HART frames and tracks whose turn it is to talk on the bus,
 * so callers know when a master or slave may send. Serial events run a byte-by-byte parser
 * (serialPortHART_DataReceived) that checks the XOR check byte, copies each finished frame into
 * HARTResponseMsg and raises OnReceived for frames it accepts. A background thread (WatchTimeouts)
 * hands the bus to this master after a silence and moves it between Primary and Secondary after
 * timed waits. Both threads share the parser and bus fields under synchronizeVariable. In MODEM
 * mode bytes are instead gathered as text lines into StringModemBuff.
 */
using System;
using System.Runtime.InteropServices;
using System.IO.Ports;
using System.Threading;

namespace HART
{
	public class HART_Comm
	{
		internal const int MICROSECONDS_PER_MILLISECOND = 1000;
		public const int CHAR_TIMES = 9167;
		internal const int MS_CHAR_TIMES = 10;
		internal const int CHAR_SEND_ADD_TIME = 1000;
		/// <summary>
		/// Milliseconds added to masterRT1 in the silence check of WatchTimeouts while burstMode is
		/// set.
		/// </summary>
		public const int STO = 256;
		/// <summary>
		/// Wait in milliseconds passed to HART_NewState; TimeoutProcessing uses it when the bus
		/// passes to the other master.
		/// </summary>
		private const int HOLD = 18;
		public const int RT2 = 73;
		/// <summary>
		/// RT1_P and RT1_S are the silence times in milliseconds used as masterRT1, picked by
		/// MasterMode; after that much silence NoActivity gives the bus to this master.
		/// </summary>
		public const int RT1_P = 302;
		public const int RT1_S = 375;
		/// <summary>
		/// Compared with the milliseconds between two received bytes; a larger gap counts as a gap
		/// error.
		/// </summary>
		public const int GAP_ERROR = 9;
		public const int BT = RT2;
		public const int MAX_PREAMBLE_CHARS = 20;
		/// <summary>
		/// If a non-0xFF byte arrives after this many 0xFF bytes or fewer, the byte is dropped and
		/// the preamble count restarts.
		/// </summary>
		public const int MIN_PREAMBLE_CHARS = 2;
		/// <summary>
		/// Iteration limit of the 1 ms polling loops in waitToSend and waitToRespond.
		/// </summary>
		public const int MAX_MSG_TIME = 2750;
		public enum HART_BUS_STATE { Unknown, Primary, Secondary, Slave, BurstSlave, TimeOut };
		/// <summary>
		/// Records the master and the address of the last STX frame seen, as filled in by
		/// SetNextState.
		/// </summary>
		public struct LAST_STX 
		{ 
			public HART_BUS_STATE lastMaster;
			public HART_Protocol.HART_ADDR_TYPE AddrType;
			public byte PollAddr;
			public UniqueAddrField UniqueAddr; 
		};

		public enum HART_Device { HART, MODEM };

		/// <summary>
		/// Windows multimedia timer calls; they change the system timer resolution, and each
		/// timeBeginPeriod is paired with a timeEndPeriod of the same value.
		/// </summary>
		[DllImport("winmm.dll", EntryPoint="timeBeginPeriod") ]
		internal static extern UInt32 timeBeginPeriod(UInt32 period);
		[DllImport("winmm.dll", EntryPoint="timeEndPeriod") ]
		internal static extern UInt32 timeEndPeriod(UInt32 period);

		private HART_Protocol.MASTER_TYPE masterMode;
		/// <summary>
		/// Turn flags set by HART_NewState and NoActivity and read through the public properties;
		/// volatile because the serial event thread, the watcher thread and callers all read them.
		/// </summary>
		private volatile bool masterTimeToSend = false;
		private volatile bool primaryTimeToSend = false;
		private volatile bool secondaryTimeToSend = false;
		private volatile bool slaveTimeToSend = false;
		private volatile bool burstSlaveTimeToSend = false;
		/// <summary>
		/// When true, the next non-0xFF byte before a delimiter resets all per-frame counters.
		/// </summary>
		private volatile bool newPacket = true;
		/// <summary>
		/// Parser position within a frame; only the serial event thread and HART_BusError change
		/// it.
		/// </summary>
		private HART_Protocol.HART_STATE HPState = HART_Protocol.HART_STATE.Delimiter;
		private volatile bool burstMode = false;
		private volatile bool RxError = false;
		private volatile int  RxErrorCnt = 0;
		
		private byte burstPollingAddr;
		private long burstUniqueAddr;

		/// <summary>
		/// Set on every received byte; while it is set, WatchTimeouts checks for silence longer
		/// than masterRT1.
		/// </summary>
		private bool RxTimeoutFlag;
		/// <summary>
		/// A value above zero starts a timed bus change in WatchTimeouts, measured from
		/// HARTStartTime; zero stops it.
		/// </summary>
		private int HARTTimeout;
		private DateTime lastCharRxTime;
		private DateTime lastCharModemRxTime;
		private DateTime HARTStartTime;

		private HART_BUS_STATE HARTBusState;
		private HART_BUS_STATE HARTPrevState;
		private LAST_STX lastSTX;
		/// <summary>
		/// False while bytes are still preamble; set on a valid delimiter and cleared after the
		/// check byte or on a bus error.
		/// </summary>
		private bool pastPreamble;
		/// <summary>
		/// Position within the current multi-byte field (unique address, expansion bytes or data).
		/// </summary>
		private int byteCount;
		internal volatile bool StopFlag;

		// receive buffer
		private byte[] Buff;
		/// <summary>
		/// HARTRcvdMsg is filled in place by the parser; HARTResponseMsg holds the copy of the last
		/// finished frame that callers read.
		/// </summary>
		public HART_Protocol HARTRcvdMsg;
		public HART_Protocol HARTResponseMsg;
		private bool ValidPacketFrame = false;
		private bool monitorMode = false;
		public System.IO.Ports.SerialPort serialPortHART;
		HART_Device HARTDeviceMode;
		public DateTime lastCharTime;

		public event _HARTCommEvents_OnReceivedEventHandler OnReceived;
		public delegate void _HARTCommEvents_OnReceivedEventHandler(object source);
		/// <summary>
		/// When false, a gap error resets the parser and calls HART_BusError.
		/// </summary>
		private bool allowGAPError = true;
		private int masterRT1 = RT1_S;
		private const int MAX_COMMAND_NUM_STRINGS = 50;
		private const int MAX_COMMAND_LENGTH = 256;

		char[] ModemBuff;
		/// <summary>
		/// Text lines received in MODEM mode; StringModemLine is the line being filled and
		/// StringChars the number of characters in it.
		/// </summary>
		public string[] StringModemBuff;
		public volatile int StringModemLine, StringChars;
		/// <summary>
		/// Guards the parser, the bus state and the timers, which the serial event thread, the
		/// watcher thread and callers use.
		/// </summary>
		private Object synchronizeVariable = new Object();
		private Thread workerThreadWatchTimeouts;
		public ManualResetEvent mre = new ManualResetEvent(false);

		internal PerfTime.PerformanceTimeRoutine hpt = new PerfTime.PerformanceTimeRoutine();

		/// <summary>
		/// Sets up the buffers and the two messages and puts the bus in the Secondary state, then
		/// starts the watcher thread, which subscribes to the port's DataReceived event.
		/// </summary>
		public HART_Comm(System.IO.Ports.SerialPort serialPort)
		{
			// serial buffer
			Buff = new byte[255];
			serialPortHART = serialPort;
			HARTRcvdMsg = new HART_Protocol();
			HARTResponseMsg = new HART_Protocol();
			masterTimeToSend = false;
			primaryTimeToSend = false;
			secondaryTimeToSend = false;
			slaveTimeToSend = false;
			burstSlaveTimeToSend = false;
			burstMode = false;
			RxError = false;
			lastCharRxTime = hpt.Now;
			lastCharModemRxTime = hpt.Now;

			// masterMode still has its default value here, because MasterMode can only be set
			// after construction. A later change to MasterMode sets masterRT1 again.
			if(masterMode == HART_Protocol.MASTER_TYPE.Primary)
			{
				masterRT1 = RT1_P;
				HART_NewState(HART_BUS_STATE.Primary, 0);
			}
			else
			{
				masterRT1 = RT1_S;
				HART_NewState(HART_BUS_STATE.Secondary, 0);
			}

			if(StringModemBuff == null)
			{
				ModemBuff = new char[MAX_COMMAND_LENGTH];
				StringModemBuff = new string[MAX_COMMAND_NUM_STRINGS];
			}

			// Runs as a background thread, so it does not keep the process alive; Done stops its
			// loop.
			workerThreadWatchTimeouts = new Thread( new ThreadStart(WatchTimeouts) );
			workerThreadWatchTimeouts.Name = "Watch Timeouts";
			workerThreadWatchTimeouts.IsBackground = true;
			workerThreadWatchTimeouts.Start();
		}

		/// <summary>
		/// Each byte moves the frame state machine one step: preamble, delimiter, address,
		/// expansion bytes, command, byte count, data, check byte. Any exception is swallowed, so a
		/// bad byte or a closed port ends only the current event.
		/// </summary>
		private void serialPortHART_DataReceived(object sender, SerialDataReceivedEventArgs e)
		{
			if (serialPortHART == null)
				return;
			
			try
			{
				// MODEM mode reads characters into text lines and never reaches the frame parser.
				if(HARTDeviceMode == HART_Device.MODEM)
				{
					while (serialPortHART.BytesToRead > 0) 
					{
						lastCharModemRxTime = hpt.Now;
						if(serialPortHART.Read(ModemBuff, 0, 1) != 1)
							return;

						// A line feed moves to the next line only if the current one has
						// characters and a free slot is left; otherwise that slot is cleared and
						// reused. The last slot keeps being reused once the array is full.
						if(ModemBuff[0] == 0x0A)
						{
							if(StringChars != 0 && StringModemLine < StringModemBuff.Length - 1)
							{
								StringModemLine++;
							}
							StringModemBuff[StringModemLine] = null;
							StringChars = 0;
						}
						else if(ModemBuff[0] != 0x0D && StringChars < MAX_COMMAND_LENGTH)
						{
							// Carriage returns are dropped and lines stop growing at
							// MAX_COMMAND_LENGTH characters; appending to a null slot starts a new
							// string.
							StringModemBuff[StringModemLine] += Convert.ToString(ModemBuff[0]);
							StringChars++;
						}
					}
					
					return;
				}

				if(serialPortHART.IsOpen == false)
					return;

				while (serialPortHART.BytesToRead > 0) 
				{
					// Each byte is handled whole under the lock, so the watcher thread never sees
					// a half-updated frame.
					lock(synchronizeVariable)
					{
						byte rxByte;

						if(serialPortHART.Read(Buff, 0, 1) != 1)
							return;

						// Any byte on the bus cancels a pending timed bus change.
						Timeout = 0;
						TimeSpan gap = hpt.Now - lastCharRxTime;
						lastCharRxTime = hpt.Now;
						RxTimeoutFlag = true;

						rxByte = Buff[0];
									
						if(!pastPreamble)
						{
							if(newPacket)
							{
								// If a frame starts while this master held the turn, all turn
								// flags are cleared through the Unknown state.
								if(masterTimeToSend)
								{
									HART_NewState(HART_BUS_STATE.Unknown, 0);
								}
								ValidPacketFrame = false;
								HARTRcvdMsg.HARTPacket.HPPacketRcvd = false;
								HARTRcvdMsg.HARTPacket.HPPacketBytes = 0;
								HARTRcvdMsg.HARTPacket.HPDataByteCount = 0;
								HARTRcvdMsg.HARTPacket.CalculatedCheckByte = 0;
								HARTRcvdMsg.HARTPacket.HPPreambleBytes = 0;
								HARTRcvdMsg.HARTPacket.HPGAPErrors = 0;
								byteCount = 0;
								RxError = false;
							}
							newPacket = false;
							// Preamble bytes return early, so they never count toward
							// HPPacketBytes or the check byte.
							if(rxByte == 0xFF)
							{
								HARTRcvdMsg.HARTPacket.HPPreambleBytes++;
								continue;
							}
						}
						// Requires at least three 0xFF bytes before a delimiter: with only two,
						// the count is reset and the byte dropped.
						if(HARTRcvdMsg.HARTPacket.HPPreambleBytes <= MIN_PREAMBLE_CHARS)
						{
							HARTRcvdMsg.HARTPacket.HPPreambleBytes = 0;
							continue;
						}
						// The gap is the time since the previous byte; it is not counted for the
						// delimiter, whose previous byte is part of the preamble.
						if(!pastPreamble)
							gap = TimeSpan.Zero;
						// For example, a 12 ms pause between two data bytes is counted in
						// HPGAPErrors.
						if(gap.Milliseconds > GAP_ERROR)
						{
							HARTRcvdMsg.HARTPacket.HPGAPErrors++;
							if(!allowGAPError)
							{
								HPState = HART_Protocol.HART_STATE.Delimiter;
								HART_BusError();
							}
						}
						switch(HPState)
						{
							case HART_Protocol.HART_STATE.Delimiter:
								// Only low three bits of 1, 2 or 6 are taken as a delimiter; any
								// other byte ends the attempt and waits for a new preamble.
								if( ((rxByte &0x07) != 0x01) && ((rxByte &0x07) != 0x02) && ((rxByte &0x07) != 0x06))
								{
									newPacket = true;
								}
								else
								{
									pastPreamble = true;
									HARTRcvdMsg.HARTPacket.HPDelimiter = rxByte;
									// With bit 0x80 clear a one-byte polling address follows; with
									// it set, a five-byte unique address follows.
									if((HARTRcvdMsg.HARTPacket.HPDelimiter & 0x80) == 0)
									{
										HPState = HART_Protocol.HART_STATE.PollAddr;
									}
									else
									{
										byteCount = 0;
										HPState = HART_Protocol.HART_STATE.UniqueAddr;
									}
									switch(HARTRcvdMsg.HART_FrameType())
									{
										case HART_Protocol.HART_FRAME_TYPE.STX:
											break;
										case HART_Protocol.HART_FRAME_TYPE.ACK:
											break;
										case HART_Protocol.HART_FRAME_TYPE.BACK:
											burstMode = true;
											break;
									}
								}
								break;
							case HART_Protocol.HART_STATE.PollAddr:
								HARTRcvdMsg.HARTPacket.HPPollingAddr = rxByte;
								// Bit 0x40 of the polling address turns burst tracking on for this
								// address; a frame for another address turns it off.
								if((rxByte & 0x40) == 0x40)
								{
									burstMode = true;
									burstPollingAddr = HARTRcvdMsg.HART_PollingAddr;
								}
								else if(burstMode && (burstPollingAddr != HARTRcvdMsg.HART_PollingAddr))
								{
									burstMode = false;
								}

								byteCount = 0;
								if(HARTRcvdMsg.HART_ExpByteCount == 0)
								{
									HPState = HART_Protocol.HART_STATE.Command;
								}
								else
								{
									HPState = HART_Protocol.HART_STATE.ExpansionBytes;
								}
								break;
							case HART_Protocol.HART_STATE.UniqueAddr:
								// The five bytes are stored by position: manufacturer ID, device
								// type and three identifier bytes.
								switch(byteCount)
								{
									case 0:
										HARTRcvdMsg.HARTPacket.HPUniqueAddr.ManufID = rxByte;
										break;
									case 1:
										HARTRcvdMsg.HARTPacket.HPUniqueAddr.DeviceType = rxByte;
										break;
									case 2:
										HARTRcvdMsg.HARTPacket.HPUniqueAddr.MSB = rxByte;
										break;
									case 3:
										HARTRcvdMsg.HARTPacket.HPUniqueAddr.SecondMSB = rxByte;
										break;
									case 4:
										HARTRcvdMsg.HARTPacket.HPUniqueAddr.LSB = rxByte;
										if(HARTRcvdMsg.HART_BurstMode())
										{
											burstMode = true;
											burstUniqueAddr = HARTRcvdMsg.HARTPacket.HPUniqueAddr.UniqueDeviceIdentifier;
										}
										else if(burstMode && (burstUniqueAddr == HARTRcvdMsg.HARTPacket.HPUniqueAddr.UniqueDeviceIdentifier))
										{
											burstMode = false;
										}
										break;
								}
								byteCount++;
								// After the fifth byte the polling address is cleared, and the
								// unique address is also copied to the slot chosen by frame type
								// and master type.
								if(byteCount >= 5)
								{
									byteCount = 0;
									if(HARTRcvdMsg.HART_ExpByteCount == 0)
									{
										HPState = HART_Protocol.HART_STATE.Command;
									}
									else
									{
										HPState = HART_Protocol.HART_STATE.ExpansionBytes;
									}
									HARTRcvdMsg.HARTPacket.HPPollingAddr = 0;
									switch(HARTRcvdMsg.HART_FrameType())
									{
										case HART_Protocol.HART_FRAME_TYPE.ACK:
											HARTRcvdMsg.HARTPacket.HPUniqueSlaveAddr = HARTRcvdMsg.HARTPacket.HPUniqueAddr;
											break;
										case HART_Protocol.HART_FRAME_TYPE.BACK:
											HARTRcvdMsg.HARTPacket.HPUniqueBurstAddr = HARTRcvdMsg.HARTPacket.HPUniqueAddr;
											break;
										case HART_Protocol.HART_FRAME_TYPE.STX:
											if(HARTRcvdMsg.HART_MasterType() == HART_Protocol.MASTER_TYPE.Primary)
												HARTRcvdMsg.HARTPacket.HPUniquePrimaryAddr = HARTRcvdMsg.HARTPacket.HPUniqueAddr;
											else
												HARTRcvdMsg.HARTPacket.HPUniqueSecondaryAddr = HARTRcvdMsg.HARTPacket.HPUniqueAddr;
											break;
									}
								}
								break;
							case HART_Protocol.HART_STATE.ExpansionBytes:
								// Expansion bytes stop after the count given by the delimiter or
								// after three bytes, whichever comes first.
								HARTRcvdMsg.HARTPacket.HPExpBytes[byteCount++] = rxByte;

								if(byteCount >= HARTRcvdMsg.HART_ExpByteCount)
								{
									HPState = HART_Protocol.HART_STATE.Command;
								}
								if(byteCount >= 3)
								{
									HPState = HART_Protocol.HART_STATE.Command;
								}
								break;
							case HART_Protocol.HART_STATE.Command:
								HARTRcvdMsg.HARTPacket.HPCommand = rxByte;
								HPState = HART_Protocol.HART_STATE.ByteCount;
								break;
							case HART_Protocol.HART_STATE.ByteCount:
								// A byte count of zero goes straight to the check byte.
								HARTRcvdMsg.HARTPacket.HPDataByteCount = rxByte;
								if(HARTRcvdMsg.HARTPacket.HPDataByteCount > 0)
								{
									byteCount = 0;
									HPState = HART_Protocol.HART_STATE.Data;
								}
								else
								{
									HPState = HART_Protocol.HART_STATE.CheckByte; 
								}
								break;
							case HART_Protocol.HART_STATE.Data:
								// Data beyond the HPData array is counted but not stored, so the
								// check byte is still found at the right place.
								if(byteCount < HARTRcvdMsg.HARTPacket.HPData.Length)
								{
									HARTRcvdMsg.HARTPacket.HPData[byteCount] = rxByte;
								}
								byteCount++;
								if(byteCount >= HARTRcvdMsg.HARTPacket.HPDataByteCount)
								{
									HPState = HART_Protocol.HART_STATE.CheckByte; 
								}
								break;
							case HART_Protocol.HART_STATE.CheckByte:
								HARTRcvdMsg.HARTPacket.HPCheckByte = rxByte;
								// The check byte is compared before it is folded into
								// CalculatedCheckByte, and a frame with a bus error during
								// reception is never marked valid.
								if(HARTRcvdMsg.HARTPacket.HPCheckByte == HARTRcvdMsg.HARTPacket.CalculatedCheckByte)
								{
									if(!RxError)
									{
										ValidPacketFrame = true;

									}
									else
									{
										ValidPacketFrame = false;
									}
								}
								else
								{
									ValidPacketFrame = false;
								}
								// A frame is marked received when it had no bus error, even if its
								// check byte was wrong; newPacket makes the next byte start a new
								// frame.
								if(!RxError)
								{
									HARTRcvdMsg.HARTPacket.HPPacketRcvd = true;
								}
								newPacket = true;
								pastPreamble = false;
								HPState = HART_Protocol.HART_STATE.Delimiter; 
								break;
						}
						// The check byte is the XOR of every byte from the delimiter on. Example:
						// 0x02, 0x80, 0x00, 0x00 gives 0x02 then 0x82, 0x82, 0x82, so a check byte
						// of 0x82 passes.
						if((!ValidPacketFrame) && (!HARTRcvdMsg.HARTPacket.HPPacketRcvd))
						{
							if(HARTRcvdMsg.HARTPacket.HPPacketBytes == 0)
							{
								HARTRcvdMsg.HARTPacket.CalculatedCheckByte = rxByte;
							}
							else
							{
								HARTRcvdMsg.HARTPacket.CalculatedCheckByte = (byte)(HARTRcvdMsg.HARTPacket.CalculatedCheckByte ^ rxByte);
							}
						}

						HARTRcvdMsg.HARTPacket.HPPacketBytes++;

						// Here ValidPacketFrame is only true on the check byte of a correct frame;
						// every other byte just clears the valid flag.
						if(!ValidPacketFrame)
						{
							HARTRcvdMsg.HART_ValidPacket = false;
						}
						else
						{
							// Outside monitor mode an ACK is accepted only if its master type
							// matches MasterMode, and BACK and STX frames are rejected.
							switch(HARTRcvdMsg.HART_FrameType())
							{
								case HART_Protocol.HART_FRAME_TYPE.ACK:
									if(masterMode == HARTRcvdMsg.HART_MasterType())
									{
										ValidPacketFrame = true;
									}
									else if(monitorMode)
									{
										ValidPacketFrame = true;
									}
									else
									{
										ValidPacketFrame = false;
									}
									break;
								case HART_Protocol.HART_FRAME_TYPE.BACK:
									if(monitorMode)
									{
										ValidPacketFrame = true;
									}
									else
									{
										ValidPacketFrame = false;
									}
									break;
								case HART_Protocol.HART_FRAME_TYPE.STX:
									if(monitorMode)
									{
										ValidPacketFrame = true;
									}
									else
									{
										ValidPacketFrame = false;
									}
									break;
							}
							// The bus state is moved on for every frame whose check byte matched,
							// even one that the filter above rejected.
							SetNextState(HARTRcvdMsg.HART_FrameType());
							// The response is a copy, with its own arrays, so the next frame's
							// bytes do not change it while it is read.
							HARTResponseMsg.HARTPacket = HARTRcvdMsg.HARTPacket;
							HARTResponseMsg.HARTPacket.HPExpBytes = (byte[])HARTRcvdMsg.HARTPacket.HPExpBytes.Clone();
							HARTResponseMsg.HARTPacket.HPData = (byte[])HARTRcvdMsg.HARTPacket.HPData.Clone();
							HARTResponseMsg.HARTPacket.HPValidPacket = ValidPacketFrame;
							HARTRcvdMsg.HART_ValidPacket = ValidPacketFrame;
							if(HARTRcvdMsg.HART_ValidPacket)
							{
								// signal event for slave response ready
								HART_SlaveResponse();
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Chooses the next bus state and wait time from the frame type, the frame's master type,
		/// burstMode and MasterMode, and records the last master in lastSTX.
		/// </summary>
		private void SetNextState(HART_Protocol.HART_FRAME_TYPE frameType)
		{
			lock(synchronizeVariable)
			{
				switch(frameType)
				{
					case HART_Protocol.HART_FRAME_TYPE.ACK:
						if(HARTRcvdMsg.HART_MasterType() == HART_Protocol.MASTER_TYPE.Primary)
							lastSTX.lastMaster = HART_BUS_STATE.Primary;
						else
							lastSTX.lastMaster = HART_BUS_STATE.Secondary;

						// While in burst mode, every ACK passes the bus to the BurstSlave state
						// with no timed wait.
						if(burstMode == true)
						{
							if(HARTRcvdMsg.HART_BurstMode() == true)
							{
								HART_NewState(HART_BUS_STATE.BurstSlave, 0);
							}
							else
							{
								HART_NewState(HART_BUS_STATE.BurstSlave, 0);
							}
						}
						else if(masterMode == HART_Protocol.MASTER_TYPE.Primary)
						{
							// After an ACK the other master gets the bus; the wait is BT when the
							// reply went to this master and HOLD otherwise.
							if(HARTRcvdMsg.HART_MasterType() == HART_Protocol.MASTER_TYPE.Primary)
								HART_NewState(HART_BUS_STATE.Secondary, BT);
							else
								HART_NewState(HART_BUS_STATE.Primary, HOLD);
						}
						else
						{
							if(HARTRcvdMsg.HART_MasterType() == HART_Protocol.MASTER_TYPE.Primary)
								HART_NewState(HART_BUS_STATE.Secondary, HOLD);
							else
								HART_NewState(HART_BUS_STATE.Primary, BT);
						}
						break;
					// After a burst frame the other master gets the bus, with no wait or with
					// HOLD.
					case HART_Protocol.HART_FRAME_TYPE.BACK:
						if(masterMode == HART_Protocol.MASTER_TYPE.Primary)
						{
							if(HARTRcvdMsg.HART_MasterType() == HART_Protocol.MASTER_TYPE.Primary)
								HART_NewState(HART_BUS_STATE.Secondary, 0);
							else
								HART_NewState(HART_BUS_STATE.Primary, HOLD);
						}
						else
						{
							if(HARTRcvdMsg.HART_MasterType() == HART_Protocol.MASTER_TYPE.Primary)
								HART_NewState(HART_BUS_STATE.Secondary, HOLD);
							else
								HART_NewState(HART_BUS_STATE.Primary, 0);
						}
						if(HARTRcvdMsg.HART_MasterType() == HART_Protocol.MASTER_TYPE.Primary)
						{
							lastSTX.lastMaster = HART_BUS_STATE.Primary;
						}
						else
						{
							lastSTX.lastMaster = HART_BUS_STATE.Secondary;
						}
						break;
					// After an STX the bus belongs to the addressed slave, and no timer runs until
					// it replies or the line goes silent.
					case HART_Protocol.HART_FRAME_TYPE.STX:
						if(HARTRcvdMsg.HART_MasterType() == HART_Protocol.MASTER_TYPE.Primary)
							lastSTX.lastMaster = HART_BUS_STATE.Primary;
						else
							lastSTX.lastMaster = HART_BUS_STATE.Secondary;

						if(HARTRcvdMsg.HART_AddrType() == HART_Protocol.HART_ADDR_TYPE.Polling)
						{
							lastSTX.AddrType = HART_Protocol.HART_ADDR_TYPE.Polling;
							lastSTX.PollAddr = HARTRcvdMsg.HART_PollingAddr;
						}
						else
						{
							lastSTX.AddrType = HART_Protocol.HART_ADDR_TYPE.Unique;
							lastSTX.UniqueAddr = HARTRcvdMsg.HART_UniqueAddr;
						}
						HART_NewState(HART_BUS_STATE.Slave, 0);
						break;
				}
			}
		}

		/// <summary>
		/// Stores the new state and starts its timer; a waitTime of 0 means WatchTimeouts starts no
		/// timed change. The turn flags are set from the new state and MasterMode; a state not in
		/// the switch leaves them as they were.
		/// </summary>
		public void HART_NewState(HART_BUS_STATE newState, int waitTime)
		{
			lock(synchronizeVariable)
			{
				HARTPrevState = HARTBusState;
				HARTBusState = newState;
				HARTStartTime = hpt.Now;
				HARTTimeout = waitTime;

				switch(newState)
				{
					case HART_BUS_STATE.Unknown:
						slaveTimeToSend = false;
						burstSlaveTimeToSend = false;
						primaryTimeToSend = false;
						secondaryTimeToSend = false;
						masterTimeToSend = false;
						break;
					case HART_BUS_STATE.Primary:
						slaveTimeToSend = false;
						burstSlaveTimeToSend = false;
						if(masterMode == HART_Protocol.MASTER_TYPE.Primary)
						{
							masterTimeToSend = true;
							primaryTimeToSend = true;
							secondaryTimeToSend = false;
						}
						else
						{
							masterTimeToSend = false;
							primaryTimeToSend = false;
							secondaryTimeToSend = true;
						}
						break;
					// Entering Slave restarts the silence clock, so the slave gets the full
					// masterRT1 time to answer.
					case HART_BUS_STATE.Slave:
						masterTimeToSend = false;
						primaryTimeToSend = false;
						slaveTimeToSend = true;
						burstSlaveTimeToSend = false;
						lastCharRxTime = hpt.Now;
						RxTimeoutFlag = true;
						break;
					case HART_BUS_STATE.BurstSlave:
						masterTimeToSend = false;
						primaryTimeToSend = false;
						secondaryTimeToSend = false;
						slaveTimeToSend = false;
						burstSlaveTimeToSend = true;
						break;
					case HART_BUS_STATE.Secondary:
						slaveTimeToSend = false;
						burstSlaveTimeToSend = false;
						if(masterMode == HART_Protocol.MASTER_TYPE.Secondary)
						{
							masterTimeToSend = true;
							primaryTimeToSend = false;
							secondaryTimeToSend = true;
						}
						else
						{
							masterTimeToSend = false;
							primaryTimeToSend = true;
							secondaryTimeToSend = false;
						}
						break;
				}
			}
		}

		public void serialPortHART_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)	
		{
			HART_BusError();
		}

		/// <summary>
		/// Marks the error, resets the parser to wait for a new delimiter and gives the bus to the
		/// Primary state; RxError stays set until the next frame starts or NoActivity runs.
		/// </summary>
		private void HART_BusError()
		{
			lock(synchronizeVariable)
			{
				RxError = true;
				RxErrorCnt++;
				HPState = HART_Protocol.HART_STATE.Delimiter;
				pastPreamble = false;
				newPacket = true;
				HARTRcvdMsg.HART_ValidPacket = false;
				HART_NewState(HART_BUS_STATE.Primary, 0);
			}
		}

		/// <summary>
		/// Raises OnReceived on the calling thread, which for parsed frames is the serial event
		/// thread while it holds synchronizeVariable.
		/// </summary>
		public void HART_SlaveResponse()
		{
			if(OnReceived != null)
			{
				OnReceived(this);
			}
		}
		public bool ValidPacket
		{
			get
			{
				return HARTResponseMsg.HARTPacket.HPValidPacket;
			}
		}

		/// <summary>
		/// Subscribing here means no bytes are parsed until this thread is running. Every
		/// millisecond it checks for line silence and for a timed bus change, until Done sets
		/// StopFlag.
		/// </summary>
		private void WatchTimeouts()
		{
			serialPortHART.DataReceived += new SerialDataReceivedEventHandler(serialPortHART_DataReceived);

			// Sets the system timer resolution to 1 ms so Sleep(1) and the millisecond timeouts
			// are close to their nominal values, until the thread ends.
			timeBeginPeriod(1); // call with argument of 1 to set the desired minimum resolution to 1 millisecond

			do 
			{
				lock(synchronizeVariable)
				{
					// Example: as Secondary with burstMode set, silence longer than 375 + 256 =
					// 631 ms calls NoActivity; Convert.ToInt16 turns the bool into 1 or 0.
					if( RxTimeoutFlag && (hpt.Now > lastCharRxTime + TimeSpan.FromMilliseconds(masterRT1 + STO*Convert.ToInt16(burstMode))))
					{
						NoActivity();
						RxTimeoutFlag = false;
						HARTTimeout = 0;
					}
					// TimeoutProcessing calls HART_NewState, which starts the next timer, so the
					// bus keeps passing between Primary and Secondary until a byte arrives.
					if(HARTTimeout > 0)
					{
						if(hpt.Now  > HARTStartTime + TimeSpan.FromMilliseconds(HARTTimeout))
						{
							TimeoutProcessing();
						}
					}
				}
				
				Thread.Sleep(1);

			} while (StopFlag == false);
			timeEndPeriod(1);
		}

		/// <summary>
		/// In burst mode the bus goes to BurstSlave with no timer; otherwise it passes to the other
		/// master, waiting BT when this master had the turn and HOLD otherwise.
		/// </summary>
		private void TimeoutProcessing()
		{
			lock(synchronizeVariable)
			{
				if(burstMode)
				{
					HART_NewState(HART_BUS_STATE.BurstSlave, 0);
					return;
				}

				switch(HARTBusState)
				{
					case HART_BUS_STATE.Primary:
						if(masterMode == HART_Protocol.MASTER_TYPE.Primary)
							HART_NewState(HART_BUS_STATE.Secondary, BT);
						else
							HART_NewState(HART_BUS_STATE.Secondary, HOLD);
						break;
					case HART_BUS_STATE.Secondary:
						if(masterMode == HART_Protocol.MASTER_TYPE.Primary)
							HART_NewState(HART_BUS_STATE.Primary, HOLD);
						else
							HART_NewState(HART_BUS_STATE.Primary, BT);
						break;
				}
			}
		}

		/// <summary>
		/// After the line has been silent, gives the bus to this master's role and clears the error
		/// and burst tracking.
		/// </summary>
		private void NoActivity()
		{
			lock(synchronizeVariable)
			{
				if(masterMode  == HART_Protocol.MASTER_TYPE.Secondary)
				{
					masterTimeToSend = true;
					primaryTimeToSend = false;
					secondaryTimeToSend = true;
					HART_NewState(HART_BUS_STATE.Secondary, 0);
				}
				else
				{
					masterTimeToSend = true;
					primaryTimeToSend = true;
					secondaryTimeToSend = false;
					HART_NewState(HART_BUS_STATE.Primary, 0);
				}
				slaveTimeToSend = false;
				RxError = false;
				burstMode = false;
			}
		}
		/// <summary>
		/// The watcher loop sees StopFlag within about a millisecond, leaves and restores the timer
		/// resolution.
		/// </summary>
		public void Done()
		{
			serialPortHART.DataReceived -= new SerialDataReceivedEventHandler(serialPortHART_DataReceived);
			StopFlag = true;
		}
		/// <summary>
		/// Polls about every 1 ms, up to MAX_MSG_TIME times, until this master may send. On success
		/// it stops the timers, so the watcher does not change the bus while the caller is sending;
		/// false means the turn never came.
		/// </summary>
		public bool waitToSend()
		{
			timeBeginPeriod(1); // call with argument of 1 to set the desired minimum resolution to 1 millisecond

			int count;

			for(count = MAX_MSG_TIME; count > 0; count--)
			{
				lock(synchronizeVariable)
				{
					if(MasterTimeToSend)
						break;
				}
				Thread.Sleep(1);
			}
			timeEndPeriod(1);
			lock(synchronizeVariable)
			{
				if(count <= 0)
				{
					return false;
				}
				// Clearing both timers leaves the bus state fixed until the next received byte.
				Timeout = 0;
				RxTimeoutFlag = false;
			}
			return true;
		}
		/// <summary>
		/// Same as waitToSend, but waits for the slave turn set after an STX frame.
		/// </summary>
		public bool waitToRespond()
		{
			timeBeginPeriod(1); // call with argument of 1 to set the desired minimum resolution to 1 millisecond

			int count;

			for(count = MAX_MSG_TIME; count > 0; count--)
			{
				lock(synchronizeVariable)
				{
					if(SlaveTimeToSend)
						break;
				}
				Thread.Sleep(1);
			}
			timeEndPeriod(1);
			lock(synchronizeVariable)
			{
				if(count <= 0)
				{
					return false;
				}
				Timeout = 0;
				RxTimeoutFlag = false;
			}
			return true;
		}

		#region Variables Exposed to User
		public bool MasterTimeToSend
		{
			get{ return masterTimeToSend; }
		}
		public bool SlaveTimeToSend
		{
			get{ return slaveTimeToSend; }
		}
		public bool PrimaryTimeToSend
		{
			get{ return primaryTimeToSend; }
		}
		public bool SecondaryTimeToSend
		{
			get{ return secondaryTimeToSend; }
		}
		public bool ErrorDetected
		{
			get{ return RxError; }
		}
		public HART_Protocol.MASTER_TYPE MasterMode
		{
			get{ return masterMode; }
			set
			{
				masterMode = value;
				// The silence time follows the master role, so it must be set before any traffic
				// to take effect.
				masterRT1 = (masterMode == HART_Protocol.MASTER_TYPE.Primary) ? RT1_P : RT1_S;
			}
		}
		public bool BurstTimeToSend
		{
			get{ return burstSlaveTimeToSend; }
			set{ burstSlaveTimeToSend = value; }
		}
		public bool Monitor
		{
			get{ return monitorMode; }
			set{ monitorMode = value; }
		}
		public DateTime LastResponse
		{
			get{ return lastCharRxTime; }
		}
		public HART_Device HART_Switch
		{
			get{ return HARTDeviceMode; }
			set{ HARTDeviceMode = value; }
		}
		public DateTime LastCharModemRxTime
		{
			get {return lastCharModemRxTime;}
			set {lastCharModemRxTime = value;}
		}
		/// <summary>
		/// Setting 0 cancels a pending timed bus change.
		/// </summary>
		public int Timeout
		{
			get{ return HARTTimeout; }
			set{ HARTTimeout = value; }
		}
		public int ErrorCount
		{
			get{ return RxErrorCnt; }
		}
		public HART_BUS_STATE LastMaster
		{
			get{ return lastSTX.lastMaster; }
		}
		#endregion
	}
}
