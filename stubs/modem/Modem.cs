/*
 * Stand-in for the Bluetooth HART modem and the HART field devices behind it. It runs on the
 * device end of a serial pair (stubs/serial) and answers what the program sends:
 *   modem text commands: "\rdv" (identity), "$$$" (command mode), "dq"/"dw" (squawk on/off),
 *   "dt"/"do" + 4 hex digits (standby and power-off minutes), "dp" (power off: no more answers),
 *   "df" (factory reset), "ds" (status lines NAME=value); replies end with CR LF;
 *   HART commands 0, 1, 13 and 14 to its devices, by short polling address or unique address,
 *   answered as ACK frames (status bytes 0 0). An address with no device gets no reply.
 * The modem's and devices' values come from a data file (devices.txt beside it by default).
 * Usage: Modem PORT [DATA_FILE]. Each command taken is logged on standard output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Text;
using HART;

/// <summary>
/// Load reads the data file once, taking name=value fields from lines that start with "modem " or
/// "device ", and FactoryReset, which "df" also calls, restores the standby and power-off minutes
/// from the modem line. Main collects bytes until a 40 ms read times out, then passes them to
/// Answer as one message. A message whose first byte is 0xFF goes to Hart, which parses it with the
/// HART library, looks up the addressed device and builds the reply frame; any other message is a
/// text command. After "dp", no later message is answered, "df" included, until the process
/// restarts.
/// </summary>
class Device
{
    public byte Address, Manufacturer, Type, Units;
    public int Id;
    public string Tag, Descriptor;
    public float Pv, Upper, Lower, Span;
}

class Modem
{
    static Dictionary<string, string> modem;
    static int standby, powerOff;
    static bool poweredOff;
    static readonly List<Device> devices = new List<Device>();

    static Dictionary<string, string> Fields(string line)
    {
        var d = new Dictionary<string, string>();
        foreach (string part in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = part.IndexOf('=');
            if (eq > 0) d[part.Substring(0, eq)] = part.Substring(eq + 1);
        }
        return d;
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Load(string path)
    {
        foreach (string raw in File.ReadAllLines(path))
        {
            string line = raw.Trim();
            if (line.StartsWith("modem ")) modem = Fields(line);
            else if (line.StartsWith("device "))
            {
                var f = Fields(line);
                devices.Add(new Device
                {
                    Address = byte.Parse(f["address"]), Manufacturer = byte.Parse(f["manufacturer"]),
                    Type = byte.Parse(f["type"]), Id = int.Parse(f["id"]), Tag = f["tag"], Descriptor = f["descriptor"],
                    Pv = F(f["pv"]), Units = byte.Parse(f["units"]), Upper = F(f["upper"]), Lower = F(f["lower"]), Span = F(f["span"])
                });
            }
        }
        FactoryReset();
    }

    static void FactoryReset()
    {
        standby = int.Parse(modem["standby"]);
        powerOff = int.Parse(modem["poweroff"]);
    }

    static void Main(string[] args)
    {
        Load(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "devices.txt"));
        var port = new SerialPort(args[0], 1200, Parity.Odd, 8, StopBits.One);
        port.ReadTimeout = 40;
        port.Open();
        Console.WriteLine("modem stand-in on " + args[0] + " with " + devices.Count + " devices");
        var buffer = new List<byte>();
        while (true)
        {
            try
            {
                buffer.Add((byte)port.ReadByte());
            }
            catch (TimeoutException)
            {
                if (buffer.Count == 0) continue;
                byte[] reply = poweredOff ? null : Answer(buffer.ToArray());
                buffer.Clear();
                if (reply != null) port.Write(reply, 0, reply.Length);
            }
        }
    }

    static byte[] Answer(byte[] data)
    {
        if (data[0] == 0xFF) return Hart(data);
        string command = Encoding.ASCII.GetString(data).Replace("\r", "").Replace("\n", "");
        Console.WriteLine("modem command: " + command);
        string reply;
        if (command == "dv") reply = "GaltaLor BT HART Modem\r\nFirmware " + modem["firmware"];
        else if (command == "$$$") reply = "CMD";
        else if (command == "dq" || command == "dw") reply = "AOK";
        else if (command.StartsWith("dt") && command.Length == 6) { standby = Convert.ToInt32(command.Substring(2), 16); reply = "AOK"; }
        else if (command.StartsWith("do") && command.Length == 6) { powerOff = Convert.ToInt32(command.Substring(2), 16); reply = "AOK"; }
        else if (command == "dp") { poweredOff = true; reply = "AOK"; }
        else if (command == "df") { FactoryReset(); reply = "AOK"; }
        else if (command == "ds")
            reply = "FWV=" + modem["firmware"] + "\r\nFWD=" + modem["date"] + "\r\nSTB=" + standby.ToString("X4")
                + "\r\nOFF=" + powerOff.ToString("X4") + "\r\nT1=" + modem["t1"] + "\r\nT2=" + modem["t2"];
        else reply = "ERR";
        return Encoding.ASCII.GetBytes(reply + "\r\n");
    }

    /// <summary>
    /// Takes one STX frame, parsed by the HART library's HART_Byte, and builds the ACK with its
    /// HART_Command.
    /// </summary>
    static byte[] Hart(byte[] data)
    {
        HART_Protocol request = new HART_Protocol();
        bool valid = false;
        for (int i = 0; i < data.Length && !valid; i++)
            valid = request.HART_Byte(data[i]);
        if (!valid || request.HART_FrameType() != HART_Protocol.HART_FRAME_TYPE.STX) return null;
        bool unique = request.HART_AddrType() == HART_Protocol.HART_ADDR_TYPE.Unique;
        UniqueAddrField address = request.HART_UniqueAddr;
        int command = request.HART_Comnd;
        Console.WriteLine("HART command " + command + " to " + (unique
            ? address.ManufID + "/" + address.DeviceType + "/" + address.UniqueDeviceIdentifier
            : "short address " + request.HART_PollingAddr));

        Device dev = devices.Find(d => unique
            ? ((address.ManufID & 0x3F) == (d.Manufacturer & 0x3F) && address.DeviceType == d.Type && address.UniqueDeviceIdentifier == d.Id)
            : request.HART_PollingAddr == d.Address);
        if (dev == null) return null;

        var body = new List<byte> { 0, 0 };
        switch (command)
        {
            case 0:
                body.AddRange(new byte[] { 254, dev.Manufacturer, dev.Type, 5, 7, 1, 2, 3 << 3, 0 });
                body.AddRange(Id(dev.Id));
                body.AddRange(new byte[] { 5, 1, 0, 0, 0, 0, dev.Manufacturer });
                break;
            case 1:
                body.Add(dev.Units);
                body.AddRange(Float(dev.Pv));
                break;
            case 13:
                body.AddRange(Packed(dev.Tag, 8));
                body.AddRange(Packed(dev.Descriptor, 16));
                body.AddRange(new byte[] { 1, 1, 110 });
                break;
            case 14:
                body.AddRange(Id(dev.Id));
                body.Add(dev.Units);
                body.AddRange(Float(dev.Upper));
                body.AddRange(Float(dev.Lower));
                body.AddRange(Float(dev.Span));
                break;
            default:
                body[0] = 64;   // command not implemented
                break;
        }
        HART_Protocol reply = new HART_Protocol();
        reply.HART_Command();
        reply.HART_PreambleBytes = 5;
        reply.HART_Delimiter = 0x06;
        if (unique)
            reply.HART_UniqueAddr = address;
        else
            reply.HART_PollingAddr = request.HARTPacket.HPPollingAddr;
        reply.HART_Comnd = command;
        reply.HART_Data = body.ToArray();
        byte[] frame = new byte[300];
        reply.HART_Command(ref frame);
        Array.Resize(ref frame, reply.HART_PacketBytes);
        return frame;
    }

    static byte[] Id(int id) { return new byte[] { (byte)(id >> 16), (byte)(id >> 8), (byte)id }; }

    static byte[] Float(float f)
    {
        byte[] b = BitConverter.GetBytes(f);
        Array.Reverse(b);
        return b;
    }

    static byte[] Packed(string text, int chars)
    {
        byte[] packed;
        HART_Util.PackAscii(chars, text.ToUpperInvariant(), out packed);
        return packed;
    }
}
