// Stand-in for a JNT device (not its firmware): it holds an EEPROM and a few settings in memory and answers
// the text command link on a serial line and the EEPROM API over HTTP from them. Start it on one end of
// stubs/serial-line with libptyioctl.so preloaded, on an HTTP port of 127.0.0.1, or both:
// mono JntDevice.exe [--serial PATH] [--http PORT]
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Stubs
{
    public class JntDevice : SerialEnd
    {
        public byte[] Eeprom = Enumerable.Repeat((byte)0xFF, 256 * 1024).ToArray();
        public string Id = "JNT-0001";
        public string User = "normal";
        public string Version = "1.0.0";
        public string Mac = "00-00-00-00-00-00";
        public string Ip = "0.0.0.0";
        public string Date = "", Time = "", AmPm = "";

        protected override void Serve()
        {
            string line = "";
            int b;
            while ((b = Next()) != '\n') line += (char)b;
            string reply = Answer(line.TrimEnd('\r'));
            if (reply != null) port.Write(reply + "\r\n");
        }

        private HttpListener listener;

        public void StartHttp(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
        }

        public void StopHttp()
        {
            listener.Close();
        }

        private void ServeHttp()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                string reply = AnswerHttp(context.Request.Url.AbsolutePath, Uri.UnescapeDataString(context.Request.Url.Query.TrimStart('?')));
                Console.WriteLine("http: " + context.Request.RawUrl + " -> " + reply);
                if (reply == null) context.Response.StatusCode = 400;
                byte[] body = Encoding.ASCII.GetBytes(reply ?? "bad request");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        // "get|hex|addr|count" and "set|hex|addr|count|hex" on /api/eeprom; null for a bad request
        public string AnswerHttp(string path, string query)
        {
            if (path == "/test") return "JNT device stand-in";
            string[] fields = query.Split('|');
            try
            {
                if (path == "/api/eeprom" && fields.Length == 4 && fields[0] == "get" && fields[1] == "hex")
                    return "ok|" + query + "|" + ReadHex(int.Parse(fields[2]), int.Parse(fields[3]));
                if (path == "/api/eeprom" && fields.Length == 5 && fields[0] == "set" && fields[1] == "hex")
                    return "ok|set|hex|" + fields[2] + "|" + fields[3] + "|" + WriteHex(int.Parse(fields[2]), int.Parse(fields[3]), fields[4]);
            }
            catch (FormatException) { }
            catch (ArgumentException) { }
            return null;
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
                else if (args[i] == "--http") device.StartHttp(int.Parse(args[i + 1]));
            Console.WriteLine("JNT device stand-in ready");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
