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
    /// Takes one STX frame: preamble, delimiter, address, command, byte count, data, check byte
    /// (the XOR of every byte from the delimiter on).
    /// </summary>
    static byte[] Hart(byte[] data)
    {
        int i = 0;
        while (i < data.Length && data[i] == 0xFF) i++;
        int start = i;
        if (data.Length - start < 5) return null;
        byte delimiter = data[i++];
        bool unique = (delimiter & 0x80) != 0;
        int addrLength = unique ? 5 : 1;
        if ((delimiter & 0x07) != 0x02 || data.Length < i + addrLength + 3) return null;
        byte[] address = new byte[addrLength];
        Array.Copy(data, i, address, 0, addrLength);
        i += addrLength + ((delimiter & 0x60) >> 5);
        byte command = data[i++];
        int count = data[i++];
        if (data.Length < i + count + 1) return null;
        byte check = 0;
        for (int k = start; k < i + count; k++) check ^= data[k];
        if (check != data[i + count]) return null;
        Console.WriteLine("HART command " + command + " to " + BitConverter.ToString(address));

        Device dev = devices.Find(d => unique
            ? ((address[0] & 0x3F) == (d.Manufacturer & 0x3F) && address[1] == d.Type
               && ((address[2] << 16) + (address[3] << 8) + address[4]) == d.Id)
            : (address[0] & 0x3F) == d.Address);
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
        var frame = new List<byte> { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, (byte)(unique ? 0x86 : 0x06) };
        frame.AddRange(address);
        frame.Add(command);
        frame.Add((byte)body.Count);
        frame.AddRange(body);
        byte sum = 0;
        for (int k = 5; k < frame.Count; k++) sum ^= frame[k];
        frame.Add(sum);
        return frame.ToArray();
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
        HART.HART_Util.PackAscii(chars, text.ToUpperInvariant(), out packed);
        return packed;
    }
}
