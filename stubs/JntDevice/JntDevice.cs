// Stand-in for a JNT device (not its firmware): it holds an EEPROM and a few settings in memory and answers
// the text command link on a serial line from them. Start it on one end of stubs/serial-line with
// libptyioctl.so preloaded: mono JntDevice.exe --serial PATH
using System;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
    public class JntDevice
    {
        public byte[] Eeprom = Enumerable.Repeat((byte)0xFF, 256 * 1024).ToArray();
        public string Id = "JNT-0001";
        public string User = "normal";
        public string Version = "1.0.0";
        public string Mac = "00-00-00-00-00-00";
        public string Ip = "0.0.0.0";
        public string Date = "", Time = "", AmPm = "";

        private SerialPort port;
        private Thread serialThread;
        private volatile bool running;

        public void OpenSerial(string path)
        {
            port = new SerialPort(path, 115200);
            port.ReadTimeout = 100;
            port.Open();
            port.DiscardInBuffer();
            running = true;
            serialThread = new Thread(ServeSerial) { IsBackground = true };
            serialThread.Start();
        }

        public void Stop()
        {
            running = false;
            if (serialThread != null) serialThread.Join();
        }

        private void ServeSerial()
        {
            string line = "";
            while (running)
            {
                int b;
                try { b = port.ReadByte(); } catch (TimeoutException) { continue; }
                if (b != '\n') { line += (char)b; continue; }
                string reply = Answer(line.TrimEnd('\r'));
                line = "";
                if (reply != null) port.Write(reply + "\r\n");
            }
            port.Close();
        }

        public string Answer(string command)
        {
            Console.WriteLine("command: " + command);
            string[] words = command.Split(' ');
            string arg = command.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "!wake": return null;
                case "getid": return Id;
                case "getver": return Version;
                case "getuser": return User;
                case "!advance": User = "advance"; return "ok";
                case "!normal": User = "normal"; return "ok";
                case "setmac":
                    if (!Regex.IsMatch(arg, "^[0-9A-Fa-f]{2}(-[0-9A-Fa-f]{2}){5}$")) return "err|mac|" + arg;
                    Mac = arg;
                    return "ok|mac|" + arg;
                case "setip":
                    byte part;
                    string[] parts = arg.Split('.');
                    if (parts.Length != 4 || !parts.All(p => byte.TryParse(p, out part))) return "err|ip|" + arg;
                    Ip = arg;
                    return "ok|ip|" + arg;
                case "setdate": Date = arg; return "ok";
                case "settime": Time = arg; return "ok";
                case "set":
                    if (arg != "am" && arg != "pm") break;
                    AmPm = arg;
                    return "ok";
            }
            string[] fields = command.Split('/');
            try
            {
                if (command.StartsWith("api/eep/r/") && fields.Length == 5)
                    return "api/eep_r/" + fields[3] + "/" + fields[4] + "/" + ReadHex(int.Parse(fields[3]), int.Parse(fields[4]));
                if (command.StartsWith("api/eep/w/") && fields.Length == 6)
                    return "api/eep_w/" + fields[3] + "/" + fields[4] + "/" + WriteHex(int.Parse(fields[3]), int.Parse(fields[4]), fields[5]);
            }
            catch (FormatException) { }
            catch (ArgumentException) { }
            return "err/" + command;
        }

        // the bytes from addr as two hex digits each; throws ArgumentException past the EEPROM
        public string ReadHex(int addr, int count)
        {
            if (addr < 0 || count < 0 || addr + count > Eeprom.Length) throw new ArgumentException("address");
            return string.Concat(Eeprom.Skip(addr).Take(count).Select(b => b.ToString("X2")));
        }

        // stores count bytes given as hex at addr and returns their sum mod 256
        public int WriteHex(int addr, int count, string hex)
        {
            if (hex.Length != 2 * count || addr < 0 || addr + count > Eeprom.Length) throw new ArgumentException("length");
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                Eeprom[addr + i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
                sum += Eeprom[addr + i];
            }
            return sum % 256;
        }

        public static void Main(string[] args)
        {
            JntDevice device = new JntDevice();
            for (int i = 0; i + 1 < args.Length; i += 2)
                if (args[i] == "--serial") device.OpenSerial(args[i + 1]);
            Console.WriteLine("JNT device stand-in ready");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
